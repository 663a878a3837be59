/*
 * Processes news asynchronously, with a settable switch for showing news and an event that
 * requests application exit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface INewsfeedProvider
    {
        bool IsShowNewsEnabled { get; set; }

        event EventHandler ApplicationExitRequested;

        Task ProcessNewsAsync();
    }
}
