/*
 * Design-time view model shared by queue activities that ties an autocomplete queue lookup to
 * QueueName and QueueType and keeps it in step with the literal folder path. InitializeAsync
 * creates one QueueDynamicDataSourceBuilder and registers it with both properties. UpdateAsync
 * re-points that builder and refetches when the folder literal changes. The protected helpers let
 * subclasses resolve the chosen queue's definition from the builder's cached list and rebuild
 * input arguments from a queue's JSON schema.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Activities.System.Orchestrator.Helpers;
using UiPath.Orchestrator.Client.Models;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities.Services;

namespace UiPath.Core.Activities
{
    internal class BaseQueuesViewModel : BaseOrchestratorClientActivityViewModel
    {
        /// <summary>
        /// Created in InitializeAsync and shared by QueueName and QueueType, so both properties and
        /// GetQueueDefinitionByIdAsync read the same folder path and cached QueueDataSource.
        /// </summary>
        protected QueueDynamicDataSourceBuilder _queueDynamicDataSourceBuilder;

        public DesignInArgument<string> QueueType { get; set; }

        public DesignInArgument<string> QueueName { get; set; }

        public override ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue>? activityProperties = null)
        {
            base.InitializeAsync(activityProperties);
            FolderPath.TryGetLiteralValue(out object obj);
            _folderPath = (string)obj;
            _queueDynamicDataSourceBuilder = new QueueDynamicDataSourceBuilder(_tokenProvider, base.Services, _folderPath, true);
            QueueName.SupportsDynamicDataSourceQuery = true;
            QueueName.RegisterService<IDynamicDataSourceBuilder>(_queueDynamicDataSourceBuilder);
            QueueName.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new Dictionary<string, string>()
            };
            QueueType.SupportsDynamicDataSourceQuery = true;
            QueueType.RegisterService<IDynamicDataSourceBuilder>(_queueDynamicDataSourceBuilder);
            QueueType.Widget = new DefaultWidget
            {
                Type = "AutoCompleteForExpression",
                Metadata = new Dictionary<string, string>()
            };
            return ValueTask.CompletedTask;
        }

        public override async ValueTask<UpdateViewModelResult> UpdateAsync(string propertyName, object value)
        {
            UpdateViewModelResult result = await base.UpdateAsync(propertyName, value);
            FolderPath.TryGetLiteralValue(out object obj);
            string folderPath = (string)obj;
            // A changed folder, or a folder that is still null, triggers a refetch; for example,
            // moving from "Shared" to "Finance" refetches once, while a null folder refetches on
            // every update.
            if (_folderPath != folderPath || _folderPath == null)
            {
                _folderPath = folderPath;
                _queueDynamicDataSourceBuilder._folderPath = _folderPath;
                try
                {
                    // One fetched data source is assigned to both properties, and a successful
                    // fetch clears the validation flag.
                    IDataSource dataSource = await _queueDynamicDataSourceBuilder.GetDynamicDataSourceAsync("", 100, 0, default);
                    _shouldThrowValidationError = false;
                    QueueName.DataSource = dataSource;
                    QueueType.DataSource = dataSource;
                }
                catch (Microsoft.Rest.HttpOperationException ex)
                {
                    // Only a Forbidden response sets the validation flag; other HTTP failures
                    // leave the flag and both data sources unchanged, and other exception types
                    // still run the finally block before propagating.
                    if (ex.Response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        _shouldThrowValidationError = true;
                    }
                }
                finally
                {
                    await base.UpdateAsync(propertyName, value);
                    // Editing FolderPath clears both queue values, so a queue picked from the
                    // previous folder's list is not carried over; edits to other properties keep
                    // them.
                    if (string.Equals(propertyName, "FolderPath"))
                    {
                        QueueName.Value = null;
                        QueueType.Value = null;
                    }
                }
            }
            return result;
        }

        public override ValueTask<ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
        {
            // Returns the inherited browsable properties sorted by OrderIndex, which subclasses
            // assign in their InitializeAsync.
            return ValueTask.FromResult(new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(new ObservableCollection<ReadOnlyDesignProperty>(from p in base.BrowsableProperties
                                                                                                                                                  orderby p.OrderIndex
                                                                                                                                                  select p)));
        }

        /// <summary>
        /// Returns a definition only when queueType holds a literal name that matches a Name in the
        /// builder's cached data; an expression, an unmatched name or no fetched data yields null
        /// without a request.
        /// </summary>
        protected async ValueTask<QueueDefinitionDto> GetQueueDefinitionByIdAsync(DesignInArgument<string> queueType)
        {
            queueType.TryGetLiteralValue(out object argumentValue);
            if (argumentValue != null)
            {
                long? num = _queueDynamicDataSourceBuilder?.QueueDataSource?.Data?.FirstOrDefault(q => q.Name.Equals(argumentValue))?.Id;
                if (num.HasValue)
                {
                    return await _queueDynamicDataSourceBuilder.GetQueueDefinitionByIdAsync(num);
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds property.Value from a JSON schema and returns the schema the caller should keep
        /// as current. Blank text returns null without touching the property, and a schema equal to
        /// oldSchema or one with no required fields returns oldSchema unchanged.
        /// </summary>
        protected static JsonSchemaSimplified UpdateDictionaryItemFromSchema(DesignProperty<Dictionary<string, InArgument>> property, string rawNewSchema, JsonSchemaSimplified oldSchema)
        {
            if (rawNewSchema.IsNullOrWhiteSpace())
            {
                return null;
            }
            JsonSchemaSimplified jsonSchemaSimplified = JsonConvert.DeserializeObject<JsonSchemaSimplified>(rawNewSchema);
            if (!ShouldUpdateProperty(jsonSchemaSimplified, oldSchema))
            {
                return oldSchema;
            }
            Dictionary<string, InArgument> dictionary = new Dictionary<string, InArgument>();
            // Only required names that are also described under Properties get an entry, so keys
            // that are not required are dropped; Required ["Id","Note"] with only Id described
            // yields just Id.
            foreach (string item in jsonSchemaSimplified!.Required)
            {
                if (jsonSchemaSimplified.Properties.TryGetValue(item, out var value))
                {
                    Type typeFromJsonSchema = JsonSchemaHelper.GetTypeFromJsonSchema(value?.Type);
                    object defaultValueFromJsonSchema = JsonSchemaHelper.GetDefaultValueFromJsonSchema(jsonSchemaSimplified, item, typeFromJsonSchema);
                    InArgument inArgumentValue = GetInArgumentValue(typeFromJsonSchema, defaultValueFromJsonSchema, property.Value, item);
                    dictionary.Add(item, inArgumentValue);
                }
            }
            property.Value = dictionary;
            return jsonSchemaSimplified;
        }

        /// <summary>
        /// A schema default becomes a literal argument of innerType; without one, the argument
        /// already stored under propertyKey is reused, and a missing key or null dictionary yields
        /// a new empty In argument.
        /// </summary>
        private static InArgument GetInArgumentValue(Type innerType, object value, Dictionary<string, InArgument> oldDictionary, string propertyKey)
        {
            InArgument item = null;
            if (value == null)
            {
                if (!((oldDictionary?.TryGetValue(propertyKey, out item)).GetValueOrDefault(defaultValue: false)))
                {
                    return (InArgument)Argument.Create(innerType, ArgumentDirection.In);
                }
                return item;
            }
            // innerType is known only at run time, so reflection closes the generic
            // CreateLiteralArgument over it before invoking it.
            return (InArgument)typeof(ArgumentFactoryHelper).GetMethod("CreateLiteralArgument").MakeGenericMethod(innerType).Invoke(null, new object[1] { value });
        }

        private static bool ShouldUpdateProperty(JsonSchemaSimplified newJsonSchema, JsonSchemaSimplified oldJsonSchema)
        {
            if (oldJsonSchema == newJsonSchema || (oldJsonSchema != null && newJsonSchema != null && JsonConvert.SerializeObject(oldJsonSchema) == JsonConvert.SerializeObject(newJsonSchema)))
            {
                return false;
            }
            if (newJsonSchema == null)
            {
                return false;
            }
            // A missing or empty Required list counts as no change, so the caller keeps the old
            // schema.
            bool? num = newJsonSchema.Required?.Any();
            bool valueOrDefault = num == true;
            return valueOrDefault;
        }
    }
}
