// Stand-in for the application framework's core types (not served for .NET Framework).
using System;
using System.Runtime.Serialization;

namespace Abp
{
    [Serializable]
    public class AbpException : Exception
    {
        public AbpException() { }
        public AbpException(string message) : base(message) { }
        public AbpException(string message, Exception innerException) : base(message, innerException) { }
        protected AbpException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UserIdentifier
    {
        protected UserIdentifier() { }

        public UserIdentifier(int? tenantId, long userId)
        {
            TenantId = tenantId;
            UserId = userId;
        }

        public int? TenantId { get; protected set; }
        public long UserId { get; protected set; }

        public override bool Equals(object obj)
        {
            var other = obj as UserIdentifier;
            return other != null && other.TenantId == TenantId && other.UserId == UserId;
        }

        public override int GetHashCode() => (TenantId ?? 0).GetHashCode() ^ UserId.GetHashCode();

        public override string ToString() => TenantId == null ? UserId.ToString() : UserId + "@" + TenantId;
    }

    public interface IGuidGenerator
    {
        Guid Create();
    }

    public class SequentialGuidGenerator : IGuidGenerator, Dependency.ISingletonDependency
    {
        public static SequentialGuidGenerator Instance { get; } = new SequentialGuidGenerator();

        public Guid Create() => Guid.NewGuid();
    }
}

namespace Abp.UI
{
    [Serializable]
    public class UserFriendlyException : AbpException
    {
        public UserFriendlyException() { }
        public UserFriendlyException(string message) : base(message) { }
        public UserFriendlyException(string message, string details) : base(message) { Details = details; }
        public UserFriendlyException(int code, string message) : base(message) { Code = code; }
        public UserFriendlyException(string message, Exception innerException) : base(message, innerException) { }
        protected UserFriendlyException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public int Code { get; set; }
        public string Details { get; private set; }
        public Logging.LogSeverity Severity { get; set; } = Logging.LogSeverity.Warn;
    }
}

namespace Abp.Timing
{
    public static class Clock
    {
        public static DateTime Now => DateTime.Now;

        public static DateTimeKind Kind => DateTimeKind.Unspecified;

        public static DateTime Normalize(DateTime dateTime) => dateTime;
    }
}

namespace Abp.Threading
{
    using System.Threading.Tasks;

    public static class AsyncHelper
    {
        public static void RunSync(Func<Task> action) => Task.Run(action).GetAwaiter().GetResult();

        public static TResult RunSync<TResult>(Func<Task<TResult>> func) => Task.Run(func).GetAwaiter().GetResult();
    }
}
