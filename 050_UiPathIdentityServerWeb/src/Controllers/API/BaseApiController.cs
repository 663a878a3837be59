/*
 * Shared base for the API controllers. It exposes the AutoMapper instance to subclasses, turns
 * null or failed results into 404 with a standard entity-not-found error, and wraps values in
 * ForbidenObjectResult.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using UiPath.IdentityServer.Web.Application.Authorization;
using UiPath.IdentityServer.Web.Application.Errors;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    public class BaseApiController : ControllerBase
    {
        protected IMapper Mapper { get; private set; }

        public BaseApiController(IMapper mapper)
        {
            Mapper = mapper;
        }

        /// <summary>
        /// Any non-null object gives 200 with it as the body; null gives 404 with
        /// ApiError.EntityNotFound.
        /// </summary>
        protected ActionResult OkOrNotFound(object entity)
        {
            return entity != null
                ? (ActionResult) Ok(entity)
                : NotFound(ApiError.EntityNotFound());
        }

        protected ActionResult NoContentOrNotFound(bool operationSucceeded)
        {
            return operationSucceeded
                ? (ActionResult) NoContent()
                : NotFound(ApiError.EntityNotFound());
        }

        /// <summary>
        /// The attribute marks value as the response body for ASP.NET Core analyzers.
        /// </summary>
        protected ForbidenObjectResult ForbidWithResult([ActionResultObjectValue] object value)
        {
            return new ForbidenObjectResult(value);
        }
    }
}
