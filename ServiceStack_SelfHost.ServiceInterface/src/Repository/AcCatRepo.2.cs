/*
 * Looks up stock category rows, either directly by category code or through a stock item's
 * barcode. Both queries return the first match, or null when nothing matches.
 */
using System;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCATRepo : AbstractRepoWithTransaction
    {
        public AcCATRepo(IDbConnection db) : base(db)
        {
        }

        public AcCATRepo(IDbConnection db, IDbTransaction transaction) : base(db) { _transaction = transaction; }

        /// <summary>
        /// Get the Stock Category with the given code
        /// </summary>
        /// <param name="stockCategory"></param>
        /// <returns></returns>
        public AcCAT GetAcCATByStockCategory(string stockCategory)
        {
            // All matching rows are fetched, then the first one is taken in memory.
            return _DbContext.Select<AcCAT>(cat => cat.Code == stockCategory).FirstOrDefault<AcCAT>();
        }

        public AcCAT GetAcCATByAcStkAllBarcode(string acStkAllBarcode)
        {
            // Joins each category to the stock rows whose Category equals its Code, then keeps
            // those with the given barcode, so the result is the category of the barcoded item.
            SqlExpression<AcCAT> q = _DbContext.From<AcCAT>()
                .Join<AcCAT, AcStkAll>((cat, stkall) => cat.Code == stkall.Category)
                .Where<AcStkAll>(stk => stk.BarCode == acStkAllBarcode);

            AcCAT acCAT = null;
            try
            {
                acCAT = _DbContext.Select<AcCAT>(q).FirstOrDefault<AcCAT>();
            }
            catch (Exception)
            {
                throw;
            }
            return acCAT;
        }

    }
}
