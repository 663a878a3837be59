/*
 * Design-time view model for an activity that starts an Orchestrator process, exposing fixed
 * properties plus one dynamic property per argument of the chosen process. InitializeAsync wires
 * the folder and process autocomplete builders, loads the process list for the literal folder
 * path, and builds dynamic properties from stored values; UpdateAsync reloads that list when the
 * folder literal changes and rebuilds the dynamic properties when the process changes. Dynamic
 * properties are mirrored into the activity's "Arguments" dictionary by UpdateArgumentsInActivity.
 * A 403 reply while loading sets a flag that ValidateFolderPath reports as a validation error. The
 * two property dictionaries are read here but not created in this class, so they must exist before
 * InitializeAsync runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using System.Activities.DesignViewModels;
using System.Activities;
using System.Net;
using System.Runtime.ExceptionServices;
using Microsoft.Rest;
using UiPath.Shared.Activities;
using UiPath.Activities.System.Workflow.ViewModels;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using UiPath.Orchestrator.Client.Models;
using System.Activities.ViewModels.Interfaces;
using UiPath.Activities.System.Properties;
using UiPath.Activities.System.Workflow;

namespace UiPath.Core.Activities
{
    internal abstract class BaseOrchestratorProcessViewModel : DesignPropertiesBaseViewModel
    {
        /// <summary>
        /// Shared by both data-source builders created in InitializeAsync.
        /// </summary>
        private readonly IAccessProvider _tokenProvider;
        private FolderPathDynamicDataSourceBuilder _folderPathDynamicDataSourceBuilder;
        /// <summary>
        /// Its _folderPath field is kept equal to _folderPath below so that process lookups target
        /// the current folder.
        /// </summary>
        protected ProcessNameDynamicDataSourceBuilder _processDynamicDataSourceBuilder;

        /// <summary>
        /// Folder path literal the process list was last loaded for; null when FolderPath holds no
        /// string literal.
        /// </summary>
        protected string _folderPath;
        /// <summary>
        /// Null until a load finishes, false after a successful load, true after a 403 reply; other
        /// failures leave it as it was.
        /// </summary>
        protected bool? _shouldThrowValidationError = null;

        /// <summary>
        /// Fixed properties keyed by name; property metadata from the activity is copied only into
        /// entries found here.
        /// </summary>
        protected Dictionary<string, DesignProperty> _staticProperties;
        /// <summary>
        /// Argument properties keyed by argument name, filled either from the activity's stored
        /// Arguments or from the selected process's argument lists.
        /// </summary>
        protected Dictionary<string, DesignProperty> _dynamicProperties;

        public DesignInArgument<string> ProcessName { get; set; }
        public DesignInArgument<string> FolderPath { get; set; }
        public DesignInArgument<bool> ContinueOnError { get; set; }
        public DesignInArgument<TimeSpan> Timeout { get; set; }
        public DesignInArgument<Dictionary<string, object>> ArgumentsVariable { get; set; }

        /// <summary>
        /// Read only when the builders are created in InitializeAsync, so a later change does not
        /// reach them.
        /// </summary>
        internal int? OrchestratorTimeout { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // Created before UpdateViewModelWithActivitityValues because that call can reach
            // UpdateAvailableDynamicProperties, which reads this builder's DataSource.
            _processDynamicDataSourceBuilder = new ProcessNameDynamicDataSourceBuilder(_tokenProvider, Services, _folderPath, OrchestratorTimeout);
            UpdateViewModelWithActivitityValues(activityProperties);
            _folderPathDynamicDataSourceBuilder = new FolderPathDynamicDataSourceBuilder(_tokenProvider, Services, OrchestratorTimeout, true);

            FolderPath.IsPrincipal = true;
            FolderPath.SupportsDynamicDataSourceQuery = true;
            FolderPath.RegisterService<IDynamicDataSourceBuilder>(_folderPathDynamicDataSourceBuilder);
            FolderPath.Widget = new DefaultWidget { Type = "AutoCompleteForExpression", Metadata = new Dictionary<string, string>() };
            FolderPath.Placeholder = UiPath_System_Activities.FolderPathPlaceholder;

            // A non-literal or non-string value leaves folderPath null, so the process list is
            // loaded without a folder.
            FolderPath.TryGetLiteralValue(out object folderPathValue);
            var folderPath = folderPathValue as string;
            _folderPath = folderPath;
            _processDynamicDataSourceBuilder._folderPath = _folderPath;

            ProcessName.IsPrincipal = true;
            ProcessName.SupportsDynamicDataSourceQuery = true;
            ProcessName.RegisterService<IDynamicDataSourceBuilder>(_processDynamicDataSourceBuilder);
            ProcessName.Widget = new DefaultWidget { Type = "AutoCompleteForExpression", Metadata = new Dictionary<string, string>() };

            try
            {
                // Uses the same arguments as the reload in UpdateAsync; any exception other than
                // the two caught below leaves InitializeAsync by throwing.
                ProcessName.DataSource = await _processDynamicDataSourceBuilder.GetDynamicDataSourceAsync(string.Empty, 100, 0);
                _shouldThrowValidationError = false;
            }
            catch (HttpOperationException exception)
            {
                // Only Forbidden sets the flag; other HTTP status codes are ignored and leave
                // ProcessName without a data source.
                if (exception.Response.StatusCode == HttpStatusCode.Forbidden)
                {
                    _shouldThrowValidationError = true;
                }
            }
            catch (OperationCanceledException)
            {
            }

            // Uses the process list just loaded, so with a failed load no properties are added
            // from it and only those built from stored Arguments remain.
            if (ProcessName?.Value != null)
            {
                UpdateAvailableDynamicProperties(ProcessName.Value);
                UpdateArgumentsInActivity();
            }
            // The validator only reads _shouldThrowValidationError, so it reports the state of the
            // most recent load.
            FolderPath.AddAsyncValidator(ValidateFolderPath);
        }
        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            // The base update runs first so that FolderPath below already holds the new value.
            var changed = await base.UpdateAsync(propertyName, value);

            FolderPath.TryGetLiteralValue(out object folderPathValue);
            var folderPath = folderPathValue as string;
            // Example: a change from "A" to "B" reloads, "A" to "A" does not, and while the folder
            // stays null every update of any property reloads.
            bool refreshProcessDataSource = _folderPath != folderPath || _folderPath == null;
            if (refreshProcessDataSource)
            {
                _folderPath = folderPath;
                _processDynamicDataSourceBuilder._folderPath = _folderPath;

                // Other failures are held so that the base update and the process reset still run,
                // then rethrown with ExceptionDispatchInfo to keep the original stack trace.
                Exception exception = null;
                try
                {
                    var dataSource = await _processDynamicDataSourceBuilder.GetDynamicDataSourceAsync(string.Empty, 100, 0);
                    _shouldThrowValidationError = false;
                    ProcessName.DataSource = dataSource;
                }
                catch (HttpOperationException exception2)
                {
                    if (exception2.Response.StatusCode == HttpStatusCode.Forbidden)
                    {
                        _shouldThrowValidationError = true;
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // Applies the same property and value to the base a second time; its result is
                // discarded and the first result is returned.
                await base.UpdateAsync(propertyName, value);

                // The process list now belongs to another folder, so a chosen process is cleared;
                // a reload caused by a null folder on another property keeps it.
                if (string.Equals(propertyName, nameof(FolderPath)))
                {
                    ProcessName.Value = null;
                }

                if (exception != null)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
            }

            // Editing any argument property rewrites the activity's Arguments dictionary with
            // current values.
            if (_dynamicProperties.TryGetValue(propertyName, out var _))
            {
                UpdateArgumentsInActivity();
            }

            if (propertyName == nameof(ProcessName))
            {
                // The new process is read from the changes the base update reported rather than
                // from ProcessName.Value.
                var processValue = changed.Changes.FirstOrDefault(prop => prop.Name == ProcessName.Name)?.Value;
                // All argument properties, with any values entered, are dropped and rebuilt from
                // the new process; with no process the Arguments dictionary becomes empty.
                _dynamicProperties.Clear();
                if (processValue != null)
                {
                    UpdateAvailableDynamicProperties(processValue);
                }
                UpdateArgumentsInActivity();
            }

            return changed;
        }

        /// <summary>
        /// Builds name-to-Argument pairs from the dynamic properties, creating an empty Argument of
        /// the property's type when none is set, and writes them only when they differ from what
        /// the activity holds.
        /// </summary>
        internal virtual void UpdateArgumentsInActivity()
        {
            var newArguments = new Dictionary<string, Argument>();
            foreach (var property in _dynamicProperties)
            {
                var argument = property.Value.Value as Argument;
                if (argument == null)
                {
                    argument = (Argument)Activator.CreateInstance(property.Value.PropertyType);
                }

                newArguments.Add(property.Key, argument);
            }
            // Comparing first avoids replacing an equivalent dictionary already on the activity.
            var existingArguments = ModelItem?.Properties?.Find("Arguments")?.ComputedValue as Dictionary<string, Argument>;
            if (existingArguments != null && ActivityArgumentHelper.IsMatchingArgumentsDictionary(existingArguments, newArguments))
            {
                return;
            }
            var argumentsProperty = ModelItem?.Properties?.Find("Arguments");
            argumentsProperty?.SetValue(newArguments);
        }

        public override ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
        {
            return ValueTask.FromResult(new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(new ObservableCollection<ReadOnlyDesignProperty>(GetProperties())));
        }

        public override ValueTask<IReadOnlyList<ReadOnlyDesignProperty>> GetPropertiesAsync()
        {
            return ValueTask.FromResult(GetProperties());
        }

        /// <summary>
        /// Fixed properties are checked first, so they win on a shared name; an unknown name yields
        /// null.
        /// </summary>
        public override ValueTask<ReadOnlyDesignProperty> GetPropertyByNameAsync(string name)
        {
            if (_staticProperties.TryGetValue(name, out var property))
            {
                return ValueTask.FromResult(Wrap(property));
            }
            if (_dynamicProperties.TryGetValue(name, out var property2))
            {
                return ValueTask.FromResult(Wrap(property2));
            }
            return ValueTask.FromResult<ReadOnlyDesignProperty>(null);
        }

        /// <summary>
        /// Reapplies activity values without reloading the process list, so dynamic properties come
        /// from the list already cached.
        /// </summary>
        public override ValueTask RefreshAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            UpdateViewModelWithActivitityValues(activityProperties);
            return ValueTask.CompletedTask;
        }
        /// <summary>
        /// The value is ignored; only the result of the last process load decides the outcome.
        /// </summary>
        protected ValueTask<ValidationResult> ValidateFolderPath(object value)
        {
            if (_shouldThrowValidationError == true)
            {
                return new ValueTask<ValidationResult>(new ValidationResult(UiPath_System_Activities.MissingPermissionsAccessForbidden, new[] { nameof(FolderPath) }));
            }
            return new ValueTask<ValidationResult>(ValidationResult.Success);
        }

        /// <summary>
        /// Because both dynamic-property paths skip names already present, whichever of the
        /// Arguments and process-name entries is enumerated first decides the property kept for a
        /// shared name.
        /// </summary>
        private void UpdateViewModelWithActivitityValues(IEnumerable<DisplayPropertyValue> activityProperties)
        {
            if (activityProperties == null)
            {
                return;
            }
            foreach (DisplayPropertyValue activityProperty in activityProperties)
            {
                if (_staticProperties.TryGetValue(activityProperty.Name, out var propertyViewModel))
                {
                    propertyViewModel.Value = activityProperty.Value;
                    propertyViewModel.DisplayName = activityProperty.DisplayName;
                    propertyViewModel.Name = activityProperty.Name;
                    propertyViewModel.IsRequired = activityProperty.IsRequired;
                    propertyViewModel.Tooltip = activityProperty.Tooltip;
                    propertyViewModel.Category = activityProperty.Category;
                    propertyViewModel.EditPlaceholder = activityProperty.EditPlaceholder;
                }
                if (activityProperty.Name == "Arguments" && activityProperty.Value != null)
                {
                    GenerateDynamicPropertiesFromArguments(activityProperty.Value as Dictionary<string, Argument>);
                }
                if (activityProperty.Name == ProcessName.Name && activityProperty.Value != null)
                {
                    UpdateAvailableDynamicProperties(activityProperty.Value);
                }
            }
        }

        /// <summary>
        /// The design type wraps the runtime type of each stored Argument, e.g. an
        /// InArgument&lt;string&gt; becomes DesignArgument&lt;InArgument&lt;string&gt;&gt;,
        /// numbered in order right after ProcessName.
        /// </summary>
        protected virtual void GenerateDynamicPropertiesFromArguments(Dictionary<string, Argument> arguments)
        {
            int orderIndex = ProcessName.OrderIndex + 1;

            foreach (var keyvalue in arguments)
            {
                DesignProperty argument = (DesignProperty)Activator.CreateInstance(typeof(DesignArgument<>).MakeGenericType(keyvalue.Value.GetType()));
                argument.Name = keyvalue.Key;
                argument.DisplayName = keyvalue.Key;
                argument.IsVisible = true;
                argument.Value = keyvalue.Value;
                argument.OrderIndex = orderIndex++;
                SetActivityPropertyName(argument);
                // Output arguments go under the Output category and stay out of the principal
                // view; all others are principal.
                if (argument != null && argument.Direction == PropertyDirection.Out)
                {
                    argument.Category = UiPath_System_Activities.Output;
                    argument.IsPrincipal = false;
                }
                else
                {
                    argument.IsPrincipal = true;
                }

                // TryAdd keeps any property already added for that name.
                _dynamicProperties.TryAdd(keyvalue.Key, argument);
            }
        }
        /// <summary>
        /// Fixed properties come first, followed by dynamic ones.
        /// </summary>
        private IReadOnlyList<ReadOnlyDesignProperty> GetProperties()
        {
            return _staticProperties.Values.Select(property => Wrap(property))
                                           .Union(_dynamicProperties.Values.Select(prop => Wrap(prop)))
                                           .ToArray();
        }

        protected virtual void UpdateAvailableDynamicProperties(object process)
        {
            // Finds the process among the entries the builder has loaded; with no data source or
            // no match nothing is added.
            var currentSelection = ((IDataSource)_processDynamicDataSourceBuilder.DataSource)?.CurrentSelection(process)?.FirstOrDefault()?.Value;
            if (currentSelection is ReleaseDto processDetails && processDetails.Arguments != null)
            {

                List<ArgumentDto> inputArguments = new();
                List<ArgumentDto> outputArguments = new();
                List<ArgumentDto> inOutArguments = new();


                // Input and Output hold JSON arrays of argument descriptions; an empty string
                // leaves the list empty.
                if (!string.IsNullOrEmpty(processDetails.Arguments.Input))
                {
                    inputArguments = JsonConvert.DeserializeObject<List<ArgumentDto>>(processDetails.Arguments.Input);
                }
                if (!string.IsNullOrEmpty(processDetails.Arguments.Output))
                {
                    outputArguments = JsonConvert.DeserializeObject<List<ArgumentDto>>(processDetails.Arguments.Output);
                }

                // A name present in both lists becomes an in/out argument. Example: Input [a, b]
                // and Output [b, c] give in [a], out [c], in/out [b].
                inOutArguments.AddRange(inputArguments.Where(inArg => outputArguments.Any(a => a.Name == inArg.Name)));
                foreach (var inOutArg in inOutArguments)
                {
                    inputArguments.Remove(inOutArg);
                    // Output entries are matched by name because they are separate deserialized
                    // objects, while Remove on the input list finds the same instance.
                    outputArguments.RemoveAll(s => inOutArg.Name == s.Name);
                }

                // Each call restarts numbering at ProcessName.OrderIndex + 1, so the three groups
                // share order indices.
                GenerateDynamicProperties(inputArguments, typeof(DesignInArgument<>));
                GenerateDynamicProperties(outputArguments, typeof(DesignOutArgument<>));
                GenerateDynamicProperties(inOutArguments, typeof(DesignInOutArgument<>));
            }
        }

        /// <summary>
        /// Creates one property per argument of the given design type, numbered from just after
        /// ProcessName.
        /// </summary>
        protected virtual void GenerateDynamicProperties(List<ArgumentDto> inOutputArguments, Type genericType)
        {
            int orderIndex = ProcessName.OrderIndex + 1;

            foreach (var inOutputArgument in inOutputArguments)
            {
                // A name already present still uses up an order index, so positions follow the
                // argument list.
                if (_dynamicProperties.ContainsKey(inOutputArgument.Name))
                {
                    orderIndex++;
                    continue;
                }

                // The argument's Type becomes the generic parameter, e.g. DesignInArgument<> with
                // Int32 gives DesignInArgument<Int32>.
                DesignProperty argument = (DesignProperty)Activator.CreateInstance(genericType.MakeGenericType(inOutputArgument.Type));
                argument.Name = inOutputArgument.Name;
                argument.IsVisible = true;
                argument.DisplayName = inOutputArgument.Name;
                argument.IsRequired = inOutputArgument.Required;
                argument.OrderIndex = orderIndex++;
                SetActivityPropertyName(argument);
                if (argument != null && argument.Direction == PropertyDirection.Out)
                {
                    // Uses a literal category name here, while
                    // GenerateDynamicPropertiesFromArguments uses the resource string.
                    argument.Category = "Output";
                    argument.IsPrincipal = false;
                }
                else
                {
                    argument.IsPrincipal = true;
                }

                _dynamicProperties.Add(inOutputArgument.Name, argument);
            }
        }

        /// <summary>
        /// Clears ActivityPropertyName only when the view-model contract reports the
        /// "InitialVersion" feature.
        /// </summary>
        protected static void SetActivityPropertyName(DesignProperty property)
        {
            if (Shared.Contracts.ViewModelsContract.HasFeature("InitialVersion"))
            {
                SetActivityPropertyNameInternal(property);
            }
        }

        protected static void SetActivityPropertyNameInternal(DesignProperty property)
        {
            property.ActivityPropertyName = null;
        }
    }
}
