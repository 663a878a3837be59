using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts.Scrape
{
    /// <summary>
    /// General interface for a scrape control.
    /// </summary>
    public abstract class ScrapeControlBase : UserControl, INotifyDataErrorInfo
    {
        /// <summary>
        /// Gets or sets the OCR language. This is used by the OCRScrape activity to determine what outputs it produces through GetScrapeArguments.
        /// </summary>
        public virtual string OcrLanguage { get; set; }

        /// <summary>
        /// Gets a value indicating whether the <see cref="OCRResult"/> should contain words info or not.
        /// </summary>
        public virtual bool ExtractWordsInfo { get; set; }

        /// <inheritdoc cref="INotifyDataErrorInfo.HasErrors"/>
        public virtual bool HasErrors { get; }

        /// <summary>
        /// The type of scenario this scrape control should support.
        /// </summary>
        public virtual ScrapeEngineUsages Usage { get; set; }

        /// <summary>
        /// The screen scraping scale factor.
        /// </summary>
        public virtual int Scale { get; set; } = 1;

        /// <inheritdoc cref="INotifyDataErrorInfo.ErrorsChanged"/>
        public virtual event System.EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <inheritdoc cref="INotifyDataErrorInfo.GetErrors(string)"/>
        public virtual IEnumerable GetErrors(string propertyName)
        {
            // The base control has no validation: any property name, null included, yields an
            // empty sequence, and HasErrors stays false unless overridden. Subclasses adding
            // validation need to override both together and raise ErrorsChanged.
            return Enumerable.Empty<object>();
        }
    }
}
