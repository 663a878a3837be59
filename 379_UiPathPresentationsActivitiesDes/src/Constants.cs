/*
 * Builds file-dialog filter strings whose labels come from localized resources, written as label
 * and pattern pairs joined by pipes. As static readonly fields, they read the resource text once,
 * when the class is first used.
 */
using UiPath.Presentations.Activities.Design.Properties;

namespace UiPath.Presentations.Activities.Design
{
    internal static class Constants
    {
        /// <summary>
        /// Two entries: PowerPoint formats first, then every file. Each label is followed by a pipe
        /// and its semicolon-separated patterns.
        /// </summary>
        public static readonly string LocalizedPowerPointFilesFilter =
            $"{UiPath_Presentations_Activities_Design.PptxFilter} (*.pptx, *.pptm, *.ppt)|*.pptx;*.pptm;*.ppt|" +
            $"{UiPath_Presentations_Activities_Design.AllFilesFilter} (*.*)|*.*";

        public static readonly string LocalizedPdfFilesFilter =
            $"{UiPath_Presentations_Activities_Design.PdfFilter} (*.pdf)|*.pdf";

        /// <summary>
        /// Four entries: all media, then images, videos and audio. The first pattern list is the
        /// union of the other three.
        /// </summary>
        public static readonly string LocalizedMediaFilesFilter =
            $"{UiPath_Presentations_Activities_Design.AllMediaFilter} (*.jpg, *.jpeg, *.png, *.gif, *.bmp, *.wmv, *.avi, *.mp4, *.m4v, *.mov, *.mpg, *.mpeg, *.wma, *.wav, *.mp3)|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.wmv;*.avi;*.mp4;*.m4v;*.mov;*.mpg;*.mpeg;*.wma;*.wav;*.mp3|" +
            $"{UiPath_Presentations_Activities_Design.ImageFilter} (*.jpg, *.jpeg, *.png, *.gif, *.bmp)|*.jpg;*.jpeg;*.png;*.gif;*.bmp|" +
            $"{UiPath_Presentations_Activities_Design.VideoFilter} (*.wmv, *.avi, *.mp4, *.m4v, *.mov, *.mpg, *.mpeg)|*.wmv;*.avi;*.mp4;*.m4v;*.mov;*.mpg;*.mpeg|" +
            $"{UiPath_Presentations_Activities_Design.AudioFilter} (*.wma, *.wav, *.mp3)|*.wma;*.wav;*.mp3";

        public static readonly string LocalizedAllFilesFilter =
            $"{UiPath_Presentations_Activities_Design.AllFilesFilter} (*.*)|*.*";
    }
}
