using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The studio's ribbon: the start screen (dashboard) and its pages, and the controls that plug-ins put
    /// in the ribbon's groups (<see cref="KnownUIElements"/>) and in those controls' menus.
    /// </summary>
    public interface IRibbonManagementService
    {
        /// <summary>Opens the dashboard on the page with this key.</summary>
        void ShowDashboardPage(string pageKey);

        void HideDashboard();

        /// <summary>Adds the group to the tab, before or after the group with <paramref name="relativeGroupKey"/>.</summary>
        void AddGroup(GroupDescription group, string tabKey, string relativeGroupKey, InsertPostion position);

        /// <summary>Adds the control to the group with this key.</summary>
        void AddControl(ControlDescription control, string groupKey);

        /// <summary>Adds the item to the menu of the control whose <see cref="ControlDescription.Key"/> is given.</summary>
        void AddMenuItem(ControlDescription menuItem, string parentKey);

        void AddMenuItems(IEnumerable<ControlDescription> menuItems, string parentKey);

        /// <summary>Removes the controls that plug-ins added to the group.</summary>
        void ClearGroup(string groupKey);
    }
}
