using UiPath.Project;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.SyntaxLanguage
{
    public static class ServiceRegistry
    {
        /// <summary>The syntax service of the project's expression language: C# for C#, else Visual Basic.</summary>
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, ExpressionLanguage expressionLanguage)
        {
            if (expressionLanguage == ExpressionLanguage.CSharp)
            {
                serviceLocator.RegisterType<ISyntaxLanguageService, CSharpSyntaxService>(RegistrationType.Singleton);
            }
            else
            {
                serviceLocator.RegisterType<ISyntaxLanguageService, VisualBasicSyntaxService>(RegistrationType.Singleton);
            }
        }
    }
}
