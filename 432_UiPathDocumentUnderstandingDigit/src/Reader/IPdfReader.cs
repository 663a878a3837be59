using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Reader
{
    /// <summary>
    /// Provides access to a PDF document with the purpose of reading it.
    /// </summary>
    /// <remarks>IMPORTANT: Do not use trailing directory separator for directory names.</remarks>
    [Obsolete("The IPdfReader interface and its implementations are obsolete and will be removed in a future version. Please use the functionality provided in IPdfDocument instead.")]
    public interface IPdfReader : IDisposable
    {
        /// <summary>
        /// Gets the total number of pages in the document.
        /// </summary>
        int NumberOfPages { get; }
        
        /// <summary>
        /// Takes a page number; whether numbering starts at 0 or 1 is left to each implementation.
        /// </summary>
        string GetPageText(int pageNo, bool withFormatting = false);
        
        /// <summary>
        /// Returns the page rendered as one or more images at the requested DPI.
        /// </summary>
        List<Image> GetPageImages(int pageNo, ImageDpi targetDpi);
        
        /// <summary>
        /// Writes the selected pages to outputPath. Per the interface remarks, a directory path
        /// must not end with a separator.
        /// </summary>
        void ExtractPages(IEnumerable<int> indexes, string outputPath);
        
        /// <summary>
        /// Checks whether the current session has the owner password, which gives complete control of the document.
        /// </summary>
        /// <returns>True if the owner password was supplied, false otherwise.</returns>
        bool IsOwner();

        /// <summary>
        /// Saves changes to a stream.
        /// </summary>
        /// <param name="stream">The stream to receive the resulting PDF.</param>
        void SaveChanges(Stream stream);
        
        /// <summary>
        /// Changes the password protection of the document.
        /// </summary>
        /// <param name="newUserPassword">The password required to open the PDF.</param>
        /// <param name="newOwnerPassword">
        /// The password that allows to modify the contents or assign user and owner passwords.
        /// </param>
        /// <remarks>The method doesn't affect the document if it is open with a user password.</remarks>
        void SetNewPassword(string newUserPassword, string newOwnerPassword);
       
        /// <summary>
        /// Lists the embedded images with their page number and where the asset sits on that page.
        /// </summary>
        IEnumerable<(Image image, int pageNumber, int assetX, int assetY)> GetImageAssets();
    }
}
