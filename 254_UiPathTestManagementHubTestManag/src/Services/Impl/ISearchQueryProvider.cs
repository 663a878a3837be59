/*
 * Declares a list of entity types paired with ObjectType values, and a generic method that builds
 * a predicate expression over class type T from a search term.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public interface ISearchQueryProvider
{
    IList<(Type entity, ObjectType objectType)> SearchableEntities { get; }

    Expression<Func<T, bool>> GetFilterLambda<T>(string searchTerm) where T : class;
}
