/*
 * Turns stored queue retention alert data into a localized message: the retention-failed text is
 * built first and then nested inside a folder context text.
 */
using Abp;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Core.Alerts;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

public class QueueRetentionAlertFormatter : AbpServiceBase, INotificationMessageProvider
{
    public QueueRetentionAlertFormatter()
    {
        LocalizationSourceName = "UiPath";
    }

    public bool IsFallback => false;

    public string GetLocalizedMessage(JObject notificationData, Type notificationType, string culture)
    {
        if (notificationType != typeof(QueueRetentionAlert))
        {
            return null;
        }

        var data = notificationData.ToObject<QueueRetentionAlert>();

        // A null culture lets L use its default culture; any other value is passed to CultureInfo
        // as a culture name, and that constructor throws on an unknown name.
        var localizedMessage = culture == null
            ? L("AlertMessages_RetentionFailed", data.QueueDefinitionName, data.RetentionAction)
            : L("AlertMessages_RetentionFailed", new System.Globalization.CultureInfo(culture), data.QueueDefinitionName, data.RetentionAction);

        // The inner message fills the second placeholder of the folder context template: folder F
        // and message M give that template formatted with F and then M.
        return culture == null
            ? L("AlertMessages_FolderContext", data.FolderFullyQualifiedName, localizedMessage)
            : L("AlertMessages_FolderContext", new System.Globalization.CultureInfo(culture), data.FolderFullyQualifiedName, localizedMessage);
    }
}
