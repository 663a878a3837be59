/*
 * Contract for opening or hiding an NPS survey prompt, with a visibility flag and a change event.
 */
using System;

namespace UiPath.Studio.Shell.Services.Interfaces
{
    public interface ISurveyService
    {
        void OpenSurvey();
        void HideSurvey(bool doNotShowAgain = false);
        bool ShowNpsSurvey { get; }
        event Action ShowSurveyChanged;
    }
}
