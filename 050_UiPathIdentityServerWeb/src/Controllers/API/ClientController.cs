/*
 * Exposes create, read, update and delete over HTTP for IdentityServer client registrations, all
 * behind the HostAdminOrClientManagement policy except the anonymous lookup of well-known ids.
 * Each action passes storage work to IClientService and converts between the stored entity and the
 * IdentityServer4 client model with ToModel and ToEntity, so responses always carry the model
 * shape. Create and update first map the incoming command onto a model with AutoMapper and then
 * convert that model to an entity before storing it.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.StandIn;
using UiPath.IdentityServer.Application.Services.Interfaces;
using static UiPath.IdentityServer.Common.IdentityServerResources;
using UiPath.IdentityServer.Web.Application.Commands.Client;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(Policy = "HostAdminOrClientManagement")]
    public class ClientController : BaseApiController
    {
        /// <summary>
        /// The only dependency besides the mapper; the controller keeps no other state between
        /// requests.
        /// </summary>
        private readonly IClientService _clientService;

        public ClientController(IClientService clientService, IMapper mapper) : base(mapper)
        {
            _clientService = clientService;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<IdentityServer4.Models.Client>>> GetClients()
        {
            var dbClients = await _clientService.GetAllAsync();
            // Select is deferred, so each entity is converted to a model only when the response
            // body is serialized.
            return Ok(dbClients.Select(entity => entity.ToModel()));
        }

        [HttpGet("{clientId}")]
        public async Task<ActionResult<IdentityServer4.Models.Client>> GetClient([FromRoute] string clientId)
        {
            var dbClient = await _clientService.GetAsync(clientId);
            // The null-conditional turns a missing client into null, and that null reaches
            // OkOrNotFound in place of a model.
            return OkOrNotFound(dbClient?.ToModel());
        }

        [HttpGet("info")]
        [AllowAnonymous]
        public ActionResult<Dictionary<string, System.Guid>> GetWellKnownClients()
        {
            var res = new Dictionary<string, System.Guid>()
            {
                { "Robot.S2S", WellKnownClientIds.RobotS2S },
                { "Robot.OpenId", WellKnownClientIds.RobotOpenId },
            };

            return Ok(res);
        }

        [HttpPost]
        public async Task<ActionResult<int>> CreateClient([FromBody] CreateClientCommand createClientCommand)
        {
            // Maps the command to the IdentityServer4 model rather than straight to the entity, so
            // the same model-to-entity conversion is reused for every stored client.
            var dbClient = Mapper.Map<IdentityServer4.Models.Client>(createClientCommand);
            var res = await _clientService.CreateAsync(dbClient.ToEntity());
            // The Location header points at GetClient using the stored ClientId, and the body is
            // the stored entity converted back to a model.
            return CreatedAtAction("GetClient", new
            {
                clientId=res.ClientId
            }, res.ToModel());
        }

        [HttpPut("{clientId}")]
        public async Task<ActionResult> UpdateClient(string clientId, [FromBody] UpdateClientCommand updateClientCommand)
        {
            var dbClient = Mapper.Map<IdentityServer4.Models.Client>(updateClientCommand).ToEntity();
            // The route clientId selects which stored client the service replaces. A null result
            // stays null through ?. and reaches OkOrNotFound.
            var res = await _clientService.UpdateAsync(clientId, dbClient);
            return OkOrNotFound(res?.ToModel());
        }

        [HttpDelete("{clientId}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteClient([FromRoute] string clientId)
        {
            // The service reports only a boolean, which NoContentOrNotFound turns into the
            // response.
            var success = await _clientService.DeleteAsync(clientId);
            return NoContentOrNotFound(success);
        }
    }
}
