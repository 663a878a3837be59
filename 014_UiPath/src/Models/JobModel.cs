/*
 * Describes one job to run: the workflow or package, input arguments, credentials, execution
 * settings and identifiers. Clone returns a copy with new dictionary instances, so adding or
 * removing keys in the copy leaves the original unchanged. The values inside those dictionaries,
 * and the WorkflowFile object, are still shared. ClearSensitiveData sets the password and the
 * credential target to null on this instance only.
 */
using System;
using System.Collections.Generic;
namespace UiPath.Models
{
    public class JobModel : ICloneable
    {
        public WorkflowFileInfo WorkflowFile { get; set; }
        public string RootProjectDirectory { get; set; }

        public IDictionary<string, object> InputArguments { get; set; }
        public bool Debug { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string CredentialTarget { get; set; }

        public int Type { get; set; }
        public IDictionary<string, object> Extension { get; set; }
        public SettingsDictionary ExecutionSettings { get; set; }
        public Guid ParentId { get; set; }
        public Guid RobotId { get; set; }
        public bool ClientLogsOnly { get; set; }
        public Guid Id { get; set; }
        public Guid InternalCredentialId { get; set; }
        public bool IsChildWorkflow { get; set; }
        public string ProjectName { get; set; }
        public Guid ProcessKey { get; set; }
        public string RobotName { get; set; }

        public JobModel()
        {
            ClientLogsOnly = false;
        }

        public void ClearSensitiveData()
        {
            Password = null;
            CredentialTarget = null;
        }

        public object Clone()
        {
            // MemberwiseClone copies every field shallowly, and the next lines replace the three
            // dictionaries with fresh copies.
            var clone = (JobModel) MemberwiseClone();
            clone.InputArguments = InputArguments == null ? null : new Dictionary<string, object>(InputArguments);
            clone.Extension = Extension == null ? null : new Dictionary<string, object>(Extension);
            // The SettingsDictionary copy keeps case-insensitive keys, which a plain Dictionary
            // copy would lose.
            if (ExecutionSettings != null)
                clone.ExecutionSettings = new SettingsDictionary(ExecutionSettings);
            return clone;
        }

        public bool Installed(string workflowFile)
        {
            // This is true only when a root is set and the path begins with it, ignoring case;
            // root C:\Proj with c:\proj\Main.xaml gives true.
            return RootProjectDirectory != null &&
                    workflowFile.StartsWith(RootProjectDirectory, StringComparison.OrdinalIgnoreCase);
        }
    }
}
