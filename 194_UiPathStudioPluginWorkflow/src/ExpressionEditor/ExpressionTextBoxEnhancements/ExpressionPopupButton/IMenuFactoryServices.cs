/*
 * Gathers the services that expression menu factories use behind one interface, so a factory
 * receives one object instead of each service separately. They cover file access, commands,
 * windows and message boxes, dispatching, expression tokenizing, parsing and expansion, workbook
 * and activity binding, icons and external tool sessions.
 */
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.CalculationComposer;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IMenuFactoryServices
    {
        IBusinessExtensionsService BusinessExtensionsService { get; }

        ICommandFactory CommandFactory { get; }

        IExpressionService ExpressionService { get; }

        IExpressionTokenizer ExpressionTokenizer { get; }

        IFileSystem FileSystem { get; }

        IResourceIconsService IconsService { get; }

        ISimpleMessageBoxService MessageBoxService { get; }

        IExpressionPopupButtonOptions PopupOptionsProvider { get; }

        IWindowFactory WindowFactory { get; }

        IWorkbookApplicationService WorkbookService { get; }

        IActivityBindingService ActivityBindingService { get; }

        /// <summary>
        /// This and the next member are the only concrete types here; every other member is an
        /// interface.
        /// </summary>
        TextComposerExpressionParser TextComposerExpressionParser { get; }

        /// <summary>
        /// The property name differs from its type: it returns a
        /// CalculationComposerExpressionParser.
        /// </summary>
        CalculationComposerExpressionParser NumericFormulaExpressionParser { get; }

        IExternalToolLifecycleManager ExternalToolLifecycleManager { get; }

        IDispatcherService DispatcherService { get; }

        IDesignTimeExpressionExpanderService ExpanderService { get; }
    }
}
