/*
 * Writes cash-sale and online-order data by calling stored procedures, and reads AcCSM and
 * AcSolvaDexOnlineOrder rows through OrmLite. Each procedure call creates a command on the shared
 * connection and enlists it in _transaction when one is set. It binds the parameters either as a
 * table-valued DataTable or as one parameter per property, and reports success from the
 * affected-row count. Document numbering is handed to DocumentNoHelper with the same connection
 * and transaction.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface.Repository {
    public class CashSalesMRepo : AbstractRepoWithTransaction {

        public CashSalesMRepo(IDbConnection db)
            : base(db) {
        }

        public bool CreateCashSalesM(ROCreateCashSaleM rOCreateCashSaleM) {

            var ROCashSaleMaster = rOCreateCashSaleM.CreateDataTable();
            using (var dbcmd = _DbContext.CreateCommand()) {
                //add transaction scope
                if (_transaction != null)
                    dbcmd.Transaction = _transaction;

                dbcmd.CommandType = CommandType.StoredProcedure;

                // The DataTable is sent as a table-valued parameter, so its columns must match the
                // table type the procedure expects.
                var parameter = new SqlParameter("@ROCashSaleMaster", ROCashSaleMaster) { SqlDbType = SqlDbType.Structured, SqlValue = ROCashSaleMaster };
                dbcmd.Parameters.Add(parameter);
                dbcmd.CommandText = "dbo.ROCreateCashSaleM";
                // ExecuteNonQuery returns -1 when the procedure runs with SET NOCOUNT ON, so the
                // result is false whenever no row count is reported.
                if (dbcmd.ExecuteNonQuery() > 0)
                    return true;
                return false;
            }
        }

        public string CheckDuplicatedDocumentNo(string SolvaDexOrderNo) {
            // The order number is trimmed before comparing, so " 123 " matches a stored "123". The
            // first matching row's DocumentNo is returned, or an empty string when none match.
            var @return = _DbContext.Select<AcCSM>(csm => csm.SolvaDexOrderID == SolvaDexOrderNo.Trim());
            if (@return.Count() > 0)
                return @return.First().DocumentNo.ToString();

            return string.Empty;
        }

        public bool CreateSolvaDexOrder(ROCreateSolvaDexOrder onlineOrder) {

            var roSolvaDexOnlineOrderData = onlineOrder.CreateDataTable();
            using (var dbcmd = _DbContext.CreateCommand()) {
                if (_transaction != null)
                    dbcmd.Transaction = _transaction;
                dbcmd.CommandType = CommandType.StoredProcedure;
                dbcmd.CommandText = "dbo.CreateAcSolvaDexOnlineOrder";
                // No SqlDbType is set here, and ADO.NET infers Structured from the DataTable
                // value.
                dbcmd.Parameters.Add(new SqlParameter("@ROCreateOnlineOrderType", roSolvaDexOnlineOrderData));

                if (dbcmd.ExecuteNonQuery() > 0)
                    return true;
                return false;
            }
        }

        public void CreateSolvaDexOrder(AcSolvaDexOnlineOrder onlineOrder) {

            var validationContext = new ValidationContext(onlineOrder);

            try {
                // Passing true checks every data-annotation attribute on the properties, not only
                // Required. The first failure is rethrown as ArgumentException with the original
                // as the inner exception, and nothing is inserted.
                Validator.ValidateObject(onlineOrder, validationContext, true);
            }
            catch (ValidationException ex) {
                throw new ArgumentException(ex.Message, ex);
            }

            _DbContext.Insert(onlineOrder);
        }

        public bool CreateSolvaDexOrderDetail(ROCreateCashSaleDetail rOCashSaleDetail) {

            var ROCashSaleDetail = rOCashSaleDetail.CreateDataTable();
            using (var dbcmd = _DbContext.CreateCommand()) {
                //add transaction scope
                if (_transaction != null)
                    dbcmd.Transaction = _transaction;

                dbcmd.CommandType = CommandType.StoredProcedure;


                dbcmd.Parameters.Add(new SqlParameter("@ROCashSaleDetail", ROCashSaleDetail));
                dbcmd.CommandText = "dbo.ROCreateCashSaleD";
                if (dbcmd.ExecuteNonQuery() > 0)
                    return true;

                return false;
            }
        }

        public bool CreateSolvaDexOrderDetailModifier(ROCreateCashSaleDetailModifier rOCashSaleDetailModifier) {

            using (var dbcmd = _DbContext.CreateCommand()) {
                //add transaction scope
                if (_transaction != null)
                    dbcmd.Transaction = _transaction;

                dbcmd.CommandType = CommandType.StoredProcedure;

                // c# object property to dictionary
                // it is used to get the name/value pair from object property
                foreach (PropertyInfo prop in rOCashSaleDetailModifier.GetType().GetProperties()) {
                    string propName = prop.Name;
                    var val = prop.GetValue(rOCashSaleDetailModifier, null);
                    if (val == null)
                        val = DBNull.Value;
                    dbcmd.Parameters.Add(new SqlParameter("@" + propName, val));
                }

                dbcmd.CommandText = "dbo.ROCreateCashSaleDModifier";
                if (dbcmd.ExecuteNonQuery() > 0)
                    return true;

                return false;
            }
        } // create acshoppemodifierdetail

        public bool UpdateCashSalesMByCashSaleDetail(ROUpdateCashSalesStatusBody rOCashSaleDetail) {

            using (var dbcmd = _DbContext.CreateCommand()) {
                //add transaction scope
                if (_transaction != null)
                    dbcmd.Transaction = _transaction;

                dbcmd.CommandType = CommandType.StoredProcedure;

                // Both values reach the procedure as the text produced by ToString.
                dbcmd.Parameters.Add(new SqlParameter("@DocumentNo", rOCashSaleDetail.OrderNo.ToString()));
                dbcmd.Parameters.Add(new SqlParameter("@status", rOCashSaleDetail.OrderStatus.ToString()));

                dbcmd.CommandText = "dbo.ROUpdateCashSaleStatus";
                if (dbcmd.ExecuteNonQuery() > 0)
                    return true;

                return false;
            }
        }

        public bool CheckSolvaDexOrderIDExist(string DocumentNo) {

            // The argument is compared with AcSolvaDexOnlineOrderID, not with any document number
            // column.
            return _DbContext.Exists<AcSolvaDexOnlineOrder>(o => o.AcSolvaDexOnlineOrderID == DocumentNo);
        }

        public AcSolvaDexOnlineOrder GetAcSolvaDexOnlineOrderRecord(string AcSolvaDexOnlineOrderID) {
            // Returns the first matching row, or null.
            return _DbContext.Select<AcSolvaDexOnlineOrder>(ord => ord.AcSolvaDexOnlineOrderID == AcSolvaDexOnlineOrderID).FirstOrDefault();
        }

        public bool UpdateDocumentNo(string terminalNo, string documentType) {
            /*** 
             * according to document no setting to fill, DocumentType is the source reference.
             ***/
            var documentNoHelper = new DocumentNoHelper(_DbContext, _transaction);
            // The helper is given this repository's connection and transaction, and its result for
            // the terminal and document type is returned unchanged.
            return documentNoHelper.UpdateLastDocNo(terminalNo, documentType);
        }
    }
}
