/*
 * Contract for an open, disposable presentation. It groups slide work and slide-content work under
 * two properties, saves as PDF or another format, runs macros with a parameter list, closes, and
 * exposes slide count, location, Hwnd and Pid.
 */
using System.Collections.Generic;

namespace UiPath.Presentations
{
    public interface IPresentation : System.IDisposable
    {
        ISlideOperations SlideOperations { get; }
        ISlideContentOperations SlideContentOperations { get; }

        void SaveAsPdf(string filePath);
        void SaveAs(PresentationSaveAsType saveAsType, string filePath, bool replaceExisting);
        object RunMacro(string macroName, IList<object> parameters);
        void ClosePresentation();
        int NumberOfSlides { get; }
        string Location { get; }
        void BringToFront();
        void ValidateSlideIndex(int slideIndex);
        int Hwnd { get; }
        int Pid { get; }
    }
}
