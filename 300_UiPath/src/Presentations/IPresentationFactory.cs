/*
 * Internal contract that creates an IPresentation from the PresentationArguments it holds.
 */
namespace UiPath.Presentations
{
    internal interface IPresentationFactory
    {
        PresentationArguments Arguments { get; }

        IPresentation Create(bool onlyIfFileIsOpened, bool attachToAnyPresentation);
    }
}
