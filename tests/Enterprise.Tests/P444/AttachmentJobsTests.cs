using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.Controllers;
using UiPath.TestManagementHub.Attachment.Handlers;
using UiPath.TestManagementHub.Attachment.Validators;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.TaskCapture;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Xunit;

namespace Enterprise.Tests.P444;

public class AttachmentJobsTests
{
    private static CreateAttachment Upload(Guid objectId, string fileName) => new()
    {
        AttachmentSource = AttachmentSource.FileStore,
        ObjectType = ObjectType.TestCase,
        ObjectId = objectId,
        Stream = new MemoryStream(Encoding.UTF8.GetBytes("content")),
        FileName = fileName,
        FileExtension = Path.GetExtension(fileName),
    };

    [Fact]
    public async Task Assertion_attachment_uploads_and_downloads_by_its_assertion()
    {
        using var host = new AttachmentTestHost();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var assertion = Guid.NewGuid();

        var uploaded = await host.Get<IAssertionAttachmentService>().UploadAsync(
            new CreateAssertionAttachment { AssertionId = assertion, FileName = "screen.png", Stream = new MemoryStream(new byte[] { 1, 2, 3 }) }, AttachmentSource.Studio);

        var download = await host.Get<IAssertionAttachmentService>().GetDownloadStreamForAssertionIdAsync(assertion);
        var content = new MemoryStream();
        await download.Stream.CopyToAsync(content);
        download.Stream.Dispose();
        Assert.Equal((3L, "screen.png"), (uploaded.FileSize, download.FileName));
        Assert.Equal(new byte[] { 1, 2, 3 }, content.ToArray());
        await Assert.ThrowsAsync<CustomNotFoundException>(() => host.Get<IAssertionAttachmentService>().GetDownloadStreamForAssertionIdAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task Renamed_attachment_takes_the_new_name_and_extension()
    {
        using var host = new AttachmentTestHost();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var testCase = Guid.NewGuid();
        var attachment = await host.Get<IAttachmentService>().HandleStreamAsync(Upload(testCase, "run.txt"));
        var events = host.Collect<AttachmentCreatedOrUpdated>();

        var renamed = await host.Get<IAttachmentService>().UpdateAsync(new UpdateAttachment { Id = attachment.Id, NewFileName = "run.log" });

        Assert.Equal(("run.log", ".log"), (renamed.FileName, renamed.FileExtension));
        Assert.False(events.Single().NeedsPostUploadTreatment);
        Assert.Equal(ErrorCodes.Validation_Attachment_InvalidFilename_InvalidCharacters,
            new UpdateAttachmentRequestValidator().Validate(new UpdateAttachmentRequest { NewFileName = "a/b.txt" }).Errors.Single().ErrorMessage);
    }

    [Fact]
    public async Task Copied_attachment_belongs_to_the_target_object_with_the_same_content()
    {
        using var host = new AttachmentTestHost();
        var tenant = Guid.NewGuid();
        var (source, target) = (Guid.NewGuid(), Guid.NewGuid());
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(tenant));
        await host.Get<IAttachmentService>().HandleStreamAsync(Upload(source, "plan.txt"));

        var copy = await host.Get<IAttachmentService>().CopyAsync(new CopyAttachment
        {
            SourceAttachmentSource = AttachmentSource.FileStore, SourceObjectType = ObjectType.TestCase, ObjectId = source, FileName = "plan.txt",
            AttachmentSource = AttachmentSource.FileStore, TargetObjectType = ObjectType.TestCase, TargetObjectId = target, FileExtension = ".txt", FileSize = 7
        });

        Assert.Equal((target, "plan.txt"), (copy.ObjectId, copy.FileName));
        Assert.Equal("content", File.ReadAllText(Path.Combine(host.StorageRoot, tenant.ToString(), "FileStore", "TestCase", target.ToString(), "plan.txt")));
        Assert.Single(await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(source, null));
    }

    /// <summary>
    /// A deleted requirement takes its attachments along; their delete events say that the object
    /// itself went.
    /// </summary>
    [Fact]
    public async Task Deleted_requirement_takes_its_attachments_along()
    {
        using var host = new AttachmentTestHost();
        var tenant = Guid.NewGuid();
        var objectId = Guid.NewGuid();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(tenant));
        await host.Get<IAttachmentService>().HandleStreamAsync(Upload(objectId, "a.txt"));
        await host.Get<IAttachmentService>().HandleStreamAsync(Upload(objectId, "b.txt"));
        var deleted = host.Collect<AttachmentDeleted>();
        var handler = new AttachmentHandler(host.Bus, host.Services.GetRequiredService<IServiceScopeFactory>(), host.Services.GetRequiredService<IMapper>(), host.Accessor);

        await handler.Handle(new RequirementDeleted { Id = objectId });

        Assert.Empty(await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(objectId, null));
        Assert.Equal(new[] { true, true }, deleted.Select(e => e.IsObjectDeleted));
        Assert.Empty(Directory.GetFiles(Path.Combine(host.StorageRoot, tenant.ToString()), "*", SearchOption.AllDirectories));
    }

    [Fact]
    public void Storage_settings_need_the_Ceph_keys_for_Ceph_and_an_existing_folder_for_files()
    {
        var validator = new StorageConfigurationValidator();

        var ceph = validator.Validate(new StorageConfiguration { Location = "/data", Provider = StorageProvider.CephS3 });
        var folder = validator.Validate(new StorageConfiguration { Location = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) });
        var external = validator.Validate(new StorageConfiguration
        {
            Location = "/data", Provider = StorageProvider.AmazonS3, IsExternalStorage = true,
            S3ExternalStorageSettings = new S3ExternalStorageConfiguration { UseInstanceProfile = true }
        });

        Assert.Equal("Storage: Ceph storage settings must not be empty", ceph.Errors.Single().ErrorMessage);
        Assert.Equal("Storage:Location must be a valid and existing directory.", folder.Errors.Single().ErrorMessage);
        Assert.Equal("Storage: S3 external storage region must not be empty", external.Errors.Single().ErrorMessage);
        Assert.True(validator.Validate(new StorageConfiguration { Location = Path.GetTempPath() }).IsValid);
    }

    private static TaskCaptureAttachmentsController Controller(TaskCaptureConfiguration configuration, IOperationContextAccessor accessor) => new(
        NullLogger<TaskCaptureAttachmentsController>.Instance,
        AttachmentTestHost.Fake<IAttachmentService>((method, _) => throw new NotSupportedException(method.Name)),
        Options.Create(configuration),
        new UiPath.TestManagementHub.Common.Services.Impl.FluentValidationService(
            AttachmentTestHost.Fake<FluentValidation.IValidatorFactory>((_, _) => new AppUrlValidator(Options.Create(configuration)))),
        accessor,
        AttachmentTestHost.Fake<IContextPropertiesProvider>((method, _) => method.Name == nameof(IContextPropertiesProvider.GetDefaultTenantKey) ? Guid.Empty : null),
        AttachmentTestHost.Fake<IApplicationRoutingService>((_, args) => "https://tm.example" + args[0]))
    {
        ControllerContext = new ControllerContext { HttpContext = new DefaultHttpContext() }
    };

    /// <summary>
    /// The capture tool's link is the prefix and the settings as Base64 JSON: its endpoints name the
    /// project, and a description too long for the link's limit is cut short.
    /// </summary>
    [Fact]
    public void TaskCapture_link_carries_the_project_endpoints_and_a_shortened_description()
    {
        var configuration = new TaskCaptureConfiguration
        {
            AppUrlPrefix = "taskcapture", MaxUrlLength = 2048, PublishEndpointTemplate = "/api/{0}/publish", DownloadEndpointTemplate = "/api/{0}/download"
        };
        var projectId = Guid.NewGuid();
        var controller = Controller(configuration, new OperationContextAccessor());

        var result = controller.TaskCaptureConfigurationForTestCase(projectId, new CreateTaskCaptureConfigurationString
        {
            ObjectId = Guid.NewGuid(), TestCaseName = "Login", TestCaseDescription = new string('d', 3000), Mode = "create"
        });

        var link = (string)((OkObjectResult)result.Result).Value;
        var settings = JsonConvert.DeserializeObject<ConfigurationResponse>(Encoding.UTF8.GetString(Convert.FromBase64String(link["taskcapture:".Length..])));
        Assert.StartsWith("taskcapture:", link);
        Assert.True(link.Length <= 2048);
        Assert.Equal(($"/api/{projectId}/publish", "https://tm.example/api", "TaskCapture for TestCase: Login"),
            (settings.AuthInfo.Publish.Endpoint, settings.BaseUrl, settings.AuthInfo.Placeholders.Title));
        Assert.EndsWith(" ...", settings.AuthInfo.Placeholders.Description);
    }

    /// <summary>
    /// Without a description there is nothing to shorten: a link still too long for the limit (a long
    /// token) is refused by the link's validation.
    /// </summary>
    [Fact]
    public void TaskCapture_link_too_long_without_a_description_is_refused()
    {
        var controller = Controller(new TaskCaptureConfiguration
        {
            AppUrlPrefix = "taskcapture", MaxUrlLength = 2048, PublishEndpointTemplate = "/api/{0}/publish", DownloadEndpointTemplate = "/api/{0}/download"
        }, new OperationContextAccessor());

        Assert.Throws<CustomValidationException>(() => controller.TaskCaptureConfigurationForTestCase(Guid.NewGuid(), new CreateTaskCaptureConfigurationString
        {
            ObjectId = Guid.NewGuid(), TestCaseName = "Login", Token = new string('t', 3000), Mode = "create"
        }));
    }

    [Fact]
    public async Task TaskCapture_upload_without_its_header_is_a_bad_request()
    {
        var controller = Controller(new TaskCaptureConfiguration(), new OperationContextAccessor());

        Assert.IsType<BadRequestResult>(await controller.HttpBodyStreamUploader());
    }
}
