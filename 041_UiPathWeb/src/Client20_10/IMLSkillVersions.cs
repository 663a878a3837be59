namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using Models;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// MLSkillVersions operations.
    /// </summary>
    public interface IMLSkillVersions
    {
        /// <summary>
        /// Gets list of ML Skill versions for given MLSkill.
        /// </summary>
        /// <param name='mlSkillId'>
        /// Id of queried ML Skill.
        /// </param>
        /// <param name='expand'>
        /// Expands related entities inline. Specify multiple items in a comma-separated
        /// list.If an invalid value is specified, the error message returned specifies
        /// the allowed values.
        /// </param>
        /// <param name='filter'>
        /// Restricts the set of items returned. To specify multiple conditions, use the
        /// and and or expressions.An expression can be a property value comparison or a
        /// function call that returns a Boolean value. Function calls that return string
        /// values must be used as arguments to functions that accept string types, like
        /// contains, startswith, endswith. Grouping operators ( ) are not supported.Doesn't
        /// support nested property values. For example, an order could have multiple representatives
        /// under Order -&gt; Person-&gt; Reps, and an equals expression on Reps.Name is not
        /// supported. However, specifying Reps/any(r:r/Name eq 'xyz') in expand option
        /// filters reps associated with the order based on the filter expression.Supported
        /// comparison operators: eq, ne, lt, le, gt, ge. Supported logical operators: and,
        /// or.The literal representation for strings is a sequence of characters in single
        /// quotes; for example, name eq 'maria'Supported functions: contains, tolower,
        /// toupper, startswith, endswith, substringof, length.If an invalid value is specified,
        /// the error message returned specifies the allowed values.
        /// </param>
        /// <param name='select'>
        /// Each response object includes a set of fields that can be returned to your
        /// REST client application. Fields that have N/A in the column "Walkthroughs and
        /// Status" are returned by default.
        /// </param>
        /// <param name='orderby'>
        /// Sorts a collection by specified criteria. Arguments are the names of item properties
        /// and optional lists of Asc, ascending, Desc, or descending, for each property.
        /// Use a comma to separate list items. If neither ascending nor descending is
        /// supplied, the representations are sorted in ascending order. For example: http://HOST/api/v1/equipments?$orderby=BuildingName
        /// asc,levelname descSee Free API endpoint handling for $orderby value semantics
        /// for some endpoints must be limited to 2 properties collectively.
        /// </param>
        /// <param name='top'>
        /// Specifies the maximum number of items to be returned by the filter criteria.
        /// If you do not specify a value for top, the default maximum rows returned is
        /// 1000. For example, the following request would return the top 10 equipment records:
        /// /api/v1/equipments?$top=10 If an invalid value is specified, the error message
        /// returned specifies the allowed values.
        /// </param>
        /// <param name='skip'>
        /// Indicates the number of items to skip over in the result set. For example, if
        /// you specify skip=5 on a query, the first five items are skipped over and the
        /// list is returned starting from item 6. If an invalid value is specified, the
        /// error message returned specifies the allowed values.
        /// </param>
        /// <param name='count'>
        /// Returns the total count of results matching the filters and or expression passed.
        /// Please note, when count is specified the maximum number of results is still
        /// limited to the top results as specified.
        /// </param>
        /// <param name='customHeaders'>
        /// Headers that will be added to request.
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        Task<HttpOperationResponse<Models.ODataValueOfIEnumerableOfMLSkillVersionDto>> GetMLSkillVersionsByMlskillidWithHttpMessagesAsync(string mlSkillId, string expand = default(string), string filter = default(string), string select = default(string), string orderby = default(string), int? top = default(int?), int? skip = default(int?), bool? count = default(bool?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
