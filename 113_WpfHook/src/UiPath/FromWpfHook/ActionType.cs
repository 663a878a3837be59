/*
 * Mirrors the shared ActionType enum member for member, Check = 0 through SelectDate = 16, so a
 * cast between the two keeps each name.
 */
using UiPath.Code.Shared.InjectWithControlDefines;

namespace UiPath.FromWpfHook {
    internal enum ActionType
	{
		Check = 0,
		Click = 1,
		ExtractData = 2,
		GetText = 3,
		Hover = 4,
		Highlight = 5,
		SelectItem = 6,
		TypeInto = 7,
		TakeScreenshot = 8,
		CallTransaction = 9,
		SelectMenuItem = 10,
		ClickToolbarButton = 11,
		ReadStatusBar = 12,
		ExpandTree = 13,
		ExpandALVTree = 14,
		ExpandALVHierarchicalTable = 15,
		SelectDate = 16,
	}
}
