/*
 * Members the designer window calls through its DataContext to add rows, remove rows and place
 * focus.
 */
namespace UiPath.Studio.Plugin.Workflow.Business.BusinessVariableDesigner
{
    public interface IBusinessVariableDesignerViewModel
    {
        int FocusVariableIndex { get; }

        void RemoveVariable(VariableWrapper variableWrapper);

        void AddVariable();
    }
}
