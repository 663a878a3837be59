namespace System.Activities.DesignViewModels;

public enum DataSourceEnumOrder
{
    OrderByName,
    OrderById
}

public enum EntityMemberAccess
{
    Public,
    Internal,
    Protected,
    ProtectedInternal,
    Private
}

/// <summary>
/// Controls whether a filter's value and argument may be empty.
/// </summary>
public enum FilterMode
{
    /// <summary>
    /// Both value and argument are mandatory
    /// </summary>
    Argument,

    /// <summary>
    /// ChoiceSet mode, empty value allowed
    /// </summary>
    DataSource,

    /// <summary>
    /// No value mode, both value and argument can be empty
    /// </summary>
    NoValue,

    /// <summary>
    /// ChoiceSet mode, empty value allowed, multiple selection allowed
    /// </summary>
    MultiSelectDataSource
}

/// <summary>
/// When more data is fetched for a list.
/// </summary>
public enum LoadMoreBehavior
{
    Immediately,
    OnUserAction,
    None
}
