namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// The look of a form button; the lower-cased name is the button's theme in the form schema.
    /// </summary>
    public enum FormButtonTheme
    {
        primary,
        secondary,
        success,
        danger,
        warning,
        info,
        light,
        dark
    }
}
