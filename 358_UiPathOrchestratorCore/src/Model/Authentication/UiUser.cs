using System;
using Abp.Authorization.Users;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    /// <summary>
    /// A user of the orchestrator (a person, a directory user or a directory group); a host user has
    /// no tenant. Key is the user's global id, which the identity service knows it by.
    /// </summary>
    public class UiUser : AbpUserBase
    {
        public Guid Key { get; set; }

        public UserType Type { get; set; }

        public bool? BypassBasicAuthRestriction { get; set; }
    }
}
