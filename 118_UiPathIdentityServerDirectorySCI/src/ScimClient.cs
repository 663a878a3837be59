/*
 * Reads users and groups from a SCIM endpoint over HTTP and returns them as lists, single
 * resources or dictionaries keyed by the requested id or name. Public methods validate and escape
 * their input, build a SCIM filter query, and pass it to ReadScimResourceListAsync for paged reads
 * or ReadScimResourceAsync for single reads. Both readers call GetWithTokenAsync, which builds the
 * URL from the settings and adds the authorization header. Initialize must set those settings
 * before any request can be sent. Failed HTTP responses, missing group extension attributes and
 * other errors are all turned into DirectoryAdapterException codes.
 */
using Microsoft.SystemForCrossDomainIdentityManagement;

using Newtonsoft.Json;

using System.Net.Http.Headers;
using System.Text;
using System.Web;

using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.SCIM.Read;

/// <summary>
/// The injected HttpClient and logger are stored as given, and the settings are held in a mutable
/// field that Initialize can replace at any time.
/// </summary>
public class ScimClient : IScimClient
{
    private readonly IUiPathLogger<IDirectoryAdapterConfiguration> _logger;
    private readonly HttpClient _client;
    /// <summary>
    /// Read by every request, so a call made before Initialize fails at GetWithTokenAsync.
    /// </summary>
    private ScimClientSettings _settings;
    /// <summary>
    /// Serves both as the page size for exact-name reads and as the membership page size; a
    /// membership page shorter than this ends paging.
    /// </summary>
    private const int UserGroupsPageSize = 100;
    /// <summary>
    /// Bulk reads fetch 20 resources per request but keep paging until every match is read.
    /// </summary>
    private const int BulkResolveByNamePageSize = 20;
    /// <summary>
    /// ReadScimResourceListAsync checks this bound and MaxClientPageSize, and rejects values
    /// outside 1 to 100 with InvalidPageSize.
    /// </summary>
    internal const int MinClientPageSize = 1;
    /// <summary>
    /// Applied to the raw input before escaping, so an escaped value sent to the server can be
    /// longer than 100 characters.
    /// </summary>
    internal const int MaxFilterSize = 100;
    internal const int MaxClientPageSize = 100;

    public ScimClient(IUiPathLogger<IDirectoryAdapterConfiguration> logger,
                      HttpClient httpClient)
    {
        _logger = logger;
        _client = httpClient;
    }

    public void Initialize(ScimClientSettings settings)
    {
        _settings = settings;
    }

    /// <summary>
    /// Matches by prefix (sw) on five user attributes joined with or, so "jo" finds users whose
    /// user name, display name, family name, given name or email starts with "jo".
    /// </summary>
    public Task<IEnumerable<Core2UserExtendedSchema>> ReadUsersWithFilterAsync(string filter, int pageSize, CancellationToken ct)
    {
        ValidateFilter(filter, DirectoryAdapterErrorCode.MissingUsersFilter);
        filter = EscapeFilterValue(filter);

        var query = $"filter=userName sw \"{filter}\"" +
                $" or displayName sw \"{filter}\"" +
                $" or name.familyName sw \"{filter}\"" +
                $" or name.givenName sw \"{filter}\"" +
                $" or emails.Value sw \"{filter}\"";
        return ReadScimResourceListAsync<Core2UserExtendedSchema>("Users", query, pageSize, ct);
    }

    public Task<Core2UserExtendedSchema> ReadUserByIdAsync(string id, CancellationToken ct)
    {
        ValidateFilter(id, DirectoryAdapterErrorCode.MissingId);
        return ReadScimResourceAsync<Core2UserExtendedSchema>($"Users/{Uri.EscapeDataString(id)}", string.Empty, ct);
    }

    public Task<IEnumerable<Core2UserExtendedSchema>> ReadUsersByNameAsync(string name, CancellationToken ct)
    {
        ValidateFilter(name, DirectoryAdapterErrorCode.MissingName);
        // Exact userName match; the same escaping as the prefix search keeps quotes inside the
        // name from ending the filter literal.
        return ReadScimResourceListAsync<Core2UserExtendedSchema>("Users", $"filter=userName eq \"{EscapeFilterValue(name)}\"", UserGroupsPageSize, ct);
    }

    public Task<IEnumerable<ExtendedCore2Group>> ReadGroupsWithFilterAsync(string filter, int pageSize, CancellationToken ct)
    {
        ValidateFilter(filter, DirectoryAdapterErrorCode.MissingUsersFilter);
        filter = EscapeFilterValue(filter);

        try
        {
            // Matches on the name attribute of the custom group extension schema rather than the
            // core displayName.
            var query = $"filter=urn:sap:cloud:scim:schemas:extension:custom:2.0:Group:name sw \"{filter}\"";
            // Blocking on Result wraps any failure in AggregateException, which the catch below
            // unwraps so callers see the original DirectoryAdapterException code.
            var results = ReadScimResourceListAsync<ExtendedCore2Group>("Groups", query, pageSize, ct).Result;
            // A single group without extension attributes fails the whole search, because the
            // group name is read from that extension.
            if (results.Any(g => g.ExtensionAttributes == null)) 
            {
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.GroupAttributesMissing);                
            }
            return Task.FromResult(results);
        }
        catch (AggregateException ex)
        {
            if (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
            throw;
        }
    }

    public Task<ExtendedCore2Group> ReadGroupByIdAsync(string id, CancellationToken ct)
    {
        ValidateFilter(id, DirectoryAdapterErrorCode.MissingId);
        return ReadScimResourceAsync<ExtendedCore2Group>($"Groups/{Uri.EscapeDataString(id)}", string.Empty, ct);
    }

    public Task<IEnumerable<ExtendedCore2Group>> ReadGroupsByNameAsync(string name, CancellationToken ct)
    {
        ValidateFilter(name, DirectoryAdapterErrorCode.MissingName);
        name = EscapeFilterValue(name);

        try
        {
            var query = $"filter=urn:sap:cloud:scim:schemas:extension:custom:2.0:Group:name eq \"{name}\"";
            int pageSize = UserGroupsPageSize;
            // Uses the same synchronous Result and unwrap pattern as the prefix group search, with
            // the page size fixed at 100.
            var results = ReadScimResourceListAsync<ExtendedCore2Group>("Groups", query, pageSize, ct).Result;
            if (results.Any(g => g.ExtensionAttributes == null))
            {
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.GroupAttributesMissing);
            }
            return Task.FromResult(results);
        }
        catch (AggregateException ex)
        {
            if (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
            throw;
        }
    }

    /// <summary>
    /// Sends all ids in one or-joined filter and maps each distinct requested id to its result. Ids
    /// the server does not return are left out. For ids ["A","a","B"], the map has keys "A" and "B"
    /// when both are found.
    /// </summary>
    public async Task<IDictionary<string, Core2UserExtendedSchema>> BulkReadUsersByIdAsync(IEnumerable<string> ids, CancellationToken ct)
    {
        var bulkFilter = BuildBulkFilter(ids);
        IEnumerable<Core2UserExtendedSchema> results = new List<Core2UserExtendedSchema>();
        try
        {        
            results = await ReadScimResourceListAsync<Core2UserExtendedSchema>("Users", $"filter={bulkFilter}", BulkResolveByNamePageSize, ct);
        }
        catch (DirectoryAdapterException ex) when (ex.ErrorCode == DirectoryAdapterErrorCode.NotFound)
        {
            // A 404 from the server is logged and produces an empty map instead of an exception;
            // every other error code still propagates.
            _logger.LogWarning("At least one of SCIM user was not found. SCIM Ids requested are: {ids}", string.Join(',', ids).AsPii());
        }
        
        IDictionary<string, Core2UserExtendedSchema> map = new Dictionary<string, Core2UserExtendedSchema>();
        foreach (var id in ids.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            // SingleOrDefault throws InvalidOperationException when two results share an
            // identifier case-insensitively, and nothing here catches it.
            var user = results.SingleOrDefault(u => u.Identifier.Equals(id, StringComparison.OrdinalIgnoreCase));            
            if (user is not null)
            {                
                map.TryAdd(id, user);
            }
        }

        return map;
    }

    public async Task<IDictionary<string, ExtendedCore2Group>> BulkReadGroupsByIdAsync(IEnumerable<string> ids, CancellationToken ct)
    {
        var bulkFilter = BuildBulkFilter(ids);
        IEnumerable<ExtendedCore2Group> results = new List<ExtendedCore2Group>();
        try
        {
            results = await ReadScimResourceListAsync<ExtendedCore2Group>("Groups", $"filter={bulkFilter}", BulkResolveByNamePageSize, ct);
        }
        catch (DirectoryAdapterException ex) when (ex.ErrorCode == DirectoryAdapterErrorCode.NotFound)
        {
            _logger.LogWarning("At least one of SCIM group was not found. SCIM Ids requested are: {ids}", string.Join(',', ids).AsPii());
        }

        // Checked after the NotFound handling, so an empty result list passes and an empty map is
        // returned.
        if (results.Any(g => g.ExtensionAttributes == null))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.GroupAttributesMissing);
        }

        IDictionary<string, ExtendedCore2Group> map = new Dictionary<string, ExtendedCore2Group>();
        foreach (var id in ids.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            var group = results.SingleOrDefault(u => u.Identifier.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (group is not null)
            {
                map.TryAdd(id, group);
            }            
        }

        return map;
    }

    /// <summary>
    /// Unlike the by-id bulk reads, a 404 here is not caught, so it reaches the caller as NotFound.
    /// </summary>
    public async Task<IDictionary<string, ExtendedCore2Group>> BulkReadGroupsByNameAsync(IEnumerable<string> names, CancellationToken ct)
    {
        var bulkFilter = BuildBulkNameFilter(names, nameFields: "urn:sap:cloud:scim:schemas:extension:custom:2.0:Group:name");
        var results = await ReadScimResourceListAsync<ExtendedCore2Group>("Groups", $"filter={bulkFilter}", BulkResolveByNamePageSize, ct);

        if (results.Any(g => g.ExtensionAttributes == null))
        {

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.GroupAttributesMissing);
        }

        IDictionary<string, ExtendedCore2Group> map = new Dictionary<string, ExtendedCore2Group>();
        foreach (var name in names.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            try
            {
                // Names are compared against the extension name ignoring case; if two groups match
                // one requested name, SingleOrDefault throws, and the catch turns that into
                // SeveralGroupsForName.
                var group = results.SingleOrDefault(g => g.ExtensionAttributes.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (group is not null)
                {
                    map.TryAdd(name, group);
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.SeveralGroupsForName, ex);
            }
        }

        return map;
    }

    public async Task<IDictionary<string, Core2UserExtendedSchema>> BulkReadUsersByNameAsync(IEnumerable<string> names, CancellationToken ct)
    {
        var bulkFilter = BuildBulkNameFilter(names, nameFields: "userName");
        var results = await ReadScimResourceListAsync<Core2UserExtendedSchema>("Users", $"filter={bulkFilter}", BulkResolveByNamePageSize, ct);

        IDictionary<string, Core2UserExtendedSchema> map = new Dictionary<string, Core2UserExtendedSchema>();
        foreach (var name in names.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            // FirstOrDefault keeps the first user with a matching userName, so duplicates are
            // tolerated here, unlike in the group path.
            var user = results.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase));
            if (user is not null)
            {
                map.TryAdd(name, user);
            }
        }

        return map;
    }

    /// <summary>
    /// Reads the groups attribute of one user, paging through it with startIndex and count inside
    /// the attributes parameter, and returns the group Value of each membership entry.
    /// </summary>
    public async Task<IEnumerable<string>> ReadUserMembershipAsync(string userId, CancellationToken ct)
    {
        // Checked before the try, so a missing Initialize surfaces as ArgumentNullException
        // instead of being wrapped as ReadProviderError.
        ArgumentNullException.ThrowIfNull(_settings);
        var route = $"Users/{Uri.EscapeDataString(userId ?? string.Empty)}";
        // UrlEncode keeps the brackets, equals signs and ampersand inside the attributes value, so
        // they are not read as separate query parameters.
        var query = "attributes=" + HttpUtility.UrlEncode($"groups[startIndex=0&count={UserGroupsPageSize}]");
        try
        {
            var nextIndex = 1;
            var results = new List<string>();
            while (true)
            {
                var response = await GetWithTokenAsync(route, query, ct);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError("Error: {response.StatusCode} - {response.ReasonPhrase}", response.StatusCode.AsNotPii(), response.ReasonPhrase?.AsNotPii());
                    throw ToDirectoryAdapterException(response);
                }
                var content = await response.Content.ReadAsStringAsync(ct);
                var qr = JsonConvert.DeserializeObject<Core2UserWithGroups>(content);
                if (qr != null)
                {
                    results.AddRange(qr.Groups.Select(g => g.Value));
                }
                else
                {
                    throw new DirectoryAdapterException(DirectoryAdapterErrorCode.EmptyResult);
                }

                // A short page ends the loop. A page of exactly 100 groups leads to one more
                // request, which may come back empty.
                if (qr.Groups.Length < UserGroupsPageSize)
                {
                    return results;
                }

                // The first request uses startIndex=0, and later ones use 1 plus the number of
                // groups received so far, which gives 101 after one full page.
                nextIndex += qr.Groups.Length;
                query = "attributes=" + HttpUtility.UrlEncode($"groups[startIndex={nextIndex}&count={UserGroupsPageSize}]");
            }
        }
        catch (Exception ex) when (ex is not DirectoryAdapterException)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ReadProviderError, ex);
        }
    }

    /// <summary>
    /// Pages through a SCIM list response using a 1-based startIndex. It stops on an empty or null
    /// page, or once the number of accumulated resources reaches totalResults.
    /// </summary>
    private async Task<IEnumerable<T>> ReadScimResourceListAsync<T>(string route,
                                                                    string query, 
                                                                    int pageSize, 
                                                                    CancellationToken ct) where T : Resource
    {
        if (pageSize < MinClientPageSize || pageSize > MaxClientPageSize)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidPageSize);
        }

        try
        {

            var index = 1;
            var results = new List<T>();
            while (true)
            {
                // The caller's query already starts with "filter=", and the paging values and the
                // excluded attributes for this route are appended to it.
                var indexedQuery = $"{query}&startIndex={index}&count={pageSize}&{GetExcludedProps(route)}";
                var response = await GetWithTokenAsync(route, indexedQuery, ct);
                if (!response.IsSuccessStatusCode)
                {
                    _logger.LogError("Error: {response.StatusCode} - {response.ReasonPhrase}", response.StatusCode.AsNotPii(), response.ReasonPhrase?.AsNotPii());
                    throw ToDirectoryAdapterException(response);
                }
                var content = await response.Content.ReadAsStringAsync(ct);
                var qr = JsonConvert.DeserializeObject<QueryResponse<T>>(content);
                // Treats a null body or an empty Resources array as the end of the data and
                // returns what has been gathered so far.
                if (qr != null && qr.Resources.Any())
                {
                    _logger.LogDebug("Read {count} entities from {route} with query {query}", qr.Resources.Count().AsNotPii(), route.AsNotPii(), indexedQuery.AsNotPii());
                    results.AddRange(qr.Resources);
                }
                else
                {
                    _logger.LogDebug("Read no more entities from {route} with query {query}", route.AsNotPii(), indexedQuery.AsNotPii());
                    return results;
                }

                // With totalResults 45 and a page size of 20, requests start at 1, 21 and 41, and
                // after the third page 45 >= 45 returns.
                if (results.Count >= qr.TotalResults)
                {
                    _logger.LogDebug("Read {count} total entities from {route} with query {query}", qr.TotalResults.AsNotPii(), route.AsNotPii(), indexedQuery.AsNotPii());
                    return results;
                }

                // Advances by the server's itemsPerPage rather than the requested page size, so a
                // server that returns smaller pages is still followed.
                index += qr.ItemsPerPage;                
            }
        }
        catch (Exception ex) when (ex is not DirectoryAdapterException)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ReadProviderError, ex);
        }
    }

    /// <summary>
    /// Fetches one resource by route. Callers pass an empty query, so the URL looks like
    /// "Users/{id}?&amp;excludedAttributes=groups,schemas".
    /// </summary>
    private async Task<T> ReadScimResourceAsync<T>(string route, string query, CancellationToken ct) where T : Resource
    {
        try
        {
            var response = await GetWithTokenAsync(route, query + "&" + GetExcludedProps(route), ct);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError("Error: {response.StatusCode} - {response.ReasonPhrase}", response.StatusCode.AsNotPii(), response.ReasonPhrase?.AsNotPii());
                throw ToDirectoryAdapterException(response);
            }
            var content = await response.Content.ReadAsStringAsync(ct);
            try
            {
                // The null-forgiving operator only silences the compiler; a JSON body of null
                // still returns null.
                return JsonConvert.DeserializeObject<T>(content)!;
            }
            catch (JsonException ex)
            {
                // Malformed JSON gets the same ReadProviderError code that the outer catch would
                // give, but is raised here directly.
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ReadProviderError, ex);
            }
        }
        catch (Exception ex) when (ex is not DirectoryAdapterException)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ReadProviderError, ex);
        }
    }

    /// <summary>
    /// Builds the URL as endpoint/route?query and sends a GET request. Authentication types other
    /// than Basic and Bearer send no Authorization header.
    /// </summary>
    private Task<HttpResponseMessage> GetWithTokenAsync(string route, string query, CancellationToken ct)
    {
        ArgumentNullException.ThrowIfNull(_settings);
        var queryString = $"{_settings.ScimEndpoint}/{route}?{query}";
        _logger.LogDebug("Querying {route} using Url: {url}", route.AsNotPii(), queryString.AsNotPii());
        using var request = new HttpRequestMessage
        {
            Method = HttpMethod.Get,
            RequestUri = new Uri(queryString),
        };
        switch (_settings.AuthenticationType)
        {
            case ScimAuthenticationType.Basic:
                // The Basic credential is the Base64 form of the UTF-8 bytes of "username:secret".
                var base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(_settings.Username + ":" + _settings.Secret));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", base64String);
                break;
            case ScimAuthenticationType.Bearer:
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _settings.Secret);
                break;
        }
        return _client.SendAsync(request, ct);
    }

    /// <summary>
    /// Rejects the whole batch with MissingId if the collection is null or empty, or if any id is
    /// empty or longer than 100 characters. Otherwise it drops case-insensitive duplicates and
    /// joins one escaped "(id eq ...)" clause per id with or.
    /// </summary>
    private static object BuildBulkFilter(IEnumerable<string> ids)
    {        
        if (ids is null || !ids.Any() 
            || ids.Any(id => string.IsNullOrEmpty(id) || id.Length > MaxFilterSize))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.MissingId);
        }

        return string.Join(" or ", ids.Distinct(StringComparer.OrdinalIgnoreCase).Select(id => $"(id eq \"{EscapeFilterValue(id)}\")"));
    }

    /// <summary>
    /// Validates the names the same way as the id filter, but with MissingName, and emits one
    /// equality clause per name per field.
    /// </summary>
    private static object BuildBulkNameFilter(IEnumerable<string> names, params string[] nameFields)
    {
        ArgumentNullException.ThrowIfNull(nameFields, nameof(nameFields));

        if (names is null || !names.Any() 
            || names.Any(id => string.IsNullOrEmpty(id) || id.Length > MaxFilterSize))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.MissingName);
        }

        // With nameFields "userName" and names ["ann","bob"], the result is (userName eq "ann") or
        // (userName eq "bob").
        return string.Join(" or ", names.Distinct(StringComparer.OrdinalIgnoreCase).Select(nameValue =>
        {
            return string.Join(" or ", nameFields.Select(nameField => $"({nameField} eq \"{EscapeFilterValue(nameValue)}\")"));
        }));
        
    }

    /// <summary>
    /// Doubles backslashes first and then escapes quotes, so the added escape characters are not
    /// doubled again, then percent-encodes the result for the URL. For example, a"b becomes a\"b
    /// and then a%5C%22b.
    /// </summary>
    private static string EscapeFilterValue(string value)
    {
        return Uri.EscapeDataString(value.Replace("\\", "\\\\").Replace("\"", "\\\""));
    }

    /// <summary>
    /// Chooses the large attribute to leave out by route prefix. Any other route throws
    /// NotImplementedException, which the readers wrap as ReadProviderError.
    /// </summary>
    private static string GetExcludedProps(string route)
    {
        if (route.StartsWith("Users", StringComparison.OrdinalIgnoreCase))
        {
            return "excludedAttributes=groups,schemas";
        }
        else if (route.StartsWith("Groups", StringComparison.OrdinalIgnoreCase))
        {
            return "excludedAttributes=members,schemas";
        }
        throw new NotImplementedException($"SCIM route {route} not implemented.");
    }

    /// <summary>
    /// Rejects a null, empty or over-long input with the error code chosen by the caller.
    /// </summary>
    private static void ValidateFilter(string filter, DirectoryAdapterErrorCode code)
    {
        if (string.IsNullOrEmpty(filter) || filter.Length > MaxFilterSize)
        {
            throw new DirectoryAdapterException(code);
        }
    }

    /// <summary>
    /// Maps 404, 403 and 401 to their own codes and every other failure status to GenericError; the
    /// bulk by-id reads depend on the NotFound mapping.
    /// </summary>
    private static DirectoryAdapterException ToDirectoryAdapterException(HttpResponseMessage errorResponse)
    {
        return errorResponse.StatusCode switch
        {
            System.Net.HttpStatusCode.NotFound => new DirectoryAdapterException(DirectoryAdapterErrorCode.NotFound),
            System.Net.HttpStatusCode.Forbidden => new DirectoryAdapterException(DirectoryAdapterErrorCode.Forbidden),
            System.Net.HttpStatusCode.Unauthorized => new DirectoryAdapterException(DirectoryAdapterErrorCode.CredentialsInvalid),
            _ => new DirectoryAdapterException(DirectoryAdapterErrorCode.GenericError),
        };
    }
}
