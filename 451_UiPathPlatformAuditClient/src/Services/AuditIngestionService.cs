/*
 * Stores one audit event in the audit database for an organization, logging the start, success and
 * failure. The organization id is first passed to the organization service. The DTO is then mapped
 * through the AutoMapper profile, stamped with that id and saved through the injected
 * AuditDbContext. Any failure along the way is logged with its message and rethrown, so callers
 * still see it.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;
using UiPath.Platform.Audit.API.Services.Interfaces;
using UiPath.Platform.Audit.Client.Dtos;
using UiPath.Platform.Audit.Client.Interfaces;
using UiPath.Platform.AuditService.Data.DbContexts;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.Platform.Audit.Client.Services
{
    public class AuditIngestionService : IAuditIngestionService
    {
        private readonly IMapper _mapper;
        private readonly AuditDbContext _dbContext;
        private readonly IUiPathLogger<AuditIngestionService> _logger;
        private readonly IOrganizationService _organizationService;

        public AuditIngestionService(
            IMapper mapper,
            AuditDbContext dbContext,
            IUiPathLogger<AuditIngestionService> logger,
            IOrganizationService organizationService)
        {
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _dbContext = dbContext ?? throw new ArgumentNullException(nameof(dbContext));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _organizationService = organizationService ?? throw new ArgumentNullException(nameof(organizationService));
        }

        public async Task IngestAuditEventAsync(Guid organizationId, AuditEventDto auditEventDto)
        {
            var methodName = nameof(IngestAuditEventAsync);

            _logger.LogInformation(
                $"{{0}} - Adding audit event for organization id {{1}}.",
                methodName.AsNotPii(),
                organizationId.AsNotPii());

            try
            {
                // The result is discarded; an exception here stops the method before anything is
                // added or saved.
                await _organizationService.GetOrganizationAsync(organizationId);

                var newDataEntity = _mapper.Map<AuditService.Data.Entities.AuditEvent>(auditEventDto);
                // Set after mapping because the DTO has no organization field, so the id always
                // comes from the parameter.
                newDataEntity.OrganizationId = organizationId;

                _dbContext.AuditEvents.Add(newDataEntity);
                // Only this call writes to the database; until then the entity is just tracked by
                // the context.
                await _dbContext.SaveChangesAsync();

                _logger.LogInformation(
                    $"{{0}} - Added audit event for organization id {{1}}.",
                    methodName.AsNotPii(),
                    organizationId.AsNotPii());
            }
            catch (Exception exception)
            {
                _logger.LogError(
                    $"{{0}} - Failed to add audit event for organization id {{1}}. Exception - {{2}}",
                    methodName.AsNotPii(),
                    organizationId.AsNotPii(),
                    exception.Message.AsNotPii());
                // A bare throw keeps the original stack trace, while the log above records only
                // the message.
                throw;
            }
        }
    }
}
