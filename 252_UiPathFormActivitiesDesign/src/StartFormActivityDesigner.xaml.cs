/*
 * Code-behind for the designer used by StartFormActivity and, through the registered metadata, by
 * TriggerFormButton. Its constructor only loads the XAML layout, and it adds no behaviour of its
 * own.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using UiPath.Form.ActivityLibrary;
using UiPath.Form.Utilities;

namespace UiPath.Form.Activities.Design
{
    /// <summary>
    /// Interaction logic for StartFormActivityDesigner.xaml
    /// </summary>
    public partial class StartFormActivityDesigner : ActivityDesigner
    {
        public StartFormActivityDesigner()
        {
            InitializeComponent();
        }
    }
}
