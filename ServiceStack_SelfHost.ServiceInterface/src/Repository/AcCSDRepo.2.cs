/*
 * Reads the line rows of one document and derives facts from them. GetRecordsByDocumentNo loads
 * every row that shares a document number and flags rows without a record number as modifiers.
 * GetLastItemNo reuses that method to find the highest item number.
 */
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack_SelfHost.ServiceModel.Constants;
using System.Linq.Expressions;
using ServiceStack_SelfHost.ServiceInterface;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Extensions;
using System.Data.SqlClient;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCSDRepo : AbstractRepoWithTransaction
    {
        public AcCSDRepo(IDbConnection db) : base(db)
        {

        }

        public AcCSDRepo(IDbConnection db, IDbTransaction transaction) : base(db) { _transaction = transaction; }

        /// <summary>
        /// retrieve all items under the same DocumentNo; items without RecNo are marked as modifiers
        /// </summary>
        /// <param name="documentNo"></param>
        public AcCSD[] GetRecordsByDocumentNo(string documentNo)
        {
            AcCSD[] csdArray = _DbContext.Select<AcCSD>(
                        csm => (csm.DocumentNo == documentNo)
                    ).ToArray();
        
            foreach (var itemCSD in csdArray)
            {
                // A null or empty RecNo marks the row as a modifier; rows that have a RecNo keep
                // whatever IsModifier value was loaded.
                if (string.IsNullOrEmpty(itemCSD.RecNo))
                {
                    itemCSD.IsModifier = "Y";
                }
            }

            return csdArray;
        }

        public int GetLastItemNo(string documentNo)
        {
            // Built with the one-argument constructor, so this helper carries no transaction from
            // this instance.
            AcCSDRepo repo = new AcCSDRepo(_DbContext);
            // Rows numbered 1, 2 and 5 give 5. A document with no rows makes Max throw
            // InvalidOperationException.
            int itemno = repo
                .GetRecordsByDocumentNo(documentNo)
                .Max(d => d.ItemNo);
            return itemno;
        }

    }

}
