/*
 * Lets the user append a special key token of the form "[k(name)]" to the activity's Text argument
 * by picking it from a combo box. The constructor fills the shared SpecialKeys list that the box
 * displays. The selection handler strips the display indent and skips the header entry. It then
 * extends Text in a way that matches the expression kind already there: literal, Visual Basic
 * expression, or empty.
 */
using System;
using UiPath.Core;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using Microsoft.VisualBasic.Activities;

namespace UiPath.Core.Activities.Design
{
    public partial class WriteTextDesigner
    {
        /// <summary>
        /// Static, so every designer instance shares one list, and each new instance replaces it.
        /// </summary>
        public static List<string> SpecialKeys { get; set; }

        public WriteTextDesigner()
        {
            // Filled before InitializeComponent so the list exists when the XAML is built. Entries
            // carry nine leading spaces for display, which the selection handler trims. The first
            // entry is a header whose exact text the handler compares against.
            SpecialKeys = new List<string> {
                    "Special keys",  // IMPORTANT: Do not remove this
                    "         add",
                    "         alt",
                    "         lalt",
                    "         ralt",
                    "         back",
                    "         break",
                    "         caps",
                    "         ctrl",
                    "         lctrl",
                    "         rctrl",
                    "         decimal",
                    "         del",
                    "         div",
                    "         down",
                    "         end",
                    "         enter",
                    "         numEnter",
                    "         esc",
                    "         f1",
                    "         f2",
                    "         f3",
                    "         f4",
                    "         f5",
                    "         f6",
                    "         f7",
                    "         f8",
                    "         f9",
                    "         f10",
                    "         f11",
                    "         f12",
                    "         home",
                    "         ins",
                    "         left",
                    "         mul",
                    "         num",
                    "         num0",
                    "         num1",
                    "         num2",
                    "         num3",
                    "         num4",
                    "         num5",
                    "         num6",
                    "         num7",
                    "         num8",
                    "         num9",
                    "         pause",
                    "         pgup",
                    "         pgdn",
                    "         right",
                    "         scroll",
                    "         shift",
                    "         lshift",
                    "         rshift",
                    "         sleep",
                    "         sub",
                    "         tab",
                    "         up"
                };

            InitializeComponent();
        }

        private void ComboboxControl_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            var x = (e.OriginalSource as System.Windows.Controls.ComboBox).SelectedValue;
            if (x != null)
            {
                // Example: "         f5" trims to "f5", producing the token "[k(f5)]".
                string specialKey = x.ToString().TrimStart(' ');
                if (specialKey == "Special keys")
                {
                    return;
                }
                // A null or expression-less Text becomes just the token.
                var text = this.ModelItem.Properties["Text"].ComputedValue as InArgument<string>;
                if (text == null || text.Expression == null)
                {
                    this.ModelItem.Properties["Text"].SetValue(new InArgument<String>("[k(" + specialKey + ")]"));
                }
                else if (text.Expression.GetType().Equals(typeof(VisualBasicValue<String>)))
                {
                    // Matched by exact type, so subclasses of VisualBasicValue and any other
                    // expression types fall through, and Text is left unchanged. A whitespace-only
                    // expression is replaced by the token.
                    VisualBasicValue<String> expr = text.Expression as VisualBasicValue<String>;
                    if (expr == null || string.IsNullOrWhiteSpace(expr.ExpressionText))
                    {
                        this.ModelItem.Properties["Text"].SetValue(new InArgument<String>("[k(" + specialKey + ")]"));
                    }
                    else
                    {
                        string t = expr.ExpressionText;
                        // If the expression ends in a string literal, the token goes inside the
                        // closing quote. For example, "abc" becomes "abc[k(f5)]".
                        if (t[t.Length - 1] == '"')
                        {
                            t = t.Substring(0, t.Length - 1) + "[k(" + specialKey + ")]\"";
                        }
                        else
                        {
                            // Otherwise a concatenated string literal is appended. For example,
                            // name becomes name+ "[k(f5)]".
                            t = t + "+ \"[k(" + specialKey + ")]\"";
                        }
                        InArgument<String> y = new InArgument<string>();
                        y.Expression = new VisualBasicValue<string>(t);
                        this.ModelItem.Properties["Text"].SetValue(y);
                    }
                }
                else if (text.Expression.GetType().Equals(typeof(Literal<String>)))
                {
                    // A literal's text gets the token appended directly. For example, abc becomes
                    // abc[k(f5)]. An empty literal becomes the token alone.
                    Literal<string> expression = text.Expression as Literal<string>;
                    if (expression == null || string.IsNullOrEmpty(expression.Value))
                    {
                        this.ModelItem.Properties["Text"].SetValue(new InArgument<String>("[k(" + specialKey + ")]"));
                    }
                    else
                    {
                        this.ModelItem.Properties["Text"].SetValue(new InArgument<String>(expression.Value + "[k(" + specialKey + ")]"));
                    }
                }
            }
        }
    }
}
