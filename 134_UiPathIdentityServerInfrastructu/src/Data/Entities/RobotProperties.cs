/*
 * Links an IdentityServer4 client secret, by id and navigation, to a partition and a robot user
 * key.
 */
using IdentityServer4.EntityFramework.Entities;
using System;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    public class RobotProperties
    {
        public int ClientSecretId { get; set; }
        public int PartitionId { get; set; }
        public Guid RobotUserKey { get; set; }

        public ClientSecret ClientSecret { get; set; }
    }
}
