/*
 * Serves GST tax code lookups to authenticated callers who hold the TransactionAcGstTax.ACCESS
 * permission. A non-empty TaxCode returns a one-element array with that code's record; otherwise
 * every tax code is returned. Both results come wrapped in an AcGstTaxsResponse.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.OrmLite;
using System;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    [Authenticate]
    [Tag("POS Module")]
    public class AcGstTaxService : Service
    {
        [RequiredPermission("TransactionAcGstTax.ACCESS")]
        public AcGstTaxsResponse Get(AcGstTaxRequest request)
        {
            AcGstTaxRepo acGstTaxRepo = new AcGstTaxRepo(this.Db);

            // An empty string counts the same as null, so it falls through to the full list.
            if (!String.IsNullOrEmpty(request.TaxCode))
            {
                AcGstTax result = acGstTaxRepo.GetRecordByTaxCode(request.TaxCode);
                AcGstTaxsResponse response = new AcGstTaxsResponse();
                // The lookup result goes into the array unchanged, so its one element is whatever
                // the repository returned for that code.
                response.GstTaxes = new AcGstTax[] { result};

                return response;

            }
            else
            {
                AcGstTax[] resultList = acGstTaxRepo.GetAllTaxCode();

                AcGstTaxsResponse response = new AcGstTaxsResponse()
                {
                    GstTaxes = resultList
                };

                return response;
            }



        }
    }
}
