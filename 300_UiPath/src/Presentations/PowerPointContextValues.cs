namespace UiPath.Presentations
{
    /// <summary>
    /// Where a presentation call failed; each value names, per COM error code, the message that replaces the
    /// application's own (see PowerPointContextHelper). Codes without an entry keep the application's message.
    /// </summary>
    internal enum PowerPointContext
    {
        // 0x80010001: the application rejected the call (it is busy, e.g. showing a dialog).
        [Context(0x80010001, nameof(Properties.UiPath_Presentations.PresentationApplication_Initialize_CallRejected))]
        PresentationApplicationInitialize,

        // 0x80020005: an argument of the macro has the wrong type.
        [Context(0x80020005, nameof(Properties.UiPath_Presentations.RunMacro_TypeMismatch))]
        RunMacro,

        // 0x80070057: no shape of that name on the slide ({0} is the shape name).
        [Context(0x80070057, nameof(Properties.UiPath_Presentations.PptSlide_Error_ShapeNotFound))]
        Slide,
    }
}
