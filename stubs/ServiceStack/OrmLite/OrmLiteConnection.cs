// Stand-in for ServiceStack.OrmLite's connection factory, connection and SQL Server dialect providers: the SQL Server
// connection string opens MariaDB through MySqlConnector, and the dialect rewrites, on every command, the SQL Server
// statement forms the program sends that MariaDB cannot parse.
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;
using ServiceStack.Data;
using ServiceStack.Text;

namespace ServiceStack.OrmLite
{
    public interface IOrmLiteDialectProvider
    {
        string ToMariaDb(string sql);
    }

    class SqlServerOrmLiteDialectProvider : IOrmLiteDialectProvider
    {
        internal static readonly SqlServerOrmLiteDialectProvider Instance = new SqlServerOrmLiteDialectProvider();
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        static readonly (Regex, string)[] Rules =
        {
            (new Regex(@"\bISNULL\s*\(", I), "IFNULL("),
            (new Regex(@"^([ \t]*)EXEC(?:UTE)?\s+(?:dbo\.)?(\w+)[ \t]*([^\r\n;]*?)[ \t]*(?=\r?$|;)", I | RegexOptions.Multiline), "${1}CALL ${2}(${3})"),
            (new Regex(@"\bIF\s+EXISTS\s*\((.*)\)\s*SELECT\s+1\s+ELSE\s+SELECT\s+0\b", I | RegexOptions.Singleline), "SELECT EXISTS(${1})"),
            (new Regex(@"\bBEGIN\s+TRAN(?:SACTION)?\b", I), "START TRANSACTION;"),
            (new Regex(@"\bCOMMIT\s+TRAN(?:SACTION)?\b", I), ";COMMIT"),
            (new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s+(.*?)[\s;]*$", I | RegexOptions.Singleline), "SELECT ${2} LIMIT ${1}"),
        };

        /// <summary>ISNULL(a,b) -> IFNULL(a,b); EXEC [dbo.]proc args -> CALL proc(args); IF EXISTS(q) SELECT 1 ELSE SELECT 0
        /// -> SELECT EXISTS(q); BEGIN TRAN / COMMIT TRAN -> START TRANSACTION; / ;COMMIT; SELECT TOP n q -> SELECT q LIMIT n.</summary>
        public string ToMariaDb(string sql)
        {
            foreach (var (rule, to) in Rules)
                sql = rule.Replace(sql, to);
            return sql;
        }
    }

    public static class SqlServerDialect { public static IOrmLiteDialectProvider Provider => SqlServerOrmLiteDialectProvider.Instance; }
    public static class SqlServer2008Dialect { public static IOrmLiteDialectProvider Provider => SqlServerOrmLiteDialectProvider.Instance; }
    public static class SqlServer2012Dialect { public static IOrmLiteDialectProvider Provider => SqlServerOrmLiteDialectProvider.Instance; }
    public static class SqlServer2014Dialect { public static IOrmLiteDialectProvider Provider => SqlServerOrmLiteDialectProvider.Instance; }
    public static class SqlServer2016Dialect { public static IOrmLiteDialectProvider Provider => SqlServerOrmLiteDialectProvider.Instance; }
    public static class SqlServer2017Dialect { public static IOrmLiteDialectProvider Provider => SqlServerOrmLiteDialectProvider.Instance; }

    public class OrmLiteConnectionFactory : IDbConnectionFactory
    {
        readonly string connectionString, mariaDbConnectionString;
        readonly IOrmLiteDialectProvider dialect;

        /// <summary>Reads Data Source (host, or host,port), Initial Catalog, User ID and Password.</summary>
        public OrmLiteConnectionFactory(string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            this.connectionString = connectionString;
            dialect = dialectProvider;
            var sql = new SqlConnectionStringBuilder(connectionString);
            var host = sql.DataSource.Split(',');
            var my = new MySqlConnectionStringBuilder
            {
                Server = host[0], Database = sql.InitialCatalog, UserID = sql.UserID, Password = sql.Password,
                AllowUserVariables = true, IgnoreCommandTransaction = true, ConvertZeroDateTime = true, GuidFormat = MySqlGuidFormat.None,
            };
            if (host.Length > 1)
                my.Port = uint.Parse(host[1]);
            mariaDbConnectionString = my.ConnectionString;
        }

        public IDbConnection CreateDbConnection() => new OrmLiteConnection(new MySqlConnection(mariaDbConnectionString), connectionString, dialect);

        public IDbConnection OpenDbConnection()
        {
            var db = CreateDbConnection();
            db.Open();
            return db;
        }
    }

    public static class OrmLiteConnectionFactoryExtensions
    {
        public static IDbConnection Open(this IDbConnectionFactory connectionFactory) => connectionFactory.OpenDbConnection();
    }

    /// <summary>A MariaDB connection that keeps the SQL Server connection string, the dialect, the command timeout and the
    /// transaction. Every command runs in the connection's open transaction (IgnoreCommandTransaction).</summary>
    public class OrmLiteConnection : IDbConnection
    {
        internal readonly MySqlConnection Inner;
        internal readonly IOrmLiteDialectProvider Dialect;
        internal MySqlTransaction Transaction;
        internal int? CommandTimeout;

        internal OrmLiteConnection(MySqlConnection inner, string connectionString, IOrmLiteDialectProvider dialect)
        {
            Inner = inner;
            ConnectionString = connectionString;
            Dialect = dialect;
        }

        public string ConnectionString { get; set; }
        public int ConnectionTimeout => Inner.ConnectionTimeout;
        public string Database => Inner.Database;
        public ConnectionState State => Inner.State;
        public IDbTransaction BeginTransaction() => Transaction = Inner.BeginTransaction();
        public IDbTransaction BeginTransaction(IsolationLevel il) => Transaction = Inner.BeginTransaction(il);
        public void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public void Close() => Inner.Close();
        public IDbCommand CreateCommand() => new OrmLiteCommand { Connection = this, CommandTimeout = CommandTimeout ?? 30 };
        public void Open() => Inner.Open();
        public void Dispose() => Inner.Dispose();
    }

    /// <summary>Takes SqlParameter objects and hands the command to MySqlConnector when it runs: text through the dialect,
    /// a stored procedure by its name without "dbo.", each parameter by name with its value made MariaDB-ready.</summary>
    class OrmLiteCommand : IDbCommand
    {
        readonly SqlParameterCollection parameters = new SqlCommand().Parameters;

        public string CommandText { get; set; }
        public int CommandTimeout { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public IDbConnection Connection { get; set; }
        public IDataParameterCollection Parameters => parameters;
        public IDbTransaction Transaction { get; set; }
        public UpdateRowSource UpdatedRowSource { get; set; }
        public IDbDataParameter CreateParameter() => new SqlParameter();
        public void Cancel() { }
        public void Prepare() { }
        public void Dispose() { }

        public int ExecuteNonQuery() { using (var cmd = ToMySql()) return cmd.ExecuteNonQuery(); }
        public object ExecuteScalar() { using (var cmd = ToMySql()) return cmd.ExecuteScalar(); }
        public IDataReader ExecuteReader() => ToMySql().ExecuteReader();
        public IDataReader ExecuteReader(CommandBehavior behavior) => ToMySql().ExecuteReader(behavior);

        MySqlCommand ToMySql()
        {
            var db = (OrmLiteConnection)Connection;
            var sql = CommandType == CommandType.StoredProcedure ? Regex.Replace(CommandText.Trim(), @"^(\[?dbo\]?\.)", "", RegexOptions.IgnoreCase)
                : db.Dialect.ToMariaDb(CommandText);
            var cmd = new MySqlCommand(sql, db.Inner) { CommandType = CommandType, CommandTimeout = CommandTimeout };
            foreach (SqlParameter p in parameters)
                cmd.Parameters.Add(new MySqlParameter(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, ToDb(p.Value)));
            return cmd;
        }

        /// <summary>A value as MariaDB takes it: null -> DBNull, SqlDateTime -> DateTime, char and enum -> text,
        /// a DataTable (table-valued parameter) -> JSON array of row objects, a list or array -> JSON array.</summary>
        internal static object ToDb(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case SqlDateTime d: return d.IsNull ? DBNull.Value : (object)d.Value;
                case char c: return c == '\0' ? DBNull.Value : (object)c.ToString();
                case Enum e: return e.ToString();
                case DataTable t: return ToJson(t);
                case IEnumerable list when !(value is string) && !(value is byte[]): return JsonSerializer.SerializeToString(list, list.GetType());
                default: return value;
            }
        }

        /// <summary>[{"Column":value,...},...]: text and dates as JSON strings (dates yyyy-MM-dd HH:mm:ss.fff), bool as 1/0,
        /// numbers as JSON numbers, DBNull as null.</summary>
        static string ToJson(DataTable table)
        {
            var json = new StringBuilder("[");
            foreach (DataRow row in table.Rows)
            {
                json.Append(json.Length > 1 ? ",{" : "{");
                foreach (DataColumn col in table.Columns)
                {
                    var v = ToDb(row[col]);
                    json.Append(col.Ordinal > 0 ? "," : "").Append(JsonSerializer.SerializeToString(col.ColumnName)).Append(':').Append(
                        v is DBNull ? "null" : v is bool b ? (b ? "1" : "0") : v is string s ? JsonSerializer.SerializeToString(s)
                        : v is DateTime dt ? "\"" + dt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "\""
                        : Convert.ToString(v, CultureInfo.InvariantCulture));
                }
                json.Append('}');
            }
            return json.Append(']').ToString();
        }
    }
}
