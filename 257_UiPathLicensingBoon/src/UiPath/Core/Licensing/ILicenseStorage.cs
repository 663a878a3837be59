using System.Threading.Tasks;

namespace UiPath.Core.Licensing
{
    /// <summary>
    /// The licence file itself: removal, and a side copy to restore it from.
    /// </summary>
    public interface ILicenseStorage
    {
        Task DeleteLicenseFile();

        /// <summary>
        /// Copies the licence file aside and returns its folder.
        /// </summary>
        string CopyLicenseData();

        void DeleteCopyLicenseData(string licenseFolderPath);

        void RevertLicenseData(string licenseFolderPath);
    }
}
