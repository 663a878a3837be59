/*
 * Task states; a default-initialized value is Unassigned, since it is 0.
 */
namespace UiPath.WebhookService.Model
{
    public enum TaskStatus : int
    {
        Unassigned = 0,

        Pending = 1,

        Completed = 2
    }
}
