/*
 * Builds the HTTP retry policy: transient failures are retried RetryCount times, waiting
 * exponentially longer each time, with random jitter and a cap of 32 seconds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Security.Cryptography;
using Polly;
using Polly.Extensions.Http;
using UiPath.Core.Resiliency.Definition;

namespace UiPath.Core.Resiliency.http
{
    [ExcludeFromCodeCoverage]
    public static class RetryPolicyExtension
    {
        const int MaxDelayInMilliseconds = 32000;

        // .NET Framework has no RandomNumberGenerator.GetInt32: the jitter comes from one shared generator.
        private static readonly Random Jitter = new Random();

        public static IAsyncPolicy<HttpResponseMessage> GetBasicHttpPolicy(IRetryPolicyConfig retryPolicyConfig)
        {
            // With RetryCount set to 3, a request is sent at most four times in total.
            return HttpPolicyExtensions
                .HandleTransientHttpError() // HttpRequestException, 408 or 5xx status codes
                .WaitAndRetryAsync(
                    retryCount: retryPolicyConfig.RetryCount,
                    retryAttempt => GetWaitTimeBeforeRetryAttempt(retryAttempt)
                );
        }

        /**
         * Exponential back off
         */
        private static TimeSpan GetWaitTimeBeforeRetryAttempt(int retryAttempt)
        {
            // Attempt n waits 2^(n-1) seconds plus 0 to 999 ms. Attempt 1 waits 1000 to 1999 ms
            // and attempt 3 waits 4000 to 4999 ms. From attempt 6 on, the base is at least 32000,
            // so the cap holds the wait at exactly 32000 ms.
            var exponentialBackOff = Math.Pow(2, (retryAttempt - 1)) * 1000;
            int randomBackOff;
            // System.Random is not thread-safe, so concurrent retries take turns on the shared
            // instance.
            lock (Jitter)
                randomBackOff = Jitter.Next(0, 1000);
            return TimeSpan.FromMilliseconds(Math.Min(exponentialBackOff + randomBackOff, MaxDelayInMilliseconds));
        }
    }
}
