/*
 * Reads and advances document numbers that sysdocno keeps for each terminal and document type, and
 * reads terminal IDs from the first SysSetting row. GetLastDocNo builds the current number as
 * DocumentGroup followed by LastNumber. UpdateLastDocNo increments LastNumber in SQL and runs
 * under the transaction given to the two-argument constructor. The constants name the document
 * type codes that callers pass in.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using ServiceStack.OrmLite;
using ServiceStack.Common;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class DocumentNoHelper
    {
        /// <summary>
        /// Each value is compared with sysdocno.DocumentType in both lookup and update.
        /// </summary>
        public const string HOLDCASHSALES_DOCUMENTTYPE = "RN";
        public const string COMPLETE_CASHSALES_DOCUMENTTYPE = "ARCSH";
        public const string WEBAPI_CASHSALES_DOCUMENTTYPE = "WBA";
        public const string WEBAPI_HOLDCASHSALES_DOCUMENTTYPE = "WAH";

        IDbConnection _db;
        /// <summary>
        /// This stays null when the one-argument constructor is used, and UpdateLastDocNo then runs
        /// its command with no transaction.
        /// </summary>
        IDbTransaction _transaction;

        /// <summary>
        /// Used for retrive document no
        /// </summary>
        public DocumentNoHelper(IDbConnection db)
        {
            _db = db;
        }

        /// <summary>
        /// Used to update LastNumber by DocumentType and Terminal
        /// </summary>
        public DocumentNoHelper(IDbConnection db, IDbTransaction transaction)
            : this(db)
        {
            _transaction = transaction;
        }
       
        /// <summary>
        /// Example: DocumentGroup "CS" and LastNumber 105 give "CS105", with no padding. When
        /// several rows match, the first one is used. Any failure of First, such as no matching
        /// row, is rethrown as a DataException.
        /// </summary>
        public string GetLastDocNo(string Terminal, string DocumentType)
        {
            var query = _db.Select<sysdocno>(DocNo => DocNo.Terminal == Terminal && DocNo.DocumentType == DocumentType);

            sysdocno sysdocno = null;

            try
            {
                sysdocno = query.First();
            }
            catch (Exception explodedByFirst)
            {
                string mesg = "sysdocno have no result for " + DocumentType + ". Unable to generate new DocumentNo. SQL will rollback.";
                throw new DataException(mesg, explodedByFirst);
            }


            string sDocLastNumber = sysdocno.LastNumber.ToString();
            string sDocGroup = sysdocno.DocumentGroup.ToString();
            string sReturnDocNo = sDocGroup + sDocLastNumber;

            return sReturnDocNo;
        }
        
        /// <summary>
        /// Adds one to LastNumber in every row matching the type and terminal. It returns true if
        /// at least one row changed and false if none matched, and it does not return the new
        /// number.
        /// </summary>
        public bool UpdateLastDocNo(string Terminal, string DocumentType)
        {

            IDbCommand _command = _db.CreateCommand();
            _command.Transaction = _transaction;

            _command.CommandText = "Update SysDocNo Set LastNumber = LastNumber + 1 where DocumentType = @DocumentType and Terminal = @Terminal";
            IDbDataParameter dbdocumenttype = _command.CreateParameter();
            dbdocumenttype.ParameterName = "DocumentType";
            dbdocumenttype.Value = DocumentType;
           
            _command.Parameters.Add(dbdocumenttype);
            // Terminal is added as a SqlParameter, so the command must come from a SQL Server
            // connection. DocumentType goes through the provider-neutral CreateParameter.
            _command.Parameters.Add(new SqlParameter("Terminal", Terminal));
            int numUpdate = _command.ExecuteNonQuery();
            if (numUpdate > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get terminal No. found in sysDocNo db via m_sysSetting.
        /// </summary>
        public string GetSolvaDexTerminalNo()
        {
            // A missing row and an empty SolvaDexTerminal both become a DataException, with the
            // inner message appended.
            string solvaDexTerminal = null;
            try
            {
                var sysSetting = _db.Select<SysSetting>().FirstOrDefault();
                if (sysSetting == null) throw new InvalidOperationException("No sysSetting record available in database.");
                if (string.IsNullOrEmpty(sysSetting.SolvaDexTerminal)) throw new InvalidOperationException("SysSetting SolvaDexTerminal value is NULL. Unable to find terminal for solvaDex.");

                solvaDexTerminal = sysSetting.SolvaDexTerminal;
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new DataException("GetSolvaDexTerminalNo: SolvaDexTerminal from POS has no value. Unabled to get terminal ID. See detail error for more detail. Detail: " + explodedByFirst.Message, explodedByFirst);
            }

            return solvaDexTerminal;
        }

        /// <summary>
        /// Returns WebApiTerminal from the first SysSetting row. A blank or whitespace value throws
        /// InvalidOperationException, and an empty table makes First throw the same exception type.
        /// </summary>
        public string GetWebAPITerminalNo()
        {
            string sResultTerminalID = null;
            try
            {
                var sysSetting = _db.Select<SysSetting>().First();
                if (sysSetting == null) throw new InvalidOperationException("No sysSetting record available in database.");

                sResultTerminalID = sysSetting.WebApiTerminal;
 
                if (string.IsNullOrWhiteSpace(sResultTerminalID)) throw new InvalidOperationException("SysSetting WebApiTerminal value is NULL. Unable to find terminal for web api service operation.");
            }
            catch (Exception)
            {
                throw;
            }
            return sResultTerminalID;
        }
    }
}
