/*
 * Telemetry event that carries only a description, set once through the constructor or the From
 * shorthand and never changed afterwards.
 */
namespace UiPath.Excel.Activities.Design.Services.Telemetry
{
    internal class ExcelCardUseTemplateFileEvent
    {
        public ExcelCardUseTemplateFileEvent(string description)
        {
            Description = description;
        }

        public string Description { get; }

        internal static ExcelCardUseTemplateFileEvent From(string description) => new ExcelCardUseTemplateFileEvent(description);
    }
}
