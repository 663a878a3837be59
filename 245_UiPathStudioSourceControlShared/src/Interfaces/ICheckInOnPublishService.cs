using UiPath.Studio.Contracts.Publish;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    /// <summary>
    /// The publish step that checks in, when governance asks for it, before a project is published.
    /// </summary>
    public interface ICheckInOnPublishService : IBeforePublishValidationStep
    {
    }
}
