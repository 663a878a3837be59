/*
 * Defines an async callback that receives a TransactionContext and a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Oidc;

internal delegate Task TransactionHandler(TransactionContext context, CancellationToken ct);
