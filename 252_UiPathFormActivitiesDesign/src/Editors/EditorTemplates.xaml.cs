/*
 * Resource dictionary whose constructor loads its XAML content, and which also offers a single
 * shared instance that is created lazily.
 */
using System.Windows;

namespace UiPath.Form.Activities.Design.Editors
{
    public partial class EditorTemplates : ResourceDictionary
    {
        private static ResourceDictionary resources;

        internal static ResourceDictionary ResourceDictionary
        {
            get
            {
                // The shared instance is created on first access and reused after that.
                if (resources == null)
                {
                    resources = new EditorTemplates();
                }

                return resources;
            }
        }

        public EditorTemplates()
        {
            InitializeComponent();
        }
    }
}
