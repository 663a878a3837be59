/*
 * Declares a disposable handle that gives indexed access to slides, and an internal variant that
 * returns its IPresentation.
 */
using System;
using System.ComponentModel;
using UiPath.Shared.Activities.Business;

namespace UiPath.Presentations.Activities;

/// <summary>
/// Browsable(false) keeps this interface out of property browsers.
/// </summary>
[Browsable(false)]
public interface IPresentationQuickHandle : IDisposable
{
    ISlideIndexer Slide { get; }
}

internal interface IPresentationQuickHandleInternal : IRuntimeUiAutomationProvider
{
    IPresentation GetPresentation();
}
