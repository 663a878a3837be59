using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Kms.Infrastructure;
using UiPath.KMS.Controllers;
using UiPath.KMS.Services;
using Xunit;

namespace Enterprise.Tests.P147
{
    public class ValidatePartitionAttributeTests
    {
        private static readonly Guid Partition = Guid.NewGuid();
        private static readonly Guid KnownKey = Guid.NewGuid();

        // The service's database in memory, holding the known key's DEK.
        private static readonly SqliteConnection Database = Open();

        private static SqliteConnection Open()
        {
            var connection = new SqliteConnection("DataSource=:memory:");
            connection.Open();
            using var db = new KmsDbContext(new DbContextOptionsBuilder<KmsDbContext>().UseSqlite(connection).Options);
            db.Database.EnsureCreated();
            db.KmsDeks.Add(new KmsDek { KmsKeyId = KnownKey, PartitionId = Partition });
            db.SaveChanges();
            return connection;
        }

        private static ActionExecutingContext Context(string subType, string prtId, string argumentName, Guid argument, bool check = true)
        {
            var services = new ServiceCollection();
            services.Configure<KmsFeatureFlags>(f => f.KmsUserTokenPartitionCheck = check);
            services.AddDbContext<KmsDbContext>(options => options.UseSqlite(Database));
            services.AddScoped<IKmsDekService, KmsDekService>();

            var claims = new List<Claim>();
            if (subType != null) claims.Add(new Claim("sub_type", subType));
            if (prtId != null) claims.Add(new Claim("prt_id", prtId));

            var httpContext = new DefaultHttpContext
            {
                RequestServices = services.BuildServiceProvider().CreateScope().ServiceProvider,
                User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Bearer")),
            };
            var actionContext = new ActionContext(httpContext, new RouteData(), new ActionDescriptor());
            return new ActionExecutingContext(actionContext, new List<IFilterMetadata>(),
                new Dictionary<string, object> { [argumentName] = argument }, controller: null);
        }

        private static async Task<bool> Run(ValidatePartitionAttribute filter, ActionExecutingContext context)
        {
            var nextCalled = false;
            await filter.OnActionExecutionAsync(context, () =>
            {
                nextCalled = true;
                return Task.FromResult<ActionExecutedContext>(null);
            });
            return nextCalled;
        }

        private static async Task<int> Refusal(ValidatePartitionAttribute filter, ActionExecutingContext context) =>
            (await Assert.ThrowsAsync<HttpResponseException>(() => Run(filter, context))).StatusCode;

        [Fact]
        public async Task UserTokenOfThePartition_RunsTheAction_WhateverTheClaimsCase()
        {
            var context = Context("user", Partition.ToString().ToUpperInvariant(), "partitionGlobalId", Partition);

            Assert.True(await Run(new ValidatePartitionAttribute(), context));
        }

        [Fact]
        public async Task WithTheSwitchOff_NoTokenIsChecked()
        {
            Assert.True(await Run(new ValidatePartitionAttribute(), Context(null, null, "partitionGlobalId", Partition, check: false)));
        }

        [Fact]
        public async Task TokenKindsAndPartitions_AreRefusedWith401_ExceptInternalServices()
        {
            var filter = new ValidatePartitionAttribute();

            Assert.Equal(401, await Refusal(filter, Context(null, Partition.ToString(), "partitionGlobalId", Partition)));
            Assert.Equal(401, await Refusal(filter, Context("robot", Partition.ToString(), "partitionGlobalId", Partition)));
            Assert.Equal(401, await Refusal(filter, Context("service.external", Guid.NewGuid().ToString(), "partitionGlobalId", Partition)));
            Assert.Equal(401, await Refusal(filter, Context("user", null, "partitionGlobalId", Partition)));
            Assert.True(await Run(filter, Context("service.internal", null, "partitionGlobalId", Partition)));
        }

        [Fact]
        public async Task KeyIdLookup_TakesThePartitionOfTheKey_AndAnUnknownKeyIs404()
        {
            var filter = new ValidatePartitionAttribute(useKmsKeyIdForPartitionLookup: true);

            Assert.True(await Run(filter, Context("user", Partition.ToString(), "kmsKeyId", KnownKey)));
            Assert.Equal(401, await Refusal(filter, Context("user", Guid.NewGuid().ToString(), "kmsKeyId", KnownKey)));
            Assert.Equal(404, await Refusal(filter, Context("service.internal", null, "kmsKeyId", Guid.NewGuid())));
        }
    }
}
