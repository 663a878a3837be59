/*
 * Holds one schedule's stored fields: identity, tenant, handler type with its serialized
 * arguments, schedule type with serialized configuration, time window and an enabled flag.
 * Initialize fills these from options, and a derived class can override it.
 */
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.Schedules.Model;

public class ScheduleInfo<TTenantKey> : IScheduleInfo<TTenantKey>
{
    private KeyValue _tenantKey;

    public Guid Id { get; set; }

    public string Name { get; set; }

    public TTenantKey TenantId { get; set; }

    /// <summary>
    /// The backing field is passed by ref, so KeyValue.Get can assign it.
    /// </summary>
    public virtual KeyValue TenantKey => KeyValue.Get(this.TenantId, ref this._tenantKey);

    public string HandlerType { get; set; }

    public string Arguments { get; set; }

    public string ScheduleType { get; set; }

    public string Configuration { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public long? ExecutingCount { get; set; }

    public void SetId(Guid id)
    {
        Id = id;
    }

    public virtual void Initialize(string handlerType, string arguments, IScheduleOptions options)
    {
        // A missing option Id becomes Guid.Empty.
        Id = options.Id ?? default;
        Name = options.Name;
        Enabled = options.Enabled;
        HandlerType = handlerType;
        Arguments = arguments;
        TenantId = (options.TenantId).As<TTenantKey>();
        ScheduleType = options.ScheduleType;
        Configuration = SerializationHelper.Serialize(options.Configuration);
        // A null StartTime keeps the current value, but a null EndTime overwrites it.
        StartTime = options.StartTime ?? StartTime;
        EndTime = options.EndTime;
    }

    /// <summary>
    /// Initialize overwrites this default of true.
    /// </summary>
    public bool Enabled { get; set; } = true;
}

/// <summary>
/// Uses a nullable Guid as the tenant key.
/// </summary>
public class ScheduleInfo : ScheduleInfo<Guid?>
{

}
