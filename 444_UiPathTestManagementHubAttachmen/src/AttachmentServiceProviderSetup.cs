/*
 * Registers the attachment module's services, storage client factories, scheduler, mapping
 * profile, database context and configuration in a dependency injection container. AddAttachments
 * adds file system access and the storage client provider as singletons, the attachment, tag,
 * expiration and post-processing services as transient, and two event handlers. It then adds one
 * shared StorageProviderRegistry and the scheduler. AddAttachmentsConfig registers
 * StorageConfiguration, with a validator, and TaskCaptureConfiguration. AddDbContext and
 * AddMappingProfiles are plain static helpers that the host calls with its own options and mapper
 * configuration.
 */
using System.IO.Abstractions;

using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Attachment.BackgroundTasks;
using UiPath.TestManagementHub.Attachment.Handlers;
using UiPath.TestManagementHub.Attachment.Mapping;
using UiPath.TestManagementHub.Attachment.Persistence;
using UiPath.TestManagementHub.Attachment.Services;
using UiPath.TestManagementHub.Attachment.Services.Impl;
using UiPath.TestManagementHub.Attachment.Validators;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Interfaces;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.Storage.AWS;
using UiPath.Storage.Azure;
using UiPath.Storage.Client;
using UiPath.Storage.FileSystem;
using UiPath.Storage.Minio;

using AutoMapper;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.Attachment
{
    public static class AttachmentServiceProviderSetup
    {
        public static void AddAttachments(this IServiceCollection services, IConfiguration configuration)
        {
            // Singletons are created once and shared by every consumer for the lifetime of the
            // container.
            services.AddSingleton<IFileSystem, FileSystem>();
            services.AddSingleton<IStorageClientProvider, StorageClientProvider>();

            // Transient registrations give each resolution a new instance, so these services keep
            // no state between callers.
            services.AddTransient<ICleanupFacade<AttachmentExpirationInfoCleanupFacade>, AttachmentExpirationInfoCleanupFacade>()
                    .AddTransient<IAttachmentExpirationInfoService, AttachmentExpirationInfoService>()
                    .AddTransient<ITaskCaptureProcessor, TaskCaptureProcessor>()
                    .AddTransient<IPostProcessingService, PostProcessingService>()
                    .AddTransient<IProjectIdProvider, ProjectIdProvider>()
                    .AddTransient<IAttachmentTagService, AttachmentTagService>();

            services.AddTransient<IAssertionAttachmentService, AssertionAttachmentService>()
                    .AddTransient<IAttachmentService, AttachmentService>()
                    .AddEventHandler<AttachmentHandler>()
                    .AddEventHandler<AttachmentExpirationHandler>();

            // storage
            var storageProviderRegistry = GetStorageProviderRegistry();
            // The registry is built here and added as a ready instance, so every consumer shares
            // the same provider-to-factory map.
            services.AddSingleton(storageProviderRegistry);

            // scheduler
            services.AddAttachmentScheduler(configuration);
        }

        /// <summary>
        /// Each factory builds a client from a connection string. For FileSystem the string is
        /// wrapped as "RootPath=&lt;string&gt;", so "/data" becomes "RootPath=/data". Both S3
        /// variants use the same client type.
        /// </summary>
        public static StorageProviderRegistry GetStorageProviderRegistry()
        {
            return new StorageProviderRegistry()
                .Register(StorageProvider.FileSystem, connectionString => new FileSystemStorageClient($"RootPath={connectionString}", string.Empty))
                .Register(StorageProvider.AzureStorage, connectionString => new AzureStorageClient(connectionString))
                .Register(StorageProvider.Minio, connectionString => new MinioStorageClient(connectionString))
                .Register(StorageProvider.AmazonS3, connectionString => new AmazonS3StorageClient(connectionString))
                .Register(StorageProvider.AmazonS3Versioning, connectionString => new AmazonS3StorageClient(connectionString));
        }

        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
        {
            mc.AddProfile<AttachmentProfile>();
        }

        public static void AddDbContext(IServiceCollection services,
                                        DbContextOptions dbContextOptions)
        {
            // Each resolution creates a new AttachmentDbContext. All of them reuse the one
            // dbContextOptions captured here. GetRequiredService throws if
            // IContextPropertiesProvider has not been registered elsewhere.
            services.AddTransient(s =>
            {
                var contextPropertiesProvider = s.GetRequiredService<IContextPropertiesProvider>();

                return new AttachmentDbContext(contextPropertiesProvider, dbContextOptions);
            });
        }

        public static void AddAttachmentsConfig(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddConfig<StorageConfiguration>(configuration);
            // IValidateOptions runs when StorageConfiguration options are first read. A failure
            // surfaces as an OptionsValidationException at that point rather than at registration.
            services.AddSingleton<IValidateOptions<StorageConfiguration>, StorageConfigurationValidator>();
            services.AddConfig<TaskCaptureConfiguration>(configuration);
        }
    }
}
