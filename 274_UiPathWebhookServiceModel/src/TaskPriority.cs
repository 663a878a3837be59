/*
 * Task priorities ordered by numeric value, from Low 0 to Critical 3.
 */
namespace UiPath.WebhookService.Model
{
    public enum TaskPriority : int
    {
        Low = 0,

        Medium = 1,

        High = 2,

        Critical = 3
    }
}
