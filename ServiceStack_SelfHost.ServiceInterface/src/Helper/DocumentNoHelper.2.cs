/*
 * Reads and advances per-terminal document numbers in the sysdocno table, and reads the terminal
 * IDs stored in the first SysSetting row. GetLastDocNo only reads the stored counter, and
 * UpdateLastDocNo adds one to it, so fetching a number and consuming it are separate calls. Only
 * UpdateLastDocNo attaches the optional transaction; the reads use the connection alone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class DocumentNoHelper
    {
        /// <summary>
        /// Document type codes matched against sysdocno.DocumentType.
        /// </summary>
        public const string HOLDCASHSALES_DOCUMENTTYPE = "RN";
        public const string COMPLETE_CASHSALES_DOCUMENTTYPE = "ARCSH";
        public const string WEBAPI_CASHSALES_DOCUMENTTYPE = "WBA";
        public const string WEBAPI_HOLDCASHSALES_DOCUMENTTYPE = "WAH";


        private IDbConnection _db;
        /// <summary>
        /// Stays null when the one-argument constructor is used, and the update command then runs
        /// without a transaction.
        /// </summary>
        private IDbTransaction _transaction;

        public DocumentNoHelper(IDbConnection db)
        {
            _db = db;
        }

        public DocumentNoHelper(IDbConnection db, IDbTransaction transaction) : this(db)
        {
            _transaction = transaction;
        }

        /// <summary>
        /// Takes the first matching row and returns DocumentGroup followed by LastNumber, so group
        /// "CS" with LastNumber 105 gives "CS105". When no row matches, First throws and the error
        /// is rethrown as a DataException.
        /// </summary>
        public string GetLastDocNo(string Terminal, string DocumentType)
        {
            List<sysdocno> lstDoc = _db.Select<sysdocno>(DocNo => DocNo.Terminal == Terminal && DocNo.DocumentType == DocumentType);

            sysdocno doc = null;
            try
            {
                doc = lstDoc.First();
            }
            catch (Exception ex)
            {
                throw new DataException("sysdocno have no result for " + DocumentType  + ". Unable to generate new DocumentNo. SQL will rollback." , ex);
            }
            var number = doc.LastNumber.ToString();
            return (doc.DocumentGroup.ToString() + number).ToString();

        }

        /// <summary>
        /// The increment runs in SQL against the stored value instead of writing back a value read
        /// earlier. Returns true when at least one row was updated and false when no row matches
        /// the terminal and type.
        /// </summary>
        public bool UpdateLastDocNo(string Terminal, string DocumentType)
        {
            IDbCommand cmd = _db.CreateCommand();
            cmd.Transaction = _transaction;

            cmd.CommandText = "Update SysDocNo Set LastNumber = LastNumber + 1 where DocumentType = @DocumentType and Terminal = @Terminal";
            IDbDataParameter paramDocType = cmd.CreateParameter();
            paramDocType.ParameterName ="DocumentType";
            paramDocType.Value = DocumentType;
            cmd.Parameters.Add(paramDocType);
            cmd.Parameters.Add(new SqlParameter("Terminal", Terminal));

            if (cmd.ExecuteNonQuery() > 0)
                return true;
            else
                return false;


        }

        /// <summary>
        /// A missing SysSetting row or an empty terminal raises InvalidOperationException, which is
        /// caught and rewrapped as a DataException with the inner message appended.
        /// </summary>
        public string GetSolvaDexTerminalNo()
        {
            string sysSettingTerminalNo = null;
            try
            {
                SysSetting sysSetting = _db.Select<SysSetting>().FirstOrDefault();
                if (sysSetting == null)
                {
                    throw new InvalidOperationException("No sysSetting record available in database.");
                }
                if (String.IsNullOrEmpty(sysSetting.SolvaDexTerminal))
                {
                    throw new InvalidOperationException("SysSetting SolvaDexTerminal value is NULL. Unable to find terminal for solvaDex.");
                }
                sysSettingTerminalNo = sysSetting.SolvaDexTerminal;
            }
            catch (InvalidOperationException ex)
            {

                throw new DataException("GetSolvaDexTerminalNo: SolvaDexTerminal from POS has no value. Unabled to get terminal ID. See detail error for more detail. Detail: "
                                        + ex.Message,ex);

            }

            return sysSettingTerminalNo;

        }
        /// <summary>
        /// Unlike GetSolvaDexTerminalNo, this rejects whitespace-only values too. First throws on
        /// an empty table, and the catch rethrows every exception unchanged, so callers see the
        /// original exception type rather than a DataException.
        /// </summary>
        public string GetWebAPITerminalNo()
        {
            string sysSettingTerminalNo = null;
            try
            {
                SysSetting sysSetting = _db.Select<SysSetting>().First();

                if (sysSetting == null)
                {
                    throw new InvalidOperationException("No sysSetting record available in database.");

                }
                sysSettingTerminalNo = sysSetting.WebApiTerminal;
                if (String.IsNullOrWhiteSpace(sysSettingTerminalNo))
                {
                    throw new InvalidOperationException("SysSetting WebApiTerminal value is NULL. Unable to find terminal for web api service operation.");
                }

            }
            catch (Exception)
            {
                throw;
            }

            return sysSettingTerminalNo;

        }

    }
}
