/*
 * Places a field can be located; None is zero, the enum's default value.
 */
namespace UiPath.LanguageModel.Workflow.DynamicActivities
{
    enum FieldLocation
    {
        None = 0,
        Body = 1,
        Path = 2,
        Query = 3,
        Header = 4,
        Output = 5,
        Multipart = 6,
    }
}
