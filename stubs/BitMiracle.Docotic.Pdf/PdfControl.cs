using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace BitMiracle.Docotic.Pdf
{
    public enum PdfWidgetType
    {
        TextBox,
        ComboBox,
        ListBox,
        CheckBox,
        RadioButton,
        PushButton,
        /// <summary>The name an older version of the library gives push buttons.</summary>
        pwtButton = PushButton,
        Signature,
        Other
    }

    /// <summary>
    /// A form field's widget on a page (read through PDFsharp), by its place in the page's annotations.
    /// </summary>
    public class PdfControl
    {
        private const int HiddenFlag = 2;
        private readonly PdfPage _page;
        private readonly int _annotationIndex;

        internal PdfControl(PdfPage page, int annotationIndex, PdfWidgetType type, PdfRectangle boundingBox, bool hidden, PdfDictionary widget)
        {
            _page = page;
            _annotationIndex = annotationIndex;
            Type = type;
            BoundingBox = boundingBox;
            Hidden = hidden;
            var names = new List<string>();
            for (var field = widget; field != null; field = field.Elements.GetDictionary("/Parent"))
            {
                if (field.Elements.ContainsKey("/T"))
                    names.Insert(0, field.Elements.GetString("/T"));
            }

            Name = string.Join(".", names);
        }

        public PdfWidgetType Type { get; }

        /// <summary>The field's full name: the partial names of its parents and its own, joined by dots.</summary>
        public string Name { get; }

        /// <summary>The widget's rectangle, measured from the page's top left corner.</summary>
        public PdfRectangle BoundingBox { get; }

        public bool Hidden { get; }

        internal static PdfCollection<PdfControl> ReadControls(PdfPage page)
        {
            var controls = new List<PdfControl>();
            using (var document = PdfReader.Open(new System.IO.MemoryStream(page.Document.Data), page.Document.Password, PdfDocumentOpenMode.Modify))
            {
                var annotations = document.Pages[page.Index].Elements.GetArray("/Annots");
                for (var index = 0; annotations != null && index < annotations.Elements.Count; index++)
                {
                    var widget = annotations.Elements.GetDictionary(index);
                    if (widget?.Elements.GetName("/Subtype") != "/Widget")
                        continue;
                    var rectangle = widget.Elements.GetRectangle("/Rect");
                    var box = new PdfRectangle(rectangle.X1, page.Height - rectangle.Y2, rectangle.Width, rectangle.Height);
                    var hidden = (widget.Elements.GetInteger("/F") & HiddenFlag) != 0;
                    var type = GetType(widget, out var flags);
                    controls.Add(type == PdfWidgetType.TextBox ? new PdfTextBox(page, index, box, hidden, widget)
                        : type == PdfWidgetType.ComboBox ? new PdfComboBox(page, index, box, hidden, widget)
                        : type == PdfWidgetType.CheckBox ? new PdfCheckBox(page, index, box, hidden, widget, IsChecked(widget))
                        : new PdfControl(page, index, type, box, hidden, widget));
                }
            }

            return new PdfCollection<PdfControl>(controls);
        }

        /// <summary>
        /// A check box is checked when its appearance state (or, without one, the field's value) names
        /// an "on" state, that is anything but /Off.
        /// </summary>
        private static bool IsChecked(PdfDictionary widget)
        {
            var state = widget.Elements.GetName("/AS");
            if (string.IsNullOrEmpty(state))
            {
                var field = widget;
                while (field != null && !field.Elements.ContainsKey("/V"))
                    field = field.Elements.GetDictionary("/Parent");
                state = field?.Elements.GetName("/V");
            }

            return !string.IsNullOrEmpty(state) && state != "/Off";
        }

        /// <summary>The field type of the widget or the nearest parent field that names one.</summary>
        private static PdfWidgetType GetType(PdfDictionary widget, out int flags)
        {
            var field = widget;
            while (field != null && !field.Elements.ContainsKey("/FT"))
                field = field.Elements.GetDictionary("/Parent");
            flags = field?.Elements.GetInteger("/Ff") ?? 0;
            switch (field?.Elements.GetName("/FT"))
            {
                case "/Tx": return PdfWidgetType.TextBox;
                case "/Ch": return (flags & (1 << 17)) != 0 ? PdfWidgetType.ComboBox : PdfWidgetType.ListBox;
                case "/Btn": return (flags & (1 << 16)) != 0 ? PdfWidgetType.PushButton : (flags & (1 << 15)) != 0 ? PdfWidgetType.RadioButton : PdfWidgetType.CheckBox;
                case "/Sig": return PdfWidgetType.Signature;
                default: return PdfWidgetType.Other;
            }
        }

        /// <summary>The dictionary that holds the field's value: the widget itself or the parent field that names it.</summary>
        internal static PdfDictionary FieldOf(PdfDictionary widget)
        {
            var field = widget;
            while (field != null && !field.Elements.ContainsKey("/T"))
                field = field.Elements.GetDictionary("/Parent");
            return field ?? widget;
        }

        internal static string ReadValue(PdfDictionary widget) => FieldOf(widget).Elements.GetString("/V");

        /// <summary>
        /// Changes the widget (and its field) in the document; viewers are asked to draw the fields' appearances
        /// anew from their values.
        /// </summary>
        protected void EditWidget(Action<PdfDictionary> change) => _page.Document.Edit(document =>
        {
            change(document.Pages[_page.Index].Elements.GetArray("/Annots").Elements.GetDictionary(_annotationIndex));
            document.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.SetBoolean("/NeedAppearances", true);
        });

        /// <summary>
        /// Makes the widget's appearance part of the page's content (its normal appearance drawn as a form
        /// XObject at the widget's place) and hides the widget, so the field no longer takes input.
        /// </summary>
        protected void FlattenWidget() => _page.Document.Edit(document =>
        {
            var page = document.Pages[_page.Index];
            var widget = page.Elements.GetArray("/Annots").Elements.GetDictionary(_annotationIndex);
            var appearance = widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
            if (appearance?.Stream != null)
            {
                appearance.Elements.SetName("/Type", "/XObject");
                appearance.Elements.SetName("/Subtype", "/Form");
                if (appearance.Reference == null)
                    document.Internals.AddObject(appearance);
                var resources = page.Elements.GetDictionary("/Resources");
                if (resources == null)
                    page.Elements["/Resources"] = resources = new PdfDictionary(document);
                var xobjects = resources.Elements.GetDictionary("/XObject");
                if (xobjects == null)
                    resources.Elements["/XObject"] = xobjects = new PdfDictionary(document);
                var name = "/Flat" + _annotationIndex;
                xobjects.Elements[name] = appearance.Reference;
                var rectangle = widget.Elements.GetRectangle("/Rect");
                var bounds = appearance.Elements.GetRectangle("/BBox");
                var operators = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "q 1 0 0 1 {0} {1} cm {2} Do Q\n", rectangle.X1 - bounds.X1, rectangle.Y1 - bounds.Y1, name);
                page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes(operators));
            }

            widget.Elements.SetInteger("/F", widget.Elements.GetInteger("/F") | HiddenFlag);
        });
    }

    public sealed class PdfTextBox : PdfControl
    {
        private string _text;

        internal PdfTextBox(PdfPage page, int annotationIndex, PdfRectangle boundingBox, bool hidden, PdfDictionary widget)
            : base(page, annotationIndex, PdfWidgetType.TextBox, boundingBox, hidden, widget)
        {
            _text = ReadValue(widget);
        }

        /// <summary>The field's value; setting it writes the value into the document.</summary>
        public string Text
        {
            get => _text;
            set
            {
                EditWidget(widget => FieldOf(widget).Elements.SetString("/V", value ?? ""));
                _text = value ?? "";
            }
        }

        public void Flatten() => FlattenWidget();
    }

    public sealed class PdfComboBox : PdfControl
    {
        private string _text;

        internal PdfComboBox(PdfPage page, int annotationIndex, PdfRectangle boundingBox, bool hidden, PdfDictionary widget)
            : base(page, annotationIndex, PdfWidgetType.ComboBox, boundingBox, hidden, widget)
        {
            _text = ReadValue(widget);
            // Each option is its text, or a pair of the exported value and the text shown.
            var options = FieldOf(widget).Elements.GetArray("/Opt");
            var items = new List<string>();
            for (var index = 0; options != null && index < options.Elements.Count; index++)
            {
                var option = options.Elements[index] is PdfReference reference ? reference.Value : options.Elements[index];
                items.Add(option is PdfArray pair ? pair.Elements.GetString(pair.Elements.Count - 1) : options.Elements.GetString(index));
            }

            Items = items;
        }

        /// <summary>The texts of the box's options, in their order.</summary>
        public IReadOnlyList<string> Items { get; }

        /// <summary>The field's value; setting it writes the value into the document.</summary>
        public string Text
        {
            get => _text;
            set
            {
                EditWidget(widget => FieldOf(widget).Elements.SetString("/V", value ?? ""));
                _text = value ?? "";
            }
        }

        public void Flatten() => FlattenWidget();
    }

    public sealed class PdfCheckBox : PdfControl
    {
        private bool _checked;

        internal PdfCheckBox(PdfPage page, int annotationIndex, PdfRectangle boundingBox, bool hidden, PdfDictionary widget, bool isChecked)
            : base(page, annotationIndex, PdfWidgetType.CheckBox, boundingBox, hidden, widget)
        {
            _checked = isChecked;
        }

        /// <summary>
        /// Whether the box is checked; setting it writes the widget's "on" state (the name its normal appearance
        /// gives besides /Off, else /Yes) or /Off as the field's value and the widget's appearance state.
        /// </summary>
        public bool Checked
        {
            get => _checked;
            set
            {
                EditWidget(widget =>
                {
                    var appearances = widget.Elements.GetDictionary("/AP")?.Elements.GetDictionary("/N");
                    var on = appearances?.Elements.Keys.FirstOrDefault(key => key != "/Off") ?? "/Yes";
                    FieldOf(widget).Elements.SetName("/V", value ? on : "/Off");
                    widget.Elements.SetName("/AS", value ? on : "/Off");
                });
                _checked = value;
            }
        }
    }
}
