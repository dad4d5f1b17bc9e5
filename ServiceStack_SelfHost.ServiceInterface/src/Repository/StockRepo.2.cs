/*
 * Looks up stock items by barcode and lists out-of-stock entries together with their stock
 * descriptions. GetStockByBarcode first tries AcStkAll.BarCode. If that fails, it falls back to
 * AcStkMultiBarcode, whose StockID and Uom pick the AcStkAll row by Code and Uom. The out-of-stock
 * methods share a joined query from OutOfStockJoinTableQuery, optionally narrowed by barcode. That
 * query is then projected to barcode and description and copied into an array of
 * OutOfStockWithStockDescription.
 */
using System.Collections.Generic;
using System.Linq;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class StockRepo : AbstractRepoWithTransaction
    {
        public StockRepo(System.Data.IDbConnection db)
            : base(db)
        {
        }

        /// <summary>
        /// Get the stock with the specified barcode
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        public AcStkAll GetStockByBarcode(string barcode)
        {
            // FirstOrDefault returns null when no item carries this barcode, and the first item
            // when several do.
            var stock = _DbContext.Select<AcStkAll>(stk => stk.BarCode == barcode).FirstOrDefault();

            if (stock == null)
            {
                // The fallback runs only when the primary barcode column has no match.
                AcStkMultiBarcode stkMB = GetStockMultiBarcodeByMultiBarcode(barcode);
                if (stkMB == null)
                    return null;

                // This can still be null when no AcStkAll row has the StockID and Uom pair taken
                // from the multi-barcode row.
                stock = GetStockByStockIDByOUM(stkMB.StockID, stkMB.Uom);
            }

            return stock;
        }

        /// <summary>
        /// Get the stock with the specified Multi barcode/barcode
        /// </summary>
        /// <param name="multiBarcode"></param>
        /// <returns></returns>
        public AcStkMultiBarcode GetStockMultiBarcodeByMultiBarcode(string multiBarcode)
        {
            return _DbContext.Select<AcStkMultiBarcode>(stk => stk.BarCode == multiBarcode).FirstOrDefault();
        }

        /// <summary>
        /// Get the stock with the specified Stock ID
        /// </summary>
        /// <param name="stockId"></param>
        /// <returns></returns>
        public AcStkAll GetStockByStockIDByOUM(string stockId, string Uom)
        {
            return _DbContext.Select<AcStkAll>(stk => stk.Code == stockId && stk.Uom == Uom).FirstOrDefault();
        }

        public OutOfStockWithStockDescription[] GetOutOfStocks()
        {
            var q = OutOfStockJoinTableQuery();
            return ExecuteSqlExpressionIntoOOSDescription(q);
        }
        public OutOfStockWithStockDescription[] GetOutOfStockByBarcode(string Barcode)
        {
            var q = OutOfStockJoinTableQuery();

            // The condition is added to the joined query before
            // ExecuteSqlExpressionIntoOOSDescription projects the columns.
            q.Where(oos => oos.Barcode == Barcode);

            return ExecuteSqlExpressionIntoOOSDescription(q);
        }
        OutOfStockWithStockDescription[] ExecuteSqlExpressionIntoOOSDescription(SqlExpression<AcOutOfStock> oosQuery)
        {
            // The projection's member names, Barcode and Description, must match the property
            // names read from each dynamic record below.
            var q = oosQuery.Select<AcOutOfStock, AcStkAll>((oos, stk) => (new { Barcode = oos.Barcode, Description = stk.Description }));

            // Select<dynamic> returns untyped rows, so each column is read by its projected name.
            var list = _DbContext.Select<dynamic>(q);
            List<OutOfStockWithStockDescription> ret = new List<OutOfStockWithStockDescription>();
            foreach (var record in list)
            {
                var s = new OutOfStockWithStockDescription
                {
                    Barcode = record.Barcode,
                    Description = record.Description,
                };
                ret.Add(s);
            }
            return ret.ToArray();
        }
        SqlExpression<AcOutOfStock> OutOfStockJoinTableQuery()
        {
            // This is an inner join on barcode. Out-of-stock rows with no matching AcStkAll
            // barcode drop out, and a barcode shared by several AcStkAll rows yields one row per
            // match.
            return _DbContext.From<AcOutOfStock>()
                .Join<AcOutOfStock, AcStkAll>((oos, stk) => oos.Barcode == stk.BarCode);
        }
    }
}
