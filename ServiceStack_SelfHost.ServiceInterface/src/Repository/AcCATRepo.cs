/*
 * Reads AcCAT category rows, either directly by category code or through the AcStkAll stock table
 * by barcode.
 */
using System;
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Linq;
using System.Runtime.Remoting.Contexts;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCATRepo : AbstractRepoWithTransaction
    {
        public AcCATRepo(IDbConnection db):base(db)
        { 
        }
 
        /// <summary>
        /// Keeps a transaction the caller already opened, so this repo shares it instead of
        /// starting its own.
        /// </summary>
        public AcCATRepo(IDbConnection db, IDbTransaction transaction)
            : base(db)
        {
            _transaction = transaction;
        }

        public AcCAT GetAcCATByStockCategory(string stockCategory)
        {
            var acCATcode = _DbContext.Select<AcCAT>(cat => cat.Code == stockCategory).FirstOrDefault();
            return acCATcode;
        }

        public AcCAT GetAcCATByAcStkAllBarcode(string acStkAllBarcode)
        {
            // Links each category to stock items whose Category equals its Code, then keeps only
            // items with the given barcode.
            var sql = _DbContext.From<AcCAT>()
                .Join<AcCAT, AcStkAll>((cat, stkall) => cat.Code == stkall.Category)
                .Where<AcStkAll>(stk => stk.BarCode == acStkAllBarcode);

            AcCAT result = null;
            try
            {
                // Null when no stock item has that barcode; if several do, only the first joined
                // row is returned.
                result = _DbContext.Select(sql).FirstOrDefault();
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
    }
}
