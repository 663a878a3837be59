namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A template registered with the template service.
    /// </summary>
    public interface ITemplate
    {
    }

    /// <summary>
    /// A template that a new project is created from.
    /// </summary>
    public interface IProjectTemplate : ITemplate
    {
    }

    /// <summary>
    /// Provides the templates of one template type.
    /// </summary>
    public interface ITemplateProvider<TemplateType> where TemplateType : ITemplate
    {
    }

    /// <summary>
    /// A source of templates of one template type.
    /// </summary>
    public interface ITemplateSource<TTemplate> where TTemplate : ITemplate
    {
    }

    /// <summary>
    /// A project opened in the studio.
    /// </summary>
    public interface IProject
    {
        /// <summary>
        /// The folder that holds the project file.
        /// </summary>
        string Directory { get; }
    }
}
