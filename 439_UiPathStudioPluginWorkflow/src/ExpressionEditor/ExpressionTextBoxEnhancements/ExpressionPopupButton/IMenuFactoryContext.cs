/*
 * Read-only contract giving an expression editor menu factory its inputs: menu options, the
 * available expression assistants and the top one, workbook options, and the target model property
 * with its inner type and parent item.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
     public interface IMenuFactoryContext
    {
        ExpressionEditorMenuOptions Options { get; }
        
        IEnumerable<ExpressionAssistant> ExpressionAssistants { get; }
        
        ExpressionAssistant TopAssistant { get; }
        
        BusinessWorkbookOptions WorkspaceOptions { get; }

        ModelProperty TargetProperty { get; }

        System.Type TargetPropertyInnerType { get; }

        ModelItem TargetPropertyParent { get; }
    }
}
