/*
 * Immutable value holding a count and whether any item is working or needs attention; a default
 * instance reports zero and false.
 */
namespace UiPath.Studio.Terminal
{
    public readonly struct TerminalPanelState
    {
        public TerminalPanelState(int count, bool anyWorking, bool anyAttention)
        {
            Count = count;
            AnyWorking = anyWorking;
            AnyAttention = anyAttention;
        }

        public int Count { get; }

        public bool AnyWorking { get; }

        public bool AnyAttention { get; }
    }
}
