/*
 * Settable repository browser result that can take over another result's values.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class RepoBrowserResult : IRepoBrowserResult, ICopyFrom<IRepoBrowserResult>
    {
        public bool? DialogResult { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Copies both values. The source must not be null, because both values are read from it
        /// directly.
        /// </summary>
        public void CopyFrom(IRepoBrowserResult other)
        {
            DialogResult = other.DialogResult;
            Url = other.Url;
        }
    }
}
