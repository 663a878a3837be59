/*
 * Creates an Invoke Workflow activity that points at FilePath, expressed relative to the process's
 * current directory. FilePath, ExpressionLanguage and InvokeWorkflowRefactoring are static, so
 * they must be set before Create is called, and every instance shares them.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using UiPath.Activities.Contracts;
using UiPath.Project;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public sealed class WorkflowInvokeFactory : IActivityTemplateFactory
    {
        public static string FilePath { get; set; }
        public static ExpressionLanguage ExpressionLanguage { get; set; }

        /// <summary>
        /// ** STATIC **
        /// The refactoring strategy for Invoke workflow activities.
        /// </summary>
        public static InvokeWorkflowRefactoring InvokeWorkflowRefactoring { get; set; }

        public Activity Create(DependencyObject target)
        {
            try
            {
                // The trailing separator makes the current directory a folder base URI, so
                // MakeRelativeUri gives "sub/a.xaml" for a file sub\a.xaml below it.
                var currentFilePath = new Uri(Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar);
                var newWorkflowFilePath = new Uri(Path.GetFullPath(FilePath));

                var relativeFilePath = currentFilePath.MakeRelativeUri(newWorkflowFilePath).ToString();
                var unescapedFilePath = Uri.UnescapeDataString(relativeFilePath);
                // URI slashes become the platform separator, so "sub/a.xaml" becomes "sub\a.xaml".
                return InvokeWorkflowRefactoring.CreateInvokeActivity(unescapedFilePath.Replace("/", GetDirectorySeparatorChar()));
            }
            catch (Exception e)
            {
                // Any failure, including an unset FilePath, is traced and Create returns null.
                e.Trace();
            }

            return null;
        }
        
        private string GetDirectorySeparatorChar()
        {
            // For expression languages other than Visual Basic the separator is regex-escaped, so
            // a backslash is written as two backslashes.
            if (ExpressionLanguage != ExpressionLanguage.VisualBasic)
            {
                return Regex.Escape(Path.DirectorySeparatorChar.ToString());   
            }

            return Path.DirectorySeparatorChar.ToString();
        }
    }
}
