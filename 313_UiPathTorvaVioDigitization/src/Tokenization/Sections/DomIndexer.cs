/*
 * Tracks a running offset into the document's flat text while the DOM is built. Callers advance it
 * by text and separator lengths and read back start offsets and spans.
 */
namespace UiPath.TorvaVio.Digitization.Tokenization.Sections
{
    internal class DomIndexer
    {
        public int CurrentIndexInText { get; private set; }

        public void MoveIndexInText(string value)
        {
            MoveIndexInText(value.Length);
        }

        public int MoveIndexInText(int value)
        {
            // The position before the move is returned, so callers get the start of the text they
            // just counted.
            var result = CurrentIndexInText;
            CurrentIndexInText += value;
            return result;
        }

        public int DropLastSeparatorAndGetLength(int startIndex, string lastSeparator)
        {
            // This assumes the separator was the last thing added, so subtracting it puts the
            // index back at the end of the last child.
            CurrentIndexInText -= lastSeparator.Length;
            return GetLength(startIndex);
        }

        public int GetLength(int startIndex)
        {
            return CurrentIndexInText - startIndex;
        }
    }
}
