/*
 * A Newtonsoft contract resolver for export that drops members not supported in the given schema
 * version before properties are built. It marks members whose names appear in propertiesToExclude
 * as never serialised.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.TestManagementHub.ProjectMigration;

namespace UiPath.ProjectMigration.CustomJsonContractResolvers;

public class ProjectExportSerializationResolver : DefaultContractResolver
{
    private readonly string? schemaVersion;
    private readonly IEnumerable<string>? propertiesToExclude;

    public ProjectExportSerializationResolver(string schemaVersion, IEnumerable<string>? propertiesToExclude = default)
    {
        this.schemaVersion = schemaVersion;
        this.propertiesToExclude = propertiesToExclude;
    }

    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);

        // This matches the CLR member name, not any name set through JsonProperty.
        if (propertiesToExclude?.Contains(member.Name) is true)
        {
            property.ShouldSerialize = _ => false;
        }

        return property;
    }

    protected override List<MemberInfo>? GetSerializableMembers(Type objectType)
    {
        var members = base.GetSerializableMembers(objectType);
        // A filtered member leaves the contract entirely, so it is skipped when reading too.
        // schemaVersion must parse as a Version.
        return members?.Where(member => member.IsMemberSupportedInSchemaVersion(schemaVersion)).ToList();
    }
}
