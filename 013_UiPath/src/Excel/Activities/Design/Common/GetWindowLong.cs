namespace UiPath.Excel.Activities.Design.Common
{
    /// <summary>
    /// Values are Win32 indices. -16 is the window style index used with GetWindowLong and
    /// SetWindowLong.
    /// </summary>
    internal enum GetWindowLong
    {
        Style = -16, // Sets a new window style.
    }

    /// <summary>
    /// Flags enum, so styles combine bitwise. The uint base fits the high bit used by Popup.
    /// </summary>
    [Flags]
    internal enum WindowStyle: uint
    {
        Child = 0x40000000, // The window is a child window. A window with this style cannot have a menu bar. This style cannot be used with the WS_POPUP style.
        Popup = 0x80000000u, // The windows is a pop-up window. This style cannot be used with the WS_CHILD style.
    }

    internal enum GetWindowParameter
    {
        /// <summary>
        /// Value used with GetWindow to get the owner.
        /// </summary>
        Owner = 4, // Retrieves the identifier of the owner window
    }
}
