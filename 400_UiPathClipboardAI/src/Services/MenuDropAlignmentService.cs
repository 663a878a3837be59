/*
 * Forces WPF's SystemParameters.MenuDropAlignment to false by writing its private static backing
 * field through reflection. It then re-applies that value after every static SystemParameters
 * property change notification. If the field cannot be found, nothing is changed and no handler is
 * attached.
 */
using System.Reflection;
using System.Windows;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class MenuDropAlignmentService : IMenuDropAlignmentService
    {
        private FieldInfo? _menuDropAlignmentField;

        public void SetRightMenuDropAlignment()
        {
            _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            if (_menuDropAlignmentField == null)
            {
                return;
            }

            EnsureStandardPopupAlignment();
            SystemParameters.StaticPropertyChanged += OnSystemParametersStaticPropertyChanged;
        }

        private void OnSystemParametersStaticPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            EnsureStandardPopupAlignment();
        }

        private void EnsureStandardPopupAlignment()
        {
            if (SystemParameters.MenuDropAlignment)
            {
                // The field is static, so the target instance passed to SetValue is null.
                _menuDropAlignmentField!.SetValue(null, false);
            }
        }
    }
}
