/*
 * Declares the GET request for GST tax codes and its response. Going by the two routes, TaxCode is
 * optional: without it a list is asked for, with it one code. Results come back in GstTaxes and
 * errors in ResponseStatus.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
	[Route("/Tax/AcGSTTax", Verbs = "GET", Summary = "Get list of GST Tax information.")]
	[Route("/Tax/AcGSTTax/{TaxCode}", Verbs = "GET", Summary = "Get GST Tax information by Tax code")]
	[Api("Get list of GST Tax code", IsRequired = false,BodyParameter = 2)]
	[Tag("POS Module")]
	public class AcGstTaxRequest : IReturn<AcGstTaxsResponse>
	{
		public string TaxCode { get; set; }

		public AcGstTaxRequest()
		{

		}
	}

	public class AcGstTaxsResponse : IHasResponseStatus
	{
		public AcGstTax[] GstTaxes
		{
			get;
			set;
		}

		public ResponseStatus ResponseStatus
		{
			get;
			set;
		}

	}
}
