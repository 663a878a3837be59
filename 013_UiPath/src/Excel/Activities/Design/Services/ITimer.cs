/*
 * Declares a disposable timer that raises Elapsed and is switched through Enabled.
 */
namespace UiPath.Excel.Activities.Design.Services
{
    public interface ITimer: IDisposable
    {
        event EventHandler Elapsed;

        bool Enabled { get; set; }
    }
}
