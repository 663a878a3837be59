using System;
using System.Net;
using System.Net.Http;
using Microsoft.Rest;
using UiPath.Testing.Activities.Extensions;
using Xunit;

namespace Enterprise.Tests.P220
{
    /// <summary>
    /// The testing activities read a REST client's failure by its status, wherever the failure sits in the
    /// exception chain, and carry screenshots as base64 text.
    /// </summary>
    public class TestingActivitiesExtensionsTests
    {
        private static HttpOperationException Failure(HttpStatusCode status) => new HttpOperationException("failed")
        {
            Response = new HttpResponseMessageWrapper(new HttpResponseMessage(status), string.Empty)
        };

        [Fact]
        public void A_status_is_found_through_the_inner_exceptions()
        {
            var wrapped = new InvalidOperationException("outer", new AggregateException(Failure(HttpStatusCode.NotFound)));

            Assert.True(wrapped.NotFound());
            Assert.False(wrapped.Unauthorized());
            Assert.True(new Exception("outer", Failure(HttpStatusCode.Unauthorized)).Unauthorized());
            Assert.False(new InvalidOperationException("no response").NotFound());
        }

        [Fact]
        public void Images_go_to_base64_and_back_and_bad_text_gives_no_bytes()
        {
            var bytes = new byte[] { 137, 80, 78, 71, 0, 255 };

            Assert.Equal(bytes, bytes.ToBase64String().ToByteArray());
            Assert.Equal(string.Empty, ((byte[])null).ToBase64String());
            Assert.Empty("not base64!".ToByteArray());
            Assert.Empty("  ".ToByteArray());
        }
    }
}
