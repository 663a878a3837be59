/*
 * Pushes a TextBox's Text to its binding source once typing pauses, using a dispatcher timer to
 * debounce key presses. Each TextChanged restarts the timer, and its single Tick stops it and
 * calls the inherited UpdateBinding. Initialize adds both handlers and Clear removes them.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace UiPath.PackageExplorer.UI.Behaviors
{
    public sealed class UpdateBindingOnTextChanged : UpdateBindingBehaviorBase<TextBox>
    {
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Defaults to a 250 ms delay and passes TextBox.Text as the property whose binding is
        /// updated.
        /// </summary>
        public UpdateBindingOnTextChanged()
            : base(nameof(TextBox.Text))
        {
            this.UpdateDelay = 250;
            this._timer = new DispatcherTimer();
        }

        /// <summary>
        /// In milliseconds.
        /// Values below 50 mean no delay, update just after each key press.
        /// </summary>
        public int UpdateDelay { get; set; }

        protected override void Initialize()
        {
            this.AssociatedObject.TextChanged += OnAssociatedObjectTextChanged;
            this._timer.Tick += OnTimerTick;
        }

        protected override void Clear()
        {
            this._timer.Stop();
            this._timer.Tick -= OnTimerTick;
            this.AssociatedObject.TextChanged -= OnAssociatedObjectTextChanged;
        }

        private void OnAssociatedObjectTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.UpdateDelay < 50)
            {
                this.UpdateBinding();
                return;
            }
            
            // Delays above 5000 ms are capped, and the capped value is written back to
            // UpdateDelay.
            if (this.UpdateDelay > 5000)
            {
                this.UpdateDelay = 5000;
            }

            // Restarting the timer on every change is the debounce: typing "abc" with less than
            // 250 ms between keys gives one update, 250 ms after the "c".
            if (this._timer.IsEnabled)
            {
                this._timer.Stop();
            }
            this._timer.Interval = new TimeSpan(0, 0, 0, 0, this.UpdateDelay);
            this._timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer first makes it fire once per pause instead of repeating every
            // interval.
            this._timer.Stop();
            this.UpdateBinding();
        }
    }
}
