/*
 * Describes the project import format by reading DTO types through reflection and writing a
 * JSON-like schema, a readme and a sample attachment tree to disk. GetSchemaFromTypeDefinition
 * walks a type's public properties into one StringBuilder, printing scalars, enums and max lengths
 * on single lines and descending into collections and nested objects with two more spaces per
 * level. Types and properties are filtered against the requested schema version by their
 * IntroducedIn and DeprecatedIn attributes, and dropped when marked ProjectImportSchemaIgnore.
 * CreateSchemaFilesForType writes given schema text to the folder and file names on a type's
 * ProjectImportSchema attribute, while GenerateReadmeFile and GenerateObjectAttachmentFiles write
 * under a root directory.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration;

public static class ProjectMigrationSchemaHelper
{
    /// <summary>
    /// This label is not a numeric version, so passing it to the version checks below would fail,
    /// because they build a System.Version from the string.
    /// </summary>
    public const string LatestVersion = "latest";

    /// <summary>
    /// Each entry must parse as System.Version, such as "1.0.0", since every support check
    /// constructs one from the version string.
    /// </summary>
    public static readonly IEnumerable<string> SupportedVersions = new List<string>
    {
        "1.0.0",
    };

    /// <summary>
    /// These are the root DTO types that make up the import schema.
    /// </summary>
    public static readonly IEnumerable<Type> ClassesInSchema = new List<Type>
    {
        typeof(ManifestDto),
        typeof(TestCasesDto),
        typeof(TestSetsDto),
        typeof(RequirementsDto),
        typeof(TestStepsDto),
        typeof(ObjectLabelsDto),
        typeof(TestExecutionsDto),
        typeof(TestCaseLogsDto),
        typeof(TestStepLogsDto),
        typeof(AttachmentsDto),
        typeof(DefectsDto),
        typeof(TestSetTestCaseAssignmentsDto),
        typeof(RequirementTestCaseAssignmentsDto),
        typeof(CustomFieldValuesDto),
    };

    /// <summary>
    /// Lookup is by exact type, so long?, short? or List&lt;Guid&gt; are not intrinsic and fall
    /// through to the collection or nested-object branches of GetSchemaFromPropertyInfo.
    /// </summary>
    private static Dictionary<Type, string> _intrinsicTypes = new()
    {
        { typeof(int), "int" },
        { typeof(int?), "int?" },
        { typeof(long), "long" },
        { typeof(short), "short" },
        { typeof(DateTime), "DateTime" },
        { typeof(DateTime?), "DateTime?" },
        { typeof(string), "string" },
        { typeof(Guid), "Guid" },
        { typeof(Guid?), "Guid?" },
        { typeof(Guid[]), "Guid[]" },
        { typeof(bool), "bool" },
    };

    public static bool IsIntrinsicDataType(Type type)
    {
        return _intrinsicTypes.ContainsKey(type);
    }

    /// <summary>
    /// Enum.GetValues yields members sorted by underlying value, so the printed list follows
    /// numeric order, not declaration order.
    /// </summary>
    public static IEnumerable<string> GetEnumValues(Type type)
    {
        var values = new List<string>();

        foreach (var enumValue in Enum.GetValues(type))
        {
            values.Add(enumValue.ToString()!);
        }

        return values;
    }

    /// <summary>
    /// Every file named on the attribute gets the same schemaJson under rootDirectory/Folder, and a
    /// type without the attribute produces no files.
    /// </summary>
    public static void CreateSchemaFilesForType(Type type, string? rootDirectory, string? schemaJson)
    {
        // The type must match exactly, so a subclass of ProjectImportSchemaAttribute is not picked
        // up.
        var schemaAttribute = type.GetCustomAttributes()
            .FirstOrDefault(attr => attr.GetType().Equals(typeof(ProjectImportSchemaAttribute))) as ProjectImportSchemaAttribute;

        if (schemaAttribute is not null)
        {
            var folder = schemaAttribute.Folder;
            // FileName is comma-separated with blanks dropped, so "testcases.json, ,tc2.json"
            // yields the two names testcases.json and tc2.json.
            var fileNames = schemaAttribute.FileName.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(name => name.Trim()).ToList();

            var folderPath = Path.Combine(rootDirectory!, folder);
            folderPath.CreateDirectory(true);

            foreach (var fileName in fileNames)
            {
                var filePath = Path.Combine(folderPath, fileName);
                filePath.WriteFile(schemaJson!);
            }
        }
    }

    /// <summary>
    /// Renders into a fresh builder, so the result is an empty string when the type is unsupported
    /// in schemaVersion or marked to be ignored.
    /// </summary>
    public static string GetSchemaFromTypeDefinition(Type type, int level, string schemaVersion)
    {
        var stringBuilder = new StringBuilder();
        GetSchemaFromTypeDefinition(type, level, stringBuilder, schemaVersion);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Writes rootDirectory/readme.txt from fixed sections in this order: the version heading, the
    /// folder list, the general notes and the attachment-path notes.
    /// </summary>
    public static void GenerateReadmeFile(string schemaVersion, string? rootDirectory)
    {
        var content = new StringBuilder();

        AddSchemaVersion(content, schemaVersion);
        AddFolders(content);
        AddStartingNotes(content);
        AddEndingNotes(content);

        var filePath = Path.Combine(rootDirectory!, "readme.txt");
        filePath.WriteFile(content.ToString());
    }

    /// <summary>
    /// The sample tree has 5 folders, object-id-0 to object-id-4, each holding object-file-0.txt to
    /// object-file-4.txt. That makes 25 files, and each file contains its own name.
    /// </summary>
    public static void GenerateObjectAttachmentFiles(string rootDirectory, string folder)
    {
        var attachmentsCount = 5;   // 5 attachments per object
        var objectCount = 5;    // 5 objects

        var directory = Path.Combine(rootDirectory, "attachments");
        directory.CreateDirectory(true);

        for (var objIdx = 0; objIdx < objectCount; objIdx++)
        {
            var fileName = $"object-id-{objIdx}";
            var objDirectory = Path.Combine(directory, fileName);
            objDirectory.CreateDirectory(true);

            for (var attachIdx = 0; attachIdx < attachmentsCount; attachIdx++)
            {
                var attachmentName = $"object-file-{attachIdx}.txt";
                var attachmentPath = Path.Combine(objDirectory, attachmentName);
                attachmentPath.WriteFile(attachmentName);
            }
        }
    }

    /// <summary>
    /// schemaVersion must be a non-null numeric version such as "1.0.0", or the Version constructor
    /// throws before any attribute is read.
    /// </summary>
    public static bool IsMemberSupportedInSchemaVersion(this MemberInfo member, string? schemaVersion)
    {
        var version = new Version(schemaVersion!);
        var introducedInAttribute = member.GetCustomAttribute(typeof(IntroducedInAttribute)) as IntroducedInAttribute;
        var deprecatedInAttribute = member.GetCustomAttribute(typeof(DeprecatedInAttribute)) as DeprecatedInAttribute;

        var result = IsSupportedSchemaInternal(introducedInAttribute?.Version, deprecatedInAttribute?.Version, version);

        return result;
    }

    /// <summary>
    /// This applies the same rule as for members to a type's own attributes, so an entire DTO can
    /// be gated by version.
    /// </summary>
    private static bool IsTypeSupportedInSchemaVersion(Type type, string? schemaVersion)
    {
        var version = new Version(schemaVersion!);
        var introducedInAttribute = type.GetCustomAttribute(typeof(IntroducedInAttribute)) as IntroducedInAttribute;
        var deprecatedInAttribute = type.GetCustomAttribute(typeof(DeprecatedInAttribute)) as DeprecatedInAttribute;

        var result = IsSupportedSchemaInternal(introducedInAttribute?.Version, deprecatedInAttribute?.Version, version);

        return result;
    }

    private static bool IsPropertySupportedInSchemaVersion(PropertyInfo propertyInfo, string schemaVersion)
    {
        var version = new Version(schemaVersion!);
        var introducedInAttribute = propertyInfo.GetCustomAttribute(typeof(IntroducedInAttribute)) as IntroducedInAttribute;
        var deprecatedInAttribute = propertyInfo.GetCustomAttribute(typeof(DeprecatedInAttribute)) as DeprecatedInAttribute;

        var result = IsSupportedSchemaInternal(introducedInAttribute?.Version, deprecatedInAttribute?.Version, version);

        return result;
    }

    /// <summary>
    /// Emits an opening brace, each public property at level+1 and then a closing brace with no
    /// trailing comma. An unsupported or ignored type emits nothing at all, not even the braces.
    /// </summary>
    private static void GetSchemaFromTypeDefinition(Type type, int level, StringBuilder stringBuilder, string schemaVersion)
    {
        if (!IsTypeSupportedInSchemaVersion(type, schemaVersion) || ShouldIgnoreInSchemaOutput(type))
        {
            return; // do nothing if type is not supported in given schema version
        }

        var spaces = GetSpaces(level);
        stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}{{");

        // Reflection does not guarantee the order of properties, so field order in the output
        // follows whatever the runtime returns.
        var properties = type.GetProperties();
        foreach (var property in properties)
        {
            GetSchemaFromPropertyInfo(property, level + 1, stringBuilder, schemaVersion);
        }

        stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}}}");
    }

    /// <summary>
    /// Two spaces per level, so level 3 gives six spaces.
    /// </summary>
    private static string GetSpaces(int level)
    {
        return new string(' ', level * 2);
    }

    /// <summary>
    /// The branch is chosen in a fixed order: enum, then intrinsic type, then generic collection,
    /// and otherwise a nested object whose properties are expanded inline.
    /// </summary>
    private static void GetSchemaFromPropertyInfo(PropertyInfo propertyInfo, int level, StringBuilder stringBuilder, string schemaVersion)
    {
        if (!IsPropertySupportedInSchemaVersion(propertyInfo, schemaVersion) || ShouldIgnoreInSchemaOutput(propertyInfo))
        {
            return; // do nothing if property is not supported in given schema version
        }

        var spaces = GetSpaces(level);
        var propertyType = propertyInfo.PropertyType;
        var jsonPropertyAttribute = propertyInfo.GetCustomAttribute(typeof(JsonPropertyAttribute)) as JsonPropertyAttribute;
        // The JsonProperty name is used when set, so the schema shows the same field names the
        // serialiser writes.
        var propertyName = jsonPropertyAttribute?.PropertyName ?? propertyInfo.Name;

        if (propertyType.IsEnum)
        {
            var enumValues = GetEnumValues(propertyType);
            // For an enum with members Open and Closed on a property named status, this prints
            // "status": "string (Open, Closed)",
            stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}\"{propertyName}\": \"string ({string.Join(", ", enumValues)})\",");
        }
        else if (IsIntrinsicDataType(propertyType))
        {
            // A string property name with [MaxLength(256)] prints "name": "string (256)", and
            // without the attribute it prints "name": "string",
            stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}\"{propertyName}\": \"{_intrinsicTypes[propertyInfo.PropertyType]}{GetMaxLengthString(propertyInfo)}\",");
        }
        else
        {
            // Only generic types qualify, such as List<TestCaseDto>. Arrays are not generic types,
            // so any array other than the intrinsic Guid[] falls to the object branch.
            var genericIEnumerable = GetGenericIEnumerable(propertyInfo);

            if (genericIEnumerable != null)
            {
                stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}\"{propertyName}\": [");

                // The element type is written as one object template inside the brackets, one
                // level deeper, and passes through the type-level version and ignore checks.
                GetSchemaFromTypeDefinition(genericIEnumerable, level + 1, stringBuilder, schemaVersion);

                // Unlike scalar lines and nested objects, the closing bracket gets no trailing
                // comma.
                stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}]");
            }
            else
            {
                // Nested objects are expanded property by property, so the nested type's own
                // IntroducedIn, DeprecatedIn and ignore attributes are not consulted here. Only
                // the root and collection element types get those checks.
                stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}\"{propertyName}\": {{");

                var properties = propertyType.GetProperties();
                foreach (var property in properties)
                {
                    GetSchemaFromPropertyInfo(property, level + 1, stringBuilder, schemaVersion);
                }

                stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"{spaces}}},");
            }
        }
    }

    /// <summary>
    /// Only the presence of the ignore attribute matters; none of its values are read.
    /// </summary>
    private static bool ShouldIgnoreInSchemaOutput(Type type)
    {
        var projectImportSchemaIgnoreAttribute = type.GetCustomAttribute(typeof(ProjectImportSchemaIgnoreAttribute)) as ProjectImportSchemaIgnoreAttribute;

        if (projectImportSchemaIgnoreAttribute is not null)
        {
            return true;
        }

        return false;
    }

    private static bool ShouldIgnoreInSchemaOutput(PropertyInfo propertyInfo)
    {
        var projectImportSchemaIgnoreAttribute = propertyInfo.GetCustomAttribute(typeof(ProjectImportSchemaIgnoreAttribute)) as ProjectImportSchemaIgnoreAttribute;

        if (projectImportSchemaIgnoreAttribute is not null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deprecation is checked before introduction. With introducedIn 1.0.0 and deprecatedIn 2.0.0,
    /// a query for 1.5.0 is supported, while 2.0.0 and 0.9.0 are not. A member with only
    /// DeprecatedIn reaches the final false for every version. Versions compare component by
    /// component, and "1.0" counts as lower than "1.0.0".
    /// </summary>
    private static bool IsSupportedSchemaInternal(Version introducedIn, Version deprecatedIn, Version queriedVersion)
    {
        if (introducedIn == null && deprecatedIn == null)
        {
            return true; // no custom attributes, therefore supported by default.
        }

        if (deprecatedIn != null && deprecatedIn <= queriedVersion)
        {
            return false; // if member is deprecated, return false
        }

        if (introducedIn != null && introducedIn <= queriedVersion)
        {
            return true; // if schema version is greater than or equal to introduced in version, member is supported
        }

        return false; // in other cases it's not supported
    }

    /// <summary>
    /// Takes the first generic argument of any generic IEnumerable type: TestCaseDto for
    /// List&lt;TestCaseDto&gt;, and the key type for Dictionary&lt;K, V&gt;.
    /// </summary>
    private static Type? GetGenericIEnumerable(PropertyInfo propertyInfo)
    {
        Type? genericArgument = null;

        var propertyType = propertyInfo.PropertyType;

        if (typeof(IEnumerable).IsAssignableFrom(propertyType) && propertyType.IsGenericType)
        {
            genericArgument = propertyType.GenericTypeArguments[0];
        }

        return genericArgument;
    }

    /// <summary>
    /// Only a MaxLength with a positive length adds a suffix. The parameterless MaxLength() has
    /// Length -1 and adds nothing, and the exact-type match ignores subclasses.
    /// </summary>
    private static string GetMaxLengthString(PropertyInfo propertyInfo)
    {
        string lengthString = string.Empty;

        var attribute = propertyInfo.GetCustomAttributes()
            .FirstOrDefault(attr => attr.GetType().Equals(typeof(MaxLengthAttribute))) as MaxLengthAttribute;

        if (attribute != null && attribute.Length > 0)
        {
            lengthString = $" ({attribute.Length})";
        }

        return lengthString;
    }

    private static void AddSchemaVersion(StringBuilder stringBuilder, string version)
    {
        stringBuilder.AppendLine(CultureInfo.InvariantCulture, $"Schema version: {version}");
        stringBuilder.AppendLine(GetLineSeparator());
        stringBuilder.AppendLine();
    }

    /// <summary>
    /// The folder list is fixed text, not built from ClassesInSchema or the schema attributes, so
    /// adding a DTO does not change it.
    /// </summary>
    private static void AddFolders(StringBuilder stringBuilder)
    {
        stringBuilder.AppendLine("Folders");
        stringBuilder.AppendLine(GetLineSeparator());
        stringBuilder.AppendLine("");
        stringBuilder.AppendLine("objects/testcases");
        stringBuilder.AppendLine("objects/testsets");
        stringBuilder.AppendLine("objects/requirements");
        stringBuilder.AppendLine("objects/teststeps");
        stringBuilder.AppendLine("objects/objectlabels");
        stringBuilder.AppendLine("objects/testexecutions");
        stringBuilder.AppendLine("objects/testcaselogs");
        stringBuilder.AppendLine("objects/teststeplogs");
        stringBuilder.AppendLine("objects/attachments");
        stringBuilder.AppendLine("objects/defects");
        stringBuilder.AppendLine("objects/testsettestcaseassignments");
        stringBuilder.AppendLine("objects/requirementtestcaseassignments");
        stringBuilder.AppendLine("attachments");
        stringBuilder.AppendLine("objects/customfieldvalues");
        stringBuilder.AppendLine();
    }

    private static void AddStartingNotes(StringBuilder stringBuilder)
    {
        stringBuilder.AppendLine("Things to keep in mind");
        stringBuilder.AppendLine(GetLineSeparator());
        // The verbatim string begins with a line break, so each note is preceded by a blank line.
        stringBuilder.AppendLine(@"
Artifacts (testcases, testsets, requirements, testexecutions, etc.) to be imported have to be specified
in .json files as specified in the schema below. They have to placed in the folders specified in the
schema. Files can be named per your choice, but folder names should not be changed.");

        stringBuilder.AppendLine(@"
If there are thousands of objects (testcases, testsets, requirements, testexecutions, etc.) to imported,
it is recommended to split them into multiple files, e.g. testcases-1.json, testcases-2.json.
We recommend maximum of 500 objects in one object file.");

        stringBuilder.AppendLine();
    }

    private static void AddEndingNotes(StringBuilder stringBuilder)
    {
        stringBuilder.AppendLine(GetLineSeparator());
        stringBuilder.AppendLine(@"
Please note that all the attachments associated with objects have to go under the folder “/attachments”
in the format: /attachments/<<object-id>>/<<file name>>, where '<<object-id>>' is the Id of the object
and '<<file name>>' is the name of the attachment.");
    }

    /// <summary>
    /// By default this is a row of 100 dashes, used under every readme heading.
    /// </summary>
    private static string GetLineSeparator(int length = 100)
    {
        return new string('-', length);
    }
}
