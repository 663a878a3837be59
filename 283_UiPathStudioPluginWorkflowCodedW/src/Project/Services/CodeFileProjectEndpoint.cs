/*
 * Handles editor and file requests for coded workflows without touching any file or editor, and
 * each method finishes at once. Commands such as Save, CloseEditor and FormatDocument yield a new
 * Void. Queries give empty or negative answers: no breakpoints, null content, null design view and
 * not read-only. Notifications complete without effect. The class also derives from a two-way
 * endpoint base typed on the code file shell endpoint.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Project.Contracts;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services
{
    [ExcludeFromCodeCoverage]
    internal class CodeFileProjectEndpoint : TwoWayProjectEndpointBase<ICodeFileShellEndpoint>, ICodeFileProjectEndpoint
    {
        public async Task<Void> ClearCurentStatement()
        {
            return new Void();
        }

        public async Task<Void> CloseEditor(string editorId)
        {
            return new Void();
        }
        /// <summary>
        /// Returns a new empty list on each call, so a caller that modifies it does not affect
        /// later results.
        /// </summary>
        public async Task<List<CodeBreakpoint>> GetBreakpoints()
        {
            return new List<CodeBreakpoint>();
        }
        /// <summary>
        /// The design view token is null; callers must check it before use.
        /// </summary>
        public async Task<UiElementMarshalToken> GetDesignView(string editorId)
        {
            return null;
        }
        /// <summary>
        /// Always false, and SetReadOnly does not record its flag, so this answer never changes.
        /// </summary>
        public async Task<bool> GetReadOnly(string editorId)
        {
            return false;
        }
        public async Task<Void> HighlightBreakpointLine(string editorId, int line)
        {
            return new Void();
        }
        /// <summary>
        /// Returns null content for every path, not an empty string.
        /// </summary>
        public async Task<string> Load(string filePath)
        {
            return null;
        }
        /// <summary>
        /// Returns a plain Task; the Void created here is discarded.
        /// </summary>
        public async Task OnNewFindCodeReferencesAvailable(CodedWorkflowFindAllReferencesEventArgs findResultsEventArgs)
        {
            new Void();
        }
        public async Task<Void> OnProjectClosing()
        {
            return new Void();
        }
        public async Task<Void> AnalyzeProjectAsync()
        {
            return new Void();
        }
        public async Task<Void> Save(string editorId, string newFilePath)
        {
            return new Void();
        }
        public async Task<Void> SetReadOnly(string editorId, bool isReadOnly)
        {
            return new Void();
        }
        public async Task<Void> UpdateFileName(string oldFilePath, string newFilePath)
        {
            return new Void();
        }
        public async Task<Void> FormatDocument(string editorId)
        {
            return new Void();
        }
        /// <summary>
        /// Overload without parameters; it, and the overload taking the selection and replace flag,
        /// return Task.CompletedTask without being async.
        /// </summary>
        public Task OnStartFindAndReplace()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// editorId is ignored and nothing is reloaded.
        /// </summary>
        public async Task<Void> ReloadChanges(string editorId)
        {
            return new Void();
        }

        public Task OnStartFindAndReplace(string currentSelection, bool isReplace)
        {
            return Task.CompletedTask;
        }
    }
}
