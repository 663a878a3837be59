using System.Activities;

namespace UiPath.Presentations.Activities.API.Models
{
    /// <summary>
    /// Options for the desktop presentation route. A new instance creates missing files and saves
    /// changes automatically.
    /// </summary>
    public class UseOptions
    {
        /// <summary>
        /// Gets or sets the path to the presentation file.
        /// </summary>
        /// <remarks>Supports paths relative to the project directory.</remarks>
        /// <value>The path to the presentation, as a <see cref="string"/>.</value>
        
        public string Path { get; set; }
        /// <summary>
        /// Gets or sets the optional password for opening the presentation file.
        /// </summary>
        /// <value>The password, as a <see cref="string"/>.</value>

        public string Password { get; set; }
        /// <summary>
        /// Gets or sets the optional edit password for opening the presentation file.
        /// </summary>
        /// <value>The password, as a <see cref="string"/>.</value>

        public string EditPassword { get; set; }
        /// <summary>
        /// Gets or sets whether the presentation is in read-only mode.
        /// </summary>
        /// <value>True for read-only mode; False for normal access. Default is <c>false</c>.</value>

        public bool ReadOnly { get; set; }
        /// <summary>
        /// Gets or sets whether the presentation is created if it does not exist.
        /// </summary>
        /// <value>Default is <c>true</c>.</value>

        public bool CreateIfNotExist { get; set; } = true;
        /// <summary>
        /// Gets or sets whether to save the presentation after changes.
        /// </summary>
        /// <value>Default is <c>true</c>.</value>

        public bool AutoSave { get; set; } = true;
        /// <summary>
        /// Gets or sets the sensitivity compliance operation. 
        /// </summary>
        /// <value>The default value <c>"None"</c> will perform no compliance operations.</value>

        public PptLabelOperation SensitivityOperation { get; set; }
        /// <summary>
        /// Gets or sets the sensitivity label.
        /// It represents the Microsoft Purview sensitivity label that will be applied on any content that the workflow creates.
        /// </summary>

        public PptLabelObject SensitivityLabel { get; set; }
    }
}
