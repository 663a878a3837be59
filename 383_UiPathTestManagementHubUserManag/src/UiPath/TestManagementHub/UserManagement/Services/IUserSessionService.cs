/*
 * Contract for user session storage: create or update a session from a command and get its Guid,
 * attach tokens, fetch one by Guid, delete it, and purge sessions older than a cutoff in batches.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.UserManagement.Services;

public interface IUserSessionService
{
    Task<Guid> CreateOrUpdateSession(CreateUserSession cmd);

    Task StoreTokens(UpdateSessionTokens cmd);

    Task<UserSessionDto> GetById(Guid sessionId, bool throwNotFound = true);

    Task DeleteById(Guid sessionId);
    
    ValueTask<(int, int)> DeleteExpiredSessions(DateTime expiration, int batchSize, CancellationToken ct);
}
