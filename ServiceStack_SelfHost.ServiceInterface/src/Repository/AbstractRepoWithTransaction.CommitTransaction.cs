/*
 * Finishes the repository's pending transaction by committing it, disposing it and dropping the
 * reference.
 */
using System.Data;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public abstract partial class AbstractRepoWithTransaction
    {
        /// <summary>
        /// This will commit the current transaction.
        /// </summary>
        public void CommitTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Commit();
                _transaction.Dispose();
            }
            // Reset even when no transaction was held, so a repeated call does nothing.
            _transaction = null;
        }
    }
}
