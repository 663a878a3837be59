/*
 * Contract for the introduction dialog: its welcome text and logo icon names, links to the
 * academy, tutorials and intro video, and hiding or conditionally showing the dialog.
 */
namespace UiPath.Studio.Shell.Intro
{
    public interface IIntroService
    {
        string WelcomeMessage { get; }

        string IntroductionLogoIconName { get; }
        string TutorialsLogoIconName { get; }
        string AcademyLogoIconName { get; }

        void HideIntroDialog(bool doNotShowAgain = false);

        void OpenAcademy();

        void OpenIntroductionVideo();

        void OpenTutorialsPage();

        bool ShowDialogIfAllowed();
    }
}
