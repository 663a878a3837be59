/*
 * Task kinds; FormTask is the only member, implicitly valued 0.
 */
namespace UiPath.WebhookService.Model
{
    public enum TaskType : int
    {
        FormTask,
    }
}
