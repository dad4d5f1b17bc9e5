/*
 * Resolves stock items from barcodes and lists out-of-stock entries with their descriptions, using
 * the base repository's connection. A barcode is first matched against AcStkAll.BarCode. When
 * nothing matches, it is looked up in AcStkMultiBarcode, and that row's StockID and Uom pair
 * selects the AcStkAll row. The out-of-stock methods share one join expression from
 * OutOfStockJoinTableQuery, may narrow it, and pass it to ExecuteSqlExpressionIntoOOSDescription,
 * which projects the barcode and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Common.Extensions;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;


namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class StockRepo : AbstractRepoWithTransaction
    {
        public StockRepo(IDbConnection db) : base(db) { }

        public AcStkAll GetStockByBarcode(string barcode)
        {
            // A direct barcode match wins; the multi-barcode table is consulted only when this
            // returns null.
            AcStkAll stock = _DbContext.Select<AcStkAll>(stk => stk.BarCode == barcode).FirstOrDefault();

            if (stock != null)
                    return stock;

            AcStkMultiBarcode stockMultiBarcode = GetStockMultiBarcodeByMultiBarcode(barcode);

            if (stockMultiBarcode == null)
                return null;

            // The match uses both code and unit: a multi-barcode row with StockID "A1" and Uom
            // "BOX" returns the AcStkAll row with Code "A1" and Uom "BOX", not another unit of A1.
            stock = GetStockByStockIDByOUM(stockMultiBarcode.StockID, stockMultiBarcode.Uom);

            return stock;
        }

        /// <summary>
        /// The result holds direct matches first, then multi-barcode matches, and it does not
        /// record which input barcode produced each item.
        /// </summary>
        public List<AcStkAll> GetStocksByBarcodes(List<string> barcodes)
        {
            var stocks = _DbContext.Select<AcStkAll>(stk => barcodes.Contains(stk.BarCode));

            // To Check what barcodes are not exists in AC_STK table and uses them to find possible multibarcodes
            var missingBarcodes = barcodes.Except(stocks.Select(stk => stk.BarCode)).ToList();

            if (missingBarcodes.Any())
            {
                var multiBarcode = _DbContext.Select<AcStkMultiBarcode>(mb => missingBarcodes.Contains(mb.BarCode));
                // Distinct compares anonymous objects by value, so several barcodes for the same
                // stock and unit collapse into one pair.
                var stockIdUomPairs = multiBarcode.Select(mb => new {mb.StockID, mb.Uom}).Distinct();
                // The pairs are matched in memory, on the rows of their stock codes.
                var stockIds = stockIdUomPairs.Select(pair => pair.StockID).ToList();

                // The database filters by code only, and the in-memory Where keeps rows whose unit
                // matches a pair. For example, pairs (A1,BOX) and (B2,EA) load every A1 and B2 row
                // but keep only A1/BOX and B2/EA.
                var stocksWithMultiBarcodes =   _DbContext.Select<AcStkAll>(stk => stockIds.Contains(stk.Code))
                                                .Where(stk => 
                                                    stockIdUomPairs.Any(pair => pair.StockID == stk.Code &&
                                                                        pair.Uom == stk.Uom));
                stocks.AddRange(stocksWithMultiBarcodes);
            }

            return stocks;
        }

        public AcStkMultiBarcode GetStockMultiBarcodeByMultiBarcode(string multiBarcode)
        {
            AcStkMultiBarcode multiBarcodeResult = 
                    _DbContext.Select<AcStkMultiBarcode>(stk => stk.BarCode == multiBarcode)
                                    .FirstOrDefault();

            return multiBarcodeResult;
        }

        public AcStkAll GetStockByStockIDByOUM(string stockId, string Uom)
        {
            AcStkAll multiBarcode = _DbContext.Select<AcStkAll>(stk => stk.Code == stockId && stk.Uom == Uom).FirstOrDefault();

            return multiBarcode;
        }

        public OutOfStockWithStockDescription[] GetOutOfStocks()
        {
            var oosQuery = OutOfStockJoinTableQuery();

            var result = ExecuteSqlExpressionIntoOOSDescription(oosQuery);

            return result;
        }

        public OutOfStockWithStockDescription[] GetOutOfStockByBarcode(string Barcode)
        {
            var oosQuery = OutOfStockJoinTableQuery();

            // Where adds the barcode filter to the same expression object before it is projected
            // and executed.
            oosQuery.Where(oos => oos.Barcode == Barcode);

            var result = ExecuteSqlExpressionIntoOOSDescription(oosQuery);

            return result;
        }

        private OutOfStockWithStockDescription[] 
            ExecuteSqlExpressionIntoOOSDescription(SqlExpression<AcOutOfStock> oosQuery)
        {
            // The anonymous member names Barcode and Description become the column aliases that
            // are read back below.
            var oosJoinStkQuery = oosQuery.Select<AcOutOfStock ,AcStkAll>((oos, stk) => 
                                                                            new {
                                                                                Barcode = oos.Barcode,
                                                                                Description = stk.Description
                                                            });

            // Rows come back as dynamic, so the reads of item.Barcode and item.Description are
            // resolved at run time, and renaming an alias fails at run time rather than at compile
            // time.
            var sqlQueryResult = _DbContext.Select<dynamic>(oosJoinStkQuery);
            var queryResult = new List<OutOfStockWithStockDescription>();

            foreach (var item in sqlQueryResult)
            {
                var queryResultItem = new OutOfStockWithStockDescription();
                queryResultItem.Barcode = item.Barcode;
                queryResultItem.Description = item.Description;

                queryResult.Add(queryResultItem);
            }

            OutOfStockWithStockDescription[] result = queryResult.ToArray();

            return result;
        }

        private SqlExpression<AcOutOfStock> OutOfStockJoinTableQuery()
        {
            // This is an inner join: out-of-stock barcodes with no AcStkAll row are dropped, and
            // several AcStkAll rows that share a barcode produce one result each.
            var oosResult = _DbContext.From<AcOutOfStock>().Join<AcOutOfStock, AcStkAll>(
                                                        (oos, stk) =>   
                                                            oos.Barcode == stk.BarCode);

            return oosResult;
        }
    }
}
