/*
 * Wraps RobotClient behind IRobotClientWrapper, built through a replaceable Create factory. An
 * access-token call that runs too long is reported as RobotAccessTokenTimeoutException.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.Robot.Api;
using UiPath.Semantic.Activities.Exceptions;
using IRobot = UiPath.ClipboardAI.Models.Contracts.IRobotClientWrapper;

namespace UiPath.ClipboardAI.Models;

[ExcludeFromCodeCoverage]
internal class RobotClientWrapper : IRobot
{
    private const int AccessTokenTimeout = 40;

     private readonly RobotClient _robotClient;

     private RobotClientWrapper()
        => _robotClient = new RobotClient();

     /// <summary>
     /// Settable, so another factory can take the place of the default wrapper.
     /// </summary>
     public static Func<IRobot> Create { get; set; } = () => new RobotClientWrapper();

     public async Task<string?> GetAccessTokenAsync(bool refresh, CancellationToken token)
     {
         try
         {
             // WaitAsync stops waiting after AccessTokenTimeout seconds but does not cancel the
             // underlying call.
             return await _robotClient
                 .GetAccessToken(refresh, token)
                 .WaitAsync(TimeSpan.FromSeconds(AccessTokenTimeout));
         }
         catch (TimeoutException)
         {
             throw new RobotAccessTokenTimeoutException();
         }
         catch (OperationCanceledException)
         {
             // A cancellation that the caller's token did not request is reported as a timeout.
             // Only the caller's own cancellation is rethrown.
             if (!token.IsCancellationRequested)
             {
                 throw new RobotAccessTokenTimeoutException();
             }

             throw;
         }
     }
}
