/*
 * Serves the deprecated version 1.0 test case HTTP API: listing, project search, lookup by id or
 * automation id, creation, and setting or updating automation links. Relative routes sit under
 * api/TestCases, while routes that begin with a slash are absolute legacy paths under
 * /api/TestCase and skip the controller prefix. Every action forwards to ITestCaseService. The
 * newer write actions first map request models to commands with AutoMapper and attach the current
 * operation context, whereas the legacy actions pass the bound command straight through and wrap
 * results in TestCaseLegacyDto. The class requires the IsUser policy and the TM.TestCases OAuth
 * scope, and each write action also requires IsLicensedUser.
 */
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.TestManagement.Controllers.V1
{
    /// <summary>
    /// Test cases API.
    /// </summary>
    [UiAuthorize("IsUser")]
    [OAuthAuthorize("TM.TestCases")]
    [ApiVersion("1.0", Deprecated = true)]
    [Obsolete]
    [Route("api/[controller]")]
    [ApiController]
    [EndpointSeverity(Severity.Silent, true)]
    public class TestCasesController : AuthorizableControllerBase<TestCasesController>
    {
        /// <summary>
        /// The service performs every read and write. The mapper and the context accessor are only
        /// used by UpdateTestCaseAutomation and Create.
        /// </summary>
        private readonly ITestCaseService _testCaseService;
        private readonly IMapper _mapper;
        private readonly IOperationContextAccessor _operationContextAccessor;

        /// <inheritdoc cref="TestCasesController"/>
        public TestCasesController(ILogger<TestCasesController> logger, ITestCaseService testCaseService, IOperationContextAccessor operationContextAccessor, IMapper mapper)
            : base(logger)
        {
            _testCaseService = testCaseService;
            _mapper = mapper;
            _operationContextAccessor = operationContextAccessor;
        }

        /// <summary>
        /// Get a list of test cases based on parameters.
        /// </summary>
        /// <param name="testCasesRequestModel">Parameters for getting test cases.</param>
        [ProducesResponseType(StatusCodes.Status200OK)]
        [HttpGet]
        [Produces("application/json")]
        [StudioUsage]
        public async Task<ActionResult<PagingModelDto<TestCaseDto>>> GetTestCases([FromQuery] TestCasesRequestModel testCasesRequestModel)
        {
            // The query-bound request model is passed to the service unchanged, and
            // AsPagingResponse turns the returned paging model into the response body.
            var pagingModel = await _testCaseService.GetAsync(testCasesRequestModel);
            return Ok(pagingModel.AsPagingResponse());
        }

        /// <summary>
        ///  Gets test cases filtered by project id with paging and sorting
        /// </summary>
        /// <param name="projectId">Id of the targeted project.</param>
        /// <param name="requestModel">Paging and sorting request params.</param>
        /// <param name="search_token">Search token.</param>
        /// <param name="includeWithSetAutomationId">If includeWithSetAutomationId is true, include folders and test cases with already set automationId.</param>
        /// <returns>Test Cases which are filtered by project id value.</returns>
        [HttpGet("/api/TestCase/project/{id}/search")]
        [ProducesResponseType(typeof(PagingModel<TestCaseLegacyDto>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [Produces("application/json")]
        [StudioUsage]
        public async Task<ActionResult> GetTestCasesByProjectIdPagedAndSortedWithSearchLegacy([FromRoute(Name = "id")] Guid projectId, [FromQuery] PagingAndSortingRequestModel requestModel, string search_token, [FromQuery(Name = "includewithsetautomationid")] bool includeWithSetAutomationId)
        {
            // search_token?.Trim() strips surrounding whitespace and leaves a missing token as
            // null, so " foo " searches for "foo". includeWithSetAutomationId is read from the
            // lowercase query key includewithsetautomationid and stays false when that key is
            // absent.
            var testCases = await _testCaseService.GetByProjectIdPagedAndSortedWithSearchAsync<TestCaseLegacyDto>(projectId, requestModel, search_token?.Trim(), includeWithSetAutomationId);

            return Ok(testCases.AsPagingResponse());
        }

        /// <summary>
        /// Updates the automation of a test case.
        /// </summary>
        /// <param name="updateTestCaseAutomation">Values for Test case automation update.</param>
        [HttpPut("/api/TestCase/setautomationid")]
        [Consumes("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [UiAuthorize("IsLicensedUser")]
        [StudioUsage]
        public async Task<ActionResult<TestCaseLegacyDto>> UpdateTestCaseAutomationIdLegacy([FromBody] UpdateTestCaseAutomationLegacy updateTestCaseAutomation)
        {
            // The legacy command is passed exactly as bound, without UseCommandContext, and the
            // returned DTO is rebuilt in the legacy shape.
            var testCaseLinkDto = await _testCaseService.UpdateTestCaseAutomationAsync(updateTestCaseAutomation);
            return Ok(new TestCaseLegacyDto(testCaseLinkDto));
        }

        [HttpPost("/api/TestCase")]
        [Consumes("application/json")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [UiAuthorize("IsLicensedUser")]
        [StudioUsage]
        public async Task<ActionResult<TestCaseLegacyDto>> CreateLegacy([FromBody] CreateTestCaseLegacy createTestCase)
        {
            TestCaseDto testCaseDto = await _testCaseService.CreateAsync(createTestCase);
            // The Location header targets this same action, whose route has no id segment, so Id
            // is added to the URL as a query string value.
            return CreatedAtAction("CreateLegacy", new { testCaseDto.Id }, new TestCaseLegacyDto(testCaseDto));
        }

        /// <summary>
        /// Gets the test case by identifier.
        /// </summary>
        /// <param name="id">Id of the test case.</param>
        [HttpGet("{id}")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<ActionResult<TestCaseDto>> GetById(Guid id)
        {
            // The service result is returned with 200 without any further mapping.
            TestCaseDto testCaseDto = await _testCaseService.GetByIdAsync(id);
            return Ok(testCaseDto);
        }

        /// <summary>
        /// Gets the test case by automation identifier.
        /// </summary>
        /// <param name="automationId">Id of the automation.</param>
        [HttpGet("automation/{id}")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [SapSolManUsage]
        public async Task<ActionResult<TestCaseDto>> GetTestCaseByAutomationId([FromRoute(Name = "id")] Guid automationId)
        {
            // The route segment named id binds to automationId, which is passed to the service
            // together with the literal true.
            TestCaseDto testCaseDto = await _testCaseService.GetByAutomationIdAsync(automationId, true);
            return Ok(testCaseDto);
        }

        /// <summary>
        /// Update the test case automation.
        /// </summary>
        /// <param name="id">Id of the test case.</param>
        /// <param name="updateTestCaseAutomationRequest">Values for Test case automation update.</param>
        [HttpPost("{id}/updateautomation")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [UiAuthorize("IsLicensedUser")]
        [StudioUsage]
        public async Task<ActionResult> UpdateTestCaseAutomation(Guid id, [FromBody] UpdateTestCaseAutomationRequest updateTestCaseAutomationRequest)
        {
            // The request is mapped first, and UseCommandContext then attaches the caller's
            // operation context to the resulting command.
            var updateTestCaseAutomation = _mapper.Map<UpdateTestCaseAutomation>(updateTestCaseAutomationRequest).UseCommandContext(_operationContextAccessor);
            // TestCaseId is set after mapping, so the route id overrides whatever the mapping put
            // there.
            updateTestCaseAutomation.TestCaseId = id;
            await _testCaseService.UpdateTestCaseAutomationAsync(updateTestCaseAutomation);
            // Returns 204 with no body, unlike the legacy setter, which returns the updated DTO.
            return NoContent();
        }

        /// <summary>
        /// Creates a test case.
        /// </summary>
        /// <param name="createTestCaseRequest">Values for test case creation.</param>
        [HttpPost]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(StatusCodes.Status201Created)]
        [UiAuthorize("IsLicensedUser")]
        [StudioUsage]
        public async Task<ActionResult<TestCaseDto>> Create([FromBody] CreateTestCaseRequest createTestCaseRequest)
        {
            // The request goes through the same mapping and context step as the automation update
            // before CreateAsync is called.
            var createTestCase = _mapper.Map<CreateTestCase>(createTestCaseRequest).UseCommandContext(_operationContextAccessor);
            var testCaseDto = await _testCaseService.CreateAsync(createTestCase);
            // Both Id and ProjectId are passed as route values. The Create route has no
            // parameters, so both appear as query string values in the Location URL.
            return CreatedAtAction(nameof(Create), new { testCaseDto.Id, testCaseDto.ProjectId }, testCaseDto);
        }
    }
}
