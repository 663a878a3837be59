namespace UiPath.OutOfProcessUi.Common
{
    /// <summary>
    /// The kind of a form result in the shared-memory map (the byte after its length): the
    /// form's result data follows, or the form was closed from outside and no data follows.
    /// </summary>
    public enum DataPipeNotedType : byte
    {
        ResultData,
        FormClosedOutside
    }
}
