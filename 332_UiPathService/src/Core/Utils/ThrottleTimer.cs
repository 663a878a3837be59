namespace UiPath.Service.Core.Utils
{
    /// <summary>
    /// A timer over a period, taken from the settings as they are when it is made.
    /// </summary>
    public interface IThrottleTimer
    {
        TimeSpan Period { get; }
    }

    public sealed class ThrottleTimer : IThrottleTimer
    {
        public ThrottleTimer(TimeSpan period) => Period = period;

        public TimeSpan Period { get; }
    }
}
