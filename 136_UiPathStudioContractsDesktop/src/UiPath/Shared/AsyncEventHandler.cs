using System.Threading.Tasks;

namespace UiPath.Shared
{
    /// <summary>
    /// An event handler that the raiser awaits.
    /// </summary>
    public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
}
