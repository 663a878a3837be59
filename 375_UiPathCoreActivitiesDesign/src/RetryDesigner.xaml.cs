/*
 * Activity designer whose condition slot accepts only activities that produce a bool.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for RetryDesigner.xaml
    /// </summary>
    public partial class RetryDesigner : ActivityDesigner
    {
        public RetryDesigner()
        {
            InitializeComponent();
            // ConditionPresenter is created by InitializeComponent, so it can only be set after
            // that call.
            ConditionPresenter.AllowedItemType = typeof(Activity<bool>);
        }
    }
}
