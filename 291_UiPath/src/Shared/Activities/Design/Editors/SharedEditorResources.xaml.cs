/*
 * Loads this XAML resource dictionary once and gives every GetResources caller the same instance,
 * so its editor templates are parsed only on the first call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UiPath.Shared.Activities.Design.Editors
{
    public partial class SharedEditorResources
    {
        private static ResourceDictionary s_resources;

        internal static ResourceDictionary GetResources()
        {
            if (s_resources == null)
            {
                s_resources = new SharedEditorResources();
            }

            return s_resources;
        }

        public SharedEditorResources()
        {
            this.InitializeComponent();
        }
    }
}
