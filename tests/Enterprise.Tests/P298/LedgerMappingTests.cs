using System;
using IdentityServer4.EntityFramework.Entities;
using Infrastructure.Data.Entities;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;

namespace Enterprise.Tests.P298
{
    public class LedgerMappingTests
    {
        [Fact]
        public void User_partition_becomes_its_ledger_message_with_a_lowered_email()
        {
            var userId = Guid.NewGuid();
            var organization = Guid.NewGuid();
            var link = new UserPartition
            {
                UserId = userId,
                User = new ApplicationUser { NormalizedEmail = "ANA@EXAMPLE.COM", InvitationAccepted = true },
                Partition = new Partition { GlobalId = organization }
            };

            var message = link.ToLedgerUserPartition();

            Assert.Equal(userId, message.Id);
            Assert.Equal("ana@example.com", message.UserEmail);
            Assert.Equal(organization, message.OrganizationId);
            Assert.True(message.InvitationAccepted);
        }

        [Fact]
        public void User_partition_without_email_or_partition_is_refused()
        {
            Assert.Throws<LedgerException>(() => new UserPartition { User = new ApplicationUser() }.ToLedgerUserPartition());
            Assert.Throws<LedgerException>(() => new UserPartition
            {
                User = new ApplicationUser { NormalizedEmail = "A@B" }
            }.ToLedgerUserPartition());
        }

        [Fact]
        public void Client_secret_maps_to_its_organization_and_a_secret_without_value_is_refused()
        {
            var organization = Guid.NewGuid();
            var secret = new ClientSecret { Value = "s3cret" };

            var mapping = secret.ToLedgerClientSecretToOrgnizationMapping(organization);

            Assert.Equal("s3cret", mapping.ClientSecret);
            Assert.Equal(organization, mapping.PartitionId);
            Assert.Equal("s3cret", secret.GetEntityId());
            Assert.Throws<LedgerException>(() => new ClientSecret().ToLedgerClientSecretToOrgnizationMapping(organization));
        }
    }
}
