/*
 * Shows a Windows Forms file or folder dialog on its own STA thread and returns the chosen path,
 * or an empty string when the dialog is not closed with OK. Each method's thread writes into a
 * captured local, and Join blocks the caller until the dialog closes. When the test flag is set, a
 * fixed marker string is returned and no dialog appears.
 */
using System.Linq;
using System.Threading;
using UiPath.Form.Host.Local.Interface;

namespace UiPath.Form.Host.Local.JsBindingModules.Helper
{
    public class FilePathHandler: IFilePathHandler
    {
        public bool _isTest { get; set; }

        public FilePathHandler(bool isTest = false)
        {
            _isTest = isTest;
        }

        public string GetFilePath(string extensionFilterString)
        {
            string selectedPath = string.Empty;
            Thread t = new Thread(() =>
            {
                var dialog = new System.Windows.Forms.OpenFileDialog();
                // A null filter falls back to listing all files, and FilterIndex 1 selects the
                // first filter pair.
                dialog.Filter = extensionFilterString ?? "All Files (*.*)|*.*";
                dialog.FilterIndex = 1;
                dialog.Multiselect = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = dialog.FileName;
                }
            });
            // The dialog needs a single-threaded apartment, and the apartment state must be set
            // before Start.
            t.SetApartmentState(ApartmentState.STA);
            if (_isTest)
            { 
                return "thread created"; 
            }
            t.Start();
            t.Join();
            return selectedPath;
        }

        public string GetFolderPath()
        {
            string selectedPath = string.Empty;
            Thread t = new Thread(() =>
            {
                var dialog = new System.Windows.Forms.FolderBrowserDialog();
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    selectedPath = dialog.SelectedPath;
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            if (_isTest)
            { 
                return "thread created"; 
            }
            t.Start();
            t.Join();
            return selectedPath;
        }
    }
}
