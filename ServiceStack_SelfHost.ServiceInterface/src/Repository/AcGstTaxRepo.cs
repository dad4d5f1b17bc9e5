/*
 * Looks up GST tax codes and works out the rate in force today, preferring a dated override over
 * the base rate.
 */
using System;
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using ServiceStack.OrmLite.Dapper;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcGstTaxRepo : AbstractRepoWithTransaction
    {
        public AcGstTaxRepo(IDbConnection db)
                : base(db)
        {
        }

        public float GetTaxRateByTaxCode(string taxCode)
        {
            float taxRate = 0f;

            // Null or empty codes return 0 without touching the database.
            if (string.IsNullOrEmpty(taxCode))
            {
                return taxRate;
            }

            try
            {
                IDbCommand command = _DbContext.CreateCommand();
                // Enlists the command in the connection's open OrmLite transaction, if any, so it
                // runs inside the same transaction as the caller's other work.
                command.Transaction = _DbContext.GetTransaction();

                // The left join keeps the base AcGSTTax row even without an override; IsNull picks
                // the override percent when one covers the current server time. E.g. base 6 with
                // an active override of 8 gives 8, and with no active override gives 6.
                command.CommandText = @"
                Select IsNull(z.TaxPercent,c.GstTax) as GstTax 
                From AcGSTTax c 
	                left outer join AcTaxEffectiveAs z 
		                on z.AcTaxID = @AcTaxID
		                and  z.EffectiveFrom <= GETDATE() 
		                and z.EffectiveTo >= GETDATE() 
	                where c.AcGSTTaxCode = @AcTaxID";
                command.CommandType = CommandType.Text;

                var parmGstTaxCode = _DbContext.CreateParam("AcTaxID", taxCode);
                command.Parameters.Add(parmGstTaxCode);
                object o = command.ExecuteScalar();
                // ExecuteScalar gives null when no AcGSTTax row has this code, which becomes a
                // rate of 0.
                if (o != null)
                {
                    taxRate = Convert.ToSingle(o);
                }
                else
                {
                    taxRate = 0f;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            return taxRate;
        }


        public AcGstTax[] GetAllTaxCode()
        {
            var gstTax = _DbContext.Select<AcGstTax>().ToArray();
            return gstTax;
        }

        public AcGstTax GetRecordByTaxCode(string taxCode)
        {
            // Matches case-insensitively by upper-casing both sides, so "sr" finds "SR"; null when
            // there is no match.
            var gstTax = _DbContext.Select<AcGstTax>(tax => tax.AcGstTaxCode.ToUpper() == taxCode.ToUpper()).FirstOrDefault();
            return gstTax;
        }
    }
}
