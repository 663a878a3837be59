/*
 * Designer part with no logic beyond its constructor, which only loads the visual content defined
 * in its XAML markup.
 */
using System.Activities;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ProxyWindow = UiPath.Core.Activities.Design.Controls.ProxyWindow;

// ReSharper disable once CheckNamespace
namespace UiPath.Core.Activities.Design
{
    public partial class InjectJSScriptDesigner
    {
        public InjectJSScriptDesigner()
        {
            InitializeComponent();
        }
    }
}
