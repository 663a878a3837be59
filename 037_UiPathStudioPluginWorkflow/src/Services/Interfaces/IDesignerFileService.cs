using System;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Breakpoints.Models;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Designer operations are addressed by the workflow Id that Load returns; the file name is
    /// used for disk input and output.
    /// </summary>
    public interface IDesignerFileService
    {
        /// <summary>
        /// Creates a new designer from a template if no file name was found, or open the file if the file already exists.
        /// </summary>
        /// <param name="fileName">Document full path.</param>
        /// <param name="workflowName">Document name.</param>
        /// <param name="setClassName">Set the x:Class attribute when regenerating a XAML document.</param>
        /// <param name="xamlContent">Document xaml content.</param>
        bool CreateNew(string fileName, string workflowName, string xamlContent, bool setClassName = true);

        /// <summary>
        /// Opens a file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>The designer workflow Id.</returns>
        string Load(string fileName);

        /// <summary>
        /// Saves a designer to a file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="workflowId">The designer workflow Id.</param>
        void Save(string fileName, string workflowId);

        /// <summary>
        /// Reports whether the designer with this Id can take the fast save path instead of a full
        /// save.
        /// </summary>
        bool CanFastSave(string designerId);

        /// <summary>
        /// Save the designer as a snapshot.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="workflowId">The designer workflow Id.</param>
        void SaveSnapshot(string fileName, string workflowId);

        /// <summary>
        /// Closes a designer.
        /// </summary>
        /// <param name="workflowId">The designer workflow Id.</param>
        void CloseDesigner(string workflowId);

        /// <summary>
        /// Sanitizes designers that have missing activities or invalid expressions because of an
        /// incorrect compile. Basically, it replaces all invalid information with a valid
        /// replacement.
        /// </summary>
        /// <param name="workflowId">The designer workflow Id.</param>
        void Sanitize(string workflowId);

        /// <summary>
        /// Event triggered when a change is made to a designer.
        /// </summary>
        event EventHandler<WorkflowEventArgs> DesignerChanged;

        /// <summary>
        /// Event triggered when the breakpoints are changed for a specific file.
        /// </summary>
        event EventHandler<DocumentBreakpointsChangedEventArgs> BreakpointsChanged;

        /// <summary>
        /// Update file name corresponding to the designer.
        /// </summary>
        /// <param name="oldFilePath">Old file path of the designer.</param>
        /// <param name="newFilePath">New file path for the designer.</param>
        void UpdateFileName(string oldFilePath, string newFilePath);    }
}
