/*
 * Colours a button according to a selected state: the behaviour sets the attached button's
 * Foreground to SelectedBrush when IsSelected is true and to NotSelectedBrush otherwise. The brush
 * is applied once when the behaviour attaches and again whenever IsSelected changes. Only
 * IsSelected has a change callback, so a new brush value shows at the next attach or IsSelected
 * change.
 */
using System.Windows;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Behaviours
{
    internal class GridLinkColorBehaviour : Behavior<System.Windows.Controls.Button>
    {
        /// <summary>
        /// Defaults to false. The change callback re-applies the foreground brush each time the
        /// value changes.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
            typeof(bool),
            typeof(GridLinkColorBehaviour), new PropertyMetadata(false, OnItemsPropertyChanged));

        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
            "SelectedBrush", typeof(Brush), typeof(GridLinkColorBehaviour));

        public static readonly DependencyProperty NotSelectedBrushProperty = DependencyProperty.Register(
            "NotSelectedBrush", typeof(Brush), typeof(GridLinkColorBehaviour));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Brush SelectedBrush
        {
            get => (Brush)GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        public Brush NotSelectedBrush
        {
            get => (Brush)GetValue(NotSelectedBrushProperty);
            set => SetValue(NotSelectedBrushProperty, value);
        }

        protected override void OnAttached()
        {
            // IsSelected may have been set before attaching, when the callback found no button, so
            // the current state is applied here.
            this.SetOddOrEvenColor(this.AssociatedObject, this.IsSelected);
        }

        private static void OnItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviour = (GridLinkColorBehaviour) d;
            behaviour.SetOddOrEvenColor(behaviour.AssociatedObject, behaviour.IsSelected);
        }

        private void SetOddOrEvenColor(ButtonBase button, bool isSelected)
        {
            // AssociatedObject is null until the behaviour is attached, so changes that arrive
            // earlier are ignored.
            if (button == null)
                return;
            button.Foreground = isSelected ? SelectedBrush : NotSelectedBrush;
        }
    }
}
