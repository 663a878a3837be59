using UiPath.Platform.Triggers;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface ITriggerRefactoringWrapper
    {
        /// <summary>
        /// Check before calling GetRefactoring.
        /// </summary>
        bool IsSupported();

        /// <summary>
        /// Check before calling GetRefactoring2.
        /// </summary>
        bool IsSupportedV2();

        /// <summary>
        /// This method returns an instance of ITriggerRefactoring
        /// You should always call IsSupported before calling this method
        /// </summary>
        ITriggerRefactoring GetRefactoring();

        /// <summary>
        /// This method returns an instance of ITriggerRefactoring2
        /// You should always call IsSupportedV2 before calling this method
        /// </summary>
        ITriggerRefactoring2 GetRefactoring2();
    }
}
