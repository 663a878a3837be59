/*
 * Declares a synchronous method that returns a sequence of Language entities.
 */
using System.Collections.Generic;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ILanguageService
    {
        IEnumerable<Language> GetAll();
    }
}
