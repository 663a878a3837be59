/*
 * Mediator command that carries a solution context, a secret value and an optional existing secret
 * key, and yields an optional Guid.
 */
#pragma warning disable CS1591

using System;
using UiPath.Solutions.Core.Abstractions;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Commands
{
    public record UpsertResourceSecretCommand(ISolutionContext Context, object SecretValue, Guid? ExistingSecretKey) : ICommand<Guid?>;
}
