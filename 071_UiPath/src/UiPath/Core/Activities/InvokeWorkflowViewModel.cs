/*
 * Builds the designer property panel for an activity that runs another workflow file: a fixed set
 * of static properties plus one dynamic property per argument that the chosen workflow declares.
 * On initialization, activity values seed the static properties, and any stored "Arguments"
 * dictionary becomes dynamic properties. The file name's data source is then loaded and, if a file
 * is set, its arguments are fetched through the workflow operations service. Changing the file
 * name regenerates the dynamic properties, and editing any of them rewrites the activity's
 * "Arguments" dictionary through UpdateArgumentsInActivity. Both dictionaries are the shared state
 * behind GetPropertiesAsync, GetBrowsablePropertiesAsync and GetPropertyByNameAsync.
 */
using UiPath.Activities.System.Properties;
using UiPath.Activities.System.Workflow.ViewModels;
using UiPath.Activities.System.Workflow.ViewModels.Properties;
using UiPath.Api;
using UiPath.Shared.Activities;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Locations;
using UiPath.Studio.Activities.Api.Workflow;
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    internal class InvokeWorkflowViewModel : DesignPropertiesViewModel
    {
        /// <summary>
        /// Key looked up in a file-changed notification's payload; RefreshAsync casts its value to
        /// a string array of file names.
        /// </summary>
        private const string ModifiedFiles = "ModifiedFiles";

        private readonly IWorkflowOperationsService _workflowOperationsService;
        private readonly IWorkflowDesignApi _workflowDesignApi;

        /// <summary>
        /// Static properties keyed by name; GetPropertyByNameAsync checks this dictionary before
        /// the dynamic one, so a static name shadows a dynamic property with the same name.
        /// </summary>
        protected Dictionary<string, DesignProperty> _staticProperties;
        /// <summary>
        /// One entry per workflow argument, keyed by argument name; rebuilt when the file changes
        /// and written back to the activity as its "Arguments" dictionary.
        /// </summary>
        protected Dictionary<string, DesignProperty> _dynamicProperties;
        /// <summary>
        /// Registered on WorkflowFileName as its IDynamicDataSourceBuilder, so the file name's data
        /// source comes from this builder.
        /// </summary>
        protected WokflowDynamicDataSourceBuilder _wokflowDynamicDataSourceBuilder;

        public DesignInArgument<string> WorkflowFileName { get; set; }

        public DesignProperty<object> OpenWorkflow { get; set; }

        public DesignInArgument<Dictionary<string, object>> ArgumentsVariable { get; set; }

        public DesignProperty<bool> UnSafe { get; set; }

        public DesignInArgument<LogEntryType> LogEntry { get; set; }
        public DesignInArgument<LogExitType> LogExit { get; set; }
        public DesignInArgument<LogLevel> Level { get; set; }

        /// <summary>
        /// Order matters: stored activity values are applied after the file name's service is
        /// registered, and before the data source is loaded and arguments are fetched. Seeded
        /// dynamic properties can then pass their values on when GenerateDynamicProperties rebuilds
        /// the list.
        /// </summary>
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);

            var orderIndex = 0;

            _wokflowDynamicDataSourceBuilder = new WokflowDynamicDataSourceBuilder(_workflowOperationsService);

            WorkflowFileName.IsPrincipal = true;
            WorkflowFileName.IsRequired = true;
            WorkflowFileName.SupportsDynamicDataSourceQuery = true;
            WorkflowFileName.RegisterService<IDynamicDataSourceBuilder>(_wokflowDynamicDataSourceBuilder);
            WorkflowFileName.Widget = new DefaultWidget { Type = WidgetCatalog.AutoCompleteForExpression };
            // The file name takes index 0; dynamic argument properties are numbered upward from
            // WorkflowFileName.OrderIndex.
            WorkflowFileName.OrderIndex = orderIndex++;

            UpdateViewModelWithActivitityValues(activityProperties);

            // This must run before UpdateDynamicPropertiesAndArguments, because
            // UpdateAvailableDynamicProperties resolves the chosen file through
            // WorkflowFileName.DataSource.CurrentSelection.
            WorkflowFileName.DataSource = await _wokflowDynamicDataSourceBuilder.GetDynamicDataSourceAsync(string.Empty, 100, 0);
           
            OpenWorkflow.Widget = new DefaultWidget { Type = "ActionButton"};
            OpenWorkflow.IsPrincipal = true;
            // short.MaxValue puts the open button after every property numbered by the small
            // counters in this class.
            OpenWorkflow.OrderIndex = short.MaxValue;

            UnSafe.IsPrincipal = false;
            UnSafe.Widget = new DefaultWidget { Type = "Toggle"};
            UnSafe.OrderIndex = orderIndex++;

            LogEntry.OrderIndex = orderIndex++;
            LogExit.OrderIndex = orderIndex++;
            Level.OrderIndex = orderIndex++;

            UnSafe.Category = UiPath_System_Activities.Options;
            LogEntry.Category = UiPath_System_Activities.Log;
            LogExit.Category = UiPath_System_Activities.Log;
            Level.Category = UiPath_System_Activities.Log;

            // With no file chosen, arguments are not fetched, and any dynamic properties seeded
            // from the stored arguments stay as they are.
            if (WorkflowFileName?.Value != null)
            {
                await UpdateDynamicPropertiesAndArguments(WorkflowFileName.Value);
            }
        }

        /// <summary>
        /// The base update runs first, so results already hold the applied change. The three checks
        /// are independent: editing a dynamic argument rewrites the activity's arguments, changing
        /// the file name regenerates them, and OpenWorkflow opens the file.
        /// </summary>
        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            var results = await base.UpdateAsync(propertyName, value);

            if (_dynamicProperties.TryGetValue(propertyName, out var dynamicDesignProperty))
            {
                UpdateArgumentsInActivity();
            }
            if (propertyName == nameof(WorkflowFileName))
            {

                // The new value is read from the change set; if the change set has no entry for
                // the file name, newFileName is null and the dynamic properties are cleared.
                var newFileName = results.Changes.FirstOrDefault(prop => prop.Name == WorkflowFileName.Name)?.Value;
                await UpdateDynamicPropertiesAndArguments(newFileName);

            }

            if (propertyName == nameof(OpenWorkflow))
            {
                //open activity asynchronously
                await OpenWorkflowHandler();
            }

            return results;
        }

        /// <summary>
        /// Names found in neither dictionary fall back to the base lookup.
        /// </summary>
        public override ValueTask<ReadOnlyDesignProperty> GetPropertyByNameAsync(string name)
        {
            if (_staticProperties.TryGetValue(name, out var staticDesignProperty))
            {
                return ValueTask.FromResult(Wrap(staticDesignProperty));
            }

            if (_dynamicProperties.TryGetValue(name, out var dynamicDesignProperty))
            {
                return ValueTask.FromResult(Wrap(dynamicDesignProperty));
            }

            return base.GetPropertyByNameAsync(name);
        }

        /// <summary>
        /// Returns at once; argument refreshes after file edits go through the private RefreshAsync
        /// overload that handles file-change notifications.
        /// </summary>
        public override ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            return ValueTask.CompletedTask;
        }

        public override ValueTask<IReadOnlyList<ReadOnlyDesignProperty>> GetPropertiesAsync()
        {
            var properties = GetProperties();

            return ValueTask.FromResult(properties);
        }

        /// <summary>
        /// The props are copied into a new ObservableCollection, so later changes to the
        /// dictionaries do not appear in the returned collection.
        /// </summary>
        public override ValueTask<System.Collections.ObjectModel.ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
        {
            var props = GetProperties();

            return ValueTask.FromResult(new System.Collections.ObjectModel.ReadOnlyObservableCollection<ReadOnlyDesignProperty>(
                    new(props)));


        }

        /// <summary>
        /// Rebuilds the activity's arguments from the dynamic properties, using a fresh instance of
        /// the PropertyType for each property that has no value. Example: with "a" set and "b"
        /// empty, the result is {a: existing value, b: new instance}.
        /// </summary>
        public void UpdateArgumentsInActivity()
        {

            Dictionary<string, Argument> newArgumentsDictionary = new Dictionary<string, Argument>();

            foreach (var argument in _dynamicProperties)
            {
                Argument argumentValue = (Argument)argument.Value.Value;
                if (argumentValue == null)
                {
                    argumentValue = (Argument)Activator.CreateInstance(argument.Value.PropertyType);
                }
                newArgumentsDictionary.Add(argument.Key, argumentValue);
            }

            // Null if the model item, its "Arguments" property or its value is missing, or if the
            // value is not a Dictionary<string, Argument>.
            Dictionary<string, Argument> elementsArgumentsDictionary = base.ModelItem?.Properties?.Find("Arguments")?.ComputedValue as Dictionary<string, Argument>; ;

            // A matching dictionary skips both the write and the change notification, so an
            // unchanged argument set causes no model update.
            if (elementsArgumentsDictionary != null && elementsArgumentsDictionary.IsMatchingArgumentsDictionary(newArgumentsDictionary))
            {
                return;
            }
            base.ModelItem?.Properties?.Find("Arguments")?.SetValue(newArgumentsDictionary);
            OnPropertyChanged(nameof(UpdateArgumentsInActivity));
        }

        protected override void Dispose(bool disposing)
        {
            if (_workflowDesignApi.HasFeature(UiPathStudioFeatures.WorkflowOperationsV2) && _workflowOperationsService != null)
            {
                RemoveOnWorkflowFileCahangedEvent();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resolves the raw file name to the selected data-source entry's string value. An empty
        /// selection, or any exception including one from the service, leaves no dynamic
        /// properties. A null service leaves them unchanged.
        /// </summary>
        protected virtual async Task UpdateAvailableDynamicProperties(object workflowFileName)
        {
            try
            {
                string lastProperty = WorkflowFileName.DataSource?.CurrentSelection(workflowFileName).FirstOrDefault()?.Value as string;

                if (string.IsNullOrEmpty(lastProperty))
                {
                    _dynamicProperties.Clear();
                }
                else
                {
                    try
                    {
                        if (_workflowOperationsService != null)
                        {
                            var args = await _workflowOperationsService.GetArgumentsAsync(lastProperty);
                            // Argument numbering starts from the file name's index.
                            GenerateDynamicProperties(args, WorkflowFileName.OrderIndex);
                        }
                    }
                    catch (Exception)
                    {
                        _dynamicProperties.Clear();
                    }

                }
            }
            catch (Exception)
            {
                _dynamicProperties.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from the workflow's declared arguments, keeping an old value
        /// only when the name and property type both match. Example: old {x:
        /// In&lt;string&gt;="hi"}, new x In string and y Out int gives x="hi" and y empty; if x
        /// became In&lt;int&gt;, its value is dropped.
        /// </summary>
        protected virtual void GenerateDynamicProperties(IEnumerable<ArgumentInfo> arguments, int index)
        {
            // The snapshot is taken before Clear so that old values can still be read.
            var previousDynamicProperties = new Dictionary<string, DesignProperty>(_dynamicProperties);

            _dynamicProperties.Clear();

            foreach (var argument in arguments)
            {
                // The direction picks the open generic design argument type, which is closed over
                // the argument's type. An unsupported direction throws NotSupportedException,
                // which UpdateAvailableDynamicProperties handles by clearing the dictionary.
                var argumentGenericType = GetArgumentGenericType(argument.Direction).MakeGenericType(argument.Type);

                // index += 1 increments before use, so with index 0 the arguments get 1, 2, 3 in
                // order.
                var argumentProperty = BuildPropertyFromArgument(argument.Name, argumentGenericType, index += 1);
                if (argumentProperty != null)
                {
                    argumentProperty.IsRequired = argument.IsRequired;

                    if (previousDynamicProperties.TryGetValue(argument.Name, out var oldArgument) && oldArgument.PropertyType == argumentProperty.PropertyType)
                    {
                        argumentProperty.Value = oldArgument.Value;
                    }

                    _dynamicProperties.Add(argument.Name, argumentProperty);
                }
            }
        }
        
        /// <summary>
        /// Seeds dynamic properties from the activity's stored arguments as DesignArgument over
        /// each argument's runtime type, keeping the stored Argument as the value. TryAdd keeps any
        /// entry that already has that name.
        /// </summary>
        protected virtual void GenerateDynamicPropertiesFromArguments(Dictionary<string, Argument> arguments)
        {
            // With the file name at index 0, stored arguments get 1, 2, ... in dictionary order.
            var index = WorkflowFileName.OrderIndex + 1;

            foreach (var argument in arguments)
            {
                var argumentGenericType = typeof(DesignArgument<>).MakeGenericType(argument.Value.GetType());

                var argumentProperty = BuildPropertyFromArgument(argument.Key, argumentGenericType, index++);
                if (argumentProperty != null)
                {
                    argumentProperty.Value = argument.Value;
                    _dynamicProperties.TryAdd(argument.Key, argumentProperty);
                }
            }
        }

        /// <summary>
        /// Copies the value and display metadata from each activity property onto the static
        /// property with the same name. The "Arguments" entry also seeds the dynamic properties. A
        /// null input does nothing.
        /// </summary>
        private void UpdateViewModelWithActivitityValues(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            if (activityProperties != null)
            {
                foreach (var modelProperty in activityProperties)
                {

                    if (_staticProperties.TryGetValue(modelProperty.Name, out DesignProperty staticDesignProperty))
                    {
                        staticDesignProperty.Value = modelProperty.Value;
                        staticDesignProperty.IsRequired = modelProperty.IsRequired;
                        staticDesignProperty.DisplayName = modelProperty.DisplayName;
                        staticDesignProperty.Name = modelProperty.Name;
                        staticDesignProperty.Tooltip = modelProperty.Tooltip;
                        staticDesignProperty.Category = modelProperty.Category;
                        staticDesignProperty.EditPlaceholder = modelProperty.EditPlaceholder;
                    }

                    if (modelProperty.Name == "Arguments" && modelProperty.Value != null)
                    {
                        // The cast expects a Dictionary<string, Argument>; any other type throws
                        // InvalidCastException.
                        this.GenerateDynamicPropertiesFromArguments((Dictionary<string, Argument>)modelProperty.Value);
                    }

                }
            }
        }

        /// <summary>
        /// Direction is read from the created property itself, so it follows the generic type. Out
        /// arguments go to the Output category as non-principal, and all others are principal.
        /// </summary>
        private static DesignProperty BuildPropertyFromArgument(string argumentName, Type genericType, int index)
        {
            var property = (DesignProperty)Activator.CreateInstance(genericType);

            if (property == null)
            {
                return null;
            }

            property.Name = argumentName;
            property.IsVisible = true;
            property.DisplayName = argumentName;
            property.OrderIndex = index;


            if (property.Direction == PropertyDirection.Out)
            {
                property.Category = UiPath_System_Activities.Output;
                property.IsPrincipal = false;
            }
            else
            {
                property.IsPrincipal = true;
            }

            return property;
        }

        /// <summary>
        /// Handles file-change notifications by reloading arguments only when the file name is a
        /// literal contained in the modified list. Example: with "Main.xaml",
        /// ["Main.xaml","B.xaml"] triggers a reload and ["B.xaml"] does not; an expression-based
        /// name is never matched.
        /// </summary>
        private async Task RefreshAsync(Dictionary<string, object> keyValues)
        {
            if (keyValues.Count != 0 && keyValues.TryGetValue(ModifiedFiles, out object modifiedFiles) && modifiedFiles != null)
            {
                if (WorkflowFileName.Value?.Expression is Literal<string> literal)
                {
                    if (((string[])modifiedFiles).Contains(literal.Value))
                    {
                        await UpdateDynamicPropertiesAndArguments(WorkflowFileName.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Skips the open when no literal text was obtained or no service is available.
        /// </summary>
        private async Task OpenWorkflowHandler()
        {
            WorkflowFileName.TryGetLiteralValue(out var textValue);
            if (_workflowOperationsService != null && textValue!=null)
            {
                await _workflowOperationsService.TryOpenAsync(textValue.ToString());
            }
        }

        /// <summary>
        /// Static properties come first, then dynamic ones; Union drops items that are equal under
        /// the wrapper's equality.
        /// </summary>
        private IReadOnlyList<ReadOnlyDesignProperty> GetProperties() 
        {
            var staticProps = _staticProperties.Values.Select(property => Wrap(property)).ToList();
            var dynamicProps = _dynamicProperties.Values.Select(property => Wrap(property)).ToList();
            return staticProps.Union(dynamicProps).ToArray();
        }

        /// <summary>
        /// Always ends by syncing the activity's arguments, so a null file clears the dynamic
        /// properties and writes an empty dictionary unless the stored one already matches.
        /// </summary>
        private async Task UpdateDynamicPropertiesAndArguments(object workflow)
        {
            if (workflow != null)
            {
                await UpdateAvailableDynamicProperties(workflow);
            }
            else
            {
                _dynamicProperties.Clear();
            }

            UpdateArgumentsInActivity();
        }

        private static Type GetArgumentGenericType(ArgumentDirection direction) 
        {
            return direction switch
            {
                ArgumentDirection.In => typeof(DesignInArgument<>),
                ArgumentDirection.Out => typeof(DesignOutArgument<>),
                ArgumentDirection.InOut => typeof(DesignInOutArgument<>),
                _ => throw new NotSupportedException(nameof(direction)),
            };
        }
        /// <summary>
        /// Subscribes the private RefreshAsync overload; Dispose removes the same handler through
        /// RemoveOnWorkflowFileCahangedEvent.
        /// </summary>
        private void AddOnWorkflowFileCahangedEvent()
        {
            if (_workflowOperationsService != null)
            {
                _workflowOperationsService.OnWorkflowFileChanged += RefreshAsync;
            }
        }
        private void RemoveOnWorkflowFileCahangedEvent()
        {
            if (_workflowOperationsService != null)
            {
                _workflowOperationsService.OnWorkflowFileChanged -= RefreshAsync;
            }
        }

        private static IWorkflowOperationsService GetWorkflowOperations(IWorkflowDesignApi api)
        {
            return api.WorkflowOperationsService;
        }
    }
}
