/*
 * Renders a shortcut text such as "Ctrl+C or F5" as a horizontal StackPanel of styled key boxes
 * and separator text. Words in even positions are key combinations. They are split on '+', each
 * key becomes a bordered TextBlock, and a "+" separator goes between keys. Words in odd positions,
 * such as "or", become separators. For the example the children are Ctrl, +, C, or, F5.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace UiPath.Studio.Shared.Converters
{
    public class ShortcutsToFrameworkElementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value wins. The parameter is used only when the value is null, and any
            // input that is not a string returns null.
            object input = value ?? parameter;
            var inputString = input as string;
            if (inputString == null)
            {
                return null;
            }

            StackPanel container = new StackPanel { Orientation = Orientation.Horizontal };

            // Splits on whitespace, and consecutive spaces leave empty entries that shift the
            // alternation. For example, "Ctrl+C  or" gives an empty separator at index 1 and
            // treats "or" as a key.
            var parts = inputString.Split();

            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 0)
                {
                    var shortcuts = parts[i].Split(new[] { '+' });

                    for (int j = 0; j < shortcuts.Length; j++)
                    {
                        container.Children.Add(CreateShortcut(shortcuts[j]));

                        if (j < shortcuts.Length - 1)
                        {
                            container.Children.Add(CreateShortcutSeparator("+"));
                        }
                    }
                }
                else
                {
                    container.Children.Add(CreateShortcutSeparator(parts[i]));
                }
            }

            return container;
        }

        private Border CreateShortcut(string text)
        {
            // Needs Application.Current. A missing style key leaves the control with its default
            // style.
            return new Border
            {
                Style = Application.Current.TryFindResource("BlueShortcutBorderStyle") as Style,
                Child = new TextBlock
                {
                    Text = text
                }
            };
        }

        private TextBlock CreateShortcutSeparator(string text)
        {
            return new TextBlock
            {
                Text = text,
                Style = Application.Current.TryFindResource("ShortcutSeparatorStyle") as Style
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
