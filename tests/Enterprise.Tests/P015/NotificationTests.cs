using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using FluentValidation;
using MimeKit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using NotificationService.Api.Client.Client;
using NotificationService.Api.Client.Models;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Notification;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Notification.Abstractions.DTOs;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Notification.Services;
using UiPath.TestManagementHub.Notification.Services.Impl;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P015;

public class NotificationTests
{
    private sealed class Settings : ISettingService
    {
        public EmailSettings Email;
        public string PersistedPassword = "stored-secret";
        public int Reads;

        public Task<T> GetAsync<T>() where T : CoreSettingBase =>
            Email is null ? throw new CustomNotFoundException("EmailSettings") : Task.FromResult((T)(CoreSettingBase)Email);

        public Task<SettingDto> GetAsync(string key)
        {
            Reads++;
            return Task.FromResult(new SettingDto { Key = key, Value = JObject.FromObject(new { Password = PersistedPassword }) });
        }

        public Task<SettingDto> SetSettingAsync(SetSetting setSetting) => throw new NotSupportedException();
    }

    /// <summary>Mail server double: keeps what is sent, and fails connection or login checks on request.</summary>
    private sealed class MailServer : IEmailClientFactory, IEmailClient
    {
        public readonly List<MimeMessage> Sent = new();
        public readonly List<(string Password, bool Credentials)> Validations = new();
        public bool Unreachable, LoginRefused;
        public int Connections;

        public Task<IEmailClient> CreateAsync(EmailSettings emailSettings) { Connections++; return Task.FromResult<IEmailClient>(this); }

        public Task ValidateAsync(EmailSettings emailSettings, bool validateCredentials = false)
        {
            Validations.Add((emailSettings.Password, validateCredentials));
            if (Unreachable || (validateCredentials && LoginRefused)) throw new IOException("refused");
            return Task.CompletedTask;
        }

        public Task SendAsync(MimeMessage message) { Sent.Add(message); return Task.CompletedTask; }
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    private sealed class Publisher : INotificationServiceApiClient
    {
        public readonly List<PublicationRequest> Published = new();
        public bool Fail;
        public Task PublishAsync(PublicationRequest request, CancellationToken cancellationToken = default)
        {
            if (Fail) throw new InvalidOperationException("service unavailable");
            Published.Add(request);
            return Task.CompletedTask;
        }
    }

    private sealed class Flags : IFeatureFlagService
    {
        public bool NotificationService = true;
        public bool IsEnabled(Feature toggleName) => toggleName == Feature.NotificationService && NotificationService;
        public IDictionary<Feature, bool> GetFeatureFlags(IEnumerable<Feature> features) => features.ToDictionary(f => f, IsEnabled);
    }

    private sealed class Host
    {
        public readonly Settings Settings = new();
        public readonly MailServer Mail = new();
        public readonly Publisher Publisher = new();
        public readonly Flags Flags = new();
        public ISimpleServiceBus Bus;
        public ServiceProvider Services;
    }

    /// <summary>The services as the web host adds them, with the mail server and notification service replaced.</summary>
    private static async Task<Host> StartAsync()
    {
        var host = new Host();
        var services = new ServiceCollection().AddLogging();
        services.AddNotifications(new ConfigurationBuilder().Build());
        services.AddSingleton<IEmailClientFactory>(host.Mail);
        services.AddSingleton<INotificationServiceApiClient>(host.Publisher);
        services.AddSingleton<ISimpleServiceBus>(SimpleServiceBusImpl.CreateSimpleServiceBus());
        services.AddSingleton<IServiceProxy<ISettingService>>(new ServiceProxy<ISettingService>(host.Settings));
        services.AddSingleton<ISettingService>(host.Settings);
        services.AddSingleton<IFeatureFlagService>(host.Flags);
        services.AddSingleton<IOperationContextAccessor, OperationContextAccessor>();
        services.AddSingleton(new MapperConfiguration(NotificationServiceProviderSetup.AddMappingProfiles).CreateMapper());
        host.Services = services.BuildServiceProvider();
        host.Bus = host.Services.GetRequiredService<ISimpleServiceBus>();
        await new HandlerRegistrationHostedService(host.Services.GetServices<ISubscriberRegistrar>()).StartAsync(default);
        return host;
    }

    private static EmailSettings Enabled() => new() { NotificationsEnabled = true, Host = "smtp.local", Port = 587, FromAddress = "tm@example.org", FromDisplayName = "Test Manager", Password = "p" };

    [Fact]
    public async Task SendEmailCommandIsMailedWithTheConfiguredSenderOrDroppedWithoutMailServer()
    {
        var host = await StartAsync();
        var command = new SendEmailCommand { Format = EmailTextFormat.PlainText, Subject = "Run finished", Body = "3 passed", Recipients = { "a@example.org", "Bea <b@example.org>" } };

        await host.Bus.Send(command);
        Assert.Equal(0, host.Mail.Connections);

        host.Settings.Email = Enabled();
        await host.Bus.Send(command);

        var message = Assert.Single(host.Mail.Sent);
        Assert.Equal("Run finished", message.Subject);
        Assert.Equal("3 passed", message.TextBody);
        Assert.Equal(new[] { "a@example.org", "b@example.org" }, message.To.Mailboxes.Select(m => m.Address));
        var from = Assert.Single(message.From.Mailboxes);
        Assert.Equal(("Test Manager", "tm@example.org"), (from.Name, from.Address));
    }

    [Fact]
    public async Task HtmlEmailCarriesLinkedImagesAndNoRecipientsMeansNoConnection()
    {
        var mail = new MailServer();
        var sender = new EmailSendingService(mail);
        var image = Path.Combine(Path.GetTempPath(), $"p015-{Guid.NewGuid():N}.png");
        await File.WriteAllBytesAsync(image, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
        try
        {
            await sender.SendEmailAsync(new SendEmailCommand { Format = EmailTextFormat.Html, Body = "<p>x</p>" }, Enabled());
            Assert.Equal(0, mail.Connections);

            await sender.SendEmailAsync(new SendEmailCommand
            {
                Format = EmailTextFormat.Html,
                Subject = "Report",
                Body = "<img src=\"cid:logo\">",
                Recipients = { "a@example.org" },
                LinkedResources = new[] { new EmailLinkedResourceDto { FilePath = image, ContentId = "logo" } },
            }, Enabled());
        }
        finally
        {
            File.Delete(image);
        }

        var message = Assert.Single(mail.Sent);
        Assert.Equal("<img src=\"cid:logo\">", message.HtmlBody);
        Assert.Equal("logo", Assert.Single(message.BodyParts.OfType<MimePart>(), p => p.ContentType.MimeType == "image/png").ContentId);
        await Assert.ThrowsAsync<ParseException>(() => sender.SendEmailAsync(new SendEmailCommand { Subject = "s", Body = "b", Recipients = { "not an address" } }, Enabled()));
    }

    [Fact]
    public async Task SendNotificationIsPublishedOnlyWhileTheFeatureIsOnAndFailuresAreSwallowed()
    {
        var host = await StartAsync();
        var user = Guid.NewGuid();
        var notification = new SendNotification { TopicName = "TestSetExecutionFinished", Message = "done", TargetUser = user, MessageParam = new() { ["testSet"] = "Smoke" } };

        long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        await host.Bus.Send(notification);

        var request = Assert.Single(host.Publisher.Published);
        Assert.Equal(("Testmanager", "TestSetExecutionFinished", user), (request.PublisherName, request.TopicName, request.TargetUser));
        Assert.Equal("{\"testSet\":\"Smoke\"}", request.MessageParam);
        Assert.InRange(request.PublishedOn, before, before + 60);

        host.Publisher.Fail = true;
        await host.Bus.Send(notification);
        host.Publisher.Fail = false;
        host.Flags.NotificationService = false;
        await host.Bus.Send(notification);
        Assert.Single(host.Publisher.Published);
    }

    [Fact]
    public async Task ValidatorChecksServerThenLoginWithTheStoredPasswordWhenMasked()
    {
        var host = await StartAsync();
        var validator = host.Services.CreateScope().ServiceProvider.GetRequiredService<IValidator<EmailSettings>>();
        var settings = Enabled();
        settings.Password = "***";

        Assert.True((await validator.ValidateAsync(settings)).IsValid);
        Assert.Equal(new[] { ("***", false), ("stored-secret", true) }, host.Mail.Validations);

        host.Mail.LoginRefused = true;
        Assert.Equal(new[] { ErrorCodes.Validator_EmailSettings_InvalidSMTPAuthenticationSettings },
            (await validator.ValidateAsync(Enabled())).Errors.Select(e => e.ErrorMessage));

        // An unreachable server is reported alone: the login check depends on it.
        host.Mail.Unreachable = true;
        host.Mail.Validations.Clear();
        Assert.Equal(new[] { ErrorCodes.Validator_EmailSettings_InvalidSMTPServerSettings },
            (await validator.ValidateAsync(Enabled())).Errors.Select(e => e.ErrorMessage));
        Assert.Single(host.Mail.Validations);

        Assert.True((await validator.ValidateAsync(new EmailSettings { NotificationsEnabled = false })).IsValid);
        Assert.Single(host.Mail.Validations);
    }

    [Fact]
    public async Task EmailClientFactoryHandsOutTheNullClientWhileDisabledAndFailsOnAnUnreachableServer()
    {
        var factory = new EmailClientFactory(NullLogger<EmailClientFactory>.Instance);
        Assert.IsType<NullEmailClient>(await factory.CreateAsync(new EmailSettings { NotificationsEnabled = false }));
        await factory.ValidateAsync(new EmailSettings { NotificationsEnabled = false });

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var unreachable = new EmailSettings { NotificationsEnabled = true, Host = "127.0.0.1", Port = closedPort };
        await Assert.ThrowsAnyAsync<SocketException>(() => factory.CreateAsync(unreachable));
        await Assert.ThrowsAnyAsync<SocketException>(() => factory.ValidateAsync(unreachable));
    }
}
