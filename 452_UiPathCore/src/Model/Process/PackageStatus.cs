/*
 * Describes a package's current and latest keys and whether the package is deleted.
 */
namespace UiPath.Core.Model.Process
{
    public class PackageStatus
    {
        public UiFullProcessKey CurrentFullKey { get; set; }
        public UiFullProcessKey LatestFullKey { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// A new status starts with empty keys and IsDeleted set to true, so it reads as deleted
        /// until it is filled in.
        /// </summary>
        public PackageStatus()
        {
            CurrentFullKey = new UiFullProcessKey();
            LatestFullKey = new UiFullProcessKey();
            IsDeleted = true;
        }
    }
}
