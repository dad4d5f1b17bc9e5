/*
 * Request for one order's detail, with the document number taken from the route path.
 */
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
	[Api("Get FNB order detail in POS.")]
	[Tag("POS Module")]
	[Route("/TouchSeries/Order/{DocumentNo}", "GET")]
	public class GetDirectCashSales : IReturn<DirectCashSalesResponse>
	{
		public string DocumentNo { get; set; }
	}
}
