/*
 * Activity designer with no logic of its own; its constructor only loads the companion XAML
 * markup.
 */
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    // Interaction logic for CommentDesigner.xaml
    public partial class CommentDesigner : ActivityDesigner
    {
        public CommentDesigner()
        {
            InitializeComponent();
        }
    }
}
