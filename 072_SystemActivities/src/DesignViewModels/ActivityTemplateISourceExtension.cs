/*
 * Result records for entity and choice-set lookups, each pairing an optional payload with an error
 * code and message. The true and false operators let an instance be tested directly in an if, or
 * combined with && and ||. An instance counts as true exactly when ErrorCode is 0, whatever the
 * payload holds.
 */
using System.Activities.ViewModels.DataServices;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels;

[ExcludeFromCodeCoverage]
public record GetEntityResult
{
    public EntityDto? Result { get; init; }
    public int ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }

    /// <summary>
    /// A result with ErrorCode 0 and a null Result still tests true, so callers that need the
    /// payload must check it separately.
    /// </summary>
    public static bool operator true(GetEntityResult result) => result.ErrorCode == 0;
    public static bool operator false(GetEntityResult result) => result.ErrorCode != 0;
}

[ExcludeFromCodeCoverage]
public record GetEntitiesResult
{
    public IReadOnlyList<EntityDto>? Entities { get; init; }
    public int ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }

    public static bool operator true(GetEntitiesResult result) => result.ErrorCode == 0;
    public static bool operator false(GetEntitiesResult result) => result.ErrorCode != 0;
}


[ExcludeFromCodeCoverage]
public record GetChoiceSetsResult
{
    public IReadOnlyList<ChoiceSetDto>? ChoiceSets { get; init; }
    public int ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }

    public static bool operator true(GetChoiceSetsResult result) => result.ErrorCode == 0;
    public static bool operator false(GetChoiceSetsResult result) => result.ErrorCode != 0;
}

[ExcludeFromCodeCoverage]
public record GetChoiceSetResult
{
    public ChoiceSetDto? Result { get; init; }
    public int ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }

    public static bool operator true(GetChoiceSetResult result) => result.ErrorCode == 0;
    public static bool operator false(GetChoiceSetResult result) => result.ErrorCode != 0;
}
