using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// Full-text search on SQL Server: test cases, requirements and test sets are searched by key and
/// name with CONTAINS, the term taken as one phrase (a trailing * makes it a prefix term).
/// </summary>
public class SqlServerSearchQueryProvider : ISearchQueryProvider
{
    private static readonly string[] SearchedProperties = { "ObjKey", "Name" };

    private static readonly System.Reflection.MethodInfo ContainsMethod = typeof(SqlServerDbFunctionsExtensions)
        .GetMethod(nameof(SqlServerDbFunctionsExtensions.Contains), new[] { typeof(DbFunctions), typeof(object), typeof(string) });

    public IList<(Type entity, ObjectType objectType)> SearchableEntities { get; } = new List<(Type entity, ObjectType objectType)>
    {
        (typeof(TestCaseEntity), ObjectType.TestCase),
        (typeof(RequirementEntity), ObjectType.Requirement),
        (typeof(TestSetEntity), ObjectType.TestSet)
    };

    public Expression<Func<T, bool>> GetFilterLambda<T>(string searchTerm) where T : class
    {
        // read from a closure, so that the term goes to the server as a parameter
        var phrase = $"\"{searchTerm?.Replace("\"", string.Empty)}\"";
        Expression<Func<string>> term = () => phrase;
        var condition = term.Body;
        var entity = Expression.Parameter(typeof(T), "entity");
        var body = SearchedProperties
            .Select(property => (Expression)Expression.Call(ContainsMethod,
                Expression.Constant(EF.Functions),
                Expression.Property(entity, property),
                condition))
            .Aggregate(Expression.OrElse);
        return Expression.Lambda<Func<T, bool>>(body, entity);
    }
}
