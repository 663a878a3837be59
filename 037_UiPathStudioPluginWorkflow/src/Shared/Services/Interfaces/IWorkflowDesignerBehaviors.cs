namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

/// <summary>Keeps a hidden root sequence from being deleted in the designer.</summary>
public interface IPreventDeleteHiddenSequenceBehavior
{
}

/// <summary>Clears the output expression of an activity pasted into the designer; it can be turned off.</summary>
public interface IClearActivityOutputExpressionOnPasteActivityBehavior
{
    void EnableBehavior(bool enable);
}

/// <summary>Removes the variable linked to a deleted activity's output; it can be turned off.</summary>
public interface IRemoveLinkedActivityOutputVariableOnDeleteActivityBehavior
{
    void EnableBehavior(bool enable);
}

/// <summary>Removes the variable linked to an activity's output when the output property changes; it can be turned off.</summary>
public interface IRemoveLinkedActivityOutputVariableOnOutputPropertyChangeBehavior
{
    void EnableBehavior(bool enable);
}
