namespace UiPath.DU.AiFabricClient.Model
{
    /// <summary>
    /// One audit log entry as the AI Fabric service returns it (the item of a log page listing).
    /// </summary>
    public class MLLogDto
    {
    }

    /// <summary>
    /// An audit log entry to be written through the AI Fabric service.
    /// </summary>
    public class AuditLogMessage
    {
    }

    /// <summary>
    /// Paging and filtering options of an AI Fabric listing query.
    /// </summary>
    public class AiFabricQueryOptions
    {
        /// <summary>With no <paramref name="top"/>, the service's own page size applies.</summary>
        public AiFabricQueryOptions(int? top = null)
        {
            Top = top;
        }

        /// <summary>The most records that one listing returns (the first page of that size).</summary>
        public int? Top { get; }
    }
}
