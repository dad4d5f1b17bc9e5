/*
 * Reports out-of-stock items with their stock descriptions to callers holding
 * "StockOutOfStock.ACCESS". Both Gets wrap the repository's array in a response marked IsSuccess.
 * The barcode form first checks that the stock exists, so an unknown barcode yields a 404 instead
 * of a result.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceModel.POCO;

namespace ServiceStack_SelfHost.ServiceInterface.APIService.StockService
{
    [Authenticate]
    public class OutOfStockService : Service
    {
        [RequiredPermission("StockOutOfStock.ACCESS")]
        public object Get(GetOutOfStocksRequest request)
        {
            var stockRepo = new StockRepo(Db);
            return CreateResponseByOosResult(stockRepo.GetOutOfStocks());
        }

        [RequiredPermission("StockOutOfStock.ACCESS")]
        public object Get(GetOutOfStockByBarcodeRequest request)
        {
            var stockRepo = new StockRepo(Db);
            string barcode = request.Barcode;

            // HasStock opens its own StockRepo on the same Db, so the existence check and the
            // out-of-stock lookup run as two separate queries.
            if (!HasStock(barcode))
            {
                throw HttpError.NotFound("Stock with barcode('" + barcode + "') is not found.");
            }

            return CreateResponseByOosResult(stockRepo.GetOutOfStockByBarcode(barcode));
        }

        private static GetOutOfStockResponse CreateResponseByOosResult(OutOfStockWithStockDescription[] oosDesc)
        {
            return new GetOutOfStockResponse(){ OutOfStockWithDescriptions = oosDesc, IsSuccess = true};
        }

        private bool HasStock(string barcode)
        {
            var stockRepo = new StockRepo(this.Db);
            return stockRepo.GetStockByBarcode(barcode) != null;
        }
    }
}
