using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Validators;

/// <summary>
/// Validates the project's C# files through the code project's analyzer; the name under which
/// CSharpFileProjectItemValidator is registered.
/// </summary>
public interface ICSharpFileProjectItemValidator : IValidator
{
}
