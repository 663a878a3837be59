using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using UiPath.Platform.Service.CISJwtTokenParser;
using Xunit;

namespace Enterprise.Tests.P158
{
    public class JwtTokenParserTests
    {
        private static string Token(string issuer = null, string audience = null, params (string Type, string Value)[] claims)
        {
            var list = new List<Claim>();
            foreach (var (type, value) in claims)
            {
                list.Add(new Claim(type, value));
            }
            return new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(issuer, audience, list));
        }

        private static HttpRequest Request(string authorization)
        {
            var context = new DefaultHttpContext();
            if (authorization != null)
            {
                context.Request.Headers["Authorization"] = authorization;
            }
            return context.Request;
        }

        [Fact]
        public void GetTokenFromRequest_reads_the_users_details_from_the_bearer_token()
        {
            var token = Token(claims: new[]
            {
                ("email", "ana@example.com"), ("uid", "u-1"), ("sub", "s-1"), ("email_verified", "true"),
                ("given_name", "Given"), ("family_name", "Family"),
                ("https://cloudrpa/userinfo", "{\"firstName\":\"Ana\"}")
            });

            var jwt = JwtTokenParser.GetTokenFromRequest(Request("Bearer " + token));

            Assert.Equal("ana@example.com", jwt.EmailId);
            Assert.Equal("u-1", jwt.Uid);
            Assert.Equal("s-1", jwt.Sub);
            Assert.True(jwt.IsEmailVerified);
            // The user info claim wins; a name it lacks falls back to the plain claim.
            Assert.Equal("Ana", jwt.FirstName);
            Assert.Equal("Family", jwt.LastName);
        }

        [Fact]
        public void ParseToken_requires_an_email_unless_the_user_comes_through_AAD()
        {
            var token = Token(claims: new[] { ("upn", "bob@tenant.example"), ("email_verified", "false") });

            Assert.Throws<JwtTokenException>(() => JwtTokenParser.ParseToken(token));

            var aad = JwtTokenParser.ParseToken(token, isAAD: true);
            Assert.Equal("bob@tenant.example", aad.EmailId);
            Assert.True(aad.IsEmailVerified);
            Assert.Null(aad.FirstName);
        }

        [Fact]
        public void ParseToken_rejects_text_that_is_no_jwt()
        {
            var e = Assert.Throws<JwtTokenException>(() => JwtTokenParser.ParseToken("not-a-token"));
            Assert.Contains("unreadable", e.Message);
        }

        [Fact]
        public void Requests_without_a_bearer_token_are_refused()
        {
            Assert.Throws<JwtTokenException>(() => JwtTokenParser.GetTokenFromRequest(null));
            Assert.Throws<JwtTokenException>(() => JwtTokenParser.GetTokenFromRequest(Request(null)));
            Assert.Throws<JwtTokenException>(() => JwtTokenParser.GetCISTokenFromRequest(Request(null)));
        }

        [Fact]
        public void GetCISTokenFromRequest_reads_partition_scopes_and_names()
        {
            var partition = Guid.NewGuid();
            var token = Token("https://cis.example", "svc", ("sub", "user-7"), ("prt_id", partition.ToString()), ("prt_adm", "True"),
                ("scope", "Read"), ("scope", "write"), ("email", "c@example.com"), ("first_name", "Cy"), ("last_name", "Dee"));

            var cis = JwtTokenParser.GetCISTokenFromRequest(Request("Bearer " + token));

            Assert.Equal("https://cis.example", cis.Issuer);
            Assert.Equal("user-7", cis.Subject);
            Assert.Equal(partition, cis.PartitionId);
            Assert.True(cis.IsPartitionAdmin);
            Assert.Equal("c@example.com", cis.Email);
            Assert.Equal("Cy", cis.FirstName);
            Assert.Equal("Dee", cis.LastName);
            Assert.True(cis.Scopes.Contains("read"));
            Assert.True(cis.Scopes.Contains("WRITE"));
        }

        [Fact]
        public void ParseCISToken_without_partition_claims_gives_no_partition_and_a_bad_claim_fails()
        {
            var cis = JwtTokenParser.ParseCISToken(Token(claims: ("sub", "x")));
            Assert.Equal(Guid.Empty, cis.PartitionId);
            Assert.False(cis.IsPartitionAdmin);

            Assert.Throws<JwtTokenException>(() => JwtTokenParser.ParseCISToken(Token(claims: ("prt_id", "not-a-guid"))));
        }
    }
}
