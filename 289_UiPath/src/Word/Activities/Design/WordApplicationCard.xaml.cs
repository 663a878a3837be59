/*
 * Card designer that shows how many actions the activity contains. Each time it becomes visible,
 * or when Update is called through IUpdateableControl, it recounts with
 * ModelItemHelper.GetActionCount. It publishes the count through ActionCount, whose setter raises
 * PropertyChanged so bindings refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using UiPath.Shared.Activities.Design.Business;
using UiPath.Shared.Activities.Design.Utils;

namespace UiPath.Word.Activities.Design
{
    /// <summary>
    /// Interaction logic for WordApplicationCardDesigner.xaml
    /// </summary>
    public partial class WordApplicationCardDesigner: INotifyPropertyChanged, IUpdateableControl
    {
        private int _actionCount;

        public int ActionCount
        {
            get => _actionCount;
            protected set
            {
                _actionCount = value;
                // The event is raised on every assignment, even when the count is unchanged.
                OnPropertyChanged(nameof(ActionCount));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WordApplicationCardDesigner()
        {
            InitializeComponent();
            IsVisibleChanged += WordApplicationCardDesigner_IsVisibleChanged;
        }

        public void Update()
        {
            // While no model item is attached the recount is skipped, so the previous count stays.
            if (ModelItem != null)
            {
                ActionCount = ModelItemHelper.GetActionCount(ModelItem);
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void WordApplicationCardDesigner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible triggers a recount. Hiding the card leaves the count as it
            // was.
            if (IsVisible)
            {
                Update();
            }
        }
    }
}
