// Stand-in for ServiceStack.OrmLite's IDbConnection extension API (read, write, expressions, transactions, helpers),
// its POCO-to-table mapping, and the ServiceStack.DataAnnotations AutoIncrement attribute.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ServiceStack.DataAnnotations;
using ServiceStack.Text;

namespace ServiceStack.DataAnnotations
{
    /// <summary>The key is made by the database; Insert leaves it out.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute { }
}

namespace ServiceStack.OrmLite.SqlServer { static class Namespace { } }

namespace ServiceStack.OrmLite.Dapper { static class Namespace { } }

namespace ServiceStack.OrmLite
{
    /// <summary>Table: class name or [Alias]; columns: public properties with a public setter; key: [PrimaryKey] or
    /// [AutoIncrement], else Id, else the first property.</summary>
    class ModelDef
    {
        static readonly ConcurrentDictionary<Type, ModelDef> Defs = new ConcurrentDictionary<Type, ModelDef>();
        public string Table, Quoted;
        public PropertyInfo[] Fields;
        public PropertyInfo Pk;
        public bool AutoIncrement;

        public static ModelDef Of(Type type) => Defs.GetOrAdd(type, t =>
        {
            // Each property's own name is its column in this stub: [Alias] and [Ignore] on
            // properties are not honoured, unlike OrmLite.
            var fields = t.GetProperties().Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0).ToArray();
            var table = t.GetCustomAttribute<AliasAttribute>()?.Name ?? t.Name;
            var pk = fields.FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)) || p.IsDefined(typeof(AutoIncrementAttribute)))
                ?? fields.FirstOrDefault(p => p.Name == "Id") ?? fields[0];
            return new ModelDef { Table = table, Quoted = Q(table), Fields = fields, Pk = pk, AutoIncrement = pk.IsDefined(typeof(AutoIncrementAttribute)) };
        });

        public static string Q(string name) => "`" + name + "`";
        public string Column(string name) => Quoted + "." + Q(name);
        public string AllColumns => string.Join(", ", Fields.Select(f => Column(f.Name)));
    }

    static class OrmLiteSql
    {
        public static IDbCommand Command(IDbConnection db, string sql, IEnumerable<KeyValuePair<string, object>> args)
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            foreach (var a in args ?? Enumerable.Empty<KeyValuePair<string, object>>())
                cmd.Parameters.Add(new SqlParameter("@" + a.Key, a.Value ?? DBNull.Value));
            return cmd;
        }

        public static IEnumerable<KeyValuePair<string, object>> Args(List<object> ps) => ps.Select((v, i) => new KeyValuePair<string, object>("p" + i, v));

        public static IEnumerable<KeyValuePair<string, object>> Args(object anonType) =>
            anonType?.GetType().GetProperties().Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(anonType)));

        public static int Exec(IDbConnection db, string sql, IEnumerable<KeyValuePair<string, object>> args)
        {
            using (var cmd = Command(db, sql, args))
                return cmd.ExecuteNonQuery();
        }

        public static object Scalar(IDbConnection db, string sql, IEnumerable<KeyValuePair<string, object>> args)
        {
            using (var cmd = Command(db, sql, args))
                return cmd.ExecuteScalar();
        }

        /// <summary>Rows as T: a POCO (columns to properties, any case), a single value from the first column, or, for
        /// object/dynamic, an ExpandoObject keyed by column name.</summary>
        public static List<T> Read<T>(IDbConnection db, string sql, IEnumerable<KeyValuePair<string, object>> args)
        {
            var type = typeof(T);
            var list = new List<T>();
            using (var cmd = Command(db, sql, args))
            using (var r = cmd.ExecuteReader())
            {
                var props = Enumerable.Range(0, r.FieldCount)
                    .Select(i => type.GetProperty(r.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase))
                    .Select(p => p?.GetSetMethod() != null ? p : null).ToArray();
                while (r.Read())
                {
                    if (type == typeof(object))
                    {
                        IDictionary<string, object> row = new ExpandoObject();
                        for (var i = 0; i < r.FieldCount; i++)
                            row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                        list.Add((T)row);
                    }
                    else if (type.IsValueType || type == typeof(string))
                        list.Add((T)FromDb(r.GetValue(0), type));
                    else
                    {
                        var row = Activator.CreateInstance(type, true);
                        for (var i = 0; i < props.Length; i++)
                            props[i]?.SetValue(row, FromDb(r.GetValue(i), props[i].PropertyType));
                        list.Add((T)row);
                    }
                }
            }
            return list;
        }

        /// <summary>A database value as the property type: numbers and dates to string, text to char, SqlDateTime, nullable
        /// types, enums from names or numbers, lists and arrays from JSON text.</summary>
        public static object FromDb(object value, Type type)
        {
            if (type == typeof(SqlDateTime))
                return value is DBNull ? SqlDateTime.Null : new SqlDateTime(Convert.ToDateTime(value));
            if (value == null || value is DBNull)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(char))
                return value.ToString().FirstOrDefault();
            if (type.IsEnum)
                return value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
            // Collection columns are read as JSON here, and empty text is read as an empty list;
            // OrmLite's default serializer for complex types is JSV.
            if (typeof(IEnumerable).IsAssignableFrom(type))
                return JsonSerializer.DeserializeFromString(value.ToString() == "" ? "[]" : value.ToString(), type);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static string Set(IEnumerable<KeyValuePair<string, object>> values, List<object> ps) =>
            string.Join(", ", values.Select(v => ModelDef.Q(v.Key) + " = " + SqlTranslator.Param(v.Value, ps)));

        public static int Update(IDbConnection db, ModelDef def, IEnumerable<KeyValuePair<string, object>> values, LambdaExpression where, object pkValue)
        {
            var ps = new List<object>();
            var sql = "UPDATE " + def.Quoted + " SET " + Set(values, ps) + " WHERE "
                + (where != null ? SqlTranslator.Where(where, ps) : def.Column(def.Pk.Name) + " = " + SqlTranslator.Param(pkValue, ps));
            return Exec(db, sql, Args(ps));
        }

        public static IEnumerable<KeyValuePair<string, object>> Values(object obj, IEnumerable<PropertyInfo> fields) =>
            fields.Select(f => new KeyValuePair<string, object>(f.Name, f.GetValue(obj)));
    }

    public static class OrmLiteReadExpressionsApi
    {
        public static SqlExpression<T> From<T>(this IDbConnection dbConn) => new SqlExpression<T>();
    }

    public static class OrmLiteReadApi
    {
        public static List<T> Select<T>(this IDbConnection dbConn) => dbConn.Select(new SqlExpression<T>());
        public static List<T> Select<T>(this IDbConnection dbConn, Expression<Func<T, bool>> predicate) => dbConn.Select(new SqlExpression<T>().Where(predicate));
        public static List<T> Select<T>(this IDbConnection dbConn, SqlExpression<T> expression) => OrmLiteSql.Read<T>(dbConn, expression.ToSelectStatement(), OrmLiteSql.Args(expression.Params));
        public static List<T> Select<T>(this IDbConnection dbConn, ISqlExpression expression) =>
            OrmLiteSql.Read<T>(dbConn, expression.ToSelectStatement(), OrmLiteSql.Args(expression.Params));

        /// <summary>
        /// Every matching row is read and the first is kept; OrmLite's Single limits the query to
        /// one row.
        /// </summary>
        public static T Single<T>(this IDbConnection dbConn, SqlExpression<T> expression) => dbConn.Select(expression).FirstOrDefault();
        public static T Single<T>(this IDbConnection dbConn, Expression<Func<T, bool>> predicate) => dbConn.Select(predicate).FirstOrDefault();
        public static bool Exists<T>(this IDbConnection dbConn, Expression<Func<T, bool>> expression) => dbConn.Count(expression) > 0;

        public static long Count<T>(this IDbConnection dbConn) => dbConn.Count(new SqlExpression<T>());
        public static long Count<T>(this IDbConnection dbConn, Expression<Func<T, bool>> expression) => dbConn.Count(new SqlExpression<T>().Where(expression));
        public static long Count<T>(this IDbConnection dbConn, SqlExpression<T> expression) =>
            Convert.ToInt64(OrmLiteSql.Scalar(dbConn, expression.ToCountStatement(), OrmLiteSql.Args(expression.Params)));

        /// <summary>The first column of each row, converted to T.</summary>
        public static List<T> Column<T>(this IDbConnection dbConn, ISqlExpression query) => OrmLiteSql.Read<T>(dbConn, query.ToSelectStatement(), OrmLiteSql.Args(query.Params));

        /// <summary>Rows where the named column equals the value.</summary>
        public static List<T> Where<T>(this IDbConnection dbConn, string name, object value)
        {
            var def = ModelDef.Of(typeof(T));
            return OrmLiteSql.Read<T>(dbConn, "SELECT " + def.AllColumns + " FROM " + def.Quoted + " WHERE " + def.Column(name) + " = @p0", OrmLiteSql.Args(new List<object> { value }));
        }

        /// <summary>Given SQL with the anonymous object's properties as parameters of the same names.</summary>
        public static List<T> SqlList<T>(this IDbConnection dbConn, string sql, object anonType = null) => OrmLiteSql.Read<T>(dbConn, sql, OrmLiteSql.Args(anonType));
        public static List<T> SqlColumn<T>(this IDbConnection dbConn, string sql, object anonType = null) => OrmLiteSql.Read<T>(dbConn, sql, OrmLiteSql.Args(anonType));
        public static T Scalar<T>(this IDbConnection dbConn, string sql, object anonType = null) => (T)OrmLiteSql.FromDb(OrmLiteSql.Scalar(dbConn, sql, OrmLiteSql.Args(anonType)), typeof(T));
        public static int ExecuteNonQuery(this IDbConnection dbConn, string sql, object anonType = null) => OrmLiteSql.Exec(dbConn, sql, OrmLiteSql.Args(anonType));
    }

    public static class OrmLiteWriteApi
    {
        /// <summary>Inserts every column but an [AutoIncrement] key; selectIdentity gives that key (LAST_INSERT_ID()),
        /// otherwise the rows inserted.</summary>
        public static long Insert<T>(this IDbConnection dbConn, T obj, bool selectIdentity = false)
        {
            var def = ModelDef.Of(typeof(T));
            var fields = def.Fields.Where(f => !(def.AutoIncrement && f == def.Pk)).ToList();
            var ps = fields.Select(f => f.GetValue(obj)).ToList();
            var sql = "INSERT INTO " + def.Quoted + " (" + string.Join(", ", fields.Select(f => ModelDef.Q(f.Name)))
                + ") VALUES (" + string.Join(", ", ps.Select((p, i) => "@p" + i)) + ")";
            return selectIdentity ? Convert.ToInt64(OrmLiteSql.Scalar(dbConn, sql + "; SELECT LAST_INSERT_ID()", OrmLiteSql.Args(ps))) : OrmLiteSql.Exec(dbConn, sql, OrmLiteSql.Args(ps));
        }

        /// <summary>Writes every column of the row with this object's key.</summary>
        public static int Update<T>(this IDbConnection dbConn, T obj)
        {
            var def = ModelDef.Of(typeof(T));
            return OrmLiteSql.Update(dbConn, def, OrmLiteSql.Values(obj, def.Fields.Where(f => f != def.Pk)), null, def.Pk.GetValue(obj));
        }

        /// <summary>UpdateOnly(() => new T { A = a }, where: x => ...): sets only the assigned columns.</summary>
        public static int UpdateOnly<T>(this IDbConnection dbConn, Expression<Func<T>> updateFields, Expression<Func<T, bool>> where = null) =>
            OrmLiteSql.Update(dbConn, ModelDef.Of(typeof(T)), SqlTranslator.Assignments(updateFields), where ?? (x => true), null);

        /// <summary>Sets the columns named by the dictionary's keys.</summary>
        public static int UpdateOnly<T>(this IDbConnection dbConn, Dictionary<string, object> updateFields, Expression<Func<T, bool>> where) =>
            OrmLiteSql.Update(dbConn, ModelDef.Of(typeof(T)), updateFields, where, null);

        /// <summary>Sets the object's values of the columns the selector names (all but the key when none), on the rows the
        /// predicate picks, else on the object's key.</summary>
        public static int UpdateOnlyFields<T>(this IDbConnection dbConn, T obj, Expression<Func<T, object>> onlyFields = null, Expression<Func<T, bool>> where = null)
        {
            var def = ModelDef.Of(typeof(T));
            var names = onlyFields != null ? SqlTranslator.FieldNames(onlyFields) : def.Fields.Where(f => f != def.Pk).Select(f => f.Name).ToList();
            return OrmLiteSql.Update(dbConn, def, OrmLiteSql.Values(obj, names.Select(n => def.Fields.First(f => f.Name == n))), where, def.Pk.GetValue(obj));
        }

        public static int Delete<T>(this IDbConnection dbConn, Expression<Func<T, bool>> where)
        {
            var ps = new List<object>();
            return OrmLiteSql.Exec(dbConn, "DELETE FROM " + ModelDef.Of(typeof(T)).Quoted + " WHERE " + SqlTranslator.Where(where, ps), OrmLiteSql.Args(ps));
        }

        /// <summary>Updates the row with this key, or inserts it (then an [AutoIncrement] key gets its new value);
        /// true when inserted.</summary>
        public static bool Save<T>(this IDbConnection dbConn, T obj, bool references = false) => dbConn.SaveAll(new[] { obj }) > 0;

        /// <summary>Looks up which keys exist first, then updates those rows and inserts the others; gives the rows
        /// inserted.</summary>
        public static int SaveAll<T>(this IDbConnection dbConn, IEnumerable<T> objs)
        {
            // No transaction is opened here; OrmLite's SaveAll wraps its statements in one when
            // none is open.
            var def = ModelDef.Of(typeof(T));
            var rows = objs.ToList();
            var keys = rows.Select(o => def.Pk.GetValue(o)).Where(k => k != null).Distinct().ToList();
            var existing = keys.Count == 0 ? new List<object>() : OrmLiteSql.Read<object>(dbConn, "SELECT " + def.Column(def.Pk.Name) + " FROM " + def.Quoted
                + " WHERE " + def.Column(def.Pk.Name) + " IN (" + string.Join(", ", keys.Select((k, i) => "@p" + i)) + ")", OrmLiteSql.Args(keys))
                .Select(r => OrmLiteSql.FromDb(((IDictionary<string, object>)r).Values.First(), def.Pk.PropertyType)).ToList();
            var inserted = 0;
            foreach (var row in rows)
            {
                if (existing.Contains(def.Pk.GetValue(row)))
                    dbConn.Update(row);
                else if (def.AutoIncrement)
                    def.Pk.SetValue(row, Convert.ChangeType(dbConn.Insert(row, selectIdentity: true), def.Pk.PropertyType), null);
                else
                    dbConn.Insert(row);
                inserted += existing.Contains(def.Pk.GetValue(row)) ? 0 : 1;
            }
            return inserted;
        }
    }

    public static class OrmLiteConnectionExtensions
    {
        /// <summary>Begins a transaction that every later command on this connection runs in.</summary>
        public static IDbTransaction OpenTransaction(this IDbConnection dbConn) => dbConn.BeginTransaction();

        /// <summary>The connection's transaction while it is still open, else null.</summary>
        public static IDbTransaction GetTransaction(this IDbConnection dbConn) =>
            ((OrmLiteConnection)dbConn).Transaction?.Connection != null ? ((OrmLiteConnection)dbConn).Transaction : null;

        public static IDbConnection ToDbConnection(this IDbConnection dbConn) => dbConn is OrmLiteConnection c ? c.Inner : dbConn;
        /// <summary>
        /// This stub returns the transaction unchanged; OrmLite unwraps its own transaction wrapper
        /// to the provider's transaction.
        /// </summary>
        public static IDbTransaction ToDbTransaction(this IDbTransaction dbTrans) => dbTrans;
        public static void SetCommandTimeout(this IDbConnection dbConn, int? commandTimeout) => ((OrmLiteConnection)dbConn).CommandTimeout = commandTimeout;

        /// <summary>A parameter named @name for a command of this connection.</summary>
        public static IDbDataParameter CreateParam(this IDbConnection dbConn, string name, object value = null, Type fieldType = null) =>
            new SqlParameter("@" + name, value ?? DBNull.Value);

        public static int ExecNonQuery(this IDbCommand dbCmd) => dbCmd.ExecuteNonQuery();
    }

    public static class OrmLiteUtils
    {
        /// <summary>Text for a quoted SQL literal: ' doubled, and \ doubled for MariaDB.</summary>
        public static string SqlParam(this string paramValue) => paramValue.Replace("'", "''").Replace("\\", "\\\\");
    }
}
