using AutoMapper;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Directory.Local
{
    /// <summary>
    /// Turns the partition's own users and groups into directory entities. The identity name is
    /// the e-mail when UseEmailAsIdentityName is set (and the user has one), else the user name;
    /// the source is the local directory's name.
    /// </summary>
    public static class LocalDirectoryMappings
    {
        public const string UseEmailAsIdentityNameKey = "UseEmailAsIdentityName";
        public const string LocalSourceNameKey = "LocalSourceName";
        public const string DefaultLocalSourceName = "local";

        /// <summary>
        /// Hands the directory settings to a mapping, for <see cref="ToDirectoryEntity"/>.
        /// </summary>
        public static void DirectoryEntityMap(IMappingOperationOptions options, bool useEmailAsIdentityName, string localSourceName)
        {
            options.Items[UseEmailAsIdentityNameKey] = useEmailAsIdentityName;
            options.Items[LocalSourceNameKey] = localSourceName;
        }

        /// <summary>
        /// Reads the settings that <see cref="DirectoryEntityMap"/> put into the mapping; without
        /// them the e-mail is the identity name and the source is "local".
        /// </summary>
        public static DirectoryEntity ToDirectoryEntity(ApplicationUser user, ResolutionContext context)
        {
            var useEmail = true;
            var source = DefaultLocalSourceName;
            if (context != null && context.TryGetItems(out var items))
            {
                if (items.TryGetValue(UseEmailAsIdentityNameKey, out var value) && value is bool flag)
                {
                    useEmail = flag;
                }

                if (items.TryGetValue(LocalSourceNameKey, out var name) && name is string text)
                {
                    source = text;
                }
            }

            return ToDirectoryUser(user, useEmail, source);
        }

        public static DirectoryUser ToDirectoryUser(ApplicationUser user, bool useEmailAsIdentityName, string source)
        {
            if (user == null)
            {
                return null;
            }

            return new DirectoryUser
            {
                Source = source,
                Identifier = user.Id.ToString(),
                AccountName = user.UserName,
                Name = IdentityName(user, useEmailAsIdentityName),
                DisplayName = string.IsNullOrEmpty(user.DisplayName) ? $"{user.Name} {user.Surname}".Trim() : user.DisplayName,
                FirstName = user.Name,
                LastName = user.Surname,
                Email = user.Email,
                JobTitle = user.JobTitle,
                Department = user.Department,
                City = user.City,
                CompanyName = user.CompanyName
            };
        }

        public static DirectoryGroup ToDirectoryGroup(Group group, string source)
        {
            if (group == null)
            {
                return null;
            }

            return new DirectoryGroup
            {
                Source = source,
                Identifier = group.Id.ToString(),
                AccountName = group.Name,
                Name = group.Name,
                DisplayName = group.Name
            };
        }

        public static DirectoryEntityInfo ToDirectoryEntityInfo(ApplicationUser user, bool useEmailAsIdentityName, string source)
        {
            var directoryUser = ToDirectoryUser(user, useEmailAsIdentityName, source);
            return new DirectoryEntityInfo
            {
                Source = source,
                Identifier = directoryUser.Identifier,
                IdentityName = directoryUser.Name,
                DisplayName = directoryUser.DisplayName,
                Email = user.Email,
                Type = DirectoryEntityType.User,
                ObjectType = directoryUser.ObjectType
            };
        }

        public static DirectoryEntityInfo ToDirectoryEntityInfo(Group group, string source)
        {
            return new DirectoryEntityInfo
            {
                Source = source,
                Identifier = group.Id.ToString(),
                IdentityName = group.Name,
                DisplayName = group.Name,
                Type = DirectoryEntityType.Group,
                ObjectType = nameof(DirectoryGroup)
            };
        }

        private static string IdentityName(ApplicationUser user, bool useEmailAsIdentityName)
        {
            return useEmailAsIdentityName && !string.IsNullOrEmpty(user.Email) ? user.Email : user.UserName;
        }
    }
}
