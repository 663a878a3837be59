/*
 * Contract for a disposable Open XML presentation document that gets, inserts and deletes slides
 * by position, counts them, replaces text across the presentation and saves changes.
 */
namespace UiPath.Presentations;

public interface IPptOpenXmlDocument : System.IDisposable
{
    IPptOpenXmlSlide GetSlideByPosition(int slidePosition);
    int ReplaceTextInPresentation(string oldText, string newText, bool matchCase, bool wholeWordsOnly, bool replaceAll);
    IPptOpenXmlSlide InsertSlide(int? position, string slideMaster, string slideLayout);
    void DeleteSlide(int? position);
    int CountSlides();
    void SaveChages();
    
}
