using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Events;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Handlers;
using UiPath.TestManagementHub.Attachment.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P444;

public class AttachmentServiceTests
{
    private static CreateAttachment Upload(Guid objectId, string fileName, byte[] content, AttachmentSource source = AttachmentSource.FileStore) => new()
    {
        AttachmentSource = source,
        ObjectType = ObjectType.TestCase,
        ObjectId = objectId,
        UserId = Guid.NewGuid(),
        Stream = new MemoryStream(content),
        FileName = fileName,
        FileExtension = Path.GetExtension(fileName),
        CorrelationId = Guid.NewGuid(),
        Mode = AttachmentsMode.Create,
    };

    private static byte[] Zip(params (string Name, string Text)[] files)
    {
        var buffer = new MemoryStream();
        using (var archive = new ZipArchive(buffer, ZipArchiveMode.Create, true))
        {
            foreach (var (name, text) in files)
            {
                using var writer = new StreamWriter(archive.CreateEntry(name).Open());
                writer.Write(text);
            }
        }
        return buffer.ToArray();
    }

    /// <summary>
    /// A file uploaded for a test case is stored in its tenant's bucket and recorded in the
    /// test case's project; it downloads as uploaded, and its delete removes the file and the row.
    /// </summary>
    [Fact]
    public async Task Uploaded_attachment_downloads_and_its_delete_removes_the_stored_file()
    {
        using var host = new AttachmentTestHost();
        var tenant = Guid.NewGuid();
        var testCase = Guid.NewGuid();
        var created = host.Collect<AttachmentCreatedOrUpdated>();
        var deleted = host.Collect<AttachmentDeleted>();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(tenant));
        var service = host.Get<IAttachmentService>();

        var attachment = await service.HandleStreamAsync(Upload(testCase, "steps.txt", Encoding.UTF8.GetBytes("step 1")));

        var stored = Path.Combine(host.StorageRoot, tenant.ToString(), "FileStore", "TestCase", testCase.ToString(), "steps.txt");
        Assert.Equal("step 1", File.ReadAllText(stored));
        Assert.Equal((host.ProjectId, 6L, ".txt"), (created.Single().ProjectId, attachment.FileSize, attachment.FileExtension));
        var download = await service.GetDownloadStreamForIdAsync(attachment.Id);
        using (var reader = new StreamReader(download.Stream))
        {
            Assert.Equal(("steps.txt", "step 1"), (download.FileName, reader.ReadToEnd()));
        }

        await host.Get<IAttachmentService>().DeleteAsync(new DeleteAttachment { Id = attachment.Id });

        Assert.False(File.Exists(stored));
        Assert.Empty(await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(testCase, null));
        Assert.Equal((attachment.Id, false), (deleted.Single().Id, deleted.Single().IsObjectDeleted));
    }

    [Fact]
    public async Task Upload_is_rejected_for_a_file_type_or_object_type_its_source_does_not_take()
    {
        using var host = new AttachmentTestHost();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var service = host.Get<IAttachmentService>();

        await Assert.ThrowsAsync<UnsupportedFileTypeException>(() =>
            service.HandleStreamAsync(Upload(Guid.NewGuid(), "capture.pdf", new byte[1], AttachmentSource.TaskCapture), new[] { "zip" }));
        var requirementUpload = Upload(Guid.NewGuid(), "spec.txt", new byte[1]);
        requirementUpload.ObjectType = ObjectType.Requirement;
        await Assert.ThrowsAsync<UnsupportedAttachmentObjectTypeException>(() => service.HandleStreamAsync(requirementUpload));
        Assert.Empty(Directory.GetFileSystemEntries(host.StorageRoot));
    }

    /// <summary>
    /// A TaskCapture archive is unpacked after its upload: each file becomes an attachment of the
    /// test case (the document hidden), and the archive's own attachment is retired.
    /// </summary>
    [Fact]
    public async Task TaskCapture_archive_is_unpacked_into_attachments_after_upload()
    {
        using var host = new AttachmentTestHost();
        var testCase = Guid.NewGuid();
        var created = host.Collect<AttachmentCreatedOrUpdated>();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(Guid.NewGuid()));
        var upload = Upload(testCase, null, Zip(("document.json", "{}"), ("shots/step1.png", "png")), AttachmentSource.TaskCapture);
        upload.FileExtension = "zip";

        var archive = await host.Get<IAttachmentService>().HandleStreamAsync(upload, new[] { "zip" });
        Assert.True(created.Single().NeedsPostUploadTreatment);
        Assert.True(await host.Get<IPostProcessingService>().ProcessAsync(created.Single()));

        var all = await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(testCase, AttachmentSource.TaskCapture, includeHidden: true);
        Assert.Equal($"TaskCapture_{upload.CorrelationId}.zip", archive.FileName);
        Assert.Equal(new[] { "document.json", "step1.png" }, all.Select(a => a.FileName).OrderBy(n => n));
        Assert.Equal("step1.png", (await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(testCase, null)).Single().FileName);
    }

    [Fact]
    public void TaskCapture_processor_gives_no_files_for_an_upload_that_is_no_archive()
    {
        using var host = new AttachmentTestHost();

        Assert.False(host.Get<ITaskCaptureProcessor>().TryProcess(new MemoryStream(Encoding.UTF8.GetBytes("not a zip")), out var files));
        Assert.Empty(files);
    }

    /// <summary>
    /// Deleting the attachments of several objects removes their rows and tags at once and queues
    /// the removal of their files, which the storage task then does.
    /// </summary>
    [Fact]
    public async Task Bulk_delete_removes_rows_and_its_queued_task_removes_the_files()
    {
        using var host = new AttachmentTestHost();
        var tenant = Guid.NewGuid();
        var testCase = Guid.NewGuid();
        using var scope = host.Accessor.SetScoped(c => c.WithTenant(tenant));
        var upload = Upload(testCase, "log.txt", new byte[] { 1, 2 });
        upload.Tags = new[] { "nightly" };
        await host.Get<IAttachmentService>().HandleStreamAsync(upload);
        var stored = Path.Combine(host.StorageRoot, tenant.ToString(), "FileStore", "TestCase", testCase.ToString(), "log.txt");

        await host.Get<IAttachmentService>().BulkDeleteByObjectIdsAsync(new[] { testCase, Guid.NewGuid() });

        Assert.Empty(await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(testCase, null));
        Assert.True(File.Exists(stored));
        var (handler, args) = host.Queued.Single();
        Assert.Equal(typeof(StorageLocationDeleteBackgroundTaskHandler), handler);
        await new StorageLocationDeleteBackgroundTaskHandler(NullLogger<StorageLocationDeleteBackgroundTaskHandler>.Instance, host.Services.GetRequiredService<IServiceScopeFactory>())
            .ExecuteAsync((StorageLocationDeleteBackgroundTaskArgs)args, new AttachmentBackgroundTask());
        Assert.False(File.Exists(stored));
    }

    /// <summary>
    /// A cleanup request for attachment expirations deletes each expired attachment in its own
    /// tenant, then its expiration record; attachments not yet expired stay.
    /// </summary>
    [Fact]
    public async Task Expired_attachments_are_deleted_on_a_cleanup_request()
    {
        using var host = new AttachmentTestHost();
        var tenant = Guid.NewGuid();
        var testCase = Guid.NewGuid();
        using (host.Accessor.SetScoped(c => c.WithTenant(tenant)))
        {
            foreach (var (name, expires) in new[] { ("old.txt", DateTime.UtcNow.AddDays(-1)), ("new.txt", DateTime.UtcNow.AddDays(1)), ("older.txt", DateTime.UtcNow.AddDays(-2)), ("oldest.txt", DateTime.UtcNow.AddDays(-3)) })
            {
                var upload = Upload(testCase, name, new byte[1]);
                upload.ExpirationTimestamp = expires;
                await host.Get<IAttachmentService>().HandleStreamAsync(upload);
            }
        }
        var handler = new AttachmentExpirationHandler(host.Bus, host.Services.GetRequiredService<IServiceScopeFactory>());

        using (host.Accessor.SetScoped(c => c.WithTenantFilteringDisabled()))
        {
            await handler.Handle(new EntityCleanupRequested { EntityName = "Attachments" });
            Assert.Equal(4, (await host.Get<IAttachmentExpirationInfoService>().GetAllAsync()).Count());
            await handler.Handle(new EntityCleanupRequested { EntityName = "AttachmentExpirationInfo" });
            Assert.Single(await host.Get<IAttachmentExpirationInfoService>().GetAllAsync());
        }
        using (host.Accessor.SetScoped(c => c.WithTenant(tenant)))
        {
            Assert.Equal("new.txt", (await host.Get<IAttachmentService>().GetAttachmentsForObjectIdAsync(testCase, null)).Single().FileName);
        }
    }
}
