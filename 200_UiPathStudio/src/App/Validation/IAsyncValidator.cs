namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// A check that runs beside a form's validation rules (the new project and new folder rules take
    /// one); the rules' callers hand it in.
    /// </summary>
    public interface IAsyncValidator
    {
    }
}
