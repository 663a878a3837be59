/*
 * Exposes the account endpoints a browser front end calls under api/Account. They cover reading
 * the signed-in profile, issuing a client-management token to host admins, password login and
 * logout, email confirmation, and password reset or change. Each action hands lookups and checks
 * to the injected user, tenant, model-builder and token services, and signs users in and out
 * through the multi-tenant sign-in manager. Login and password change raise IdentityServer login
 * events, and once a sign-in attempt begins they write an audit record in a finally block. Failed
 * sign-ins pass through UnauthorizedResult, which may drop the user id and swap the error for a
 * generic one, depending on the HideErrorCodesInUi setting.
 */
using AutoMapper;
using IdentityServer4.Events;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.Extensions;
using IdentityServer4.Services;
using IdentityServer4.Validation;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using System.Threading.Tasks;
using System;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Web.Models;
using UiPath.IdentityServer.Web.Models.Input;
using UiPath.IdentityServer.Web.Security.Antiforgery;
using UiPath.IdentityServer.MultiTenant.Models;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Application.ExtensionMethods;
using Microsoft.Extensions.Primitives;
using IdentityServer4.Models;
using System.Linq;
using UiPath.IdentityServer.Web.Services.Extensions;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    public class AccountController : BaseApiController
    {
        /// <summary>
        /// Provides password sign-in and sign-out, and, through its UserManager, the lookup of the
        /// stored user behind the current principal.
        /// </summary>
        private readonly MultiTenantSignInManager _signInManager;
        private readonly IModelBuilderService _modelBuilderService;
        private readonly IEventService _events;
        private readonly IUserService _userService;
        private readonly IAuditService _auditService;
        private readonly ITenantService _tenantService;
        private readonly ILogger<AccountController> _logger;
        /// <summary>
        /// Read through Value at each use. HideErrorCodesInUi decides whether login errors are
        /// masked, and FrontendUrl is the return target after cloud email confirmation.
        /// </summary>
        private readonly IOptions<AppSettings> _appSettingsOptions;
        private readonly ITokenGeneratorService _tokenGeneratorService;

        public AccountController(MultiTenantSignInManager signInManager, IEventService events,
            IModelBuilderService modelBuilderService, IUserService userServices,
            IAuditService auditService, ITenantService tenantService, IMapper mapper,
            IOptions<AppSettings> appSettingsOptions, ILogger<AccountController> logger,
            ITokenGeneratorService tokenGeneratorService)
            : base(mapper)
        {
            _signInManager = signInManager;
            _events = events;
            _modelBuilderService = modelBuilderService;
            _userService = userServices;
            _auditService = auditService;
            _tenantService = tenantService;
            _logger = logger;
            _appSettingsOptions = appSettingsOptions;
            _tokenGeneratorService = tokenGeneratorService;
        }

        [HttpGet("Profile")]
        public async Task<ActionResult<UserProfileDto>> Profile()
        {
            if (User.Identity != null)
            {
                _logger.LogTrace("User Principal identity type is {identityType} and is authenticated = {isAuthenticated}"
                    , User.Identity.AuthenticationType, User.Identity.IsAuthenticated);
            }

            // Only a cookie session from a real login yields a profile. Other callers and
            // temporary Windows logins get 204 with no body rather than an error.
            if (!User.IsCookieAuthenticated() || User.IsTemporaryWindowsLogin())
            {
                return NoContent();
            }

            ApplicationUser user = await _signInManager.UserManager.GetUserAsync(User);

            // A valid cookie whose user can no longer be found is also answered with 204.
            if (user == null)
            {
                _logger.LogInformation("User was not found inside the database.");
                return NoContent();
            }

            // The partition id comes from the prt_id claim. The same string is parsed into the
            // Guid and is also passed to GetTenantNameAsync for the tenant lookup.
            string partitionGlobalIdClaim = User.FindFirst("prt_id")?.Value;

            // FullName joins Name and Surname with one space, so Name "A" and Surname "B" give "A
            // B".
            UserProfileDto profile = new UserProfileDto()
            {
                PartitionGlobalId = new Guid(partitionGlobalIdClaim),
                TenantName = await GetTenantNameAsync(partitionGlobalIdClaim),
                IsAdmin = await _userService.IsInHostAdminRole(user),
                UserName = user.UserName,
                Name = user.Name,
                FullName = $"{user.Name} {user.Surname}",
            };

            return Ok(profile);
        }

        [HttpGet("ClientAccessToken")]
        [Authorize(Policy = "IsHostAdminAuthenticated")]
        public async Task<ActionResult<string>> GetClientAccessToken()
        {
            // Besides the policy on the attribute, the action itself requires a cookie login that
            // is not a temporary Windows login.
            if (!User.IsCookieAuthenticated() || User.IsTemporaryWindowsLogin())
            {
                return NoContent();
            }

            ApplicationUser user = await _signInManager.UserManager.GetUserAsync(User);

            // The host admin role is checked again against the stored user. A missing user, or one
            // without the role, gets 204 rather than an error status.
            if (user == null || (!await _userService.IsInHostAdminRole(user)))
            {
                _logger.LogInformation("The logged does not have administrator role.");
                return NoContent();
            }

            // The token comes from the token generator service and is returned as the plain string
            // body.
            string accessToken = await _tokenGeneratorService.GenerateClientManagementTokenAsync();
            return Ok(accessToken);
        }

        /// <summary>
        /// Returns null when the claim is missing or not a Guid, or when no tenant has that id; the
        /// profile then carries no tenant name.
        /// </summary>
        private async Task<string> GetTenantNameAsync(string partitionGlobalIdClaim)
        {
            if (!Guid.TryParse(partitionGlobalIdClaim, out Guid partitionGlobalId))
            {
                return null;
            }

            Tenant tenant = await _tenantService.GetAsync(partitionGlobalId);
            return tenant?.Name;
        }

        [HttpGet("Login")]
        public async Task<ActionResult<LoginModel>> GetLoginSettings(string returnUrl)
        {
            // The return URL is handed to the model builder as received, and the built login
            // settings are returned with 200.
            LoginModel model = await _modelBuilderService.CreateLoginModelAsync(returnUrl);
            return Ok(model);
        }

        [HttpPost("Login")]
        [ForceAntiForgeryValidation]
        public async Task<ActionResult> Login(LoginInputModel inputModel)
        {
            // An empty or whitespace tenant falls back to the tenant named "Default" before the
            // user lookup.
            if (string.IsNullOrWhiteSpace(inputModel.Tenant))
            {
                inputModel.Tenant = "Default";
            }
            // result starts as NotAllowed so the audit in the finally block has a value even if
            // the method returns before sign-in runs or an exception escapes. With
            // HideErrorCodesInUi set, it carries the generic login-failed error instead of
            // sign-in-not-allowed.
            UiSignInResult result = Microsoft.AspNetCore.Identity.SignInResult.NotAllowed.ToUiSignInResult(_appSettingsOptions.Value.HideErrorCodesInUi ? UiIdentityErrors.UserLoginFailed() : UiIdentityErrors.SignInNotAllowed());
            ApplicationUser user = null;

            try
            {
                user = await _userService.GetUserByUsernameOrEmailAsync(inputModel.UsernameOrEmail, inputModel.Tenant);
        
                // Ensure the username and password is valid.
                if (user == null)
                {
                    await _events.RaiseAsync(new UserLoginFailureEvent(inputModel.UsernameOrEmail, "User not found", true));
                    // An unknown user gets the same InvalidCredentials answer, with no user id, as
                    // a wrong password does, because UnauthorizedResult drops the id for that
                    // code.
                    return UnauthorizedResult(null, UiIdentityErrors.InvalidCredentials());
                }

                // Users barred from basic authentication are refused before the password is
                // checked. With HideErrorCodesInUi set, the response shows only the generic login
                // failure.
                if (!(await _userService.CanUserLoginWithBasicAuthenticationAsync(user)))
                {
                    await _events.RaiseAsync(new UserLoginFailureEvent(inputModel.UsernameOrEmail, "User basic authentication is disabled", true));
                    return UnauthorizedResult(user.Id, UiIdentityErrors.BasicAuthenticationRestricted());
                }

                result = await _signInManager.PasswordSignInAsync(user, inputModel.Password, inputModel.RememberLogin);

                if (!result.Succeeded)
                {
                    await _events.RaiseAsync(new UserLoginFailureEvent(inputModel.UsernameOrEmail, result.ToString(), true));

                    // Only a wrong password leaves the sign-in state as it is. Any other failure
                    // code, including a null error, signs the user out before responding.
                    if (result.Error?.Code != UiIdentityErrorCodes.InvalidCredentials)
                    {
                        await _signInManager.SignOutAsync();
                    }

                    return UnauthorizedResult(user.Id, result.Error);
                }

                await _events.RaiseAsync(new UserLoginSuccessEvent(user.UserName, user.Id.ToString(), user.UserName, true));

                return Ok();
            }
            finally
            {
                // Runs on every exit from the try, exceptions included, and records the final
                // result, the user if one was found, and the name as typed.
                await _auditService.AuditLoginAttemptAsync(result, user, inputModel.UsernameOrEmail);
            }
        }

        [HttpPost("Logout")]
        public async Task<IActionResult> Logout()
        {
            // A caller without a cookie session is answered with 200 and no body, and nothing is
            // signed out.
            if (!User.IsCookieAuthenticated())
            {
                return Ok();
            }

            // Build a model so the logout page knows what to display
            var model = await _modelBuilderService.CreateLogoutModelAsync(null, User);

            // Sign out from the ASP.NET Core authentication system
            await _signInManager.SignOutAsync();

            // Raise the logout event
            await _events.RaiseAsync(new UserLogoutSuccessEvent(User.GetSubjectId(), User.GetDisplayName()));

            // Check if we need to trigger sign-out at an upstream identity provider
            // We need to pass it that URL so it can do the actual signout
            // and then it will redirect back to us
            if (model.TriggerExternalSignout)
            {
                var url = model.ExternalAuthenticationLogoutUrl;
                return Ok(new { RedirectUrl = url });
            }

            // Both branches return the same RedirectUrl shape; an empty string tells the client
            // there is no upstream sign-out to follow.
            return Ok(new { RedirectUrl = string.Empty });
        }

        [HttpPost("EmailConfirmation")]
        [AllowAnonymous]
        public async Task<IActionResult> ConfirmEmail(ConfirmEmailModel model)
        {
            // The service outcome becomes 200 or 400 through OkOrBadRequestResult, which carries
            // the user id and the first error.
            var result = await _userService.ConfirmEmailAsync(model.UserId, model.Code);

            return OkOrBadRequestResult(model.UserId.ToString(), result);
        }

        [HttpGet("CloudEmailConfirmation")]
        [AllowAnonymous]
        public async Task<IActionResult> CloudEmailConfirmation([FromQuery]ConfirmEmailModel model)
        {
            // The confirmation result is not inspected. Unless the call throws, the caller is
            // redirected to the login page either way.
            await _userService.ConfirmEmailAsync(model.UserId, model.Code);

            // AddQueryString encodes FrontendUrl and appends it as the returnUrl parameter of the
            // fixed login page path.
            string validRedirectUrl = QueryHelpers.AddQueryString(
                            "/identity/ui/Account/Login",
                             "returnUrl",
                            _appSettingsOptions.Value.FrontendUrl);

            return Redirect(validRedirectUrl);
        }

        [HttpPost("ForgotPassword")]
        [AllowAnonymous]
        public async Task<IActionResult> ForgotPassword(ForgotPasswordModel model)
        {
            // The response is the same 200 whether or not a matching user exists, unless the
            // service throws.
            await _userService.SendResetPasswordEmailAsync(model.UsernameOrEmail, model.Tenant);

            return Ok();
        }

        [HttpPost("ResetPassword")]
        [AllowAnonymous]
        public async Task<IActionResult> ResetPassword(ResetPasswordModel model)
        {
            var identityResult = await _userService.ResetPasswordAsync(model.UserId, model.Code, model.Password);

            // A UserNotFound error is answered like success, so an unknown user id looks the same
            // as a valid reset. Other failures return 400 with the first error.
            if (identityResult.Succeeded || identityResult.Errors.Any(e => e.Code == UiIdentityErrorCodes.UserNotFound))
            {
                return Ok();
            }

            return OkOrBadRequestResult(model.UserId.ToString(), identityResult);
        }

        [HttpPost("ChangePassword")]
        [AllowAnonymous]
        [ForceAntiForgeryValidation]
        public async Task<IActionResult> ChangePassword(ChangePasswordModel model)
        {
            ApplicationUser user = await _userService.GetUserAsync(model.UserId);

            // An unknown user id also gets a plain 200, and no change is attempted.
            if (user == null)
            {
                return Ok();
            }

            // The service checks the old password. On failure the action returns 400 with the
            // first error, and no sign-in is attempted.
            IdentityResult result = await _userService.ChangeUserPasswordAsync(user, model.OldPassword, model.NewPassword);

            if (!result.Succeeded)
            {
                return OkOrBadRequestResult(user.Id.ToString(), result);
            }

            UiSignInResult signInResult = null;

            try
            {
                // After the change, the user is signed in with the new password, passing false
                // where Login passes RememberLogin.
                signInResult = await _signInManager.PasswordSignInAsync(user, model.NewPassword, false);

                if (!signInResult.Succeeded)
                {
                    await _events.RaiseAsync(new UserLoginFailureEvent(user.UserName, signInResult.ToString(), true));
                    return UnauthorizedResult(user.Id, signInResult.Error);
                }

                await _events.RaiseAsync(new UserLoginSuccessEvent(user.UserName, user.Id.ToString(), user.UserName, true));

                return Ok();
            }
            finally
            {
                // The audit runs in a finally block, so it also covers failed or throwing
                // sign-ins. signInResult is still null if the sign-in call itself throws.
                await _auditService.AuditLoginAttemptAsync(signInResult, user, user.UserName);
            }
        }

        /// <summary>
        /// Builds the forbidden body. For InvalidCredentials the user id is removed first, then
        /// HideErrorCode may swap the error for UserLoginFailed. For example, with
        /// HideErrorCodesInUi on, BasicAuthenticationRestricted keeps the user id but shows
        /// UserLoginFailed's code and description; InvalidCredentials with the setting off shows
        /// its own code and no id.
        /// </summary>
        private Web.Application.Authorization.ForbidenObjectResult UnauthorizedResult(Guid? userId, IdentityError error)
        {
            userId = error?.Code == UiIdentityErrorCodes.InvalidCredentials ? null : userId;
            error = HideErrorCode(error)? UiIdentityErrors.UserLoginFailed() : error;
            return ForbidWithResult(new
            {
                UserId = userId,
                error?.Code,
                error?.Description
            });
        }

        /// <summary>
        /// True only when HideErrorCodesInUi is on and the code is InvalidCredentials or
        /// BasicAuthenticationRestricted. Every other error, and a null one, is shown unchanged.
        /// </summary>
        private bool HideErrorCode(IdentityError error)
        {
            if (_appSettingsOptions.Value.HideErrorCodesInUi)
            {
                if (error?.Code == UiIdentityErrorCodes.InvalidCredentials || error?.Code == UiIdentityErrorCodes.BasicAuthenticationRestricted)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Success gives 200 with no body. Otherwise it gives 400 with the user id and only the
        /// first error, whose code and description are null if the error list is empty.
        /// </summary>
        private ActionResult OkOrBadRequestResult(string userId, IdentityResult result)
        {
            if (result.Succeeded)
            {
                return Ok();
            }

            var error = result.Errors.FirstOrDefault();

            return BadRequest(new
            {
                UserId = userId,
                error?.Code,
                error?.Description
            });
        }
    }
}
