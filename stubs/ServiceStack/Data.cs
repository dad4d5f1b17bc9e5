// Stand-in for ServiceStack.Data's connection factory contract.
using System.Data;

namespace ServiceStack.Data
{
    public interface IDbConnectionFactory
    {
        IDbConnection OpenDbConnection();
        IDbConnection CreateDbConnection();
    }
}
