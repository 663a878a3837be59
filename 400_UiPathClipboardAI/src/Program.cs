/*
 * Process entry point that hands the command-line arguments straight to the bootstrap routine.
 */
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.ViewModels;
using UiPath.ClipboardAI.Windows;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.API.Contracts;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Recorder;

namespace UiPath.ClipboardAI;

public static class Program
{
    /// <summary>
    /// WPF requires its UI thread to be a single-threaded apartment, so Main carries this
    /// attribute.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
        AppBootstrap.Bootstrap(args);
    }
}
