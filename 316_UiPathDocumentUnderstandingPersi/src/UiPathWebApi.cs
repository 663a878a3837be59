using System;
using Microsoft.Rest.Serialization;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Rest;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Service client exposing the Buckets and GenericTasks operation groups over one HTTP
    /// pipeline. Every constructor runs Initialize, directly or through this(...), before its own
    /// body.
    /// </summary>
    public class UiPathWebApi : Microsoft.Rest.ServiceClient<UiPathWebApi>, IUiPathWebApi
    {
        /// <summary>
        /// The base URI of the service.
        /// </summary>
        public System.Uri BaseUri { get; set; }

        /// <summary>
        /// Gets or sets json serialization settings.
        /// </summary>
        public JsonSerializerSettings SerializationSettings { get; private set; }

        /// <summary>
        /// Gets or sets json deserialization settings.
        /// </summary>
        public JsonSerializerSettings DeserializationSettings { get; private set; }

        /// <summary>
        /// Gets Api Credentials
        /// </summary>
        public Microsoft.Rest.ServiceClientCredentials Credentials { get; private set; }

        /// <summary>
        /// Created once in Initialize, with this client as owner.
        /// </summary>
        public virtual IBuckets Buckets { get; private set; }

        public virtual IGenericTasks GenericTasks { get; private set; }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='httpClient'>
        /// HttpClient to be used.
        /// </param>
        /// <param name='disposeHttpClient'>
        /// True: will dispose the provided httpClient on calling UiPathWebApi.Dispose(). False: will not dispose provided httpClient</param>
        protected UiPathWebApi(HttpClient httpClient, bool disposeHttpClient) : base(httpClient, disposeHttpClient)
        {
            // Runs after ServiceClient has built the HTTP pipeline, so the operation groups and
            // the serializer settings exist before any derived constructor body.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        protected UiPathWebApi(params DelegatingHandler[] handlers) : base(handlers)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        protected UiPathWebApi(HttpClientHandler rootHandler, params DelegatingHandler[] handlers) : base(rootHandler, handlers)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='baseUri'>
        /// Optional. The base URI of the service.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        protected UiPathWebApi(System.Uri baseUri, params DelegatingHandler[] handlers) : this(handlers)
        {
            // Checked after Initialize has run. The assignment replaces the default BaseUri set
            // there.
            if (baseUri == null)
            {
                throw new System.ArgumentNullException("baseUri");
            }
            BaseUri = baseUri;
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='baseUri'>
        /// Optional. The base URI of the service.
        /// </param>
        /// <param name='rootHandler'>
        /// Optional. The http client handler used to handle http transport.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        protected UiPathWebApi(System.Uri baseUri, HttpClientHandler rootHandler, params DelegatingHandler[] handlers) : this(rootHandler, handlers)
        {
            if (baseUri == null)
            {
                throw new System.ArgumentNullException("baseUri");
            }
            BaseUri = baseUri;
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='credentials'>
        /// Required. Gets Api Credentials.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        public UiPathWebApi(Microsoft.Rest.ServiceClientCredentials credentials, params DelegatingHandler[] handlers) : this(handlers)
        {
            // Credentials attach only after Initialize, so the operation groups already exist when
            // InitializeServiceClient runs.
            if (credentials == null)
            {
                throw new System.ArgumentNullException("credentials");
            }
            Credentials = credentials;
            if (Credentials != null)
            {
                Credentials.InitializeServiceClient(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='credentials'>
        /// Required. Gets Api Credentials.
        /// </param>
        /// <param name='httpClient'>
        /// HttpClient to be used.
        /// </param>
        /// <param name='disposeHttpClient'>
        /// True: will dispose the provided httpClient on calling UiPathWebApi.Dispose(). False: will not dispose provided httpClient</param>
        public UiPathWebApi(Microsoft.Rest.ServiceClientCredentials credentials, HttpClient httpClient, bool disposeHttpClient) : this(httpClient, disposeHttpClient)
        {
            // The same order applies here: the client is fully initialized before the credentials
            // attach.
            if (credentials == null)
            {
                throw new System.ArgumentNullException("credentials");
            }
            Credentials = credentials;
            if (Credentials != null)
            {
                Credentials.InitializeServiceClient(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='credentials'>
        /// Required. Gets Api Credentials.
        /// </param>
        /// <param name='rootHandler'>
        /// Optional. The http client handler used to handle http transport.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        public UiPathWebApi(Microsoft.Rest.ServiceClientCredentials credentials, HttpClientHandler rootHandler, params DelegatingHandler[] handlers) : this(rootHandler, handlers)
        {
            if (credentials == null)
            {
                throw new System.ArgumentNullException("credentials");
            }
            Credentials = credentials;
            if (Credentials != null)
            {
                Credentials.InitializeServiceClient(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='baseUri'>
        /// Optional. The base URI of the service.
        /// </param>
        /// <param name='credentials'>
        /// Required. Gets Api Credentials.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        public UiPathWebApi(System.Uri baseUri, Microsoft.Rest.ServiceClientCredentials credentials, params DelegatingHandler[] handlers) : this(handlers)
        {
            // Both arguments are checked before either is assigned, so a failure leaves nothing
            // half set.
            if (baseUri == null)
            {
                throw new System.ArgumentNullException("baseUri");
            }
            if (credentials == null)
            {
                throw new System.ArgumentNullException("credentials");
            }
            BaseUri = baseUri;
            Credentials = credentials;
            if (Credentials != null)
            {
                Credentials.InitializeServiceClient(this);
            }
        }

        /// <summary>
        /// Initializes a new instance of the UiPathWebApi class.
        /// </summary>
        /// <param name='baseUri'>
        /// Optional. The base URI of the service.
        /// </param>
        /// <param name='credentials'>
        /// Required. Gets Api Credentials.
        /// </param>
        /// <param name='rootHandler'>
        /// Optional. The http client handler used to handle http transport.
        /// </param>
        /// <param name='handlers'>
        /// Optional. The delegating handlers to add to the http client pipeline.
        /// </param>
        public UiPathWebApi(System.Uri baseUri, Microsoft.Rest.ServiceClientCredentials credentials, HttpClientHandler rootHandler, params DelegatingHandler[] handlers) : this(rootHandler, handlers)
        {
            if (baseUri == null)
            {
                throw new System.ArgumentNullException("baseUri");
            }
            if (credentials == null)
            {
                throw new System.ArgumentNullException("credentials");
            }
            BaseUri = baseUri;
            Credentials = credentials;
            if (Credentials != null)
            {
                Credentials.InitializeServiceClient(this);
            }
        }
        private void Initialize()
        {
            // The groups receive this client before BaseUri and the serializer settings are
            // assigned, so their constructors must not read them.
            Buckets = new Buckets(this);
            GenericTasks = new GenericTasks(this);
            // This is the default until a constructor or caller assigns BaseUri.
            // OrchestratorClient always replaces it.
            BaseUri = new System.Uri("http://localhost:6234");
            // Outgoing JSON is indented, with ISO 8601 dates in UTC and null properties omitted.
            // TimeSpan values are written as ISO 8601 durations, so 90 minutes becomes "PT1H30M".
            // ReferenceLoopHandling.Serialize turns off loop checks, so object graphs that are
            // sent must be acyclic.
            SerializationSettings = new JsonSerializerSettings
            {
                Formatting = Newtonsoft.Json.Formatting.Indented,
                DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter>
                    {
                        new Iso8601TimeSpanConverter()
                    }
            };
            // The same rules apply to responses. With NullValueHandling.Ignore, a JSON null leaves
            // the property at its default instead of assigning null.
            DeserializationSettings = new JsonSerializerSettings
            {
                DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Serialize,
                ContractResolver = new ReadOnlyJsonContractResolver(),
                Converters = new List<JsonConverter>
                    {
                        new Iso8601TimeSpanConverter()
                    }
            };
            
        }
    }
}
