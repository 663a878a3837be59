using System.Dynamic;
using System.Reflection;
using System.Windows;

using WpfHook.Reflection;
using WpfHook.Search.Element;

using Search.Contracts.Public;

namespace WpfHook.EventSimulator.Internals.ActiproSoftware {
	// These classes handle controls of a workflow designer: the property grid SubPropertyEditor and the
	// ActiproSoftware SyntaxEditor. Both are reached through reflection, by their type names.

	class SubPropertyEditor: Simulator {

		/// <summary>
		/// Matched by exact full type name, so no reference to the defining assembly is needed.
		/// </summary>
		static string TypeName = "System.Activities.Presentation.Internal.PropertyEditing.Editors.SubPropertyEditor";

		DependencyObject ctrl;
		PropertyInfo prop_IsExpanded;

		// the editor has a public property IsExpanded of type bool, which we access through reflection

		static SubPropertyEditor CreateFor(Element elem) {
			SubPropertyEditor spe = null;
			// A null element, a different type or a missing public IsExpanded property all give
			// null, so the simulator does not apply.
			if(elem.IsNonNull() && elem.Elem.GetType().FullName == TypeName) {
				PropertyInfo IsExpanded = elem.Elem.GetType().GetProperty("IsExpanded", BindingFlags.Public | BindingFlags.Instance);
				if(IsExpanded != null) {
					return new SubPropertyEditor() { ctrl = elem.Elem, prop_IsExpanded = IsExpanded };
				}
			}
			return spe;
		}

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate(Element ctrl) {
				return CreateFor(ctrl);
			};
			return func;
		}

		/// <summary>
		/// Strict matching by type name, not by base type, so subclasses of the editor are not
		/// picked up.
		/// </summary>
		public static string[] StrictHandlingTypes() {
			return new[] { TypeName };
		}

		// it is an ExpandableControl, there is a property IsExpanded of type bool on the SubPropertyEditor
		public override bool? HasExpand() {
			return true;
		}
		public override bool DoExpand(bool expand) {
			prop_IsExpanded.SetValue(ctrl, expand, null);
			return true;
		}
		public override bool DoGetIsExpanded() {
			// The cast assumes IsExpanded is a bool; any other type throws here.
			return (bool)prop_IsExpanded.GetValue(ctrl, null);
		}
	}

	class SyntaxEditor: Simulator {

		static string TypeName = "ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor";

		DependencyObject ctrl;
		PropertyInfo prop_Text;

		static SyntaxEditor CreateFor(Element elem) {
			SyntaxEditor se = null;
			// Only an exact type-name match with a public instance Text property produces a
			// simulator.
			if(elem.IsNonNull() && elem.Elem.GetType().FullName == TypeName) {
				PropertyInfo Text = elem.Elem.GetType().GetProperty("Text", BindingFlags.Public | BindingFlags.Instance);
				if(Text != null) {
					return new SyntaxEditor() { ctrl = elem.Elem, prop_Text = Text };
				}
			}
			return se;
		}

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate(Element ctrl) {
				return CreateFor(ctrl);
			};
			return func;
		}

		public static string[] StrictHandlingTypes() {
			return new[] { TypeName };
		}
		
		public override bool? HasWriteText() {
			return true;
		}
		public override bool DoWriteText(string text, bool appendInsteadOfOverwrite) {
			string writeText;
			if(appendInsteadOfOverwrite) {
				// Appending reads the current text first, so "ab" plus "c" writes "abc"; a null
				// current text plus "c" writes "c".
				writeText = DoGetText();
				writeText += text;
			} else {
				writeText = text;
			}
			prop_Text.SetValue(ctrl, writeText, null);
			return true;
		}
		public override string DoGetText() {
			return (string)prop_Text.GetValue(ctrl, null);
		}
	}
}
