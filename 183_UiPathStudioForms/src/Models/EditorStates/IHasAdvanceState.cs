namespace UiPath.Studio.Forms.Models.EditorStates;

/// <summary>
/// An editor state that starts its work once it is the current state.
/// </summary>
public interface IHasAdvanceState
{
    void Advance();
}
