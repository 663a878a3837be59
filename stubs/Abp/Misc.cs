// Stand-in for the application framework's background jobs, mail sending, auditing, logging
// severities and small extension methods (not served for .NET Framework).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Abp.Logging
{
    public enum LogSeverity
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}

namespace Abp.BackgroundJobs
{
    using Abp.Domain.Uow;
    using Castle.Core.Logging;

    public interface IBackgroundJob<in TArgs>
    {
        void Execute(TArgs args);
    }

    public abstract class BackgroundJob<TArgs> : IBackgroundJob<TArgs>
    {
        private IUnitOfWorkManager _unitOfWorkManager;

        protected BackgroundJob()
        {
            Logger = NullLogger.Instance;
        }

        public ILogger Logger { protected get; set; }

        public Configuration.ISettingManager SettingManager { protected get; set; }

        public IUnitOfWorkManager UnitOfWorkManager
        {
            get => _unitOfWorkManager ?? throw new AbpException("Must set UnitOfWorkManager before use it.");
            set => _unitOfWorkManager = value;
        }

        protected IActiveUnitOfWork CurrentUnitOfWork => UnitOfWorkManager.Current;

        public abstract void Execute(TArgs args);
    }
}

namespace Abp.Threading.BackgroundWorkers
{
    public interface IBackgroundWorker
    {
        void Start();
        void Stop();
        void WaitToStop();
    }
}

namespace Abp.Auditing
{
    public class AuditInfo
    {
        public int? TenantId { get; set; }
        public long? UserId { get; set; }
        public long? ImpersonatorUserId { get; set; }
        public int? ImpersonatorTenantId { get; set; }
        public string ServiceName { get; set; }
        public string MethodName { get; set; }
        public string Parameters { get; set; }
        public DateTime ExecutionTime { get; set; }
        public int ExecutionDuration { get; set; }
        public string ClientIpAddress { get; set; }
        public string ClientName { get; set; }
        public string BrowserInfo { get; set; }
        public string CustomData { get; set; }
        public Exception Exception { get; set; }
    }

    public interface IAuditingStore
    {
        Task SaveAsync(AuditInfo auditInfo);
    }
}

namespace Abp.Net.Mail
{
    public static class EmailSettingNames
    {
        public const string DefaultFromAddress = "Abp.Net.Mail.DefaultFromAddress";
        public const string DefaultFromDisplayName = "Abp.Net.Mail.DefaultFromDisplayName";

        public static class Smtp
        {
            public const string Host = "Abp.Net.Mail.Smtp.Host";
            public const string Port = "Abp.Net.Mail.Smtp.Port";
            public const string UserName = "Abp.Net.Mail.Smtp.UserName";
            public const string Password = "Abp.Net.Mail.Smtp.Password";
            public const string Domain = "Abp.Net.Mail.Smtp.Domain";
            public const string EnableSsl = "Abp.Net.Mail.Smtp.EnableSsl";
            public const string UseDefaultCredentials = "Abp.Net.Mail.Smtp.UseDefaultCredentials";
        }
    }

    public interface IEmailSender
    {
        Task SendAsync(string to, string subject, string body, bool isBodyHtml = true);
        void Send(string to, string subject, string body, bool isBodyHtml = true);
        Task SendAsync(MailMessage mail, bool normalize = true);
    }
}

namespace Abp.Net.Mail.Smtp
{
    public interface ISmtpEmailSenderConfiguration
    {
        string DefaultFromAddress { get; }
        string DefaultFromDisplayName { get; }
        string Host { get; }
        int Port { get; }
        string UserName { get; }
        string Password { get; }
        string Domain { get; }
        bool EnableSsl { get; }
        bool UseDefaultCredentials { get; }
    }

    /// <summary>
    /// Sends mail through System.Net.Mail with the configuration's server and sender.
    /// </summary>
    public class SmtpEmailSender : IEmailSender
    {
        private readonly ISmtpEmailSenderConfiguration _configuration;

        public SmtpEmailSender(ISmtpEmailSenderConfiguration configuration) { _configuration = configuration; }

        public SmtpClient BuildClient()
        {
            var client = new SmtpClient(_configuration.Host, _configuration.Port) { EnableSsl = _configuration.EnableSsl };
            if (_configuration.UseDefaultCredentials)
                client.UseDefaultCredentials = true;
            else if (!string.IsNullOrEmpty(_configuration.UserName))
                client.Credentials = string.IsNullOrEmpty(_configuration.Domain)
                    ? new NetworkCredential(_configuration.UserName, _configuration.Password)
                    : new NetworkCredential(_configuration.UserName, _configuration.Password, _configuration.Domain);
            return client;
        }

        private MailMessage Build(string to, string subject, string body, bool isBodyHtml)
        {
            var message = new MailMessage { Subject = subject, Body = body, IsBodyHtml = isBodyHtml };
            message.To.Add(to);
            return message;
        }

        public Task SendAsync(string to, string subject, string body, bool isBodyHtml = true) => SendAsync(Build(to, subject, body, isBodyHtml));

        public void Send(string to, string subject, string body, bool isBodyHtml = true) => SendAsync(Build(to, subject, body, isBodyHtml)).GetAwaiter().GetResult();

        public async Task SendAsync(MailMessage mail, bool normalize = true)
        {
            if (normalize && mail.From == null)
                mail.From = new MailAddress(_configuration.DefaultFromAddress, _configuration.DefaultFromDisplayName);
            using (var client = BuildClient())
                await client.SendMailAsync(mail);
        }
    }
}

namespace Abp.Json
{
    public static class JsonExtensions
    {
        public static string ToJsonString(this object obj, bool camelCase = false, bool indented = false)
        {
            var settings = new JsonSerializerSettings { Formatting = indented ? Formatting.Indented : Formatting.None };
            if (camelCase)
                settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}

namespace Abp.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string str) => string.IsNullOrEmpty(str);

        public static bool IsNullOrWhiteSpace(this string str) => string.IsNullOrWhiteSpace(str);

        public static string Truncate(this string str, int maxLength)
        {
            if (str == null)
                return null;
            return str.Length <= maxLength ? str : str.Substring(0, maxLength);
        }

        public static T To<T>(this string str) where T : struct
        {
            if (typeof(T) == typeof(Guid))
                return (T)(object)Guid.Parse(str);
            return (T)Convert.ChangeType(str, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class ObjectExtensions
    {
        public static bool IsIn<T>(this T item, params T[] list) => list.Contains(item);
    }
}

namespace Abp.Collections.Extensions
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> source) => source == null || source.Count <= 0;
    }

    public static class EnumerableExtensions
    {
        public static string JoinAsString<T>(this IEnumerable<T> source, string separator) => string.Join(separator, source);
    }
}

namespace Abp.Timing.Timezone
{
    public static class TimezoneHelper
    {
        /// <summary>
        /// Converts a UTC time into the given Windows time zone; null for a null time.
        /// </summary>
        public static DateTime? ConvertFromUtc(DateTime? date, string toTimeZoneId)
        {
            if (!date.HasValue)
                return null;
            var zone = TimeZoneInfo.FindSystemTimeZoneById(toTimeZoneId);
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(date.Value, DateTimeKind.Utc), zone);
        }
    }
}
