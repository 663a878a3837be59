/*
 * Builds a PresentationApplication from a set of arguments and an instance manager. When the
 * caller does not require an already-open file, PowerPoint is started or attached and the
 * presentation may be opened or created. Otherwise the factory attaches to a running instance and
 * binds only to an open presentation, matched by path or taken as any open one. The same arguments
 * object is passed to the instance and changed by it.
 */
using System;
using UiPath.Presentations.Helpers;

namespace UiPath.Presentations;

internal class PresentationApplicationFactory : IPresentationFactory
{
    private readonly IPowerPointInstanceManager _instanceManager;

    public PresentationArguments Arguments { get; }

    public PresentationApplicationFactory(PresentationArguments arguments, IPowerPointInstanceManager instanceManager)
    {
        // Null arguments are rejected.
        Arguments = arguments ?? throw new ArgumentNullException(nameof(arguments));

        // Override user setting for CloseDocumentOnDispose since for a new presentation it is forced to close the document.
        Arguments.CloseDocumentOnDispose = true;
        _instanceManager = instanceManager;
    }

    /// <summary>
    /// When onlyIfFileIsOpened is false, attachToAnyPresentation is ignored. When it is true,
    /// attachToAnyPresentation chooses between any open presentation and a path match.
    /// </summary>
    public IPresentation Create(bool onlyIfFileIsOpened, bool attachToAnyPresentation)
    {
        if (!onlyIfFileIsOpened)
            return AttachOrCreateNew(Arguments, _instanceManager);

        if (attachToAnyPresentation)
            return AttachToAnyPresentation(Arguments, _instanceManager);

        return AttachOnlyIfFileOpen(Arguments, _instanceManager);
    }

    private static PresentationApplication AttachOrCreateNew(PresentationArguments arguments, IPowerPointInstanceManager appInstanceManager)
    {
        PptComWrapper pptComWrapper;
        try
        {
            // Start or attach failures are wrapped with the cannot-open message. DisableComRelease
            // follows UseExternalInstanceManagement.
            pptComWrapper = appInstanceManager.StartOrAttach(arguments.Visible);
            pptComWrapper.DisableComRelease = arguments.UseExternalInstanceManagement;
        }
        catch (Exception ex)
        {
            throw new PowerPointException(Properties.UiPath_Presentations.PresentationApplication_Initialize_CannotOpen, ex);
        }

        // A null wrapper from the manager is treated the same as a failed start.
        if (pptComWrapper == null)
            throw new PowerPointException(Properties.UiPath_Presentations.PresentationApplication_Initialize_CannotOpen);

        var presentationApp = new PresentationApplication(pptComWrapper, arguments.AutoSave);
        // Both flags false lets the instance open or create the file from disk.
        presentationApp.InternalOpenPresentation(arguments, false, false);
        return presentationApp;
    }

    private static PresentationApplication AttachOnlyIfFileOpen(PresentationArguments arguments, IPowerPointInstanceManager instanceManager)
    {
        return AttachToPresentation(arguments, instanceManager, false);
    }

    private static PresentationApplication AttachToAnyPresentation(PresentationArguments arguments, IPowerPointInstanceManager instanceManager)
    {
        return AttachToPresentation(arguments, instanceManager, true);
    }

    private static PresentationApplication AttachToPresentation(PresentationArguments arguments, IPowerPointInstanceManager instanceManager, bool anyPresentation)
    {
        PptComWrapper pptComWrapper;
        try
        {
            pptComWrapper = instanceManager.Attach();
            pptComWrapper.DisableComRelease = arguments.UseExternalInstanceManagement;
        }
        catch (Exception ex)
        {
            throw new PowerPointException(Properties.UiPath_Presentations.PresentationApplication_Initialize_CannotOpen, ex);
        }

        var presentationApp = new PresentationApplication(pptComWrapper, arguments.AutoSave);
        // onlyIfFileIsOpened true makes InternalOpenPresentation throw when no open presentation
        // matches.
        presentationApp.InternalOpenPresentation(arguments, true, anyPresentation);
        return presentationApp;
    }
}
