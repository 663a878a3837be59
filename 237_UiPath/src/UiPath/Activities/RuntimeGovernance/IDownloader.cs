/*
 * Declares an asynchronous operation that produces the rules as one string.
 */
using System.Threading.Tasks;

namespace UiPath.Activities.RuntimeGovernance
{
    internal interface IDownloader
    {
        Task<string> DownloadRules();
    }
}
