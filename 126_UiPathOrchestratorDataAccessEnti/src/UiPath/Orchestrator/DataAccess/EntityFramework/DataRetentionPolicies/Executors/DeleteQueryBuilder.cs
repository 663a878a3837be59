/*
 * Collects SQL filter conditions and their SqlParameters for deleting rows of one entity type,
 * with column names taken from property selector expressions. Each public Where/With call wraps
 * its condition in parentheses, adds it to _conditions and adds its parameters to _sqlParameters,
 * then returns the same builder so calls chain. CreateCondition joins all conditions with AND, and
 * CreateParameters returns the parameters those conditions refer to. Both should be read only
 * after every condition has been added.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.Services.DataRetentionPolicies;
using UiPath.Orchestrator.DataAccess.Common.Helpers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.DataRetentionPolicies.Executors
{
    public class DeleteQueryBuilder<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        private readonly List<string> _conditions;
        private readonly List<SqlParameter> _sqlParameters;

        public DeleteQueryBuilder()
        {
            _conditions = new List<string>();
            _sqlParameters = new List<SqlParameter>();
        }

        public DeleteQueryBuilder<TEntity, TPrimaryKey> WhereValueIn<TProp>(Expression<Func<TEntity, TProp>> propertySelector, params TProp[] values)
        {
            string propertyName = ExpressionHelpers.GetPropertyName(propertySelector);
            string inList;
            if (typeof(TProp).IsEnum)
            {
                // Cast<int> unboxes each enum value to its integer value.
                inList = string.Join(",", values.Cast<int>());
            }
            else
            {
                var parameterNames = new List<string>();
                for (int i = 0; i < values.Length; i++)
                {
                    string parameterName = $"@{propertyName}in{i}";
                    parameterNames.Add(parameterName);
                    WithParameter(parameterName, values[i]);
                }
                inList = string.Join(",", parameterNames);
            }

            return WithCondition($"[{propertyName}] IN ({inList})");
        }

        public DeleteQueryBuilder<TEntity, TPrimaryKey> WhereLessThan<TProp>(Expression<Func<TEntity, TProp>> propertySelector, TProp value)
        {
            string propertyName = ExpressionHelpers.GetPropertyName(propertySelector);
            string valueName = $"@{propertyName}param";

            return WithCondition($"[{ExpressionHelpers.GetPropertyName(propertySelector)}] < {valueName}")
                .WithParameter(valueName, value);
        }

        /// <summary>
        /// The cutoff is the current UTC time minus AgeHours, e.g. AgeHours 720 selects rows
        /// stamped more than 30 days ago; under SQL comparison rules, rows with a NULL timestamp do
        /// not match.
        /// </summary>
        public DeleteQueryBuilder<TEntity, TPrimaryKey> WithPolicy(PolicyExecutionSettings policy, Expression<Func<TEntity, int>> tenantSelector, Expression<Func<TEntity, DateTime?>> timestampSelector)
        {
            string tenantProperty = ExpressionHelpers.GetPropertyName(tenantSelector);
            return WhereLessThan(timestampSelector, DateTime.UtcNow.AddHours(-policy.AgeHours))
                .WhereValueInTable(tenantProperty, policy.TenantIds, policy.IsHostPolicy);
        }

        public SqlParameter[] CreateParameters()
        {
            return _sqlParameters.ToArray();
        }

        /// <summary>
        /// Returns an empty string when no condition has been added.
        /// </summary>
        public string CreateCondition()
        {
            return string.Join(" AND ", _conditions);
        }

        private DeleteQueryBuilder<TEntity, TPrimaryKey> WithCondition(string condition)
        {
            _conditions.Add($"({condition})");
            return this;
        }

        /// <summary>
        /// Matches the column against the [Key] column of a table-valued parameter named
        /// @{propertyName}TVP; enum values are converted to int before the parameter is built.
        /// </summary>
        private DeleteQueryBuilder<TEntity, TPrimaryKey> WhereValueInTable<T>(string propertyName, IEnumerable<T> values, bool negation = false)
        {
            string tableValuedParameterName = $"@{propertyName}TVP";

            string notClause = negation ? "NOT " : string.Empty;
            WithCondition($"[{propertyName}] {notClause}IN (SELECT [Key] FROM {tableValuedParameterName})");

            return typeof(T).IsEnum
                ? WithStructuredParameter(tableValuedParameterName, values.Cast<int>())
                : WithStructuredParameter(tableValuedParameterName, values);
        }

        private DeleteQueryBuilder<TEntity, TPrimaryKey> WithParameter<T>(string name, T value)
        {
            _sqlParameters.Add(SqlParametersNullSafe.Create(name, value));

            return this;
        }

        private DeleteQueryBuilder<TEntity, TPrimaryKey> WithStructuredParameter<T>(string name, IEnumerable<T> values)
        {
            _sqlParameters.Add(StructuredParameter.CreateAsSqlParameter(name, values));

            return this;
        }
    }

    /// <summary>
    /// Default typed version for delete query - long PK
    /// </summary>
    /// <typeparam name="TEntity"></typeparam>
    public class DeleteQueryBuilder<TEntity> : DeleteQueryBuilder<TEntity, long> where TEntity : class, IEntity<long>
    {
        public DeleteQueryBuilder() : base()
        {

        }
    }
}
