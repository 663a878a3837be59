/*
 * Pairs a field name with its box on a template page; the constructor refuses a null name or an
 * empty box, so every instance has both.
 */
using System.Diagnostics;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    /// <summary>
    /// The debugger shows the field name for each instance.
    /// </summary>
    [DebuggerDisplay("{" + nameof(Field) + "}")]
    internal class FieldTemplate
    {
        public string Field { get; }
        public Box Box { get; }

        public FieldTemplate(string field, Box box)
        {
            Check.NotNull(field, nameof(field));
            Check.Condition(!box.IsEmpty, nameof(box));
            Field = field;
            Box = box;
        }
    }
}
