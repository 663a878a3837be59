/*
 * Holds workbook settings (a file path, passwords and boolean flags) as a serializable object that
 * can be copied and read or written by property name. GetProperty and SetProperty handle the same
 * eight properties; NameForLater is reachable only through its own property. Reading an unknown
 * name throws, while writing an unknown name is silently ignored. Boolean values are written as
 * text and parsed with bool.TryParse.
 */
using System;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models
{
    [Serializable]
    public class BusinessWorkbookOptions : ICloneable<BusinessWorkbookOptions>
    {
        public string FilePath { get; set; }

        public string NameForLater { get; set; }
        public string AccessPassword { get; set; }
        public string EditPassword { get; set; }
        public bool AutoSave { get; set; }
        public bool CreateNewFile { get; set; }
        public bool IsReadOnly { get; set; } = false;
        public bool OpenExcelAtRuntime { get; set; }
        public bool IsWorkspace { get; set; } = false;


        public BusinessWorkbookOptions Clone()
        {
            // MemberwiseClone copies every field. Since all fields are strings or bools, changing
            // the clone never affects the original.
            return (BusinessWorkbookOptions) MemberwiseClone();
        }

        /// <summary>
        /// Returns the value as object, so boolean properties come back boxed and callers must cast
        /// them. Any name outside the switch, NameForLater included, throws ArgumentException.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(FilePath):
                    return FilePath;
                case nameof(AccessPassword):
                    return AccessPassword;
                case nameof(OpenExcelAtRuntime):
                    return OpenExcelAtRuntime;
                case nameof(AutoSave):
                    return AutoSave;
                case nameof(CreateNewFile):
                    return CreateNewFile;
                case nameof(EditPassword):
                    return EditPassword;
                case nameof(IsReadOnly):
                    return IsReadOnly;
                case nameof(IsWorkspace):
                    return IsWorkspace;
                default:
                    throw new ArgumentException($"{nameof(propertyName)}");
            }
        }

        /// <summary>
        /// Every value arrives as text. String properties take it as is, null included. Boolean
        /// properties change only when bool.TryParse succeeds, so "True" or "false" are applied but
        /// "1" or "yes" leave the flag unchanged. Unknown names fall through the switch and change
        /// nothing.
        /// </summary>
        public void SetProperty(string propertyName, string value)
        {
            switch (propertyName)
            {
                case nameof(FilePath):
                    FilePath = value;
                    break;
                case nameof(AccessPassword):
                    AccessPassword = value;
                    break;
                case nameof(OpenExcelAtRuntime):
                    if (bool.TryParse(value, out bool open))
                    {
                        OpenExcelAtRuntime = open;
                    }
                    break;
                case nameof(AutoSave):
                    if (bool.TryParse(value, out bool autoSave))
                    {
                        AutoSave = autoSave;
                    }
                    break;
                case nameof(CreateNewFile):
                    if (bool.TryParse(value, out bool createFile))
                    {
                        CreateNewFile = createFile;
                    }
                    break;
                case nameof(EditPassword):
                    EditPassword = value;
                    break;
                case nameof(IsReadOnly):
                    if (bool.TryParse(value, out bool isReadOnly))
                    {
                        IsReadOnly = isReadOnly;
                    }
                    break;
                case nameof(IsWorkspace):
                    if (bool.TryParse(value, out bool isWorkspace))
                    {
                        IsWorkspace = isWorkspace;
                    }
                    break;
            }
        }
    }
}
