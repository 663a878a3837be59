using UiPath.Studio.Plugin.Workflow.Contracts.DataVariation.Models;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Testing.DataVariation;

/// <summary>
/// A file of data variations that test cases read their input from.
/// </summary>
public interface IDataVariationSource
{
    string FilePath { get; }
}

/// <summary>
/// What a new data variation source is made from: its file and its kind.
/// </summary>
public class DataVariationModel
{
    public string FilePath { get; set; }

    public DataVariationType DataVariationType { get; set; }
}

/// <summary>
/// The data variation source that a test case is bound to.
/// </summary>
public class DataVariationSource
{
    public string FilePath { get; set; }

    public DataVariationType DataVariationType { get; set; }
}

/// <summary>
/// Hands out the data variation sources of test case documents.
/// </summary>
public interface IDataVariationSourceProvider
{
}
