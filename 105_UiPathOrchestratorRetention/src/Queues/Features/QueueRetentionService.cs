using System.Data.Entity;
using Abp.Dependency;
using Abp.Runtime.Session;
using AutoMapper;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Queues.Features;

/// <summary>
/// A queue's retention setting, while the retention feature is on: a queue without its own
/// setting follows the default policy; a period outside the policy's range is refused.
/// </summary>
public class QueueRetentionService : IQueueRetentionService, ITransientDependency
{
    private readonly IQueueRetentionTables _database;
    private readonly IUiFeatureChecker _featureChecker;
    private readonly IMapper _mapper;
    private readonly IAbpSession _session;
    private readonly QueueRetentionPolicyOptions _policyOptions;

    public QueueRetentionService(IQueueRetentionTables database, IUiFeatureChecker featureChecker, IMapper mapper, IAbpSession session, IOptionsMonitor<QueueRetentionPolicyOptions> policyOptions)
    {
        _database = database;
        _featureChecker = featureChecker;
        _mapper = mapper;
        _session = session;
        _policyOptions = policyOptions.GetQueuesOptions();
    }

    public async Task<QueueRetentionSettingDto> GetAsync(long queueDefinitionId)
    {
        await _featureChecker.EnsureRetentionFeatureActiveAsync();
        var setting = await _database.QueueRetentionSettings.AsNoTracking().FirstOrDefaultAsync(x => x.QueueDefinitionId == queueDefinitionId);
        return _mapper.Map<QueueRetentionSettingDto>(setting ?? DefaultSetting(queueDefinitionId));
    }

    public async Task SetAsync(long queueDefinitionId, QueueRetentionSettingDto retention)
    {
        await _featureChecker.EnsureRetentionFeatureActiveAsync();
        if (retention.Period < _policyOptions.MinPeriod || retention.Period > _policyOptions.MaxPeriod)
        {
            throw new BadRequestException(ErrorCode.InvalidArgument, $"The retention period must be between {_policyOptions.MinPeriod} and {_policyOptions.MaxPeriod} days.");
        }

        var setting = await _database.QueueRetentionSettings.FirstOrDefaultAsync(x => x.QueueDefinitionId == queueDefinitionId);
        if (setting == null)
        {
            setting = new UiQueueRetentionSetting { TenantId = _session.TenantId ?? 0 };
            _database.QueueRetentionSettings.Add(setting);
        }

        _mapper.Map(retention, setting);
        setting.QueueDefinitionId = queueDefinitionId;
    }

    public async Task UnsetAsync(long queueDefinitionId)
    {
        await _featureChecker.EnsureRetentionFeatureActiveAsync();
        var setting = await _database.QueueRetentionSettings.FirstOrDefaultAsync(x => x.QueueDefinitionId == queueDefinitionId);
        if (setting != null)
        {
            _database.QueueRetentionSettings.Remove(setting);
        }
    }

    public async Task<QueryResult<QueueRetentionSettingDto>> QueryAsync(IQueryOptions<QueueRetentionSettingDto> queryOptions)
    {
        await _featureChecker.EnsureRetentionFeatureActiveAsync();
        var settings = _mapper.Map<List<QueueRetentionSettingDto>>(await _database.QueueRetentionSettings.AsNoTracking().ToListAsync());
        var matches = queryOptions.ODataQueryOptions.Filter?.ApplyTo(settings.AsQueryable(), new Microsoft.AspNetCore.OData.Query.ODataQuerySettings()).Cast<QueueRetentionSettingDto>().ToList() ?? settings;
        var page = queryOptions.ODataQueryOptions.ApplyTo(matches.AsQueryable()).Cast<QueueRetentionSettingDto>().ToList();
        return new QueryResult<QueueRetentionSettingDto>(page, matches.Count);
    }

    private UiQueueRetentionSetting DefaultSetting(long queueDefinitionId)
    {
        var setting = _policyOptions.GetDefaultPolicy();
        setting.QueueDefinitionId = queueDefinitionId;
        return setting;
    }
}
