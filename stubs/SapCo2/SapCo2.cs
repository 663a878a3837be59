// Stand-in for the SAP RFC client library (SapCo2): configuration, connection, client and exception types that part 074 calls.
// The SAP NetWeaver RFC native library is not present here, so a connection can be configured but not opened.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using SapCo2.Abstraction;
using SapCo2.Core.Abstract;
using SapCo2.Core.Models;
using SapCo2.Models;
using SapCo2.Wrapper.Abstract;
using SapCo2.Wrapper.Enumeration;
using SapCo2.Wrapper.Exception;

namespace SapCo2.Wrapper.Enumeration
{
    public enum RfcResultCodes
    {
        RFC_OK,
        RFC_COMMUNICATION_FAILURE,
        RFC_LOGON_FAILURE,
        RFC_ABAP_RUNTIME_FAILURE,
        RFC_ABAP_MESSAGE,
        RFC_ABAP_EXCEPTION,
        RFC_CLOSED,
        RFC_CANCELED,
        RFC_TIMEOUT,
        RFC_MEMORY_INSUFFICIENT,
        RFC_VERSION_MISMATCH,
        RFC_INVALID_PROTOCOL,
        RFC_SERIALIZATION_FAILURE,
        RFC_INVALID_HANDLE,
        RFC_RETRY,
        RFC_EXTERNAL_FAILURE,
        RFC_EXECUTED,
        RFC_NOT_FOUND,
        RFC_NOT_SUPPORTED,
        RFC_ILLEGAL_STATE,
        RFC_INVALID_PARAMETER,
    }
}

namespace SapCo2.Wrapper.Exception
{
    public class RfcException : System.Exception
    {
        public RfcException(string message) : base(message) { }

        public RfcException(RfcResultCodes code, string message) : base($"{code}: {message}") => ResultCode = code;

        public RfcResultCodes ResultCode { get; }
    }

    public class RfcLibraryNotFoundException : RfcException
    {
        public RfcLibraryNotFoundException(string message) : base(message) { }
    }
}

namespace SapCo2.Wrapper.Abstract
{
    /// <summary>The calls into the native RFC library.</summary>
    public interface IRfcInterop
    {
        IntPtr OpenConnection(IReadOnlyDictionary<string, string> parameters);
    }

    /// <summary>Stand-in interop: the native library is missing, so every open fails.</summary>
    public class RfcInterop : IRfcInterop
    {
        public IntPtr OpenConnection(IReadOnlyDictionary<string, string> parameters)
            => throw new RfcLibraryNotFoundException("The SAP NetWeaver RFC library (sapnwrfc) was not found.");
    }
}

namespace SapCo2.Models
{
    public class ParameterMetaData
    {
        public string Name { get; set; }
    }
}

namespace SapCo2.Core.Models
{
    /// <summary>Connection settings parsed from a "Key=Value;Key=Value" string.</summary>
    public class RfcConnectionOption
    {
        public Dictionary<string, string> Values { get; } = new(StringComparer.OrdinalIgnoreCase);

        public string Name => Values.TryGetValue("Name", out var name) ? name : null;

        public void Parse(string connectionString)
        {
            foreach (var pair in (connectionString ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                if (at > 0)
                {
                    Values[pair.Substring(0, at).Trim()] = pair.Substring(at + 1).Trim();
                }
            }
        }
    }

    public class RfcServer
    {
        public string Alias { get; set; }
        public string ConnectionString { get; set; }
        public RfcConnectionOption ConnectionOptions { get; set; } = new();
    }

    public class RfcConfiguration
    {
        public string DefaultServer { get; set; }
        public List<RfcServer> RfcServers { get; set; } = new();
    }
}

namespace SapCo2.Core.Extensions
{
    public static class RfcConfigurationExtensions
    {
        /// <summary>Reads servers from the "RfcServers" section (Alias and ConnectionString of each) and "DefaultServer".</summary>
        public static void ReadFromConfiguration(this RfcConfiguration rfcConfiguration, IConfiguration configuration)
        {
            rfcConfiguration.DefaultServer = configuration["DefaultServer"];
            foreach (var section in configuration.GetSection("RfcServers").GetChildren())
            {
                var server = new RfcServer { Alias = section["Alias"], ConnectionString = section["ConnectionString"] };
                server.ConnectionOptions.Parse(server.ConnectionString);
                rfcConfiguration.RfcServers.Add(server);
            }
        }
    }
}

namespace SapCo2.Core.Abstract
{
    public interface IRfcFunction : IDisposable
    {
        void Invoke();
        void Invoke(object input);
        TOutput Invoke<TOutput>() where TOutput : class;
        TOutput Invoke<TOutput>(object input) where TOutput : class;
        Task<bool> InvokeAsync();
        Task<bool> InvokeAsync(object input);
        Task<TOutput> InvokeAsync<TOutput>() where TOutput : class;
        Task<TOutput> InvokeAsync<TOutput>(object input) where TOutput : class;
    }

    public interface IRfcTransaction : IDisposable
    {
    }

    public interface IRfcConnection : IDisposable
    {
        bool IsValid { get; }
        void Connect(string sapServerAlias);
        IRfcFunction CreateFunction(string name);
        IRfcTransaction CreateTransaction();
    }

    public interface IRfcNetWeaverLibrary
    {
        void EnsureLibraryPresent();
    }
}

namespace SapCo2.Core
{
    /// <summary>Opens a connection to the configured server with the given alias, through the interop.</summary>
    public class RfcConnection : IRfcConnection
    {
        private readonly IRfcInterop _interop;
        private readonly RfcConfiguration _configuration;
        private IntPtr _handle;

        public RfcConnection(IRfcInterop interop, IOptions<RfcConfiguration> options)
        {
            _interop = interop;
            _configuration = options.Value;
        }

        public bool IsValid => _handle != IntPtr.Zero;

        public virtual void Connect(string sapServerAlias)
        {
            var server = _configuration.RfcServers.FirstOrDefault(s => s.Alias == sapServerAlias)
                ?? throw new RfcException($"No RFC server is configured with the alias '{sapServerAlias}'.");
            _handle = _interop.OpenConnection(server.ConnectionOptions.Values);
        }

        public IRfcFunction CreateFunction(string name)
            => throw new RfcException(RfcResultCodes.RFC_CLOSED, $"No open connection to call {name}.");

        public IRfcTransaction CreateTransaction()
            => throw new RfcException(RfcResultCodes.RFC_CLOSED, "No open connection for a transaction.");

        public void Dispose() => _handle = IntPtr.Zero;
    }

    /// <summary>Stand-in: the native library is never present here.</summary>
    public class RfcNetWeaverLibrary : IRfcNetWeaverLibrary
    {
        public void EnsureLibraryPresent()
            => throw new RfcLibraryNotFoundException("The SAP NetWeaver RFC library (sapnwrfc) was not found.");
    }
}

namespace SapCo2.Abstract
{
    public interface IRfcClient : IDisposable
    {
        void UseServer(string sapServerAlias);
        IRfcTransaction CreateTransaction();
        void ExecuteRfc(string name);
        void ExecuteRfc<TInput>(string name, TInput inputParameter) where TInput : class, IRfcInput;
        TOutput ExecuteRfc<TOutput>(string name) where TOutput : class, IRfcOutput;
        TOutput ExecuteRfc<TInput, TOutput>(string name, TInput input) where TInput : class, IRfcInput where TOutput : class, IRfcOutput;
        Task<bool> ExecuteRfcAsync(string name);
        Task<bool> ExecuteRfcAsync<TInput>(string name, TInput inputParameter) where TInput : class, IRfcInput;
        Task<TOutput> ExecuteRfcAsync<TOutput>(string name) where TOutput : class, IRfcOutput;
        Task<TOutput> ExecuteRfcAsync<TInput, TOutput>(string name, TInput input) where TInput : class, IRfcInput where TOutput : class, IRfcOutput;
        TOutput ExecuteBapi<TOutput>(string name) where TOutput : class, IBapiOutput;
        TOutput ExecuteBapi<TInput, TOutput>(string name, TInput input) where TInput : class, IBapiInput where TOutput : class, IBapiOutput;
        Task<TOutput> ExecuteBapiAsync<TOutput>(string name) where TOutput : class, IBapiOutput;
        Task<TOutput> ExecuteBapiAsync<TInput, TOutput>(string name, TInput input) where TInput : class, IBapiInput where TOutput : class, IBapiOutput;
        List<TOutput> GetTableData<TOutput>(List<string> options, bool includeUnsafeFields = false, int rowCount = 0, int skip = 0, string delimiter = "|", string noData = "") where TOutput : class, ISapTable;
        Task<List<TOutput>> GetTableDataAsync<TOutput>(List<string> options = null, bool includeUnsafeFields = false, int rowCount = 0, int skip = 0, string delimiter = "|", string noData = "") where TOutput : class, ISapTable;
        TOutput GetStruct<TOutput>(List<string> options, bool includeUnsafeFields = false, string delimiter = "|", string noData = "") where TOutput : class, ISapTable;
        Task<TOutput> GetStructAsync<TOutput>(List<string> options, bool includeUnsafeFields = false, string delimiter = "|", string noData = "") where TOutput : class, ISapTable;
        List<ParameterMetaData> ReadFunctionMetaData(string name);
    }
}

namespace SapCo2.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>Registers the RFC configuration, interop, connection and library check.</summary>
        public static IServiceCollection AddSapCo2(this IServiceCollection services, Action<RfcConfiguration> configure)
        {
            services.Configure(configure);
            services.TryAddTransient<IRfcInterop, RfcInterop>();
            services.TryAddTransient<IRfcConnection, SapCo2.Core.RfcConnection>();
            services.TryAddSingleton<IRfcNetWeaverLibrary, SapCo2.Core.RfcNetWeaverLibrary>();
            return services;
        }
    }
}
