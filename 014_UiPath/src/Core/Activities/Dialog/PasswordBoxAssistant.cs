/*
 * Keeps a PasswordBox's text in sync with an attached string property, because
 * PasswordBox.Password is not a dependency property and cannot be data-bound directly. Setting
 * BindPassword to true subscribes the box's PasswordChanged event. Each user edit is then copied
 * into BoundPassword, and each outside change to BoundPassword is written back into Password. The
 * private UpdatingPassword flag marks a copy that started in the box, so that the resulting
 * BoundPassword change is not written back.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Dialog
{
    public static class PasswordBoxAssistant
    {
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordBoxAssistant), new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached(
            "BindPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// Per-box flag that is true only while HandlePasswordChanged is pushing the box's text
        /// into BoundPassword.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword =
           DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordBoxAssistant), new PropertyMetadata(false));

        /// <summary>
        /// The handler is removed before Password is written, so the write does not raise
        /// HandlePasswordChanged and feed the value straight back. It is re-added afterwards in
        /// every case, so a BoundPassword change on its own also starts copying edits, even if
        /// BindPassword was never set.
        /// </summary>
        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = d as PasswordBox;
            passwordBox.PasswordChanged -= HandlePasswordChanged;

            string newPassword = (string)e.NewValue;

            if (!GetUpdatingPassword(passwordBox))
            {
                passwordBox.Password = newPassword;
            }

            passwordBox.PasswordChanged += HandlePasswordChanged;
        }

        /// <summary>
        /// The handler is removed when the old value was true and added when the new value is true,
        /// so toggling leaves at most one subscription from this callback.
        /// </summary>
        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            var box = dp as PasswordBox;

            // only handle this event when the property is attached to a PasswordBox
            if (box == null)
            {
                return;
            }

            // avoid potential memory leaks caused by an event handler still being attached   
            bool wasBound = (bool)(e.OldValue);
            bool needToBind = (bool)(e.NewValue);

            if (wasBound)
            {
                box.PasswordChanged -= HandlePasswordChanged;
            }

            if (needToBind)
            {
                box.PasswordChanged += HandlePasswordChanged;
            }
        }

        /// <summary>
        /// Setting BoundPassword here triggers OnBoundPasswordChanged, which sees the flag and
        /// skips writing the same text back into the box.
        /// </summary>
        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox;

            // set a flag to indicate that we are updating the password          
            SetUpdatingPassword(box, true);

            // push the new password into the BoundPassword property  
            SetBoundPassword(box, box.Password);
            SetUpdatingPassword(box, false);
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}
