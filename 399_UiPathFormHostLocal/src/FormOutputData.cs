/*
 * Holds the latest form data JSON and its timestamp process-wide.
 */
namespace UiPath.Form.Host.Local
{
    public static class
        FormOutputData
    {
        public static string LastUpdatedTimeStamp { get; set; }

        public static string FormDataJson { get; set; }
    }
}
