/*
 * Contract for reading pending form updates and writing submission data.
 */
namespace UiPath.Form.Host.Local.Interface
{
    public interface IFormDataHandler
    {
        string GetUpdatedFormDataToRenderer(string outOfProcessId);
        void SetFormSubmissionData(string formData, string outOfProcessId);
    }
}
