// Stand-in for ServiceStack.OrmLite's SqlExpression<T> and its lambda-to-SQL translation: the query builder members
// and lambda shapes the program writes, with every value sent as a parameter (@p0, @p1, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ServiceStack.OrmLite
{
    public interface ISqlExpression
    {
        List<object> Params { get; }
        string ToSelectStatement();
    }

    public class SqlExpression<T> : ISqlExpression
    {
        readonly List<string> joins = new List<string>(), wheres = new List<string>();
        string select, orderBy;
        int? skip, take;

        public List<object> Params { get; } = new List<object>();

        public SqlExpression<T> Where(Expression<Func<T, bool>> predicate) => AddWhere(predicate);
        public SqlExpression<T> Where<Target>(Expression<Func<Target, bool>> predicate) => AddWhere(predicate);
        public SqlExpression<T> And(Expression<Func<T, bool>> predicate) => AddWhere(predicate);

        /// <summary>INNER JOIN Target ON the predicate.</summary>
        public SqlExpression<T> Join<Source, Target>(Expression<Func<Source, Target, bool>> joinExpr)
        {
            joins.Add(" INNER JOIN " + ModelDef.Of(typeof(Target)).Quoted + " ON " + SqlTranslator.Where(joinExpr, Params));
            return this;
        }

        public SqlExpression<T> Skip(int? skip) { this.skip = skip; return this; }
        public SqlExpression<T> Take(int? take) { this.take = take; return this; }
        public SqlExpression<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) { orderBy = SqlTranslator.Fields(keySelector) + " DESC"; return this; }
        public SqlExpression<T> Select<TKey>(Expression<Func<T, TKey>> fields) { select = SqlTranslator.Fields(fields); return this; }
        public SqlExpression<T> SelectDistinct<TKey>(Expression<Func<T, TKey>> fields) { select = "DISTINCT " + SqlTranslator.Fields(fields); return this; }
        public SqlExpression<T> Select<Table1, Table2>(Expression<Func<Table1, Table2, object>> fields) { select = SqlTranslator.Fields(fields); return this; }

        SqlExpression<T> AddWhere(LambdaExpression predicate)
        {
            wheres.Add(SqlTranslator.Where(predicate, Params));
            return this;
        }

        string FromWhere => " FROM " + ModelDef.Of(typeof(T)).Quoted + string.Concat(joins) + (wheres.Count > 0 ? " WHERE " + string.Join(" AND ", wheres) : "");

        internal string ToCountStatement() => "SELECT COUNT(*)" + FromWhere;

        /// <summary>Paging orders by the primary key unless an order is given.</summary>
        public string ToSelectStatement()
        {
            var def = ModelDef.Of(typeof(T));
            var order = orderBy ?? (skip != null || take != null ? def.Column(def.Pk.Name) : null);
            return "SELECT " + (select ?? string.Join(", ", def.Fields.Select(f => def.Column(f.Name)))) + FromWhere
                + (order != null ? " ORDER BY " + order : "")
                + (skip != null || take != null ? " LIMIT " + (take ?? int.MaxValue) + " OFFSET " + (skip ?? 0) : "");
        }
    }

    static class SqlTranslator
    {
        /// <summary>A predicate as SQL; parts that do not read a lambda parameter are worked out here: values become
        /// parameters, conditions become 1=1 or 1=0.</summary>
        public static string Where(LambdaExpression predicate, List<object> ps) => Bool(predicate.Body, ps);

        public static string Param(object value, List<object> ps)
        {
            ps.Add(value);
            return "@p" + (ps.Count - 1);
        }

        /// <summary>Columns of a selector: x => x.A, or x => new { x.A, B = y.C } (aliased by the member names).</summary>
        public static string Fields(LambdaExpression selector)
        {
            var body = StripConvert(selector.Body);
            return body is NewExpression n
                ? string.Join(", ", n.Arguments.Select((a, i) => Sql(a, null) + " AS " + ModelDef.Q(n.Members[i].Name)))
                : Sql(body, null);
        }

        /// <summary>Property names read by a selector: x => x.A, x => new { x.A, B = x.B }.</summary>
        public static List<string> FieldNames(LambdaExpression selector)
        {
            var body = StripConvert(selector.Body);
            return (body is NewExpression n ? n.Arguments : new[] { body } as IEnumerable<Expression>)
                .Select(a => ((MemberExpression)StripConvert(a)).Member.Name).ToList();
        }

        /// <summary>Member names and values of () => new T { A = a, B = b }.</summary>
        public static Dictionary<string, object> Assignments(LambdaExpression init) =>
            ((MemberInitExpression)init.Body).Bindings.Cast<MemberAssignment>().ToDictionary(b => b.Member.Name, b => Eval(b.Expression));

        static string Bool(Expression e, List<object> ps) => ReadsParameter(e) ? Sql(e, ps) : (bool)Eval(e) ? "1=1" : "1=0";

        static string Sql(Expression e, List<object> ps)
        {
            if (!ReadsParameter(e))
                return Param(Eval(e), ps);
            switch (e)
            {
                case BinaryExpression b when b.NodeType == ExpressionType.AndAlso || b.NodeType == ExpressionType.OrElse:
                    return "(" + Bool(b.Left, ps) + (b.NodeType == ExpressionType.AndAlso ? " AND " : " OR ") + Bool(b.Right, ps) + ")";
                case BinaryExpression b when IsNull(b.Left) || IsNull(b.Right):
                    return Sql(IsNull(b.Right) ? b.Left : b.Right, ps) + (b.NodeType == ExpressionType.Equal ? " IS NULL" : " IS NOT NULL");
                case BinaryExpression b:
                    // Any operator missing from Operators, such as + or *, throws
                    // KeyNotFoundException in this stub; OrmLite translates arithmetic into SQL.
                    return Sql(b.Left, ps) + Operators[b.NodeType] + Sql(b.Right, ps);
                case UnaryExpression u when u.NodeType == ExpressionType.Not:
                    return "NOT (" + Bool(u.Operand, ps) + ")";
                case UnaryExpression u when u.NodeType == ExpressionType.Convert:
                    return Sql(u.Operand, ps);
                case MemberExpression m when m.Expression is ParameterExpression p:
                    return ModelDef.Of(p.Type).Column(m.Member.Name);
                case MethodCallExpression c when c.Method.Name == "ToUpper" || c.Method.Name == "ToLower":
                    return c.Method.Name.Substring(2).ToUpperInvariant() + "(" + Sql(c.Object, ps) + ")";
                case MethodCallExpression c when c.Method.Name == "ToString":
                    return "CAST(" + Sql(c.Object, ps) + " AS CHAR)";
                // Only list membership is translated here; OrmLite also turns a string column's
                // Contains into LIKE, which this case does not.
                case MethodCallExpression c when c.Method.Name == "Contains":
                    // list.Contains(x.Col) or Enumerable.Contains(list, x.Col) -> x.Col IN (...)
                    var items = ((IEnumerable)Eval(c.Object ?? c.Arguments[0])).Cast<object>().ToList();
                    return items.Count == 0 ? "1=0" : Sql(c.Arguments.Last(), ps) + " IN (" + string.Join(",", items.Select(i => Param(i, ps))) + ")";
                case MethodCallExpression c when c.Method.Name == "Any" && c.Arguments.Count == 2:
                    // items.Any(i => test(i, x)) -> (test(item1, x) OR test(item2, x) ...)
                    var test = (LambdaExpression)StripConvert(c.Arguments[1]);
                    var tests = ((IEnumerable)Eval(c.Arguments[0])).Cast<object>()
                        .Select(i => Bool(new Replacer(test.Parameters[0], Expression.Constant(i, test.Parameters[0].Type)).Visit(test.Body), ps)).ToList();
                    return tests.Count == 0 ? "1=0" : "(" + string.Join(" OR ", tests) + ")";
            }
            // This stub throws for any expression shape not matched above, where OrmLite's visitor
            // covers many more.
            throw new NotSupportedException("OrmLite stand-in cannot translate " + e);
        }

        static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            [ExpressionType.Equal] = " = ", [ExpressionType.NotEqual] = " <> ", [ExpressionType.LessThan] = " < ",
            [ExpressionType.LessThanOrEqual] = " <= ", [ExpressionType.GreaterThan] = " > ", [ExpressionType.GreaterThanOrEqual] = " >= ",
        };

        static Expression StripConvert(Expression e) =>
            e is UnaryExpression u && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.Quote) ? StripConvert(u.Operand) : e;

        static bool IsNull(Expression e) => !ReadsParameter(e) && Eval(e) == null;

        static bool ReadsParameter(Expression e)
        {
            var finder = new Replacer(null, null);
            finder.Visit(e);
            return finder.Found;
        }

        static object Eval(Expression e)
        {
            switch (e)
            {
                case ConstantExpression c: return c.Value;
                case MemberExpression m when m.Member is FieldInfo f: return f.GetValue(m.Expression == null ? null : Eval(m.Expression));
                case MemberExpression m when m.Member is PropertyInfo p: return p.GetValue(m.Expression == null ? null : Eval(m.Expression));
            }
            return Expression.Lambda(e).Compile().DynamicInvoke();
        }

        /// <summary>Replaces one parameter with a value, and notes whether any parameter is left.</summary>
        class Replacer : ExpressionVisitor
        {
            readonly ParameterExpression from;
            readonly Expression to;
            public bool Found;

            public Replacer(ParameterExpression from, Expression to) { this.from = from; this.to = to; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                if (node == from)
                    return to;
                Found = true;
                return node;
            }
        }
    }
}
