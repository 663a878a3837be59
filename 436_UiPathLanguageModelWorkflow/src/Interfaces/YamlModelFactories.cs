namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>Factories that turn one kind of property value into its text model.</summary>
internal interface IYamlModelFactoryContainer : IYamlModelFactory
{
}

internal interface IValueModelFactory : IYamlModelFactory
{
}

internal interface IParamListModelFactory : IYamlModelFactory
{
}

internal interface IObjectModelFactory : IYamlModelFactory
{
}
