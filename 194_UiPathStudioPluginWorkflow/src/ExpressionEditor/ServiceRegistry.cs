using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionPrompt.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    /// <summary>
    /// The expression editor's services of the workflow's (second) application domain, where the
    /// designers and their expression boxes live (the workflow domain host calls it; the menu
    /// providers and text box looks that depend on the profile are registered by the host).
    /// </summary>
    public static class ServiceRegistry
    {
        public static void RegisterInSecondDomain(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IExpressionTextBoxUtilsWrapper, ExpressionTextBoxUtilsWrapper>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IInlinePreviewService, InlinePreviewService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IConditionParser, ConditionParserService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IConditionViewModelFactory, ConditionViewModelFactory>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IGenerateExpressionRequestBuilder, GenerateExpressionRequestBuilder>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IGenerateExpressionService, GenerateExpressionService>(RegistrationType.Singleton);
            // One editor (and one cross-domain proxy of it) per expression box: built through their Factory delegates.
            serviceLocator.RegisterType<ExpressionEditorInstance>(RegistrationType.Transient);
            serviceLocator.RegisterType<IExpressionEditorProxy, ExpressionEditorProxy>(RegistrationType.Transient);
        }
    }
}
