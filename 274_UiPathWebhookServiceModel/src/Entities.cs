/*
 * String constants equal to their own names, e.g. UiRobot is "UiRobot".
 */
namespace UiPath.WebhookService.Model
{
	public class Entities
	{
		public const string UiQueueDefinition = nameof(UiQueueDefinition);

		public const string UiRobot = nameof(UiRobot);

		public const string UiJob = nameof(UiJob);
	}
}
