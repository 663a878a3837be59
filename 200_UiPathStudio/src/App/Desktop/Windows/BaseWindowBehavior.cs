using System.Windows;

namespace UiPath.Studio.App.Desktop.Windows
{
    /// <summary>
    /// What a <see cref="BaseWindow{TBehavior}"/> does beyond a plain window; attached once, when the
    /// window is created. The base behaviour adds nothing.
    /// </summary>
    public class BaseWindowBehavior
    {
        public virtual void Attach(Window window)
        {
        }
    }

    /// <summary>
    /// A studio window with a behaviour attached.
    /// </summary>
    public class BaseWindow<TBehavior> : BaseWindow where TBehavior : BaseWindowBehavior, new()
    {
        public BaseWindow()
        {
            Behavior = new TBehavior();
            Behavior.Attach(this);
        }

        public TBehavior Behavior { get; }
    }
}
