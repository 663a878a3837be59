/*
 * Generic holder for a settable identifier of any type T.
 */
namespace UiPath.Scheduler.Core.Model
{
    public class IdInfo<T>
    {
        public T Id { get; set; }
    }
}
