/*
 * Serves localisation data to clients: the list of available languages mapped to DTOs, and a
 * dictionary of client-side translation strings for one language code. Neither action carries an
 * Authorize attribute. Both are synchronous and hand the call straight to the language or
 * translation service.
 */
using System.Collections.Generic;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    public class LanguageController : BaseApiController
    {
        private readonly ILanguageService _languageService;
        private readonly ITranslationService _translationService;

        public LanguageController(IMapper mapper, ILanguageService languageService,
            ITranslationService translationService)
            : base(mapper)
        {
            _languageService = languageService;
            _translationService = translationService;
        }

        [HttpGet]
        public ActionResult<IEnumerable<LanguageDto>> GetLanguages()
        {
            var languages = _languageService.GetAll();
            return Ok(Mapper.Map<IEnumerable<LanguageDto>>(languages));
        }

        [HttpGet("{languageCode}/translations")]
        public ActionResult<IDictionary<string, string>> GetClientTranslations(string languageCode)
        {
            // The language code from the route is passed on unchecked, so whatever the translation
            // service returns for it, including for an unknown code, is sent back with 200.
            return Ok(_translationService.GetClientTranslations(languageCode));
        }
    }
}
