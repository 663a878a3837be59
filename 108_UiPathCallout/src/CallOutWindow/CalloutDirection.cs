namespace UiPath.Callout.CallOutWindow
{
    /// <summary>
    /// The side of the callout that its anchor points out of, toward the target.
    /// </summary>
    public enum CalloutDirection
    {
        Left,
        Right,
        Up,
        Down,
    }
}
