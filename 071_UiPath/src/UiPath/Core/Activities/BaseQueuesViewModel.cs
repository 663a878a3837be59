#nullable enable

using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Activities.System.Orchestrator.Helpers;
using UiPath.Activities.System.Properties;
using UiPath.Core;
using UiPath.Orchestrator.Client.Models;
using UiPath.Robot.Activities.Api;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Base view model for queue activities
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class BaseQueuesViewModel : BaseOrchestratorClientActivityViewModel
    {
        protected QueueDynamicDataSourceBuilder? _queueDynamicDataSourceBuilder;

        /// <summary>
        /// Gets or sets the queue type
        /// </summary>
        public DesignInArgument<string> QueueType { get; set; }

        /// <summary>
        /// Gets or sets the queue name
        /// </summary>
        public DesignInArgument<string> QueueName { get; set; }

        #region Properties

        protected override async ValueTask InitializeModelAsync()
        {
            await base.InitializeModelAsync();

            // Only a literal folder path is read here; an expression leaves _folderPath null until
            // the folder rule resolves a value.
            FolderPath.TryGetLiteralValue(out var folderPath);
            _folderPath = (string?)folderPath;

            _queueDynamicDataSourceBuilder = new QueueDynamicDataSourceBuilder(
                _tokenProvider,
                nameof(FolderPath),
                Services,
                _folderPath,
                true);

            // QueueName property setup
            QueueName.SupportsDynamicDataSourceQuery = true;
            QueueName.RegisterService<IDynamicDataSourceBuilder>(_queueDynamicDataSourceBuilder);
            QueueName.Widget = new DefaultWidget { Type = "AutoCompleteForExpression", Metadata = new Dictionary<string, string>() };
            // Folder access is checked asynchronously by the same builder that supplies the queue
            // lists.
            FolderPath.AddAsyncValidator(_queueDynamicDataSourceBuilder!.ValidateFolderPathAccess);

            // QueueType property setup
            QueueType.SupportsDynamicDataSourceQuery = true;
            QueueType.RegisterService<IDynamicDataSourceBuilder>(_queueDynamicDataSourceBuilder);
            QueueType.Widget = new DefaultWidget { Type = "AutoCompleteForExpression", Metadata = new Dictionary<string, string>() };

            // Stays empty outside Studio Web, where the menu actions use the
            // ManageOrchestratorResource handler instead of a URL.
            var orchestratorUrl = string.Empty;

            if (_isStudioWeb)
            {
                orchestratorUrl = await OrchestratorResourceMenuActionHelper.GetOrchestratorResourceUrl(
                    _resourceType,
                    _folderPath,
                    _folderPathDynamicDataSourceBuilder,
                    _isStudioWeb);
            }

            // Each menu action sets either a URL (Studio Web) or a handler (elsewhere), never
            // both.
            QueueName.AddMenuAction(new MenuAction
            {
                DisplayName = UiPath_System_Activities.Orchestrator_Queue_MenuAction_Label,
                IsMain = true,
                Url = _isStudioWeb ? orchestratorUrl : null,
                Handler = _isStudioWeb ? null : ManageOrchestratorResource
            });

            QueueType.AddMenuAction(new MenuAction
            {
                DisplayName = UiPath_System_Activities.Orchestrator_Queue_MenuAction_Label,
                IsMain = true,
                Url = _isStudioWeb ? orchestratorUrl : null,
                Handler = _isStudioWeb ? null : ManageOrchestratorResource
            });
        }

        #endregion

        #region Helper Methods

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            RegisterDependency(FolderPath, nameof(FolderPath.Value), "FolderPath");
        }

        protected override void InitializeRules()
        {
            base.InitializeRules();
            Rule("FolderPath", UpdateFolderPathDependentDataSource);
        }

        private void UpdateFolderPathDependentDataSource()
        {
            FolderPath.Value.TryGetInArgumentValue(out string? newFolderPath);

            // Skips the update only when a known path is unchanged; a null path is always pushed
            // so the builder is reset.
            if (_folderPath == newFolderPath && _folderPath != null)
                return;

            _folderPath = newFolderPath;
            // The builder keeps its own copy of the folder path, so it must be updated here or
            // queue lookups would use the old folder.
            _queueDynamicDataSourceBuilder!._folderPath = _folderPath;
        }

        public override ValueTask<System.Collections.ObjectModel.ReadOnlyObservableCollection<ReadOnlyDesignProperty>> GetBrowsablePropertiesAsync()
        {
            // Returns the browsable properties sorted by OrderIndex so the panel follows the order
            // set in InitializeModel.
            return ValueTask.FromResult(new ReadOnlyObservableCollection<ReadOnlyDesignProperty>(
            new ObservableCollection<ReadOnlyDesignProperty>(
                BrowsableProperties.OrderBy(p => p.OrderIndex))));
        }

        protected async ValueTask<QueueDefinitionDto?> GetQueueDefinitionByIdAsync(DesignInArgument<string?> queueType)
        {
            // A literal null queue has nothing to look up. A non-literal value falls through and
            // is matched as-is against the loaded names.
            if (queueType.TryGetLiteralValue(out object? argumentValue) && argumentValue == null)
            {
                return null;
            }

            // get the id for the queue definition from the queue definitions data source
            var queueId = _queueDynamicDataSourceBuilder?
                .QueueDataSource?
                .Data?
                .FirstOrDefault(a => a.Name.Equals(argumentValue))?
                .Id;

            if (!queueId.HasValue)
            {
                return null;
            }

            return await _queueDynamicDataSourceBuilder!.GetQueueDefinitionByIdAsync(queueId);
        }

        #endregion

        /// <summary>
        /// Update a dictionary property with values updated based on the json schema
        /// </summary>
        /// <param name="property">The property to update</param>
        /// <param name="rawNewSchema">The new json schema</param>
        /// <param name="oldSchema">The old json schema</param>
        /// <returns>The new schema or null if the property was not updated</returns>
        protected static JsonSchemaSimplified? UpdateDictionaryItemFromSchema(DesignProperty<Dictionary<string, InArgument>> property, string? rawNewSchema, JsonSchemaSimplified? oldSchema)
        {
            // A null, empty or whitespace schema leaves the property untouched and returns null,
            // not the old schema.
            if (rawNewSchema.IsNullOrWhiteSpace())
            {
                return null;
            }

            JsonSchemaSimplified? newSchema = JsonConvert.DeserializeObject<JsonSchemaSimplified>(rawNewSchema!);
            // Keeps the existing dictionary when the schema is unchanged or lists no required
            // keys.
            if (!ShouldUpdateProperty(newSchema, oldSchema)) {
                return oldSchema;
            }

            var schemaItems = new Dictionary<string, InArgument>();
            // Only required keys become dictionary entries; a required key missing from Properties
            // is skipped.
            foreach (var requiredKey in newSchema?.Required!)
            {
                if (newSchema!.Properties!.TryGetValue(requiredKey, out JsonSchemaProperty? requiredSchemaProp))
                {
                    var type = JsonSchemaHelper.GetTypeFromJsonSchema(requiredSchemaProp?.Type);
                    var defaultInputValue = JsonSchemaHelper.GetDefaultValueFromJsonSchema(newSchema, requiredKey, type);

                    // If by any chance, the values are unchanged (SchedulerService.NotificationMessage), we would override the selected output variable with a literal value
                    // In order to avoid this, we have to check if the user has selected any output variable and propagate it to the new dictionary
                    var inArgumentWithLiteralValue = GetInArgumentValue(type, defaultInputValue, property.Value, requiredKey);

                    schemaItems.Add(requiredKey, inArgumentWithLiteralValue);
                }
            }
            // Replaces the whole dictionary, so entries whose keys are no longer required are
            // dropped.
            property.Value = schemaItems;
            return newSchema;
        }

        /// <summary>
        /// Returns the corresponding InArgument based on the value of a certain property. 
        /// If the value is null, the existing argument at the position propertyKey in the oldDictionary parameter is reused, or a new empty one is created.
        /// </summary>
        /// <param name="type">The type of the inner type of the inArgument to be returned</param>
        /// <param name="value">The value of the property</param>
        /// <param name="oldDictionary">The old dictionary</param>
        /// <param name="propertyKey">The key of the property</param>
        /// <returns>An InArgument with a certain inner type</returns>
        private static InArgument GetInArgumentValue(Type type, object? value, Dictionary<string, InArgument> oldDictionary, string propertyKey)
        {
            // Without a default, an existing argument for the key is kept, otherwise an empty one
            // is created. With a default, a literal of the schema type is built through reflection
            // on CreateLiteralArgument.
            return value == null ? oldDictionary?.TryGetValue(propertyKey, out InArgument? oldArgument) == true ? oldArgument! : (InArgument)Argument.Create(type, ArgumentDirection.In) :
                (InArgument)typeof(ArgumentFactoryHelper).GetMethod("CreateLiteralArgument")!.MakeGenericMethod(type)!.Invoke(null, new object[] { value })!;
        }

        private static bool ShouldUpdateProperty(JsonSchemaSimplified? newJsonSchema, JsonSchemaSimplified? oldJsonSchema)
        {
            // The comparison uses the != operator as JsonSchemaSimplified defines it; an update
            // also needs at least one required key.
            return oldJsonSchema != newJsonSchema && newJsonSchema?.Required?.Any() == true;
        }
    }
}
