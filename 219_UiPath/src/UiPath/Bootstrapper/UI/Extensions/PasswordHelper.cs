/*
 * Attached properties that let a PasswordBox's Password, which is not a dependency property, be
 * bound through BoundPassword. Setting BindPassword subscribes to PasswordChanged, so each user
 * edit is copied into BoundPassword. A change to BoundPassword from the binding source is written
 * back into the box. The private UpdatingPassword flag marks a write that came from the box
 * itself, so it is not written back again.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public static class PasswordHelper
    {
        public static readonly DependencyProperty BoundPassword =
                    DependencyProperty.RegisterAttached("BoundPassword", typeof(string), typeof(PasswordHelper),
                                                        new PropertyMetadata(string.Empty, OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof(bool), typeof(PasswordHelper),
                                                new PropertyMetadata(false, OnBindPasswordChanged));

        private static readonly DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool), typeof(PasswordHelper),
                                                new PropertyMetadata(false));

        private static void OnBoundPasswordChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var passwordBox = dependencyObject as PasswordBox;

            // Acts only when BindPassword is on for the element.
            if (dependencyObject == null || !GetBindPassword(dependencyObject))
                return;

            // The handler is removed while Password is set so the assignment does not call
            // OnPasswordChanged and loop back into BoundPassword; it is added again afterwards.
            passwordBox.PasswordChanged -= OnPasswordChanged;

            // Skipped when the change came from OnPasswordChanged, because the box already holds
            // that text.
            if (!GetUpdatingPassword(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            passwordBox.PasswordChanged += OnPasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dependencyObject,
                                                  DependencyPropertyChangedEventArgs e)
        {
            if (!(dependencyObject is PasswordBox passwordBox))
                return;

            // Unsubscribes when the flag turns off and subscribes when it turns on, so switching
            // it on and off does not stack handlers.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= OnPasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += OnPasswordChanged;
            }
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = sender as PasswordBox;

            // The flag surrounds the write so OnBoundPasswordChanged knows the new value came from
            // the box and leaves Password alone.
            SetUpdatingPassword(passwordBox, true);
            SetBoundPassword(passwordBox, passwordBox.Password);
            SetUpdatingPassword(passwordBox, false);
        }

        public static void SetBindPassword(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(BoundPassword, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(UpdatingPassword, value);
        }
    }
}
