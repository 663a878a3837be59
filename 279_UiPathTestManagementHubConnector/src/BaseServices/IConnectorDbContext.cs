/*
 * Exposes a Connections set for a connector's connection entity type.
 */
using Microsoft.EntityFrameworkCore;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;

public interface IConnectorDbContext<T> where T : class
{
    DbSet<T> Connections { get; set; }
}
