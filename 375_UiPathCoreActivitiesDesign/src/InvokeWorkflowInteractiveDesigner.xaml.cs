/*
 * Lets the user edit an activity's Arguments dictionary through the standard dynamic argument
 * dialog. Editing opens the dialog on the dictionary as it stands. Defining first reads
 * WorkflowFileName, resolves it to a path and loads that XAML workflow. It then rebuilds Arguments
 * to match the workflow's declared properties before opening the same dialog. Both paths wrap the
 * dialog in an editing scope that is committed on confirmation and reverted on cancel.
 */
using System;
using System.Activities;
using System.Activities.DynamicUpdate;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Activities.XamlIntegration;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for InvokeWorkflowInteractiveDesigner.xaml
    /// </summary>
    public partial class InvokeWorkflowInteractiveDesigner : ActivityDesigner
    {
        /// <summary>
        /// Used to cache workflow path.
        /// </summary>
        string _currentlyLoadedWorkflowPath = null;

        public InvokeWorkflowInteractiveDesigner()
        {
            InitializeComponent();
        }

        private void DefineArgsButton_Click(object sender, RoutedEventArgs e)
        {
            // This must run before the dialog opens so the dialog lists the invoked workflow's
            // current arguments. If it fails, the dialog still opens on the unchanged dictionary.
            InitDynamicArgumentDialog();
            EditArgsButton_Click(sender, e);
        }

        private void EditArgsButton_Click(object sender, RoutedEventArgs e)
        {
            DynamicArgumentDesignerOptions options = new DynamicArgumentDesignerOptions()
            {
                Title = "Invoked workflow's arguments"
            };

            var modelItemDictionary = ModelItem.Properties["Arguments"].Dictionary;
            using (ModelEditingScope modifier = modelItemDictionary.BeginEdit("ChildArgumentEditing"))
            {
                if (DynamicArgumentDialog.ShowDialog(ModelItem, modelItemDictionary, Context, ModelItem.View, options))
                {
                    modifier.Complete();
                }
                else
                {
                    modifier.Revert();
                }
            }
        }

        /// <summary>
        /// Maps a property type to an unbound argument with the same direction and value type. For
        /// example, OutArgument&lt;int&gt; has the generic definition OutArgument&lt;&gt;, whose
        /// base is OutArgument, so it yields an Out argument of int. Any other generic type falls
        /// through to InOut. A non-generic type makes GetGenericTypeDefinition throw, and
        /// InitDynamicArgumentDialog's catch absorbs that.
        /// </summary>
        private Argument CreateBlankArgument(DynamicActivityProperty property)
        {
            Type genericBaseType = property.Type.GetGenericTypeDefinition().BaseType;
            Type argumentType = property.Type.GetGenericArguments()[0];
            if (genericBaseType == typeof(InArgument))
            {
                return Argument.Create(argumentType, ArgumentDirection.In);
            }
            else if (genericBaseType == typeof(OutArgument))
            {
                return Argument.Create(argumentType, ArgumentDirection.Out);
            }
            else
            {
                return Argument.Create(argumentType, ArgumentDirection.InOut);
            }
        }

        //
        // Summary:
        //     Load workflow from disk, create and populate arguments dictionary (if possible).
        private void InitDynamicArgumentDialog()
        {
            // Every exception, such as a missing file or invalid XAML, is caught and dropped
            // silently.
            try
            {
                var workflowFileNameProperty = ModelItem.Properties["WorkflowFileName"];
                if (workflowFileNameProperty == null)
                    return;

                var workflowFileName = new VariableToTextConverter().Convert(workflowFileNameProperty.ComputedValue as InArgument<string>, typeof(string), null, CultureInfo.CurrentCulture) as string;

                if (string.IsNullOrWhiteSpace(workflowFileName))
                    return;

                // A bare name such as Main.xaml is resolved against the current directory; paths
                // with a directory are used as given.
                string workflowFile = GetWorkflowFullPath(workflowFileName);

                // Cache last workflow location.
                _currentlyLoadedWorkflowPath = workflowFile;

                // Load workflow.
                var wf = ActivityXamlServices.Load(workflowFile);
                // Only a DynamicActivity root has declared properties to read; any other root
                // leaves Arguments unchanged.
                if (wf is DynamicActivity dynamicWorkflow)
                {
                    // Create the argument list (name and type) of our child workflow that we want to pass the user our dialog with dropdowns to configure data flow...

                    Dictionary<string, Argument> existingArguments = ModelItem.Properties["Arguments"].ComputedValue as Dictionary<string, Argument>;

                    // Built from scratch, so arguments the workflow no longer declares are
                    // dropped.
                    var dic = new Dictionary<string, Argument>();
                    foreach (DynamicActivityProperty prop in dynamicWorkflow.Properties)
                    {
                        Argument argument;
                        // An argument is kept only when both its name and exact runtime type
                        // match. If a property changes from InArgument<string> to InArgument<int>,
                        // it gets a new blank argument.
                        if (existingArguments.ContainsKey(prop.Name) && existingArguments[prop.Name].GetType() == prop.Type)
                        {
                            argument = existingArguments[prop.Name];
                        }
                        else
                        {
                            argument = CreateBlankArgument(prop);
                        }
                        dic.Add(prop.Name, argument);
                    }
                    // Written last, so an earlier failure leaves the previous Arguments in place.
                    ModelItem.Properties["Arguments"].SetValue(dic);
                }
            }
            catch
            {

            }
        }

        //
        // Summary:
        //     Resolve the full path of a workflow.
        //
        // Parameters:
        //   workflowFile:
        //     The workflow path.
        //
        // Returns:
        //     The full path of the workflow.
        private string GetWorkflowFullPath(string workflowFile)
        {
            // GetDirectoryName gives an empty string only when the path has no directory part.
            // Main.xaml therefore becomes the current directory plus Main.xaml, while
            // sub\Main.xaml comes back unchanged.
            if (Path.GetDirectoryName(workflowFile) == string.Empty)
            {
                workflowFile = Path.Combine(Environment.CurrentDirectory, workflowFile);
            }

            return workflowFile;
        }
    }
}
