/*
 * Gives a transaction handler the session present at its start and a callback that stores a
 * replacement.
 */
using System;

namespace UiPath.Oidc;

internal readonly struct TransactionContext(Action<Session?> setCore, Session? existingSession)
{
    private readonly Action<Session?> _setCore = setCore;
    public Session? ExistingSession { get; } = existingSession;

    public Session? SetSession(Session? session)
    {
        _setCore(session);
        return session;
    }
}
