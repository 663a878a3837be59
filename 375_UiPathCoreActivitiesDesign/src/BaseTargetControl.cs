/*
 * Lets a designer control have the user pick a UI element on screen, then writes the element's
 * selector, display name and informative screenshot into a workflow activity's model. Four routed
 * commands, bound in the constructor, lead to screen selection, screenshot capture, screenshot
 * removal and screenshot display. Setting ModelItem recomputes the container flags, and the Loaded
 * handler decides whether edits go to the activity itself or to its nested Target object through
 * TargetModelItem. SelectFromScreen hides the main window, gets a node and hands it to the virtual
 * ModifyActivity, which derived controls extend; SetSelectorProperty makes the selector relative
 * to a parent scope when the activity sits in a container.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Core;

using UiPath.Core.Activities.Design.Helpers;

namespace UiPath.Core.Activities.Design
{
    public class BaseTargetControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set in the Loaded handler when the model item exposes a Target property; until then
        /// TargetModelItem returns the activity itself.
        /// </summary>
        private bool _hasTarget = false;
        private ImagePopup _imgPopup = null;
        /// <summary>
        /// Selection mode that the Indicate command passes to SelectFromScreen; derived controls
        /// set it in their constructors.
        /// </summary>
        protected SelectionType SelectionType;

        /// <summary>
        /// Each change of ModelItem runs OnModelItemPropertyChanged, which refreshes IsInContainer
        /// and IsContainer.
        /// </summary>
        public static readonly DependencyProperty ModelItemProperty =
           DependencyProperty.Register("ModelItem", typeof(ModelItem), typeof(BaseTargetControl), new FrameworkPropertyMetadata(OnModelItemPropertyChanged));

        public static readonly DependencyProperty ExpandImageProperty =
            DependencyProperty.Register("ExpandImage", typeof(bool), typeof(BaseTargetControl), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Bubbling routed event; the ViewImage CLR event below only wraps AddHandler and
        /// RemoveHandler for it.
        /// </summary>
        public static readonly RoutedEvent ViewImageEvent = EventManager.RegisterRoutedEvent(
            "ViewImage", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            typeof(BaseTargetControl));

        public static readonly DependencyProperty ViewEntireImageProperty =
            DependencyProperty.Register("ViewEntireImageProperty", typeof(bool), typeof(BaseTargetControl), null);

        public static readonly DependencyProperty InContainerProperty =
            DependencyProperty.Register("IsInContainer", typeof(bool), typeof(BaseTargetControl));

        public static readonly DependencyProperty IsContainerProperty =
            DependencyProperty.Register("IsContainer", typeof(bool), typeof(BaseTargetControl));

        private static void OnModelItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var targetControl = (BaseTargetControl)d;
            targetControl.IsInContainer = TargetHelper.IsInContainer((ModelItem)e.NewValue);
            // True when the runtime type of the assigned item implements IContainerActivity.
            targetControl.IsContainer = typeof(IContainerActivity).IsAssignableFrom(((ModelItem)(e.NewValue)).ItemType);
        }

        public ModelItem ModelItem
        {
            get { return GetValue(ModelItemProperty) as ModelItem; }
            set { SetValue(ModelItemProperty, value); }
        }

        /// <summary>
        /// Item that receives the selector and screenshot: the value of the activity's Target
        /// property when one was found on load, otherwise the activity's own model item.
        /// </summary>
        public ModelItem TargetModelItem
        {
            get
            {
                if (_hasTarget)
                {
                    return ModelItem.Properties["Target"].Value;
                }
                else
                {
                    return ModelItem;
                }
            }
        }

        public bool ExpandImage
        {
            get { return (bool)GetValue(ExpandImageProperty); }
            set { SetValue(ExpandImageProperty, value); }
        }

        public event RoutedEventHandler ViewImage
        {
            add { AddHandler(ViewImageEvent, value); }
            remove { RemoveHandler(ViewImageEvent, value); }
        }

        public bool ViewEntireImage
        {
            get { return (bool)GetValue(ViewEntireImageProperty); }
            set { SetValue(ViewEntireImageProperty, value); }
        }

        public bool IsInContainer
        {
            // The stored boolean goes through its text form and back, e.g. true becomes "True" and
            // parses to true.
            get { return bool.Parse(GetValue(InContainerProperty).ToString()); }
            set { SetValue(InContainerProperty, value); }
        }

        public bool IsContainer
        {
            get { return bool.Parse(GetValue(IsContainerProperty).ToString()); }
            set { SetValue(IsContainerProperty, value); }
        }

        public BaseTargetControl()
        {
            // Binds the shared routed commands, so any element in this control that issues them
            // reaches these handlers.
            this.CommandBindings.Add(new CommandBinding(SelectorCommands.Indicate, IndicateCommandExecuted));
            this.CommandBindings.Add(new CommandBinding(InformativeScreenshotCommands.Set, SetInformativeScreenshotExecuted));
            this.CommandBindings.Add(new CommandBinding(InformativeScreenshotCommands.Remove, RemoveInformativeScreenshotExecuted));
            this.CommandBindings.Add(new CommandBinding(InformativeScreenshotCommands.Show, ShowInformativeScreenshotExecuted));
            // Target detection waits for Loaded because ModelItem may be assigned only after
            // construction; without a ModelItem nothing is detected.
            this.Loaded += (s, e) =>
            {
                if (this.ModelItem == null)
                {
                    return;
                }

                if (this.ModelItem.Properties.Find("Target") != null)
                {
                    _hasTarget = true;
                }

                // Raised whether or not a Target was found, so bindings re-read TargetModelItem
                // once ModelItem is available.
                this.NotifyPropertyChanged("TargetModelItem");
            };
        }

        private void SetInformativeScreenshotExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SelectInformativeImage();
        }

        private void ShowInformativeScreenshotExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DisplayImage();
        }

        private void RemoveInformativeScreenshotExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Clears the screenshot on whichever item TargetModelItem selects.
            TargetModelItem.Properties["InformativeScreenshot"].SetValue(null);
        }

        private void IndicateCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SelectFromScreen(this.SelectionType);
        }

        /// <summary>
        /// Hides the main window, lets the user pick an element along with a snapshot, and stores
        /// that snapshot as the informative image of TargetModelItem.
        /// </summary>
        public void SelectInformativeImage( bool minimize = true)
        {
            try
            {
                NativeWindow.HideMain();

                // Both the node and the screenshot must be non-null, so a cancelled pick leaves
                // the existing image in place; the node is disposed when the block ends.
                using (var node = UiElement.SelectNodeWithSnapshot(out UiPath.Core.Image screenShot, true))
                {
                    if (node == null || screenShot == null)
                    {
                        return;
                    }
                    InformativeImageHelper.SetImage(TargetModelItem, screenShot);
                }
            }
            catch
            {
                // Any exception ends the operation without a message; the finally block still
                // restores the main window.
                return;
            }
            finally
            {
                // Runs on every exit path, including the early return, so the main window always
                // comes back.
                NativeWindow.ShowMain();
            }
        }

        /// <summary>
        /// Returns false for a null node, such as a cancelled pick, so overrides can stop early;
        /// otherwise it writes the selector, updates the display name and returns true.
        /// </summary>
        public virtual bool ModifyActivity(UiElement node, Image image = null)
        {
            if (node == null)
            {
                return false;
            }

            var activity = this.ModelItem.GetCurrentValue() as Activity;

            // For image click triggers and image appear or vanish activities, a node picked in the
            // Java subsystem is replaced by its top-level window.
            if (activity is ClickImageTrigger || activity is OnImageVanish || activity is OnImageAppear)
            {
                //if in java no column index then use the top window
                if (node.Get("subsystem", false).Equals("java"))
                {
                    node = node.TopParent(false);
                }
            }

            // The selector is written first, then the display name is updated from the same node.
            SetSelectorProperty(node);

            TargetHelper.UpdateDisplayName(this.ModelItem, node);

            return true;
        }

        public void ShowImage(object sender, EventArgs e)
        {
            DisplayImage();
        }

        protected virtual void DisplayImage()
        {
            // Nothing is shown when no screenshot is stored or when the helper cannot load it.
            if (TargetModelItem.Properties["InformativeScreenshot"].ComputedValue == null)
            {
                return;
            }

            var img = InformativeImageHelper.GetInformativeScreenshot(TargetModelItem.Properties["InformativeScreenshot"].ComputedValue.ToString());
            if (img == null)
            {
                return;
            }
            // Each call creates a new popup, owned by the window that hosts this control.
            _imgPopup = new ImagePopup();
            _imgPopup.Owner = (System.Windows.Window)PresentationSource.FromVisual(this).RootVisual;
            _imgPopup.InformativeScreenshotBase64 = img;

            // Only items that declare ClippingRegion get a clip; a null region sets
            // HasClippingRegion to false.
            if (TargetModelItem.Properties.Find("ClippingRegion") != null)
            {
                _imgPopup.ClipRegion = (Region)TargetModelItem.Properties["ClippingRegion"].ComputedValue;
                _imgPopup.HasClippingRegion = (_imgPopup.ClipRegion != null);
            }

            _imgPopup.Show();
        }

        /// <summary>
        /// With imageActivity, a snapshot pick is made and the node is raised to its top parent
        /// before ModifyActivity receives both; otherwise the node is picked with the given
        /// selection type. Errors are logged and shown in a message box, and the main window is
        /// restored in every case.
        /// </summary>
        protected void SelectFromScreen(SelectionType selectionType, bool imageActivity = false)
        {
            NativeWindow.HideMain();
            UiElement node;
            try
            {
                if (imageActivity)
                {
                    node = UiElement.SelectNodeWithSnapshot(out Image image, true);
                    if (node != null)
                    {
                        node = node.TopParent(false);
                    }

                    // Called even when node is null; ModifyActivity then returns false.
                    ModifyActivity(node, image);
                    return;
                }

                node = UiElement.SelectNode(selectionType, true);
                ModifyActivity(node);
            }
            catch (Exception ex)
            {
                AppLog.Instance.Info(ex.Message);
                NativeMessageBox.ShowError(ex.Message);
            }
            finally
            {
                NativeWindow.ShowMain();
            }
        }

        /// <summary>
        /// Builds the selector text for the node and stores it as an InArgument&lt;string&gt; in
        /// TargetModelItem's Selector property; a null node writes nothing.
        /// </summary>
        protected void SetSelectorProperty(UiElement node)
        {
            if (node == null)
            {
                return;
            }

            node.Timeout = 0;

            // Starts from a copy of the full selector, so later changes don't alter the node's own
            // selector.
            var sel = node.Selector.Clone();

            if (TargetHelper.IsInContainer(this.ModelItem))
            {
                // Inside a container, plain activities and ElementScope get a selector relative to
                // the parent's selector; other scope activities keep the full one.
                if (!(this.ModelItem.GetCurrentValue() is ScopeActivity) || this.ModelItem.GetCurrentValue() is ElementScope)
                {
                    var parentSelector = TargetHelper.GetParentSelector(this.ModelItem);
                    if (!string.IsNullOrWhiteSpace(parentSelector))
                    {
                        sel = node.ComputePartialSelector(parentSelector);
                    }
                    else
                    {
                        // Without parent selector text, the fallback below decides the selector.
                        sel = null;
                    }
                    if (sel == null)
                    {
                        // Fallback: HTML nodes get a selector relative to the part returned by
                        // Subselector(0, 1), and other nodes keep their full selector.
                        if (node.IsHtml())
                        {
                            sel = node.ComputePartialSelector(node.Selector.Subselector(0, 1).ToString());
                        }
                        else
                        {
                            sel = node.Selector;
                        }
                    }
                }
            }

            // For anchor actions a non-empty selector is wrapped in an anchor filter.
            if (!sel.IsEmpty() && TargetHelper.IsAnchorAction(ModelItem))
            {
                sel = AnchorElement.MakeAnchorFilter(sel);
            }

            // Empty or whitespace selector text leaves the Selector property unchanged.
            if (!string.IsNullOrWhiteSpace(sel.ToString()))
            {
                this.TargetModelItem.Properties["Selector"].SetValue(new InArgument<string>(sel.Serialize()));
            }
        }

        #region Notify Change

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only if someone has subscribed; an empty name is the default.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
