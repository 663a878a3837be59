using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.AiFabric.Model;

namespace UiPath.Orchestrator.AiFabric
{
    /// <summary>
    /// Carrier for MLSkill-related APIs of AIFabric microservice.
    /// </summary>
    public interface IMLSkills : IDisposable
    {
        /// <summary>
        /// Gets the Uri for host service.
        /// </summary>
        Uri BaseUri { get; set; }
        /// <summary>
        /// Settings used when turning request and response bodies into JSON and back.
        /// </summary>
        JsonSerializerSettings SerializationSettings { get; }
        /// <summary>
        /// Paired with SerializationSettings. The in-memory version throws for both.
        /// </summary>
        JsonSerializerSettings DeserializationSettings { get; }
        /// <summary>
        /// Gets a ML Skill
        /// </summary>
        /// <remarks>
        /// Gets a ML Skill identified with the input ID
        /// </remarks>
        /// <param name='accountId'>
        /// ML Skill Owning Account
        /// </param>
        /// <param name='mlSkillId'>
        /// ML Skill Id
        /// </param>
        /// <param name='tenantId'>
        /// ML Skill Owning Tenant
        /// </param>
        /// <param name='userId'>
        /// User ID of the logged in user
        /// </param>
        /// <param name='organizationId'>
        /// Organization ID of the logged in user
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        /// <exception cref="Microsoft.Rest.HttpIncorrectResponseException">
        /// Thrown when a required parameter is null
        /// </exception>
        /// <return>
        /// A response object containing the response body and response headers.
        /// </return>
        Task<ResponseData<MLSkillDto>> GetMLSkillByIdUsingGETAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets list of ML Skills
        /// </summary>
        /// <remarks>
        /// Get a specified page of ML Skills
        /// </remarks>
        /// <param name='accountId'>
        /// ML Skill Owning Account
        /// </param>
        /// <param name='tenantId'>
        /// ML Skill Owning Tenant
        /// </param>
        /// <param name='userId'>
        /// User ID of the logged in user
        /// </param>
        /// <param name='fields'>
        /// comma separated list of fields that would be returned in response.
        /// Example...fields.asset,fields.type,fields.imageUrl
        /// </param>
        /// <param name='name'>
        /// Name of ml skill
        /// </param>
        /// <param name='organizationId'>
        /// Organization ID of the logged in user
        /// </param>
        /// <param name='pageNum'>
        /// Integer to specify the page number. Defaults to 1.
        /// </param>
        /// <param name='pageSize'>
        /// Integer to specify the fixed size of pagination. Defaults to 10
        /// </param>
        /// <param name='sortBy'>
        /// Specify key for sorting the search returns. Default sorted order is
        /// 'date' descending
        /// </param>
        /// <param name='sortOrder'>
        /// ASC - Ascending order. DESC - Descending order.
        /// </param>
        /// <param name='status'>
        /// status of ml skill
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        /// <exception cref="Microsoft.Rest.HttpIncorrectResponseException">
        /// Thrown when a required parameter is null
        /// </exception>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown when a required parameter is null
        /// </exception>
        /// <return>
        /// A response object containing the response body and response headers.
        /// </return>
        Task<ResponseData<PageData<MLSkillDto>>> GetMLSkillsUsingGETAsync(string accountId, string tenantId, string userId, string fields = null, string name = null, string organizationId = null, int? pageNum = 1, int? pageSize = 10, string sortBy = "name", string sortOrder = "ASC", string status = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets versions of ml skill
        /// </summary>
        /// <remarks>
        /// Gets versions of ml skill
        /// </remarks>
        /// <param name='accountId'>
        /// ML Skill Owning Account
        /// </param>
        /// <param name='mlSkillId'>
        /// ML Skill Id
        /// </param>
        /// <param name='tenantId'>
        /// ML Skill Owning Tenant
        /// </param>
        /// <param name='userId'>
        /// User ID of the logged in user
        /// </param>
        /// <param name='organizationId'>
        /// Organization ID of the logged in user
        /// </param>
        /// <param name='pageNum'>
        /// Integer to specify the page number. Defaults to 1.
        /// </param>
        /// <param name='pageSize'>
        /// Integer to specify the fixed size of pagination. Defaults to 10
        /// </param>
        /// <param name='sortBy'>
        /// Specify key for sorting the search returns. Default sorted order is
        /// 'date' descending
        /// </param>
        /// <param name='sortOrder'>
        /// ASC - Ascending order. DESC - Descending order.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        /// <exception cref="Microsoft.Rest.HttpIncorrectResponseException">
        /// Thrown when a required parameter is null
        /// </exception>
        /// <exception cref="Microsoft.Rest.ValidationException">
        /// Thrown when a required parameter is null
        /// </exception>
        /// <return>
        /// A response object containing the response body and response headers.
        /// </return>
        Task<ResponseData<PageData<MLSkillVersionDto>>> GetMLSkillVersionsUsingGETAsync(string accountId, string mlSkillId, string tenantId, string userId, string organizationId = null, int? pageNum = 1, int? pageSize = 10, string sortBy = "version", string sortOrder = "DESC", CancellationToken cancellationToken = default(CancellationToken));
    }
}
