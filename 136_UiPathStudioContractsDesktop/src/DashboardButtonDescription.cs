using System.Windows.Input;
using System.Windows.Media;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A button of the studio's dashboard or ribbon: its command, texts and icon.
    /// </summary>
    public class DashboardButtonDescription : ButtonDescription
    {
        public ICommand Command { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Label { get; set; }

        public Brush IconBrush { get; set; }

        public string AutomationId { get; set; }
    }
}
