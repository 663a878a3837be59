using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.ApiClients;

namespace UiPath.TestManagementHub.Connectors.Api.Client
{
    /// <summary>
    /// http client that enables queries to connector api end points
    /// </summary>
    public abstract class ConnectorHttpClient
    {
        /// <summary>
        /// json content type
        /// </summary>
        public const string ContentTypeJson = "application/json";
        /// <summary>
        /// stream content type
        /// </summary>
        public const string ContentTypeStream = "application/octet-stream";
        /// <summary>
        /// json patch content type
        /// </summary>
        public const string ContentTypeJsonPatch = "application/json-patch+json";

        /// <summary>
        /// Shared by serialization and parsing. Null and default values are left out of request
        /// bodies, so a property set to 0, false or null is not sent at all; dates are written as
        /// ISO strings in UTC.
        /// </summary>
        private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        private readonly string _clientName;
        /// <summary>
        /// Set once in the constructor and used on each call to create a named client.
        /// </summary>
        private IHttpClientFactory _clientFactory { get; }
        /// <summary>
        /// initialize connectors client base with the specified client 
        /// </summary>
        /// <param name="clientFactory">http client facvtory</param>
        /// <param name="clientName">connectors client name as referenced in the container</param>
        protected ConnectorHttpClient(IHttpClientFactory clientFactory, string clientName)
        {
            _clientFactory = clientFactory;
            _clientName = clientName;
        }

        /// <summary>
        /// contains the connectors client base url
        /// </summary>
        protected abstract string BaseUrl { get; }

        /// <summary>
        /// async call that posts content to the api end point denoted by http client query 
        /// </summary>
        /// <typeparam name="T">the return type of the result</typeparam>
        /// <param name="query">the query portion of the api endpoint url</param>
        /// <param name="data">the data that will be converted to json using json converter and stoted in httpcontent</param>
        /// <param name="contentType">the type of the content</param>
        /// <returns>the result of the api end point call</returns>
        protected async Task<T> PostAsync<T>(string query, object data, string contentType = ContentTypeJson)
        {
            // The content is disposed only after the response has been read, because the request
            // is still sending it until PostAsyncContent returns.
            using (var httpContent = new StringContent(ToJsonString(data), Encoding.UTF8, contentType))
            {
               return await this.PostAsyncContent<T>(query, httpContent, contentType);
            }
        } 

        /// <summary>
        /// async call that posts content to the api end point denoted by http client query 
        /// </summary>
        /// <typeparam name="T">the return type of the result</typeparam>
        /// <param name="query">the query portion of the api endpoint url</param>
        /// <param name="httpContent">the http content to be posted</param>
        /// <param name="contentType">the type of the content</param>
        /// <returns>the result of the api end point call</returns>
        protected async Task<T> PostAsyncContent<T>(string query, HttpContent httpContent, string contentType = ContentTypeJson)
        {
            // The caller keeps ownership of httpContent; this method never disposes it.
            var cw = CreateClient(contentType);

            query = FormatQueryString(query);
            using (var response = await cw.PostAsync(query, httpContent))
            {
                await ValidateResponseAsync(response);
                // Read the body only after validation so a failed status raises the validation
                // error, not a json parse error. An empty body parses to the default of T.
                return FromJsonString<T>(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// async call that patches content to the api end point denoted by http client query 
        /// </summary>
        /// <typeparam name="T">the return type of the result</typeparam>
        /// <param name="query">the query portion of the api endpoint url</param>
        /// <param name="data">the data that will be converted to json using json converter and stoted in httpcontent</param>
        /// <param name="contentType">the type of the content</param>
        /// <returns>the result of the api end point call</returns>
        protected async Task<T> PatchAsync<T>(string query, object data, string contentType = ContentTypeJson)
        {
            using (var content = new StringContent(ToJsonString(data), Encoding.UTF8, contentType))
            {
                var cw = CreateClient(contentType);

                query = FormatQueryString(query);
                using (var response = await cw.PatchAsync(query, content))
                {
                    await ValidateResponseAsync(response);
                    return FromJsonString<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
        /// <summary>
        /// async call that gets an object from the api end point denoted by http client query
        /// </summary>
        /// <typeparam name="T">the result type</typeparam>
        /// <param name="query">the query portion of the api endpoint url</param>
        /// <returns>the result of the api call</returns>
        protected async Task<T> GetAsync<T>(string query)
        {
            var cw = CreateClient(ContentTypeJson);
            query = FormatQueryString(query);
            using (var response = await cw.GetAsync(query))
            {
                await ValidateResponseAsync(response);
                return FromJsonString<T>(await response.Content.ReadAsStringAsync());
            }
        }
        /// <summary>
        /// calls put using the url endpoint provided in the query parameter
        /// </summary>
        /// <typeparam name="T">the http call result type</typeparam>
        /// <param name="query">the url endpoint query</param>
        /// <param name="data">the data sent to the put body</param>
        /// <param name="contentType">the http content type</param>
        /// <returns>the result of the put call</returns>
        protected async Task<T> PutAsync<T>(string query, object data, string contentType = ContentTypeJson)
        {
            using (var content = new StringContent(ToJsonString(data), Encoding.UTF8, contentType))
            {
                var cw = CreateClient(contentType);

                query = FormatQueryString(query);
                using (var response = await cw.PutAsync(query, content))
                {
                    await ValidateResponseAsync(response);
                    return FromJsonString<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// async call that deletes the resource specified in the query. 
        /// </summary>
        /// <param name="query">the query portion of the end point.</param>
        /// <returns></returns>
        public async Task DeleteAsync(string query)
        {
            var cu = CreateClient(ContentTypeJson);
            query = FormatQueryString(query);
            using (var response = await cu.DeleteAsync(query))
            {
                // The response body is never read, so any successful status is enough.
                await ValidateResponseAsync(response);
            }
        }

        /// <summary>
        /// utility method that concatanates the various parts of the url together
        /// </summary>
        /// <param name="query">the rest of the url fragment after the base api url</param>
        /// <returns>the formatted url fragment</returns>
        protected string FormatQueryString(string query)
        {
            // The result is a path relative to the host, taken from the base url's path and query;
            // the client's BaseAddress set in CreateClient supplies the scheme and host. BaseUrl
            // must be an absolute url or the Uri constructor throws.
            return FormatQueryString(new Uri(BaseUrl), query);
        }

        /// <summary>
        /// utility method that concatanates url fragments together
        /// </summary>
        /// <param name="baseAddress">the base address of the http client</param>
        /// <param name="query">the rest of the http request</param>
        /// <returns>the concatanted url string</returns>
        protected string FormatQueryString(Uri baseAddress, string query)
        {
            return (baseAddress.PathAndQuery + "/" + query).Replace("///", "/").Replace("//", "/");
        }
        /// <summary>
        /// gets the authorization header value. base class returns null
        /// </summary>
        protected virtual string AuthorizationHeaderValue => null;

        /// <summary>
        /// creates the http client, adds default request headers and converts it to the http client wrapper class
        /// </summary>
        /// <returns>the http client wrapper object</returns>
        protected virtual IHttpClientWrapper CreateClient(string contentType = ContentTypeJson)
        {
            // A new client is asked from the factory on every call, so default headers set here
            // apply to that request only. Setting them on a shared client would make the Accept
            // list grow with each call.
            var client = _clientFactory.CreateClient(_clientName);
            if (AuthorizationHeaderValue != null)
            {
                // The header value is base64 of the UTF8 bytes of AuthorizationHeaderValue, so
                // derived classes return the raw "user:password" text, not an already encoded
                // value. AuthorizationHeaderValue is read twice here, so a property that computes
                // a new value on each read should return the same one both times.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(AuthorizationHeaderValue)));
            }
            // Accept is set to the request content type, so a stream or json patch request also
            // asks for that type back, while the response is still parsed as json.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(contentType));
            client.BaseAddress = new Uri(BaseUrl);
            return new HttpClientWrapper(client);
        }

        /// <summary>
        /// converts an object to a json string
        /// </summary>
        /// <param name="data">the object data to be converted</param>
        /// <returns></returns>
        protected virtual string ToJsonString(object data)
        {
            return JsonConvert.SerializeObject(data, _serializerSettings);
        }

        /// <summary>
        /// parse json string to the specified type.
        /// </summary>
        /// <typeparam name="T">the type of the object parsed from json string</typeparam>
        /// <param name="json">the json string</param>
        /// <returns>the parsed type</returns>
        protected static T FromJsonString<T>(string json)
        {
            // Static so it needs no instance, but it uses the same settings as ToJsonString so
            // request and response formats agree.
            return JsonConvert.DeserializeObject<T>(json, _serializerSettings);
        }

        /// <summary>
        /// validates the response to the http client calls
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        /// <exception cref="HttpClientApiException"></exception>
        protected virtual async Task ValidateResponseAsync(HttpResponseMessage response)
        {
            // Non-success status codes raise here; the true argument is passed on as the extension
            // method defines it.
            await response.EnsureSuccessStatusCodesAsync(true);
        }
    }
}
