/*
 * Declares one asynchronous operation that turns a session id and an optional timestamp into a
 * list of strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Session.Internals;

internal interface ISessionScreenshot
{
    Task<List<string>> Take(int sessionId, DateTimeOffset? dateTime = null);
}
