using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;
using UiPath.AspNetCore.Authentication.OpenIdConnect.MultiTenant;
using Xunit;

namespace Enterprise.Tests.P195
{
    public class MultiTenantHelperTests
    {
        [Fact]
        public void Azure_AD_authorities_are_told_by_their_login_host()
        {
            Assert.True(MultiTenantHelper.IsAAD("https://LOGIN.microsoftonline.com/common/v2.0"));
            Assert.True(MultiTenantHelper.IsAAD("https://login.microsoftonline.us/tenant"));
            Assert.False(MultiTenantHelper.IsAAD("https://accounts.example.com"));
            Assert.False(MultiTenantHelper.IsAAD(" "));
            Assert.Throws<UriFormatException>(() => MultiTenantHelper.IsAAD("not a url"));
            Assert.True(MultiTenantHelper.IsAAD(new[] { "https://idp.example.com", "https://login.microsoftonline.com/t" }));
            Assert.True(MultiTenantHelper.IsAAD(new AuthenticationProperties(new Dictionary<string, string> { ["OpenId_Authority"] = "https://login.microsoftonline.com/t" })));
            Assert.False(MultiTenantHelper.IsAAD(new AuthenticationProperties()));

            Assert.True(MultiTenantHelper.IsAADB2C("https://Contoso.b2clogin.com/tfp/policy", "contoso.b2clogin.com"));
            Assert.False(MultiTenantHelper.IsAADB2C("not a url", "contoso.b2clogin.com"));
            Assert.False(MultiTenantHelper.IsAADB2C("https://contoso.b2clogin.com", null));
        }

        [Fact]
        public void Windows_and_SAML2_logins_are_told_by_their_provider()
        {
            ExternalLoginInfo Login(string provider) => new ExternalLoginInfo(new ClaimsPrincipal(), provider, "key", provider);

            Assert.True(MultiTenantHelper.IsADLogin(Login("Windows.Scheme")));
            Assert.True(MultiTenantHelper.IsADLogin(Login("Negotiate")));
            Assert.False(MultiTenantHelper.IsADLogin(Login("Saml2")));
            Assert.True(MultiTenantHelper.IsSAML2Login(Login("Saml2")));
        }

        [Fact]
        public void An_issuer_template_accepts_the_tokens_tenant_and_anything_else_is_refused_with_the_configuration()
        {
            var token = new JwtSecurityToken(new JwtHeader(), new JwtPayload { ["tid"] = "t-42" });
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = "https://sts.example.com/{tenantid}/",
                ValidIssuers = new[] { "https://login.microsoftonline.com/{tenantid}/v2.0" },
            };

            Assert.Equal("https://login.microsoftonline.com/t-42/v2.0",
                MultiTenantHelper.ValidateIssuerWithPlaceholder("https://login.microsoftonline.com/t-42/v2.0", token, parameters));
            Assert.Equal("https://sts.example.com/t-42/", MultiTenantHelper.ValidateIssuerWithPlaceholder("https://sts.example.com/t-42/", token, parameters));

            var otherTenant = Assert.Throws<SecurityTokenInvalidIssuerException>(() =>
                MultiTenantHelper.ValidateIssuerWithPlaceholder("https://sts.example.com/t-7/", token, parameters));
            Assert.Equal("https://sts.example.com/t-7/", otherTenant.InvalidIssuer);

            var noTenant = Assert.Throws<SecurityTokenInvalidIssuerException>(() => MultiTenantHelper.ValidateIssuerWithPlaceholder(
                "https://sts.example.com/t-42/", new JwtSecurityToken(new JwtHeader(), new JwtPayload()),
                new TokenValidationParameters { ValidIssuers = new string[0] }));
            Assert.Contains("validationParameters.ValidIssuer: 'null' or validationParameters.ValidIssuers: 'empty'.", noTenant.Message);
        }
    }
}
