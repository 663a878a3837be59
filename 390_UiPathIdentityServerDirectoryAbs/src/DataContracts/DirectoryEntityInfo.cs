/*
 * Describes one directory search result as flat text fields plus a user or group kind.
 * IDirectoryAdapter.SearchAsync returns a sequence of these instead of full entities.
 */
using System;

namespace UiPath.IdentityServer.Directory.Abstractions.DataContracts
{
    public class DirectoryEntityInfo
    {
        public string Source { get; set; }

        public string Identifier { get; set; }

        public string IdentityName { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public DirectoryEntityType Type { get; set; }

        public string Domain { get; set; }

        public string ObjectType { get; set; }
    }
}
