/*
 * Reads a tenant's active webhook subscriptions from the database and turns them into webhook DTOs
 * for the webhook client contract. GetSubscribersAsync loads enabled, non-deleted Webhooks rows
 * with their WebhookEvents included, then maps each row through AutoMapper. The WebhookDtoMaps
 * profile skips Events on the normal mapping pass. CustomWebhookMapping then fills Events by
 * mapping the loaded event collection with the same mapper. A failure in the query or the mapping
 * is rethrown as an OrchestratorClientException that carries the original message and a 500 status
 * code.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Webhook.Client;

namespace UiPath.Orchestrator.SQL.Client
{
    public class WebhookDtoMaps : Profile
    {
        public WebhookDtoMaps()
        {
            CreateMap<WebhookEvents, Web.Client20191.Models.WebhookEventDto>();

            // Events is ignored here so that the after-map action alone sets it from the loaded
            // WebhookEvents.
            CreateMap<Webhooks, Web.Client20191.Models.WebhookDto>()
                .ForMember(dto => dto.Events, e => e.Ignore())
                .AfterMap<CustomWebhookMapping>();
        }
    }

    public class CustomWebhookMapping : IMappingAction<Webhooks, Web.Client20191.Models.WebhookDto>
    {
        private readonly IMapper _mapper;

        public CustomWebhookMapping(IMapper mapper)
        {
            _mapper = mapper;
        }

        public void Process(Webhooks source, Web.Client20191.Models.WebhookDto destination, ResolutionContext context)
        {
            // A null collection leaves Events as the destination already holds it, instead of
            // mapping null.
            if (source.WebhookEvents is null)
                return;

            destination.Events = _mapper.Map<ICollection<WebhookEvents>, ICollection<Web.Client20191.Models.WebhookEventDto>>(source.WebhookEvents).ToList();
        }
    }

    public sealed class OrchestratorWebhookSqlClient : IOrchestratorWebhookClientContract
    {
        private readonly UiPathContext _context;
        private readonly IMapper _mapper;

        public OrchestratorWebhookSqlClient(UiPathContext context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }

        public async Task<IReadOnlyList<Web.Client20191.Models.WebhookDto>> GetSubscribersAsync(long TenantId, CancellationToken cancellationToken)
        {
            try
            {
                // Include is required because the after-map step reads WebhookEvents, and without
                // it the query would not fill that navigation.
                return (await _context.Webhooks
                    .Include(wh => wh.WebhookEvents)
                    .Where(wh => wh.TenantId == TenantId && wh.IsDeleted == false && wh.Enabled == true)
                    .ToListAsync(cancellationToken))
                    .Select(s =>
                    {
                        var t = _mapper.Map<Web.Client20191.Models.WebhookDto>(s);

                        return t;
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                throw new Orchestrator.Webhook.Client.OrchestratorClientException(string.Format("Could not retieve list of subscribers for tenant {0}", TenantId), ex)
                {
                    Reason = ex.Message,
                    StatusCode = HttpStatusCode.InternalServerError,
                };
            }
        }
    }
}
