using System;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using UiPath.UI.Shared;

namespace UiPath.Studio.Plugin.Workflow.Business.BusinessVariableDesigner
{
    /// <summary>
    /// One row of the variable designer: the variable's model item, whose name the row edits. The row
    /// follows renames made elsewhere until it is disposed.
    /// </summary>
    public sealed class VariableWrapper : NotifyPropertyChangedImpl, IDisposable
    {
        private const string NamePropertyName = "Name";

        public VariableWrapper(ModelItem variableModelItem)
        {
            VariableModelItem = variableModelItem;
            VariableModelItem.PropertyChanged += OnVariableModelItemPropertyChanged;
        }

        public ModelItem VariableModelItem { get; }

        public string Name
        {
            get => VariableModelItem.Properties[NamePropertyName]?.ComputedValue as string;
            set => VariableModelItem.Properties[NamePropertyName]?.SetValue(value);
        }

        public void Dispose()
        {
            VariableModelItem.PropertyChanged -= OnVariableModelItemPropertyChanged;
        }

        private void OnVariableModelItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == NamePropertyName)
            {
                OnPropertyChanged(nameof(Name));
            }
        }
    }
}
