/*
 * Declares creation of an ITimer configured from a TimerSettings value.
 */
namespace UiPath.Excel.Activities.Design.Services
{
    public interface ITimerFactory
    {
        ITimer Create(TimerSettings timerSettings);
    }
}
