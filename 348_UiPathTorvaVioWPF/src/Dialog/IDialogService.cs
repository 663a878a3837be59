/*
 * Declares the dialog abstraction used by the WPF layer, together with its option and context
 * types. ShowYesNoAsync wraps the synchronous ShowYesNo in a thread-pool task. FileDialogOptions
 * and FileFilterStrings turn a FileFilter value into an OpenFileDialog filter string.
 * ActionContext pairs the actions for a yes and a no answer, and DialogContext carries one of them
 * with an optional owner window, as passed to dialog commands.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.WPF.Dialog
{
    internal interface IDialogService
    {
        /// <summary>
        /// Asks a yes/no question; runs the action of the answer and returns true for yes.
        /// </summary>
        bool ShowYesNo(string caption, string text, Action yesAction, Action noAction = null, Window owner = null);

        void ShowMessage(string text, Window owner = null);

        bool TryGetFilePath(out string filePath, FileDialogOptions options = null);
    }

    internal static class DialogServiceExtensions
    {
        public static async Task<bool> ShowYesNoAsync(this IDialogService service, string caption, string text, Window owner = null)
        {
            bool result = false;
            // Only the yes action sets result, so any other answer returns false. Because
            // ShowYesNo runs on a pool thread here, an implementation has to move onto the UI
            // thread to show a window, as ThemedDialogService does through the dispatcher.
            await Task.Run(() => service.ShowYesNo(caption, text, () => result = true));
            return result;
        }
    }

    public class FileDialogOptions
    {
        public bool CheckExists { get; set; }
        public FileFilter Filter { get; set; }
    }

    internal static class FileFilterStrings
    {
        public static string GetFilterString(FileFilter filter)
        {
            // Filter strings are description|pattern pairs. Json offers .json files plus an
            // all-files choice, JsonFilesOnly offers only .json, None gives no filter, and any
            // other value throws.
            switch (filter)
            {
                case FileFilter.None:
                    return null;

                case FileFilter.Json:
                    return "*.json|*.json|*.*|*.*";

                case FileFilter.JsonFilesOnly:
                    return "*.json|*.json";

                default:
                    throw new ArgumentOutOfRangeException(nameof(filter));
            }
        }
    }

    internal class ActionContext
    {
        /// <summary>
        /// One shared no-op delegate backs both actions of Empty.
        /// </summary>
        private static readonly Action s_doNothing = () => { };

        /// <summary>
        /// Both actions are required, as checked by Check.NotNull; pass a no-op lambda for an
        /// answer that needs no action.
        /// </summary>
        public ActionContext(Action yesAction, Action noAction)
        {
            Check.NotNull(yesAction, nameof(yesAction));
            Check.NotNull(noAction, nameof(noAction));

            YesAction = yesAction;
            NoAction = noAction;
        }

        public Action YesAction { get; }
        public Action NoAction { get; }
        public static ActionContext Empty { get; } = new ActionContext(s_doNothing, s_doNothing);
    }

    internal class DialogContext
    {
        public DialogContext(ActionContext actionContext, Window owner = null)
        {
            Check.NotNull(actionContext, nameof(actionContext));
            ActionContext = actionContext;
            Owner = owner;
        }

        public ActionContext ActionContext { get; }
        public Window Owner { get; }
    }
}
