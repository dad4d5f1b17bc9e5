/*
 * Writes cash-sale and SolvaDex online-order records, mostly by running stored procedures on a
 * command created from `_DbContext`. Each command is enlisted in `_transaction` when one is set.
 * Most inputs come from each request object's CreateDataTable and are sent as one table parameter.
 * The modifier call instead turns every public property into its own scalar parameter. Each
 * procedure-based method returns true when ExecuteNonQuery reports at least one affected row. The
 * other members look up existing orders, insert a validated AcSolvaDexOnlineOrder directly, and
 * hand document-number advancing to DocumentNoHelper on the same connection and transaction.
 */
using ServiceStack_SelfHost.ServiceModel;
using System;
using System.Data;
using System.Linq;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data.SqlClient;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using System.ComponentModel.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class CashSalesMRepo : AbstractRepoWithTransaction
    {
        public CashSalesMRepo(IDbConnection db) : base(db) { }

        public bool CreateCashSalesM(ROCreateCashSaleM rOCreateCashSaleM)
        {
            DataTable dataTable = rOCreateCashSaleM.CreateDataTable();

            using (IDbCommand command = _DbContext.CreateCommand())
            {
                int i = 0;

                if (_transaction != null)
                {
                    command.Transaction = _transaction;
                }

                command.CommandType = CommandType.StoredProcedure;

                SqlParameter param       = new SqlParameter("@ROCashSaleMaster", dataTable);
                            // Structured marks the DataTable as a table-valued parameter, so SQL
                            // Server receives the whole table as one argument.
                            param.SqlDbType = SqlDbType.Structured;
                            param.SqlValue  = dataTable;

                command.Parameters.Add(param);
                command.CommandText = "dbo.ROCreateCashSaleM";
                            
                // ExecuteNonQuery returns the number of affected rows, or -1 when the procedure
                // suppresses row counts, and -1 also produces false below.
                i = command.ExecuteNonQuery();

                if (i > 0)
                {
                    return true;
                }
                else return false;
            }
        }
        /// <summary>
        /// Returns the DocumentNo of the first AcCSM row whose SolvaDexOrderID equals the trimmed
        /// argument, or an empty string when there is none. Only the argument is trimmed, not the
        /// stored column, and a null argument throws on Trim.
        /// </summary>
        public string CheckDuplicatedDocumentNo(string SolvaDexOrderNo)
        {
            var Ac = _DbContext.Select<AcCSM>(csm => csm.SolvaDexOrderID == SolvaDexOrderNo.Trim());
            // Count runs on the list that Select has already loaded, not as a second query.
            var total = Ac.Count();
            if (total > 0)
            {
                return Ac.First().DocumentNo.ToString();
            }
            return string.Empty;
        }

        public bool CreateSolvaDexOrder(ROCreateSolvaDexOrder onlineOrder)
        {
            DataTable dataTable = onlineOrder.CreateDataTable();
            int i = 0;

            using (IDbCommand command = _DbContext.CreateCommand())
            {
                if (_transaction != null)
                {
                    command.Transaction = _transaction;
                }

                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "dbo.CreateAcSolvaDexOnlineOrder";
                command.Parameters.Add(new SqlParameter("@ROCreateOnlineOrderType", dataTable));

                i = command.ExecuteNonQuery();
                if (i > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Validates the entity's data-annotation attributes before inserting it. Passing true
        /// checks every attribute, not only Required. A ValidationException is rethrown as
        /// ArgumentException with the original as the inner exception, and nothing is inserted when
        /// validation fails.
        /// </summary>
        public void CreateSolvaDexOrder(AcSolvaDexOnlineOrder onlineOrder)
        {
            var context = new ValidationContext(onlineOrder);
            try
            {
                Validator.ValidateObject(onlineOrder, context, true);
            }
            catch (ValidationException ex)
            {
                throw new ArgumentException(ex.Message, ex);
            }
            _DbContext.Insert(onlineOrder);
        }

        public bool CreateSolvaDexOrderDetail(ROCreateCashSaleDetail rOCashSaleDetail)
        {
            DataTable dataTable = rOCashSaleDetail.CreateDataTable();
            int i = 0;

            using (IDbCommand command = _DbContext.CreateCommand())
            {
                if (_transaction != null)
                {
                    command.Transaction = _transaction;
                }

                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@ROCashSaleDetail", dataTable));
                command.CommandText = "dbo.ROCreateCashSaleD";

                i = command.ExecuteNonQuery();

                if (i > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool CreateSolvaDexOrderDetailModifier(ROCreateCashSaleDetailModifier rOCashSaleDetailModifier)
        {
            int i = 0;

            using (IDbCommand command = _DbContext.CreateCommand())
            {
                if (_transaction != null)
                {
                    command.Transaction = _transaction;
                }

                command.CommandType = CommandType.StoredProcedure;

                foreach (System.Reflection.PropertyInfo propInfo in rOCashSaleDetailModifier.GetType().GetProperties())
                {
                    var key = propInfo.Name;
                    var value = propInfo.GetValue(rOCashSaleDetailModifier, null);

                    value = value == null ? DBNull.Value : value;

                    command.Parameters.Add(new SqlParameter("@" + key, value));
                }

                command.CommandText = "dbo.ROCreateCashSaleDModifier";
                i = command.ExecuteNonQuery();

                if (i > 0)
                {
                    return true;
                }
                return false;
            }
        }


        public bool UpdateCashSalesMByCashSaleDetail(ROUpdateCashSalesStatusBody rOCashSaleDetail)
        {


            int i = 0;
            using (IDbCommand command = _DbContext.CreateCommand())
            {
                if (_transaction != null)
                {
                    command.Transaction = _transaction;
                }

                command.CommandType = CommandType.StoredProcedure;

                // OrderNo and OrderStatus are converted with ToString, so either one being null
                // throws before the procedure runs.
                command.Parameters.Add(new SqlParameter("@DocumentNo", rOCashSaleDetail.OrderNo.ToString()));
                command.Parameters.Add(new SqlParameter("@status", rOCashSaleDetail.OrderStatus.ToString()));
                command.CommandText = "dbo.ROUpdateCashSaleStatus";

                i = command.ExecuteNonQuery();
                if (i > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The argument is compared to AcSolvaDexOnlineOrderID, not to a document number column.
        /// </summary>
        public bool CheckSolvaDexOrderIDExist(string DocumentNo)
        {
            var result = _DbContext.Exists<AcSolvaDexOnlineOrder>(o => o.AcSolvaDexOnlineOrderID == DocumentNo);

            return result;
        }

        public AcSolvaDexOnlineOrder GetAcSolvaDexOnlineOrderRecord(string AcSolvaDexOnlineOrderID)
        {
            return (_DbContext.Select<AcSolvaDexOnlineOrder>(ord => ord.AcSolvaDexOnlineOrderID == AcSolvaDexOnlineOrderID)).FirstOrDefault();
        }

        public bool UpdateDocumentNo(string terminalNo, string documentType)
        {
            // The helper gets this repo's connection and transaction, so the document-number
            // update takes part in the caller's transaction when one is set.
            var documentNoHelper = new DocumentNoHelper(_DbContext, _transaction);

            bool isUpdated = documentNoHelper.UpdateLastDocNo(terminalNo, documentType);

            return isUpdated;
        }
    }
}
