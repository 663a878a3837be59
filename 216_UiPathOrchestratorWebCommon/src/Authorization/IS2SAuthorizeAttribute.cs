/*
 * Exposes the permission names that an attribute requires for service-to-service calls.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Web.Common.Authorization;

public interface IS2SAuthorizeAttribute
{
    IEnumerable<string> Permissions { get; }
}
