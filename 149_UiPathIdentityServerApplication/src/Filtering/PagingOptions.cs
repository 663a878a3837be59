/*
 * Describes a page request: take Top rows after skipping Skip rows.
 */
namespace UiPath.IdentityServer.Application.Filtering
{
    public class PagingOptions
    {
        public int Top { get; set; }
        public int Skip { get; set; }
    }
}
