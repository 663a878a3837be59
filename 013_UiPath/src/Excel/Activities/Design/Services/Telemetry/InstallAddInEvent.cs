/*
 * A telemetry payload holding only the message text recorded when the Excel add-in install flow
 * runs.
 */
namespace UiPath.Excel.Activities.Design.Services.Telemetry;

internal class InstallAddInEvent
{
    public string Description { get; }

    public InstallAddInEvent(string description)
    {
        Description = description;
    }

    internal static InstallAddInEvent From(string description)
    {
        return new InstallAddInEvent(description);
    }
}
