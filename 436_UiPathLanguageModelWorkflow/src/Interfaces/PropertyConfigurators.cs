namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>Configurators that set one kind of activity property from its text model.</summary>
internal interface IArgumentConfigurator : IPropertyConfigurator
{
}

internal interface IDictionaryConfigurator : IPropertyConfigurator
{
}
