using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using WpfHook.Reflection;
using WpfHook.Search.Element;
using WpfHook.Search.Element.SpecificControlHelpers;

namespace WpfHook.EventSimulator.Internals.Wpf {
	// This simulator handles the case when we have a PasswordBox and we are told to WriteText. This is the only case
	// when we can set the Text of a PasswordBox. For the rest of the cases if any other Simulator says that we can WriteText
	// we will simply set the Text to the DependencyProperty.
	class _PasswordBox: Simulator {

		/// <summary>
		/// Set by Creator and never null after that, since Creator returns null for anything that
		/// is not a PasswordBox.
		/// </summary>
		PasswordBox passwordBox;

		/// <summary>
		/// The returned delegate yields null for non-PasswordBox elements, which signals that this
		/// simulator does not apply.
		/// </summary>
		public static CreatorFunc Creator() {
			CreatorFunc func = delegate(Element ctrl) {
				PasswordBox control = ctrl.Elem as PasswordBox;
				if(control == null)
					return null;
				return new _PasswordBox() { passwordBox = control };
			};
			return func;
		}

		public static Type[] HandlingTypes() {
			return new Type[] { typeof(PasswordBox) };
		}

		public override bool? HasWriteText() {
			return true;
		}
		/// <summary>
		/// Appending reads Password first and concatenates, so "ab" plus "c" gives "abc";
		/// overwriting replaces it outright.
		/// </summary>
		public override bool DoWriteText(string text, bool appendInsteadOfOverwrite) {
			if(appendInsteadOfOverwrite) {
				string old = passwordBox.Password;
				passwordBox.Password = old + text;
			} else {
				passwordBox.Password = text;
			}
			return true;
		}

		// The password is not exposed: reading the text always returns null.
		public override string DoGetText() {
			return null;
		}
	}

	/// <summary>
	/// Handles clicks and checks on a MenuItem, but only while it is reachable, that is, under a
	/// menu or an open parent item.
	/// </summary>
	class _MenuItem: Simulator {

		MenuItem menuItem;

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate (Element ctrl) {
				MenuItem control = ctrl.Elem as MenuItem;
				if (control == null)
					return null;
				// we only deal with those MenuItems whose parent is a menu or an open MenuItem
				if (!ParentHasMenuItemOpen(control))
					return null;
				return new _MenuItem() { menuItem = control };
			};
			return func;
		}

		public static Type[] HandlingTypes() {
			return new Type[] { typeof(MenuItem) }; // we are handling both toplevel and submenuitems
		}

		/// <summary>
		/// True when the logical parent is a MenuBase or a MenuItem whose submenu is open; any
		/// other parent, including none, gives false.
		/// </summary>
		static bool ParentHasMenuItemOpen(MenuItem mi) {
			DependencyObject parent = Tree.Logical_GetParent(mi);
			if(parent is MenuBase)
				return true;
			MenuItem miParent = parent as MenuItem;
			if(miParent != null && miParent.IsSubmenuOpen)
				return true;
			return false;
		}

		/// <summary>
		/// Any modifier key gives null rather than false, so a click with modifiers is not claimed
		/// by this simulator.
		/// </summary>
		public override bool? HasClick(ModifierKeys modifiers) {
			bool noModifiers = modifiers.IsNone();
			return noModifiers.False2Null();
		}
		public override bool DoClick(ModifierKeys modifiers) {
			return MenuItem_Click(menuItem);
		}

		public override bool? HasCheck() {
			return menuItem.IsCheckable;
		}
		/// <summary>
		/// Indeterminate is rejected because a checkable MenuItem only has IsChecked true or false.
		/// </summary>
		public override bool DoCheck(ToggleState state) {
			// we already know the MenuItem is checkable
			if(state == ToggleState.Indeterminate)
				return false;
			// Already in the requested state, so the check succeeds without touching the item.
			bool doNothing = (state == ToggleState.On && menuItem.IsChecked) || (state == ToggleState.Off && !menuItem.IsChecked);
			if (doNothing)
				return true;
			bool doToggle = (state == ToggleState.On && !menuItem.IsChecked) || (state == ToggleState.Off && menuItem.IsChecked);
			if (!doToggle)
				return false;
			// the MenuItem is in the opposite state, so we "click" it
			bool clickWorked = MenuItem_Click(menuItem);
			if(!clickWorked)
				Logger.LogError(nameof(_MenuItem) + ": Could not click on a MenuItem");
			return clickWorked;
		}
		public override ToggleState DoGetCheckedState() {
			return menuItem.IsChecked ? ToggleState.On : ToggleState.Off;
		}

		/// <summary>
		/// Clicks the passed MenuItem. A header only gets its submenu opened, an item gets its OnClick invoked.
		/// In practice this function is equivalent to sim.DoClick(ModifierKeys.None);
		/// </summary>
		/// <param name="mi">The MenuItem that we would like to click.</param>
		/// <returns>Boolean denoting whether OnClick was registered as "fired".</returns>
		public static bool MenuItem_Click(MenuItem mi) {
			// normally we would write only "mi.OnClick();" but this function is protected and as such is hidden from us.
			// So we have found no other way than to use reflection
			bool ret = false;
			// Headers only open their submenu and items run OnClick; any other role leaves ret
			// false.
			MenuItemRole role = mi.Role;
			switch (role) {
				case MenuItemRole.TopLevelHeader: // fall through
				case MenuItemRole.SubmenuHeader:
					// to "open" the menu path we do not have to click the whole path but only the last item
					mi.IsSubmenuOpen = true;
					ret = true;
					break;
				case MenuItemRole.TopLevelItem: // fall through
				case MenuItemRole.SubmenuItem:
					// OnClick is protected on MenuItem, so it is reached through reflection by
					// name.
					MethodInfo miOnClick = ReflectionUtils.GetMethod(typeof(MenuItem), BindingFlags.NonPublic, "OnClick");
					if(mi != null) {
						miOnClick.Invoke(mi, null);
						ret = true;
					}
					break;
			}
			return ret;
		}
	}

	// This simulator handles a click on a ListBoxItem by toggling its selection in the parent ListBox
	class _ListBoxItem: Simulator {

		/// <summary>
		/// Set by Creator; the parent ListBox is looked up at click time, not stored.
		/// </summary>
		ListBoxItem listBoxItem;

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate(Element ctrl) {
				ListBoxItem control = ctrl.Elem as ListBoxItem;
				if(control == null)
					return null;
				return new _ListBoxItem() { listBoxItem = control };
			};
			return func;
		}

		public static Type[] HandlingTypes() {
			return new Type[] { typeof(ListBoxItem) };
		}

		public override bool? HasClick(ModifierKeys modifiers) {
			bool noModifiers = modifiers.IsNone();
			return noModifiers.False2Null();
		}
		public override bool DoClick(ModifierKeys modifiers) {
			// we have checked HasClick, so it is guaranteed that the Keys modifier is ModifierKeys.None
			ListBox lb = Tree.Logical_GetParent(listBoxItem) as ListBox;
			if(lb != null) {
				// The item's index in the parent ListBox maps it to its entry in Items; a null
				// index means it was not found and the click fails.
				int? idx = ItemsControlHelper.IndexInParent(lb, listBoxItem);
				if(idx != null) {
					object item = lb.Items[(int)idx];
					// Copies the current selection so the click toggles one entry and keeps the
					// others, e.g. selected {A, B} clicking B gives {A}.
					List<object> ctrls = new List<object>();
					foreach(object selectedItem in lb.SelectedItems)
						ctrls.Add(selectedItem);
					if(ctrls.Contains(item))
						ctrls.Remove(item); // remove it if it's already selected; otherwise the operation `Click` will deselect ALL OTHER items
					else
						ctrls.Add(item);
					return ItemsControlHelper.ListBox_SetSelectedItems(lb, ctrls);
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Handles a click on a TabItem by selecting it through its parent TabControl.
	/// </summary>
	class _TabItem: Simulator {

		TabItem tabItem;

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate(Element ctrl) {
				TabItem control = ctrl.Elem as TabItem;
				if(control == null)
					return null;
				return new _TabItem() { tabItem = control };
			};
			return func;
		}

		public static Type[] HandlingTypes() {
			return new Type[] { typeof(TabItem) };
		}

		public override bool? HasClick(ModifierKeys modifiers) {
			bool noModifiers = modifiers.IsNone();
			return noModifiers.False2Null();
		}
		/// <summary>
		/// Returns true after setting SelectedIndex, and false when there is no TabControl
		/// parent or the index is not found.
		/// </summary>
		public override bool DoClick(ModifierKeys modifiers) {
			TabControl tc = Tree.Logical_GetParent(tabItem) as TabControl;
			if(tc != null) {
				int? index = ItemsControlHelper.IndexInParent(tc, tabItem);
				if(index != null) {
					// select the tab through its index in the parent TabControl
					tc.SelectedIndex = (int)index;
					return true;
				}
			}
			return false;
		}
	}
}
