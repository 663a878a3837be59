/*
 * Reacts to connector created and deleted events, and acts only when the event type equals the
 * name of the connector from the SAP connector factory. On creation it builds a connection command
 * from the connector's default configuration fields, lays the event's values over it with
 * AutoMapper and stores it through the connection service. On deletion it reads the stored
 * connection and then deletes it. It removes the uploaded attachment when the data source is
 * uploadFromCSV, and then clears heatmap data through the configuration service.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using UiPath.TestManagementHub.Sap.Connector.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;

namespace UiPath.TestManagementHub.Sap.Connector.Handler
{
    public class SapConnectionHandler :
        IConnectorEventHandler<ConnectorCreated>,
        IConnectorEventHandler<ConnectorDeleted>
    {
        private readonly IMapper _mapper;
        private readonly ISapConnectionService _sapConnectionService;
        private readonly ISapConfigurationService _sapConfigurationService;
        private readonly ISapConnectorFactory _sapConnectorFactory;

        public SapConnectionHandler(
            IMapper mapper,
            ISapConnectionService sapConnectionService,
            ISapConfigurationService sapConfigurationService,
            ISapConnectorFactory sapConnectorFactory)
        {
            _sapConnectionService = sapConnectionService ?? throw new ArgumentNullException(nameof(sapConnectionService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _sapConnectorFactory = sapConnectorFactory ?? throw new ArgumentNullException(nameof(sapConnectorFactory));
            _sapConfigurationService = sapConfigurationService;
        }

        public async Task Handle(ConnectorDeleted message)
        {
            if (message.Type != _sapConnectorFactory.Get().Name)
            {
                return;
            }

            // The connection is fetched before the delete so that its DataSource and AttachmentId
            // can still be used after the row is removed.
            var entity = await _sapConnectionService.GetSapConnectionAsync(message.Id);
            await _sapConnectionService.DeleteAsync(message.Id);

            // The literal is on the left, so Equals does an ordinal, case-sensitive match and
            // returns false instead of throwing when DataSource is null.
            if ("uploadFromCSV".Equals(entity.DataSource))
            {
                await _sapConfigurationService.DeleteAttachmentByIdAsync(entity.AttachmentId);
            }

            // Runs for every deleted SAP connector, whatever its data source.
            await _sapConfigurationService.DeleteHeatmapDataOnConnectorDeleteAsync();
        }

        public async Task Handle(ConnectorCreated message)
        {
            if (message.Type != _sapConnectorFactory.Get().Name)
            {
                return;
            }

            // Defaults are filled first and the event is mapped onto the same object afterwards.
            // Any member that the mapping writes, including TmProjectId taken from ProjectId,
            // therefore replaces the default value.
            var createConnection = MapDefaultConfiguration();
            _mapper.Map(message, createConnection);

            await _sapConnectionService.CreateAsync(createConnection);
        }

        protected CreateSapConnection MapDefaultConfiguration()
        {
            var connection = new CreateSapConnection();
            // Keys are matched by case-sensitive string comparison, and unknown keys fall to the
            // default branch and are skipped. A repeated key keeps its last value, and any member
            // with no matching field keeps its type default, such as null or 0.
            foreach (var field in _sapConnectorFactory.Get().GetDefaultConfiguration())
            {
                switch (field.Key)
                {
                    case "dataSource":
                        connection.DataSource =  field.DefaultValueAsString;
                        break;
                    case "ipAddress":
                        connection.IPAddress = field.DefaultValueAsString;
                        break;
                    case "systemName":
                        connection.SystemName = field.DefaultValueAsString;
                        break;
                    case "systemNumber":
                        connection.SystemNumber = field.DefaultValueAsString;
                        break;
                    case "client":
                        connection.Client = field.DefaultValueAsString;
                        break;
                    case "username":
                        connection.Username = field.DefaultValueAsString;
                        break;
                    case "password":
                        connection.Password = field.DefaultValueAsString;
                        break;
                    case "pollingInterval":
                        connection.PollingInterval = (int)field.DefaultValue;
                        break;
                    case "timeUnit":
                        connection.TimeUnit = field.DefaultValueAsString;
                        break;
                    default:
                        break;
                }
            }
            return connection;
        }
    }
}
