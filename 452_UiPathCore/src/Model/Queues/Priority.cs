/*
 * Three priority levels; High is 0, so default(Priority) is High, not Normal.
 */
namespace UiPath.Core.Model.Queues
{
    public enum Priority
    {
        High,
        Normal,
        Low
    }
}
