/*
 * Fills an activity from an element the user picks on screen. Once the base class accepts the
 * node, ModifyActivity copies the element's clipping region, its list items and its selected item
 * or items into the activity. It also stores a cropped screenshot as the target's informative
 * image. For FindChildren activities it picks a default Filter from the element's subsystem.
 * SelectWindow is read once when the control loads and chooses window or element selection, and
 * ImageHeight and ImageStretch are forwarded to the image elements.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Core;
using VisualBasic = Microsoft.VisualBasic;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for TargetSelectorControl.xaml
    /// </summary>
    public partial class TargetSelectorControl
    {
        public static readonly DependencyProperty SelectWindowProperty =
            DependencyProperty.Register("SelectWindow", typeof(bool), typeof(TargetSelectorControl));

        public bool SelectWindow
        {
            get { return (bool)GetValue(SelectWindowProperty); }
            set { SetValue(SelectWindowProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(TargetSelectorControl),
            new FrameworkPropertyMetadata(OnImageHeightPropertyChanged));

        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// Runs only when the value changes, so the viewer height follows ImageHeight from its
        /// first assignment onward.
        /// </summary>
        private static void OnImageHeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetSelectorControl)d).ImageViewer.Height = (double)e.NewValue;
        }

        public static readonly DependencyProperty ImageStretchProperty =
            DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(TargetSelectorControl),
            new FrameworkPropertyMetadata(OnImageStretchPropertyChanged));

        public Stretch ImageStretch
        {
            get { return (Stretch)GetValue(ImageStretchProperty); }
            set { SetValue(ImageStretchProperty, value); }
        }

        private static void OnImageStretchPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetSelectorControl)d).InformativeImage.Stretch = (Stretch)e.NewValue;
        }

        public TargetSelectorControl()
        {
            InitializeComponent();
            OptionsButton.ContextMenu.PlacementTarget = OptionsButton;
            // SelectionType is chosen once on Loaded; changing SelectWindow afterwards does not
            // switch it.
            Loaded += (s, e) => SelectionType = SelectWindow ? SelectionType.SelectWindow : SelectionType.SelectElement;
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            OptionsButton.ContextMenu.IsOpen = true;
        }

        public override bool ModifyActivity(UiElement node, UiPath.Core.Image image = null)
        {
            if (!base.ModifyActivity(node, image))
                return false;

            // Find returns null when the target has no ClippingRegion property, so this write is
            // skipped for such targets.
            if (TargetModelItem.Properties.Find("ClippingRegion") != null)
            {
                TargetModelItem.Properties["ClippingRegion"].SetValue(node.ClippingRegion);
            }

            node.Timeout = 0;

            var prop = ModelItem.Properties.Find("Items");

            if (prop != null)
            {
                try { 
                    // If the element does not report a string array, the cast yields null and
                    // ToList throws. That lands in the catch below, which shows a message and
                    // aborts.
                    var items = (node.Get("items", false) as string[]).ToList();
                    var validatedItems = new List<string>();

                    foreach (var item in items)
                    {
                        validatedItems.Add(item.CleanInvalidXmlChars());
                    }
                   
                    prop.SetValue(validatedItems);
                }
                catch {
                    NativeMessageBox.ShowError("This control does not support select item");
                    return false;
                }
            }

            var frameWindow = node.TopParent();
            // The screenshot is of the top window. When one exists, it is cropped to the part the
            // element covers, using the clipping region and ExpandImage. A null screenshot is
            // still passed to SetImage.
            var screenshot = frameWindow.Screenshot();

            if (screenshot != null)
            {
                screenshot = screenshot.CropImage(node.IntersectNode(frameWindow),
                    node.ClippingRegion, ExpandImage);
            }

            InformativeImageHelper.SetImage(TargetModelItem, screenshot);

            //special handling for find children
            if (ModelItem.GetCurrentValue().GetType().Equals(typeof(FindChildren)))
            {
                SetDefaultFilter(node);
            }

            var itemProp = ModelItem.Properties.Find("Item");
            if (itemProp != null)
            {
                try
                {
                    // The single selected item becomes a literal string argument; any failure
                    // leaves Item unchanged and shows no message.
                    itemProp.SetValue(new InArgument<string>(node.Get("selecteditem",false).ToString().CleanInvalidXmlChars()));
                }
                catch { }
            }
            else
            {
                // MultipleItems is only looked at when the activity has no Item property.
                var itemsProp = ModelItem.Properties.Find("MultipleItems");
                if (itemsProp != null)
                {
                    try
                    {
                        string[] items = ((object[])node.Get("selecteditems", false)).Cast<string>().ToArray();
                        string arrayInitializer = "";
                        foreach (string item in items)
                        {
                            var s = item;

                            // Quotes are doubled first so the quotes added by the line-break and
                            // tab substitutions stay intact. Example: items a"b and x-newline-y
                            // give { "a""b", "x" & vbLf & "y" }.
                            s = s.Replace("\"", "\"\"");
                            s = s.Replace("\n", "\" & vbLf & \"");
                            s = s.Replace("\r", "\" & vbCr & \"");
                            s = s.Replace("\t", "\" & vbTab & \"");

                            if (arrayInitializer.Length > 0)
                                arrayInitializer += ", ";

                            arrayInitializer += "\"" + s + "\"";
                        }

                        var expr = "{ " + arrayInitializer + " }";

                        // The initializer text is wrapped in a VisualBasicValue, so the argument
                        // is evaluated as a Visual Basic array literal.
                        itemsProp.SetValue(new InArgument<string[]>
                        {
                            Expression = new VisualBasic.Activities.VisualBasicValue<string[]>(expr)
                        });
                    }
                    catch
                    {
                        NativeMessageBox.ShowError("This control does not support select items");
                        return false;
                    }
                }
            }

            return true;
        }

        private void SetDefaultFilter(UiElement node)
        {
            // Maps the subsystem to a Filter: win32 to wnd, aa to ctrl, html and webctrl both to
            // webctrl, java to java. Any other subsystem leaves Filter unchanged.
            var subsystem = node.Get("subsystem",false).ToString();

            if (subsystem == "win32")
            {
                ModelItem.Properties["Filter"].SetValue(new InArgument<string>("<wnd />"));
            }

            if (subsystem == "aa")
            {
                ModelItem.Properties["Filter"].SetValue(new InArgument<string>("<ctrl />"));
            }

            if (subsystem == "html")
            {
                ModelItem.Properties["Filter"].SetValue(new InArgument<string>("<webctrl />"));
            }

            if (subsystem == "webctrl")
            {
                ModelItem.Properties["Filter"].SetValue(new InArgument<string>("<webctrl />"));
            }

            if (subsystem == "java")
            {
                ModelItem.Properties["Filter"].SetValue(new InArgument<string>("<java />"));
            }
        }

        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the content shows the stored image through DisplayImage.
            DisplayImage();
        }
    }
}
