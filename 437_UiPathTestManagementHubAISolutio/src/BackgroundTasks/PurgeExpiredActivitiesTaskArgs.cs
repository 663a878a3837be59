/*
 * Argument type for purging expired activities, which carries no input values.
 */
namespace UiPath.TestManagementHub.AISolutions.Abstractions.BackgroundTasks
{
    public class PurgeExpiredActivitiesTaskArgs
    {
    }
}
