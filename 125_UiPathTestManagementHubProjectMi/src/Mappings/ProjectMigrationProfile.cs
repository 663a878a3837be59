/*
 * Registers the AutoMapper maps for project import and export jobs. Incoming job requests become
 * job commands, and job commands become stored job entities. When a command has no manifest, or an
 * update's manifest value equals its type's default, the manifest fields map to default values.
 * Maps for attachments, step logs and object logs run in both directions between commands,
 * entities and DTOs. Package DTOs become the creation commands used on import, and test management
 * DTOs become the package DTOs of the same name used on export.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Domain;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.ProjectMigration.Mappings;

/// <summary>
/// Mapping configuration for the project migration service.
/// </summary>
public class ProjectMigrationProfile : Profile
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public ProjectMigrationProfile()
    {
        // Convention-only map, so every entity member that shares a name with a DTO member is
        // copied as is.
        CreateMap<ProjectMigrationJobEntity, ProjectMigrationJobDto>();

        // Type is forced to ProjectImport whatever the request holds. Options is turned into text
        // and parsed again, so its text must be a JSON object, because JObject.Parse throws for
        // arrays or scalars.
        CreateMap<CreateProjectImportJobRequest, CreateProjectMigrationJob>()
            .ForMember(dest => dest.Type, opt => opt.MapFrom(src => MigrationJobType.ProjectImport))
            .ForMember(dest => dest.Options, opt => opt.MapFrom(src => JObject.Parse(src.Options.ToString())));

        // Unlike the import map, this map also forces Status to InProgress. An import command's
        // Status is left to name matching or to its default.
        CreateMap<CreateProjectExportJobRequest, CreateProjectMigrationJob>()
            .ForMember(dest => dest.Type, opt => opt.MapFrom(src => MigrationJobType.ProjectExport))
            .ForMember(dest => dest.Status, opt => opt.MapFrom(src => MigrationJobStatus.InProgress))
            .ForMember(dest => dest.Options, opt => opt.MapFrom(src => JObject.Parse(src.Options.ToString())));

        // Each manifest field goes through the single-argument helper, so a command without a
        // manifest yields nulls or defaults here instead of reading through a null Manifest.
        CreateMap<CreateProjectMigrationJob, ProjectMigrationJobEntity>()
            .ForMember(dest => dest.ProjectDetails, opt => opt.MapFrom(src => GetMigrationJobProperty(src, () => src.Manifest.ProjectDetails)))
            .ForMember(dest => dest.ObjectCountDetails, opt => opt.MapFrom(src => GetMigrationJobProperty(src, () => src.Manifest.ObjectCountDetails)))
            .ForMember(dest => dest.SchemaVersion, opt => opt.MapFrom(src => GetMigrationJobProperty(src, () => src.Manifest.SchemaVersion)))
            .ForMember(dest => dest.TMPackageId, opt => opt.MapFrom(src => GetMigrationJobProperty<Guid?>(src, () => src.Manifest.TMPackageId)))
            .ForMember(dest => dest.PackageName, opt => opt.MapFrom(src => GetMigrationJobProperty(src, () => src.Manifest.PackageName)))
            .ForMember(dest => dest.PackageSize, opt => opt.MapFrom(src => GetMigrationJobProperty<long?>(src, () => src.Manifest.PackageSize)))
            .ForMember(dest => dest.Options, opt => opt.MapFrom(src => src.Options))
            .ForMember(dest => dest.ChunkSize, opt => opt.MapFrom(src => GetMigrationJobProperty<int?>(src, () => src.Manifest.ChunkSize)));

        CreateMap<UpdateProjectMigrationJobRequest, UpdateProjectMigrationJob>();

        // Each manifest field goes through the two-argument helper, which also drops values equal
        // to their type's default. For example, a PackageSize of 0 compares equal to
        // default(long), so the entity gets a null PackageSize. A TMPackageId of Guid.Empty maps
        // to null the same way.
        CreateMap<UpdateProjectMigrationJob, ProjectMigrationJobEntity>()
            .ForMember(dest => dest.ProjectDetails, opt => opt.MapFrom(src => GetMigrationJobProperty(src, src.Manifest.ProjectDetails, () => src.Manifest.ProjectDetails)))
            .ForMember(dest => dest.ObjectCountDetails, opt => opt.MapFrom(src => GetMigrationJobProperty(src, src.Manifest.ObjectCountDetails, () => src.Manifest.ObjectCountDetails)))
            .ForMember(dest => dest.SchemaVersion, opt => opt.MapFrom(src => GetMigrationJobProperty(src, src.Manifest.SchemaVersion, () => src.Manifest.SchemaVersion)))
            .ForMember(dest => dest.TMPackageId, opt => opt.MapFrom(src => GetMigrationJobProperty<Guid?, Guid>(src, src.Manifest.TMPackageId, () => src.Manifest.TMPackageId)))
            .ForMember(dest => dest.PackageName, opt => opt.MapFrom(src => GetMigrationJobProperty(src, src.Manifest.PackageName, () => src.Manifest.PackageName)))
            .ForMember(dest => dest.PackageSize, opt => opt.MapFrom(src => GetMigrationJobProperty<long?, long>(src, src.Manifest.PackageSize, () => src.Manifest.PackageSize)))
            .ForMember(dest => dest.ChunkSize, opt => opt.MapFrom(src => GetMigrationJobProperty<int?, int>(src, src.Manifest.ChunkSize, () => src.Manifest.ChunkSize)));

        // Project Migration Attachment
        CreateMap<CreateProjectMigrationAttachmentRequest, CreateProjectMigrationAttachment>();
        // The create, read and delete attachment maps cover command to entity and entity to DTO.
        // Only name matching is used.
        CreateMap<CreateProjectMigrationAttachment, ProjectMigrationAttachmentEntity>();
        CreateMap<ProjectMigrationAttachmentEntity, ProjectMigrationAttachmentDto>();
        // A delete command is mapped to an entity as well, so its members fill an entity by name.
        CreateMap<DeleteProjectMigrationAttachment, ProjectMigrationAttachmentEntity>();

        // Project Migration StepLog
        CreateMap<CreateProjectMigrationStepLog, ProjectMigrationStepLogEntity>();
        // The step log maps run both ways, so a step log DTO can become an update command or an
        // entity again.
        CreateMap<UpdateProjectMigrationStepLog, ProjectMigrationStepLogEntity>();
        CreateMap<ProjectMigrationStepLogEntity, ProjectMigrationStepLogDto>();
        CreateMap<ProjectMigrationStepLogDto, UpdateProjectMigrationStepLog>();
        CreateMap<ProjectMigrationStepLogDto, ProjectMigrationStepLogEntity>();

        // Project Migration ObjectLog
        CreateMap<CreateObjectMigrationLog, ObjectMigrationLogEntity>();
        // The object log maps also run both ways, from DTO to entity and command and from entity
        // back to DTO.
        CreateMap<ObjectMigrationLogDto, ObjectMigrationLogEntity>();
        CreateMap<ObjectMigrationLogEntity, ObjectMigrationLogDto>();
        CreateMap<ObjectMigrationLogDto, CreateObjectMigrationLog>();

        // Project Import Automap mappings
        // Mapping from project migration package to TM entities
        // TestCase
        CreateMap<TestCaseDto, CreateTestCaseFromProjectImport>()
            .ForMember(dest => dest.ForeignReference, opt => opt.MapFrom(src => src.ForeignRef))
            .ForMember(dest => dest.ConnectorTestCaseId, opt => opt.MapFrom(src => src.ConnectorTestCaseId.ToGuid()));

        // TestSet
        CreateMap<TestSetDto, CreateTestSet>();

        // Requirement
        CreateMap<RequirementDto, CreateRequirement>();

        // ObjectLabel
        CreateMap<ObjectLabelDto, CreateObjectLabel>()
            .ForMember(dest => dest.Label, opt => opt.MapFrom(src => src.Name));

        // TestStep
        CreateMap<TestStepDto, CreateTestStep>();

        // Assignments
        CreateMap<AssignTestCasesToRequirementDto, AssignTestCasesToRequirement>();
        CreateMap<AssignTestCasesToTestSetDto, AssignTestCasesToTestSet>();

        // TestExecution
        CreateMap<TestExecutionDto, CreateTestExecutionFromProjectImport>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => Guid.Empty));

        // The three dates are read through .Value, so the source execution is expected to carry a
        // start, finish and reporting date.
        CreateMap<TestExecutionDto, CreateExecutionResult>()
            .ForMember(dest => dest.TestExecutionId, opt => opt.MapFrom(src => src.Id))
            .ForMember(dest => dest.ExecutionStart, opt => opt.MapFrom(src => src.ExecutionStart.Value))
            .ForMember(dest => dest.ExecutionFinished, opt => opt.MapFrom(src => src.ExecutionFinished.Value))
            .ForMember(dest => dest.ReportingDate, opt => opt.MapFrom(src => src.ReportingDate.Value));

        // TestCaseId falls back to Guid.Empty when ToGuid yields null, while DefectId keeps
        // whatever ToGuid returns.
        CreateMap<TestCaseLogDto, CreateTestCaseLogFromProjectImport>()
            .ForMember(dest => dest.TestCaseId, opt => opt.MapFrom(src => src.TestCaseId.ToGuid() ?? Guid.Empty))
            .ForMember(dest => dest.DefectId, opt => opt.MapFrom(src => src.DefectId.ToGuid()));

        // The step id from the package goes through the ToGuid extension before it reaches the
        // command.
        CreateMap<TestStepLogDto, CreateTestStepLog>()
            .ForMember(dest => dest.TestStepId, opt => opt.MapFrom(src => src.TestStepId.ToGuid()));

        // The command's members are copied by name onto the stored step log entity.
        CreateMap<CreateTestStepLog, TestStepLogEntity>();

        // Attachment
        CreateMap<AttachmentDto, CreateAttachment>()
            .ForMember(dest => dest.AttachmentSource, opt => opt.MapFrom(src => src.Source));

        // One defect DTO can feed either a plain defect command or a connector defect command.
        // Both maps use name matching only.
        CreateMap<DefectDto, CreateDefect>();
        CreateMap<DefectDto, CreateConnectorDefect>();

        // Custom Field
        CreateMap<CustomFieldValueDto, CreateCustomFieldValue>();

        // Mapping from TM entities to project migration package
        CreateMap<TestManagement.Abstractions.DTOs.TestCaseDto, TestCaseDto>();
        // The export maps run from the test management DTO types to the package DTOs of the same
        // names. Only name matching is used.
        CreateMap<TestManagement.Abstractions.DTOs.RequirementDto, RequirementDto>();
        CreateMap<TestManagement.Abstractions.DTOs.TestSetDto, TestSetDto>();
        CreateMap<TestManagement.Abstractions.DTOs.ObjectLabelDto, ObjectLabelDto>();
        CreateMap<TestManagement.Abstractions.DTOs.CustomFieldValueDto, CustomFieldValueDto>();
        CreateMap<TestManagement.Abstractions.DTOs.TestStepDto, TestStepDto>();
        CreateMap<TestManagement.Abstractions.DTOs.RequirementTestCaseAssignmentDto, RequirementTestCaseAssignmentDto>();
        CreateMap<TestManagement.Abstractions.DTOs.TestSetTestCaseAssignmentDto, TestSetTestCaseAssignmentDto>();
        // The attachment DTO from the attachment module maps by name onto the package attachment
        // DTO.
        CreateMap<Attachment.Abstractions.DTOs.AttachmentDto, AttachmentDto>();
    }

    /// <summary>
    /// The property is read through a delegate, so the manifest is only touched when it exists.
    /// Otherwise default(T) is returned, which is null for the nullable types used here.
    /// </summary>
    private static T GetMigrationJobProperty<T>(CreateProjectMigrationJob migrationJob, Func<T> propertyDelegate) =>
        migrationJob.Manifest is null ? default : propertyDelegate();

    /// <summary>
    /// Returns default when the manifest is missing, or when currentValue is non-null and equals
    /// default(TSrc). For a reference TSrc whose value is null, the check is skipped and the
    /// delegate returns the null itself.
    /// </summary>
    private static T GetMigrationJobProperty<T, TSrc>(UpdateProjectMigrationJob migrationJob, TSrc currentValue, Func<T> propertyDelegate) =>
        migrationJob.Manifest is null || (currentValue != null && currentValue.Equals(default(TSrc))) ? default : propertyDelegate();
}
