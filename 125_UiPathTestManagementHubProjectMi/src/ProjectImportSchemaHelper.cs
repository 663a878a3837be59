/*
 * Turns the project-import DTO classes into a readable, JSON-shaped schema text by reflection, and
 * writes that text under a root directory together with a readme and sample attachment files. The
 * public GetSchemaFromTypeDefinition hands one StringBuilder to a private recursive pair,
 * GetSchemaFromTypeDefinition and GetSchemaFromPropertyInfo. That pair walks public properties and
 * skips members removed by the version attributes or the ignore attribute. It prints each enum,
 * intrinsic type, generic collection and nested object in its own form. CreateSchemaFilesForType
 * then copies the finished text into the folder and file names given by the type's
 * ProjectImportSchemaAttribute.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration
{
    public static class ProjectImportSchemaHelper
    {
        public const string LATEST_VERSION = "latest";
        #region Fields
        /// <summary>
        /// Data types that can be directly serialized/sent to the caller.
        /// </summary>
        private static Dictionary<Type, string> _intrinsicTypes = new Dictionary<Type, string>()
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
            { typeof(bool), "bool" }
        };
        public static readonly IEnumerable<string> SUPPORTED_VERSIONS = new List<string>()
        {
            "1.0.0"
        };
        /// <summary>
        /// Root DTO types the schema is meant to cover; nothing in this class iterates the list
        /// itself.
        /// </summary>
        public static readonly IEnumerable<Type> CLASSES_IN_SCHEMA = new List<Type>()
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
            typeof(CustomFieldValuesDto)
        };
        #endregion

        public static bool IsIntrinsicDataType(Type type)
        {
            // Exact key lookup, so a subclass or an unlisted nullable or array type returns false.
            return _intrinsicTypes.ContainsKey(type);
        }

        public static IEnumerable<string> GetEnumValues(Type type)
        {
            List<string> returnValue = new List<string>();

            // Enum.GetValues throws for a non-enum type; within this class it is only reached
            // after an IsEnum check.
            Array arrayOfValues = Enum.GetValues(type);

            foreach (var item in arrayOfValues)
            {
                // ToString on a boxed enum value yields its member name, so an enum with members
                // Active and Closed yields ["Active", "Closed"].
                returnValue.Add(item.ToString());
            }

            return returnValue;
        }

        public static void CreateSchemaFilesForType(Type type, string rootDirectory, string schemaJson)
        {
            // The attribute type must match exactly, so a subclass of ProjectImportSchemaAttribute
            // is not picked up, and a type without the attribute writes nothing.
            var projectImportSchemaAttribute = type.GetCustomAttributes().FirstOrDefault(attr => attr.GetType().Equals(typeof(ProjectImportSchemaAttribute))) as ProjectImportSchemaAttribute;

            if (projectImportSchemaAttribute != null)
            {
                var folder = projectImportSchemaAttribute.Folder;
                // FileName may hold several comma-separated names: "a.json, b.json" becomes
                // ["a.json", "b.json"], and the same schema text is written to each.
                var fileNames = projectImportSchemaAttribute.FileName.Split(',').Select(name => name.Trim()).ToList();

                string directoryPath = Path.Combine(rootDirectory, folder);
                FileSystemHelper.CreateDirectory(directoryPath, true);

                foreach (var fileName in fileNames)
                {
                    var filePath = Path.Combine(directoryPath, fileName);
                    FileSystemHelper.WriteFile(filePath, schemaJson);
                }
            }
        }

        /// <summary>
        /// The level sets the starting indent at two spaces per level; the result is an empty
        /// string when the type is filtered out by version or by the ignore attribute.
        /// </summary>
        public static string GetSchemaFromTypeDefinition(Type type, int level, string schemaVersion)
        {
            StringBuilder returnValue = new StringBuilder();

            GetSchemaFromTypeDefinition(type, level, returnValue, schemaVersion);

            return returnValue.ToString();
        }

        public static void GenerateReadmeFile(string schemaVersion, string rootDirectory)
        {
            StringBuilder readmeContents = new StringBuilder();

            // Sections are appended in a fixed order: version header, folder list, starting notes,
            // then the closing separator and attachment note.
            AddSchemaVersion(readmeContents, schemaVersion);
            AddFolders(readmeContents);
            AddStartingNotes(readmeContents);
            AddEndingNotes(readmeContents);

            var readmePath = Path.Combine(rootDirectory, "readme.txt");
            FileSystemHelper.WriteFile(readmePath, readmeContents.ToString());
        }

        /// <summary>
        /// Builds a sample layout of 5 object folders by 5 files, 25 files in total, under
        /// rootDirectory/attachments; each file's content is its own file name.
        /// </summary>
        public static void GenerateObjectAttachmentFiles(string rootDirectory, string folder)
        {
            var numObjectFolders = 5;
            var numFilesInObjectFolder = 5;

            var attachmentsFolder = Path.Combine(rootDirectory, "attachments");
            FileSystemHelper.CreateDirectory(attachmentsFolder, true);

            for (int index = 0; index < numObjectFolders; index++)
            {
                var objectFolderName = $"object-id-{index}";
                var objectFolder = Path.Combine(attachmentsFolder, objectFolderName);
                FileSystemHelper.CreateDirectory(objectFolder, true);

                for (int index2 = 0; index2 < numFilesInObjectFolder; index2++)
                {
                    var attachmentFileName = $"object-file-{index2}.txt";
                    var attachmentFilePath = Path.Combine(objectFolder, attachmentFileName);
                    FileSystemHelper.WriteFile(attachmentFilePath, attachmentFileName);
                }
            }
        }

        #region Private Methods
        private static void GetSchemaFromTypeDefinition(Type type, int level, StringBuilder stringBuilder, string schemaVersion)
        {
            // Type-level filtering: a root or collection element type outside the queried version,
            // or marked to be ignored, contributes no text at all, not even braces.
            if (!IsTypeSupportedInSchemaVersion(type, schemaVersion) || ShouldIgnoreInSchemaOutput(type))
            {
                return;
            }

            var indentSpaces = GetSpaces(level);

            // At level 1 this prints two spaces and then "{"; the properties follow one level
            // deeper.
            stringBuilder.AppendLine($"{indentSpaces}{{");

            // Properties are emitted in the order reflection returns them, which is not guaranteed
            // to match declaration order.
            foreach (var propertyInfo in type.GetProperties())
            {
                GetSchemaFromPropertyInfo(propertyInfo, level + 1, stringBuilder, schemaVersion);
            }

            stringBuilder.AppendLine($"{indentSpaces}}}");
        }

        private static string GetSpaces(int level)
        {
            // Two spaces per level, so level 3 gives six spaces.
            return new string(' ', level * 2);
        }

        /// <summary>
        /// Prints one property line (or block) and recurses for collections and nested objects.
        /// Branches are tried in order: enum, intrinsic, generic IEnumerable, and any other type as
        /// a nested object.
        /// </summary>
        private static void GetSchemaFromPropertyInfo(PropertyInfo propertyInfo, int level, StringBuilder stringBuilder, string schemaVersion)
        {
            if (!IsPropertySupportedInSchemaVersion(propertyInfo, schemaVersion) || ShouldIgnoreInSchemaOutput(propertyInfo))
            {
                return;
            }

            var indentSpaces = GetSpaces(level);

            var type = propertyInfo.PropertyType;
            var jsonPropertyAttribute = propertyInfo.GetCustomAttribute(typeof(JsonPropertyAttribute)) as JsonPropertyAttribute;
            // A [JsonProperty("id")] attribute makes the schema show "id" instead of the C#
            // property name.
            var propertyName = jsonPropertyAttribute == null ? propertyInfo.Name : jsonPropertyAttribute.PropertyName;


            if (type.IsEnum)
            {
                var enumValues = GetEnumValues(type);

                // An enum property Status with members Active and Closed prints "Status": "string
                // (Active, Closed)".
                stringBuilder.AppendLine($"{indentSpaces}\"{propertyName}\": \"string ({string.Join(", ", enumValues)})\",");
            }
            else if (IsIntrinsicDataType(type))
            {
                // A string property with [MaxLength(256)] prints "Name": "string (256)"; without
                // the attribute it prints just "string".
                stringBuilder.AppendLine($"{indentSpaces}\"{propertyName}\": \"{_intrinsicTypes[propertyInfo.PropertyType] + GetMaxLengthString(propertyInfo)}\",");
            }
            else
            {
                Type IEnumerableTypeParameter = GetGenericIEnumerable(propertyInfo);

                if (IEnumerableTypeParameter != null)
                {
                    stringBuilder.AppendLine($"{indentSpaces}\"{propertyName}\": [");

                    // The element type goes through the type-level version and ignore checks, so a
                    // filtered element type leaves an empty "[ ]" pair.
                    GetSchemaFromTypeDefinition(IEnumerableTypeParameter, level + 1, stringBuilder, schemaVersion);

                    stringBuilder.AppendLine($"{indentSpaces}]");
                }
                else
                {
                    stringBuilder.AppendLine($"{indentSpaces}\"{propertyName}\": {{");

                    // Nested objects recurse property by property without the type-level check, so
                    // only property-level version and ignore attributes apply to them.
                    foreach (var propertyInfo2 in type.GetProperties())
                    {
                        GetSchemaFromPropertyInfo(propertyInfo2, level + 1, stringBuilder, schemaVersion);
                    }

                    stringBuilder.AppendLine($"{indentSpaces}}},");
                }
            }
        }

        private static bool ShouldIgnoreInSchemaOutput(Type type)
        {
            // Presence of the attribute alone decides; it carries no settings that are read here.
            ProjectImportSchemaIgnoreAttribute schemaIgnore = type.GetCustomAttribute(typeof(ProjectImportSchemaIgnoreAttribute)) as ProjectImportSchemaIgnoreAttribute;

            if (schemaIgnore != null)
            {
                return true;
            }

            return false;
        }

        private static bool ShouldIgnoreInSchemaOutput(PropertyInfo propertyInfo)
        {
            ProjectImportSchemaIgnoreAttribute schemaIgnore = propertyInfo.GetCustomAttribute(typeof(ProjectImportSchemaIgnoreAttribute)) as ProjectImportSchemaIgnoreAttribute;

            if (schemaIgnore != null)
            {
                return true;
            }

            return false;
        }

        private static bool IsTypeSupportedInSchemaVersion(Type type, string schemaVersion)
        {
            // The Version constructor throws on text that is not numeric, such as "latest", so
            // schemaVersion has to arrive in a form like "1.0.0".
            Version queriedVersion = new Version(schemaVersion);
            IntroducedInAttribute introducedInAttribute = type.GetCustomAttribute(typeof(IntroducedInAttribute)) as IntroducedInAttribute;
            DeprecatedInAttribute deprecatedInAttribute = type.GetCustomAttribute(typeof(DeprecatedInAttribute)) as DeprecatedInAttribute;

            return IsSupportedSchemaInternal(introducedInAttribute?.Version, deprecatedInAttribute?.Version, queriedVersion);
        }

        private static bool IsPropertySupportedInSchemaVersion(PropertyInfo propertyInfo, string schemaVersion)
        {
            Version queriedVersion = new Version(schemaVersion);
            IntroducedInAttribute introducedInAttribute = propertyInfo.GetCustomAttribute(typeof(IntroducedInAttribute)) as IntroducedInAttribute;
            DeprecatedInAttribute deprecatedInAttribute = propertyInfo.GetCustomAttribute(typeof(DeprecatedInAttribute)) as DeprecatedInAttribute;

            return IsSupportedSchemaInternal(introducedInAttribute?.Version, deprecatedInAttribute?.Version, queriedVersion);
        }

        /// <summary>
        /// Deprecation wins over introduction. With IntroducedIn 1.0.0 and DeprecatedIn 2.0.0,
        /// querying 1.5.0 returns true and querying 2.0.0 returns false. A member with only
        /// DeprecatedIn reaches the final false for every version, because the introduced check
        /// needs a value.
        /// </summary>
        private static bool IsSupportedSchemaInternal(Version introducedIn, Version deprecatedIn, Version queriedVersion)
        {
            // Property is supported still if it does not have any Introduced or Deprecated information
            if (introducedIn == null && deprecatedIn == null)
            {
                return true;
            }

            // Property is not supported if it is deprecated on or before the queried version
            if (deprecatedIn != null && deprecatedIn <= queriedVersion)
            {
                return false;
            }

            // Property is supported if it is introduced on or before the queried version
            if (introducedIn != null && introducedIn <= queriedVersion)
            {
                return true;
            }

            // Property is not supported otherwise
            return false;
        }

        private static Type GetGenericIEnumerable(PropertyInfo propertyInfo)
        {
            Type returnValue = null;

            Type propertyType = propertyInfo.PropertyType;

            // Arrays are not generic types, so they fail this test; only generic collections such
            // as List<T> are matched. Strings never reach here, because they are caught as
            // intrinsic first.
            if ((typeof(IEnumerable)).IsAssignableFrom(propertyType) && propertyType.IsGenericType)
            {
                // Takes the first type argument only, so List<TestStepsDto> yields TestStepsDto.
                returnValue = propertyType.GenericTypeArguments[0];
            }

            return returnValue;
        }

        private static string GetMaxLengthString(PropertyInfo propertyInfo)
        {
            string returnValue = string.Empty;

            // Exact type match; a subclass of MaxLengthAttribute is ignored, and a non-positive
            // Length adds no suffix.
            MaxLengthAttribute maxLengthAttribute = propertyInfo.GetCustomAttributes().FirstOrDefault(attr => attr.GetType().Equals(typeof(MaxLengthAttribute))) as MaxLengthAttribute;

            if (maxLengthAttribute != null && maxLengthAttribute.Length > 0)
            {
                returnValue = $" ({maxLengthAttribute.Length})";
            }

            return returnValue;
        }

        private static void AddSchemaVersion(StringBuilder stringBuilder, string version)
        {
            stringBuilder.AppendLine($"Schema version: {version}");
            stringBuilder.AppendLine(GetLineSeparator());
            stringBuilder.AppendLine();
        }

        private static void AddFolders(StringBuilder stringBuilder)
        {
            // The folder list is fixed text and is not derived from the
            // ProjectImportSchemaAttribute values on the DTOs.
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

            stringBuilder.AppendLine("\nArtifacts (testcases, testsets, requirements, testexecutions, etc.) to be imported have to be specified\nin .json files as specified in the schema below. They have to placed in the folders specified in the\nschema. Files can be named per your choice, but folder names should not be changed.");

            stringBuilder.AppendLine("\nIf there are thousands of objects (testcases, testsets, requirements, testexecutions, etc.) to imported,\nit is recommended to split them into multiple files, e.g. testcases-1.json, testcases-2.json.\nWe recommend maximum of 500 objects in one object file.");

            stringBuilder.AppendLine();
        }

        private static void AddEndingNotes(StringBuilder stringBuilder)
        {
            // Only a separator opens this section; unlike the others, it has no title line.
            stringBuilder.AppendLine(GetLineSeparator());

            stringBuilder.AppendLine("\nPlease note that all the attachments associated with objects have to go under the folder “/attachments”\nin the format: /attachments/<<object-id>>/<<file name>>, where '<<object-id>>' is the Id of the object\nand '<<file name>>' is the name of the attachment.");
        }

        private static string GetLineSeparator(int length = 100)
        {
            // The default width is 100 dashes, used under every readme section heading.
            return new string('-', length);
        }
        #endregion
    }
}
