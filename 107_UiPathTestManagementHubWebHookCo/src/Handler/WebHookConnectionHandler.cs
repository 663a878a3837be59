/*
 * Turns connector lifecycle events into webhook connection records, and ignores any event whose
 * Type is not exactly "WebHook". On creation it builds a command from the webhook connector's
 * default configuration. AutoMapper then copies the event's fields onto that same object, so every
 * member the event map covers replaces its default. The finished command goes to the connection
 * service. On deletion only the event's Id is passed to the service.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Domain;
using UiPath.TestManagementHub.WebHook.Connector.Services;

namespace UiPath.TestManagementHub.WebHook.Connector.Handler
{
    public class WebHookConnectionHandler : IConnectorEventHandler<ConnectorCreated>,
        IConnectorEventHandler<ConnectorDeleted>
    {
        private readonly IMapper _mapper;
        private readonly IWebHookConnectionService _connectionService;

        public WebHookConnectionHandler(IMapper mapper,IWebHookConnectionService connectionService)
        {
            _mapper = mapper;
            _connectionService = connectionService;
        }

        public async Task Handle(ConnectorCreated message)
        {
            // The string comparison is ordinal and case-sensitive, so a type such as "webhook" is
            // skipped silently.
            if (message.Type != "WebHook")
                return;

            // Defaults must be built first because Map writes into this existing instance;
            // reversing the steps would let the defaults overwrite the event's values.
            var createConnection = MapDefaultConfiguration();
            _mapper.Map(message, createConnection);
            await _connectionService.CreateAsync(createConnection);
        }
        
        public async Task Handle(ConnectorDeleted message)
        {
            if (message.Type != "WebHook")
                return;
            
            await _connectionService.DeleteAsync(message.Id);
        }

        /// <summary>
        /// Starts with Defect as the event type and fills the other fields from the connector's
        /// default items, matched by key; keys it does not know are ignored. Enum.Parse throws if a
        /// default string names no member of its enum.
        /// </summary>
        private CreateWebHookConnection MapDefaultConfiguration()
        {
            var configuration = new CreateWebHookConnection
            {
                EventTypes = EventTypes.Defect
            };

            var connector = new WebHookConnector();
            var defaultConfiguration = connector.GetDefaultConfiguration();
            foreach (var item in defaultConfiguration)
            {
                switch (item.Key)
                {
                    case "payloadUrl":
                        configuration.PayloadUrl = item.DefaultValueAsString;
                        break;
                    case "secret":
                        configuration.Secret = item.DefaultValueAsString;
                        break;
                    case "authenticationHeaderType":
                        configuration.AuthenticationHeaderType =
                            Enum.Parse<WebHookAuthenticationHeader>(item.DefaultValueAsString);
                        break;
                    case "allowInsecureSsl":
                        // A default of "Yes" gives true; any other member of YesNoChoice gives
                        // false.
                        configuration.AllowInsecureSsl = Enum.Parse<YesNoChoice>(item.DefaultValueAsString) == YesNoChoice.Yes;
                        break;
                    case "supportsDefectStats":
                        configuration.SupportsDefectStats = Enum.Parse<YesNoChoice>(item.DefaultValueAsString) == YesNoChoice.Yes;
                        break;
                    case "apiKey":
                        configuration.Token = item.DefaultValueAsString;
                        break;
                    default:
                        break;
                }
            }

            return configuration;
        }
    }
}
