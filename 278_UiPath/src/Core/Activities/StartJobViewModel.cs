/*
 * Design-time view model for starting an Orchestrator job: it orders the fixed properties,
 * defaults the modern folder flag to true and hides timeout and continue-on-error. When a process
 * is selected, the input and output argument JSON of its release becomes editable dynamic
 * properties, and stored argument dictionaries are also turned back into properties.
 * UpdateArgumentsInActivity writes those properties to the activity's Arguments dictionary only
 * when they differ from what is stored. Generated properties are numbered from just after
 * ProcessName.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Activities.System.Workflow.ViewModels;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities
{
    internal class StartJobViewModel : BaseOrchestratorProcessViewModel
    {
        public DesignInArgument<bool> Modernfolder { get; set; }
        public DesignInArgument<StartProcessDtoJobPriority> JobPriority { get; set; }
        public DesignInArgument<bool> ResumeOnSameContext { get; set; }
        public DesignOutArgument<string> Key { get; set; }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            // Indices start at 0 and are set before base initialization runs, giving FolderPath 0,
            // ProcessName 1, JobPriority 2, ResumeOnSameContext 3 and Key 4.
            var index = 0;
            FolderPath.OrderIndex = index++;
            ProcessName.OrderIndex = index++;
            JobPriority.OrderIndex = index++;
            ResumeOnSameContext.OrderIndex = index++;
            Key.OrderIndex = index++;

            // The base task is not awaited here: the lines below run as soon as the call returns,
            // and the caller awaits the same task.
            var initResult = base.InitializeAsync(activityProperties);
            ToggleModernFolderIfNull();
            ResumeOnSameContext.Widget = new DefaultWidget { Type = "NullableBoolean", Metadata = new Dictionary<string, string>() };
            Timeout.IsVisible = false;
            ContinueOnError.IsVisible = false;

            return initResult;
        }

        internal override void UpdateArgumentsInActivity()
        {
            // A null argument on a non-Out property is replaced by a new instance of its property
            // type, for example an empty InArgument<string>; Out properties keep null.
            Dictionary<string, Argument> dictionary = new Dictionary<string, Argument>();
            foreach (KeyValuePair<string, DesignProperty> dynamicProperty in _dynamicProperties)
            {
                Argument argument = (Argument)dynamicProperty.Value.Value;
                if (argument == null)
                {
                    DesignProperty value = dynamicProperty.Value;
                    if ((value == null || value.Direction != PropertyDirection.Out))
                    {
                        argument = (Argument)Activator.CreateInstance(dynamicProperty.Value.PropertyType);
                    }
                }

                dictionary.Add(dynamicProperty.Key, argument);
            }

            Dictionary<string, Argument> existingArgumentsDictionary = base.ModelItem?.Properties?.Find("Arguments")?.ComputedValue as Dictionary<string, Argument>;
            // Skips the write when the stored dictionary already matches, so an unchanged set of
            // arguments does not set the model item again.
            if (existingArgumentsDictionary != null && ActivityArgumentHelper.IsMatchingArgumentsDictionary(existingArgumentsDictionary, dictionary))
            {
                return;
            }

            base.ModelItem.Properties
                .Find("Arguments")?
                .SetValue(dictionary);
        }

        protected override void GenerateDynamicPropertiesFromArguments(Dictionary<string, Argument> arguments)
        {
            // With ProcessName at 1, the first property rebuilt from stored arguments gets 2.
            // TryAdd leaves an entry whose key is already present unchanged.
            int baseOrderIndex = this.ProcessName.OrderIndex + 1;
            foreach (KeyValuePair<string, Argument> argument in arguments)
            {
                DesignProperty property = (DesignProperty)Activator.CreateInstance(typeof(DesignArgument<>).MakeGenericType((argument.Value).GetType()));
                if (property != null && property.Direction != PropertyDirection.Out)
                {
                    property.Name = argument.Key;
                    property.DisplayName = argument.Key;
                    property.IsVisible = true;
                    property.Value = argument.Value;
                    property.OrderIndex = baseOrderIndex++;
                    property.IsPrincipal = true;
                    SetActivityPropertyName(property);

                    _dynamicProperties.TryAdd(argument.Key, property);
                }
            }
        }

        protected override void UpdateAvailableDynamicProperties(object process)
        {
            // Input and Output hold JSON lists of ArgumentDto. Names found in both lists become
            // in/out and are removed from the other two lists. Example: input a, b and output b, c
            // give in property a and in/out property b, while output-only c gets no property. A
            // missing release or argument set changes nothing.
            var selectedRelease = _processDynamicDataSourceBuilder.DataSource?.CurrentSelection(process).FirstOrDefault()?.Value as ReleaseDto;
            if (selectedRelease != null && selectedRelease.Arguments != null)
            {
                var inputArguments = new List<ArgumentDto>();
                var outputArguments = new List<ArgumentDto>();
                var inOutArguments = new List<ArgumentDto>();
                if (!string.IsNullOrEmpty(selectedRelease.Arguments.Input))
                {
                    inputArguments = JsonConvert.DeserializeObject<List<ArgumentDto>>(selectedRelease.Arguments.Input);
                }
                if (!string.IsNullOrEmpty(selectedRelease.Arguments.Output))
                {
                    outputArguments = JsonConvert.DeserializeObject<List<ArgumentDto>>(selectedRelease.Arguments.Output);
                }

                inOutArguments.AddRange(inputArguments.Where(inArg => outputArguments.Any(a => a.Name == inArg.Name)));
                foreach (var inOutArg in inOutArguments)
                {
                    inputArguments.Remove(inOutArg);
                    outputArguments.RemoveAll(s => inOutArg.Name == s.Name);
                }

                GenerateDynamicProperties(inputArguments, typeof(DesignInArgument<>));
                GenerateDynamicProperties(inOutArguments, typeof(DesignInOutArgument<>));
            }
        }

        protected override void GenerateDynamicProperties(List<ArgumentDto> inOutputArguments, Type genericType)
        {
            // Each call restarts numbering at ProcessName plus 1, so the in/out call counts from
            // the same start as the in call. A name already present keeps its property but still
            // uses a slot, so new ones keep their positions: with a present and b new, b gets 3.
            int baseOrderIndex = this.ProcessName.OrderIndex + 1;
            foreach (var arg in inOutputArguments)
            {
                if (_dynamicProperties.ContainsKey(arg.Name))
                {
                    baseOrderIndex++;
                    continue;
                }

                DesignProperty property = (DesignProperty)Activator.CreateInstance(genericType.MakeGenericType(arg.Type));
                if (property != null && property.Direction != PropertyDirection.Out)
                {
                    property.Name = arg.Name;
                    property.IsVisible = true;
                    property.DisplayName = arg.Name;
                    property.IsRequired = arg.Required;
                    property.OrderIndex = baseOrderIndex++;
                    property.IsPrincipal = true;
                    SetActivityPropertyName(property);

                    _dynamicProperties.Add(arg.Name, property);
                }
            }
        }

        private void ToggleModernFolderIfNull()
        {
            // When ModernFolder is unset, it is set to a literal true through the implicit
            // bool-to-InArgument<bool> conversion; an existing value, even false, is kept.
            if (base.ModelItem.Properties.Find("ModernFolder")?.Value == null)
            {
                InArgument<bool> modernfolder = true;
                base.ModelItem.Properties
                    .Find("ModernFolder")?
                    .SetValue(modernfolder);
            }
        }
    }
}
