/*
 * Drives the designer panel for an activity that invokes another workflow file. It sets up a
 * file-name property with autocomplete, an action button that opens that file, option and log
 * settings, and one design property per argument of the chosen workflow. Initialization configures
 * widgets and ordering and copies activity values into the static properties. It then builds the
 * per-argument (dynamic) properties from the stored argument dictionary and from the workflow's
 * declared arguments. When the file name changes, or a file-change notification names that file,
 * the dynamic properties are rebuilt and written back to the activity's Arguments as a
 * name-to-argument dictionary.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.Expressions;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;
using UiPath.Activities.System.Workflow.ViewModels;
using UiPath.Core.Activities.Storage;
using UiPath.Shared.Activities;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Locations;
using UiPath.Studio.Activities.Api.Workflow;

namespace UiPath.Core.Activities
{
    internal class InvokeWorkflowViewModel : DesignPropertiesBaseViewModel
    {
        /// <summary>
        /// Key looked up in a file-change notification; its value is cast to a string array of
        /// changed file paths.
        /// </summary>
        private const string ModifiedFiles = nameof(ModifiedFiles);
        private readonly IWorkflowOperationsService _workflowOperationsService;
        private readonly IWorkflowDesignApi _workflowDesignApi;
        /// <summary>
        /// Fixed properties keyed by name; activity values are copied into them and name lookups
        /// check them first.
        /// </summary>
        protected Dictionary<string, DesignProperty> _staticProperties;
        /// <summary>
        /// Per-argument properties keyed by argument name; rebuilt when the file changes and
        /// mirrored into the activity's Arguments.
        /// </summary>
        protected Dictionary<string, DesignProperty> _dynamicProperties;
        protected WokflowDynamicDataSourceBuilder _wokflowDynamicDataSourceBuilder;

        public DesignInArgument<string> WorkflowFileName { get; set; }
        public DesignProperty<object> OpenWorkflow { get; set; }
        public DesignInArgument<Dictionary<string, object>> ArgumentsVariable { get; set; }
        public DesignProperty<bool> UnSafe { get; set; }
        public DesignInArgument<LogEntryType> LogEntry { get; set; }
        public DesignInArgument<LogExitType> LogExit { get; set; }
        public DesignInArgument<LogLevel> Level { get; set; }
        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // The builder must exist before it is registered on the file-name property and before
            // the data source query below.
            _wokflowDynamicDataSourceBuilder = new WokflowDynamicDataSourceBuilder(_workflowOperationsService);
            WorkflowFileName.IsPrincipal = true;
            WorkflowFileName.IsRequired = true;
            WorkflowFileName.SupportsDynamicDataSourceQuery = true;
            WorkflowFileName.RegisterService<IDynamicDataSourceBuilder>(_wokflowDynamicDataSourceBuilder);
            WorkflowFileName.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression"
            };
            // Counts up from 0, so the file name gets 0, then UnSafe 1, LogEntry 2, LogExit 3 and
            // Level 4.
            var orderIndex = 0;
            WorkflowFileName.OrderIndex = orderIndex++;
            // DataSource is not yet assigned at this point, so the file-based argument lookup
            // inside returns early unless a data source already exists; dynamic properties then
            // come only from the stored Arguments dictionary.
            await UpdateViewModelWithActivitityValues(activityProperties);
            var workflowFileName = WorkflowFileName;
            // Queries the builder with an empty search text and the argument 100, and uses the
            // result as the autocomplete source.
            var dataSource = await _wokflowDynamicDataSourceBuilder.GetDynamicDataSourceAsync(string.Empty, 100);
            workflowFileName.DataSource = dataSource;

            OpenWorkflow.Widget = new DefaultWidget
            {
                Type = "ActionButton"
            };

            OpenWorkflow.IsPrincipal = true;

            // short.MaxValue sorts the button after every other property, including dynamic ones
            // numbered from the file name's index.
            OpenWorkflow.OrderIndex = short.MaxValue;

            UnSafe.IsPrincipal = false;
            UnSafe.Widget = new DefaultWidget
            {
                Type = "Toggle"
            };
            UnSafe.OrderIndex = orderIndex++;
            LogEntry.OrderIndex = orderIndex++;
            LogExit.OrderIndex = orderIndex++;
            Level.OrderIndex = orderIndex++;

            UnSafe.Category = UiPath_System_Activities.Options;
            LogEntry.Category = UiPath_System_Activities.Log;
            LogExit.Category = UiPath_System_Activities.Log;
            Level.Category = UiPath_System_Activities.Log;

            // Repeats the file lookup now that the data source is set. The rebuild keeps values of
            // stored arguments whose name and type still match, then writes Arguments back.
            if (WorkflowFileName?.Value != null)
            {
                await UpdateDynamicPropertiesAndArguments(WorkflowFileName.Value);
            }
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            // The base applies the change first; the checks below react to the result.
            var result = await base.UpdateAsync(propertyName, value);

            // An edit to any argument property is pushed into the activity's Arguments dictionary.
            if (_dynamicProperties.TryGetValue(propertyName, out var _))
            {
                UpdateArgumentsInActivity();
            }

            if (propertyName == nameof(WorkflowFileName))
            {
                // Uses the value reported in the changes, not the raw input; if no change for the
                // file name is reported this is null, which clears the dynamic properties.
                var updatedValue = result.Changes.FirstOrDefault(prop => prop.Name == WorkflowFileName.Name)?.Value;

                await UpdateDynamicPropertiesAndArguments(updatedValue);
            }

            if (propertyName == nameof(OpenWorkflow))
            {
                // Any update to the button opens the file; the value itself is not used.
                await OpenWorkflowHandler();
            }

            return result;
        }

        public override ValueTask<ReadOnlyDesignProperty> GetPropertyByNameAsync(string name)
        {
            // Static names take precedence over dynamic ones; an unknown name yields null.
            if (_staticProperties.TryGetValue(name, out var prop))
            {
                return ValueTask.FromResult(Wrap(prop));
            }

            if (_dynamicProperties.TryGetValue(name, out var property))
            {
                return ValueTask.FromResult(Wrap(property));
            }

            return ValueTask.FromResult<ReadOnlyDesignProperty>(null);
        }

        public override ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // Refreshing from activity values does nothing; reactions to file changes go through
            // the private overload.
            return ValueTask.CompletedTask;
        }

        public override ValueTask<IReadOnlyList<ReadOnlyDesignProperty>> GetPropertiesAsync()
        {
            return ValueTask.FromResult(GetProperties());
        }

        public override ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
        {
            return ValueTask.FromResult(new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(new ObservableCollection<ReadOnlyDesignProperty>(GetProperties())));
        }
        public void UpdateArgumentsInActivity()
        {
            // Builds a complete name-to-argument map; a property with no value gets a new default
            // instance of its PropertyType.
            var arguments = new Dictionary<string, Argument>();

            foreach (var property in _dynamicProperties)
            {
                var argument = (Argument)property.Value.Value;

                if (argument == null)
                {
                    argument = (Argument)Activator.CreateInstance(property.Value.PropertyType);
                }
                arguments.Add(property.Key, argument);
            }

            var activityArguments = ModelItem?.Properties?.Find(nameof(InvokeWorkflowFile.Arguments))?.ComputedValue as Dictionary<string, Argument>;

            if (activityArguments != null)
            {
                // Skips the write when the activity already holds a matching dictionary, avoiding
                // a model change and notification.
                if (ActivityArgumentHelper.IsMatchingArgumentsDictionary(activityArguments, arguments))
                {
                    return;
                }
            }

            ModelItem?.Properties?.Find(nameof(InvokeWorkflowFile.Arguments))?.SetValue(arguments);
            // Notifies with the method name as the property name.
            OnPropertyChanged(nameof(UpdateArgumentsInActivity));
        }
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes only when the WorkflowOperationsV2 feature is present and the service
            // is non-null.
            if (_workflowDesignApi.HasFeature(nameof(IWorkflowDesignApiFeatures.WorkflowOperationsV2)))
            {
                if (_workflowOperationsService != null)
                {
                    RemoveOnWorkflowFileCahangedEvent();
                }
            }
            base.Dispose(disposing);
        }
        protected virtual async Task UpdateAvailableDynamicProperties(object workflowFileName)
        {
            try
            {
                // Resolves the file through the data source's current selection; a null or empty
                // result returns without touching the dynamic properties.
                var dataSourceValue = WorkflowFileName.DataSource?.CurrentSelection(workflowFileName)?.FirstOrDefault()?.Value;
                var filename = dataSourceValue as string;
                if (filename == null || string.IsNullOrEmpty(filename))
                {
                    return;
                }
                // Any exception from here on is swallowed, so a failed lookup or generation raises
                // no error in the designer.
                var arguments = await _workflowOperationsService.GetArgumentsAsync(filename);
                GenerateDynamicProperties(arguments, WorkflowFileName.OrderIndex);
            }
            catch (Exception)
            {
            }
        }
        protected virtual void GenerateDynamicProperties(IEnumerable<ArgumentInfo> arguments, int index)
        {
            // Copies the old set before clearing so values survive the rebuild. For example, an In
            // string argument "x" keeps its value after a re-read, but becomes empty if it changes
            // to InOut, because the property type then differs.
            var previousProperties = new Dictionary<string, DesignProperty>(_dynamicProperties);
            _dynamicProperties.Clear();

            foreach (var argument in arguments)
            {
                // The direction picks the open design type, closed over the argument's type; for
                // example, In with string gives DesignInArgument<string>.
                var genericType = GetArgumentGenericType(argument.Direction).MakeGenericType(argument.Type);

                // Pre-increment means the first argument gets index + 1; called with the file
                // name's index 0, arguments are numbered 1, 2, and so on.
                var property = BuildPropertyFromArgument(argument.Name, genericType, ++index);
                if (property is not null)
                {
                    property.IsRequired = argument.IsRequired;
                    if (previousProperties.TryGetValue(argument.Name, out var previous) && previous.PropertyType == property.PropertyType)
                    {
                        property.Value = previous.Value;
                    }
                    _dynamicProperties.Add(argument.Name, property);
                }
            }
        }
        protected virtual void GenerateDynamicPropertiesFromArguments(Dictionary<string, Argument> arguments)
        {
            // Numbering starts right after the file name; each property is typed DesignArgument<>
            // of the stored argument's runtime type and takes that argument as its value.
            var index = WorkflowFileName.OrderIndex + 1;

            foreach (var arg in arguments)
            {
                var type = typeof(DesignArgument<>).MakeGenericType(arg.Value.GetType());

                var property = BuildPropertyFromArgument(arg.Key, type, index++);
                if (property is not null)
                {
                    property.Value = arg.Value;
                    // TryAdd keeps an existing entry if the key is already present.
                    _dynamicProperties.TryAdd(arg.Key, property);
                }
            }
        }
        private async Task UpdateViewModelWithActivitityValues(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            if (activityProperties != null)
            {
                foreach (var property in activityProperties)
                {
                    // Only names matching a static property receive the value and metadata;
                    // Arguments and the file name also trigger dynamic rebuilds, in the order the
                    // properties arrive.
                    if (_staticProperties.TryGetValue(property.Name, out var designProperty))
                    {
                        designProperty.Value = property.Value;
                        designProperty.IsRequired = property.IsRequired;
                        designProperty.DisplayName = property.DisplayName;
                        designProperty.Name = property.Name;
                        designProperty.Tooltip = property.Tooltip;
                        designProperty.Category = property.Category;
                        designProperty.EditPlaceholder = property.EditPlaceholder;
                    }

                    if (property.Name == nameof(InvokeWorkflowFile.Arguments) && property.Value != null)
                    {
                        GenerateDynamicPropertiesFromArguments(property.Value as Dictionary<string, Argument>);
                    }

                    if (property.Name == WorkflowFileName.Name && property.Value != null)
                    {
                        await UpdateAvailableDynamicProperties(property.Value);
                    }
                }
            }
        }
        private DesignProperty BuildPropertyFromArgument(string argumentName, Type genericType, int index)
        {
            var instance = (DesignProperty)Activator.CreateInstance(genericType);

            if (instance is null)
            {
                return null;
            }

            instance.Name = argumentName;
            instance.IsVisible = true;
            instance.DisplayName = argumentName;

            instance.OrderIndex = index;

            // Out properties go to the Output category and are not principal; In and InOut
            // properties are principal.
            if (instance.Direction == PropertyDirection.Out)
            {
                instance.Category = UiPath_System_Activities.Output;
                instance.IsPrincipal = false;
            }
            else
            {
                instance.IsPrincipal = true;
            }

            return instance;
        }
        private async Task RefreshAsync(Dictionary<string, object> keyValues)
        {
            // Reacts only when the notification has a non-null ModifiedFiles entry.
            if (keyValues.Count == 0)
            {
                return;
            }

            if (!keyValues.TryGetValue(ModifiedFiles, out var value))
            {
                return;
            }

            if (value == null)
            {
                return;
            }

            // A file name given as anything other than a string literal is ignored.
            if (WorkflowFileName.Value?.Expression is not Literal<string> fileValue)
                return;

            // Needs an exact string match between a listed path and the literal file name.
            if (((string[])value).Contains(fileValue.Value))
            {
                await UpdateDynamicPropertiesAndArguments(WorkflowFileName.Value);
            }
        }
        private async Task OpenWorkflowHandler()
        {
            // Opens only when a literal value is obtained; a null file returns early.
            WorkflowFileName.TryGetLiteralValue(out var file);
            if (file == null)
            {
                return;
            }
            await _workflowOperationsService.TryOpenAsync(file.ToString());
        }
        private IReadOnlyList<ReadOnlyDesignProperty> GetProperties()
        {
            var staticProperties = _staticProperties.Values.Select(property => Wrap(property)).ToList();
            var dynamicProperties = _dynamicProperties.Values.Select(property => Wrap(property)).ToList();
            // Static properties come first; Union drops wrappers that compare equal to earlier
            // ones.
            return staticProperties.Union(dynamicProperties).ToArray();
        }
        private async Task UpdateDynamicPropertiesAndArguments(object workflow)
        {
            // A null workflow clears the dynamic properties; either way the resulting set is
            // written back to the activity.
            if (workflow is not null)
            {
                await UpdateAvailableDynamicProperties(workflow);
            }
            else
            {
                _dynamicProperties.Clear();
            }
            UpdateArgumentsInActivity();
        }
        private Type GetArgumentGenericType(ArgumentDirection direction)
        {
            // Any direction other than In, Out or InOut throws; during
            // UpdateAvailableDynamicProperties that exception is swallowed.
            return direction switch
            {
                ArgumentDirection.In => typeof(DesignInArgument<>),
                ArgumentDirection.Out => typeof(DesignOutArgument<>),
                ArgumentDirection.InOut => typeof(DesignInOutArgument<>),
                _ => throw new NotSupportedException(nameof(direction)),
            };
        }
        private void AddOnWorkflowFileCahangedEvent()
        {
            // Subscribes the private RefreshAsync, the same handler that Dispose removes.
            _workflowOperationsService.OnWorkflowFileChanged += RefreshAsync;
        }
        private void RemoveOnWorkflowFileCahangedEvent()
        {
            _workflowOperationsService.OnWorkflowFileChanged -= RefreshAsync;
        }
        private IWorkflowOperationsService GetWorkflowOperations(IWorkflowDesignApi api)
        {
            return api.WorkflowOperationsService;
        }
    }
}
