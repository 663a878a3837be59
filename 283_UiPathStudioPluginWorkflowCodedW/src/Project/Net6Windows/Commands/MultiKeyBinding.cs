using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

/// <inheritdoc/>
public class MultiKeyBinding : InputBinding
{
    /// <inheritdoc/>
    public override InputGesture Gesture { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="MultiKeyBinding"/> class.
    /// </summary>
    /// <param name="command">Commands.</param>
    /// <param name="keys">keys.</param>
    /// <param name="modifiers">modifiers.</param>
    public MultiKeyBinding(ICommand command, Key[] keys, ModifierKeys modifiers)
    {
        // Gesture is an overridden auto-property, so the binding keeps the MultiKeyGesture it is
        // given.
        Command = command;
        // The keys form one gesture, pressed in array order together with the modifiers.
        Gesture = new MultiKeyGesture(keys, modifiers);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MultiKeyBinding"/> class.
    /// </summary>
    /// <param name="command">Commands.</param>
    /// <param name="keys">keys.</param>
    /// <param name="modifiers">modifiers.</param>
    /// <param name="inputString">inputString.</param>
    public MultiKeyBinding(ICommand command, Key[] keys, ModifierKeys modifiers, string inputString)
    {
        Command = command;
        // Same as the two-argument form, but inputString is also passed through to the gesture.
        Gesture = new MultiKeyGesture(keys, modifiers, inputString);
    }
}
