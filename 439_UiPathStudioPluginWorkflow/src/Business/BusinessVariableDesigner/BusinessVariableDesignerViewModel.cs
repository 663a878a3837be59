/*
 * Edits the Variables collection of a root sequence ModelItem directly, wrapping every add and
 * remove in an editing scope and mirroring it in the bound VariableWrapper list. On construction
 * it loads the existing variables except those the workbook service reports as Excel workbooks. It
 * then either focuses the variable passed for editing or adds a new one and focuses that.
 * FocusVariableIndex tells the window which row to focus after each change, and Dispose releases
 * each wrapper.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.UI.Shared;
using ModelItemCollection = System.Activities.Presentation.Model.ModelItemCollection;

namespace UiPath.Studio.Plugin.Workflow.Business.BusinessVariableDesigner
{
    public class BusinessVariableDesignerViewModel : NotifyPropertyChangedImpl, IBusinessVariableDesignerViewModel, IDisposable
    {
        private const string DefaultVariableName = "variable";
        private readonly IWorkbookApplicationService _workbookApplicationService;
        /// <summary>
        /// Looked up on every access rather than cached; when the lookup yields null,
        /// LoadRootVariables returns an empty list.
        /// </summary>
        private ModelItemCollection _collection => RootSequence.Properties["Variables"]?.Collection;
        public ObservableCollection<VariableWrapper> Variables { get; } = new ObservableCollection<VariableWrapper>();

        public ModelItem RootSequence { get; }
        public System.Activities.Presentation.EditingContext RootContext { get;  }
        public int FocusVariableIndex { get; set; }

        public BusinessVariableDesignerViewModel(ModelItem rootSequence, IWorkbookApplicationService workbookApplicationService, ModelItem editVariable = null)
        {
            _workbookApplicationService = workbookApplicationService;

            RootSequence = rootSequence;
            RootContext = rootSequence.Root.GetEditingContext();

            //load existing variables
            Variables.AddRange(LoadRootVariables());

            if (editVariable != null)
            {
                FocusVariableIndex = Variables.FindIndex(v => v.VariableModelItem == editVariable);
            }
            else
            {
                AddVariable();
                FocusVariableIndex = Variables.Count - 1;
            }
        }

        public void RemoveVariable(VariableWrapper variableWrapper)
        {
            using (var editingScope = _collection.BeginEdit())
            {
                // Focus goes to the row before the removed one, located in the model collection;
                // removing the first item gives -1.
                FocusVariableIndex = _collection.ToList().IndexOf(variableWrapper.VariableModelItem) - 1;

                // Remove returning false means the item was not in the collection, so the scope is
                // reverted and the list is left as it was.
                if (!_collection.Remove(variableWrapper.VariableModelItem))
                {
                    editingScope.Revert();
                    return;
                }
                Variables.Remove(variableWrapper);
                // Caps focus at the last row. Removing index 2 of 3 sets focus to 1, and 1 is
                // below the new count of 2, so it stays.
                if (Variables.Count <= FocusVariableIndex) FocusVariableIndex = Variables.Count - 1;

                editingScope.Complete();
            }
        }

        public void AddVariable()
        {
            // The comparison ignores case, so an existing Variable also blocks the default name.
            var uniqueName = Variables.GetUniqueStringIdentifier(v => v.Name, defaultName: DefaultVariableName, comparisonType: StringComparison.OrdinalIgnoreCase);
            var variable = System.Activities.Variable.Create(uniqueName, typeof(string), System.Activities.VariableModifiers.None);
            ModelItem addedItem;
            using (var editingScope = _collection.BeginEdit())
            {
                addedItem = _collection.Add(variable);
                editingScope.Complete();

            }
            // The wrapper holds the ModelItem returned by Add, which is the same object
            // RemoveVariable later looks for in the collection.
            Variables.Add(new VariableWrapper(addedItem));
            FocusVariableIndex = Variables.Count - 1;
        }

        private System.Collections.Generic.IEnumerable<VariableWrapper> LoadRootVariables()
        {
            var collection = _collection;
            return collection?.Where(mi => !_workbookApplicationService.IsExcelWorkbook(mi)).Select(v => new VariableWrapper(v)) ?? Enumerable.Empty<VariableWrapper>();
        }

        public void Dispose()
        {
            foreach (var variable in Variables)
            {
                variable.Dispose();
            }
        }
    }
}
