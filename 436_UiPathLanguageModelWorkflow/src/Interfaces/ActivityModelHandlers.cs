namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>Links of the type-inference chain that the workflow generator builds.</summary>
internal interface ICoreAssignHandler : IActivityModelHandler
{
}

internal interface ISystemAssignHandler : IActivityModelHandler
{
}

internal interface IOpenGenericHandler : IActivityModelHandler
{
}

/// <summary>A link of the deserializer's type-inference chain that reshapes retry scopes.</summary>
internal interface ICoreRetryScopeHandler : IActivityModelHandler
{
}
