/*
 * Reads AcCSD lines of one document, flagging lines without a RecNo as modifiers, and finds the
 * highest item number on a document.
 */
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCSDRepo : AbstractRepoWithTransaction
    {
        public AcCSDRepo(IDbConnection db)
                : base(db)
        {
        }

        public AcCSDRepo(IDbConnection db, IDbTransaction transaction) : base(db)
        {
            _transaction = transaction;
        }

        public AcCSD[] GetRecordsByDocumentNo(string documentNo)
        {
            AcCSD[] list = _DbContext.Select<AcCSD>(csm => csm.DocumentNo == documentNo).ToArray();
            foreach (AcCSD cSD in list)
            {
                // IsModifier is set only in memory on the returned objects; lines that have a
                // RecNo keep their loaded value.
                if (string.IsNullOrEmpty(cSD.RecNo))
                    cSD.IsModifier = "Y";
            }
            return list;
        }

        public int GetLastItemNo(string documentNo)
        {
            AcCSDRepo cSDRepo = new AcCSDRepo(_DbContext);
            var acCSD = cSDRepo.GetRecordsByDocumentNo(documentNo);
            // For items numbered 1, 2 and 5 this gives 5; a document with no lines makes Max throw
            // InvalidOperationException.
            int lastItemNo = acCSD.Max(d => d.ItemNo);
            return lastItemNo;
        }
    }
}
