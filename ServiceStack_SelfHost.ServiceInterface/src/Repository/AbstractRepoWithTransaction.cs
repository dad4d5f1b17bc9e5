/*
 * Base for the repositories below: it holds one database connection and at most one transaction.
 * BeginTransaction opens the transaction on that connection and RollbackTransaction undoes it and
 * forgets it.
 */
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public abstract partial class AbstractRepoWithTransaction
    {
        protected System.Data.IDbConnection
            _DbContext;

        protected IDbTransaction _transaction = null;
        public AbstractRepoWithTransaction(IDbConnection db)
        {
            _DbContext = db;
        }

        public IDbTransaction
                BeginTransaction()
        {

            // The cast requires the injected connection to be an OrmLiteConnection, otherwise it
            // throws InvalidCastException.
            _transaction = ((OrmLiteConnection)_DbContext).OpenTransaction().ToDbTransaction();
            return _transaction;
        }
        public void RollbackTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
                _transaction.Dispose();
            }
            // Cleared even when nothing was open, so a second rollback call does nothing.
            _transaction = null;
        }
    }
}
