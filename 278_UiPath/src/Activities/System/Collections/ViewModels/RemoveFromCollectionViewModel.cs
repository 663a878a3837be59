/*
 * Design-time model for removing from a collection. ActionType offers three exclusive modes:
 * remove all elements, remove by item, or remove by index. InitializeModel works out the mode from
 * the stored values. The "ActionType" rule, which fires when ActionType.Value changes, then keeps
 * RemoveAllElements in step with the chosen mode. It also clears and hides the input that mode
 * does not use and shows the one it does.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Core.Activities;

namespace UiPath.Activities.System.Collections.ViewModels
{
    /// <summary>
    /// Design properties view model for RemoveFromCollection activity.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RemoveFromCollectionViewModel<T> : DesignPropertiesViewModel
    {
        #region Public Properties

        public DesignInArgument<ICollection<T>> Collection { get; set; }

        public DesignProperty<RemoveActionType> ActionType { get; set; }

        public DesignProperty<bool> RemoveAllElements { get; set; }

        public DesignInArgument<T> Item { get; set; }

        public DesignInArgument<int> Index { get; set; }

        public DesignOutArgument<List<T>> Result { get; set; }

        #endregion

        public RemoveFromCollectionViewModel(IDesignServices services)
            : base(services)
        {
        }

        protected override void InitializeModel()
        {
            base.InitializeModel();

            // Check order matters: RemoveAllElements set to true wins, then a non-null Index, and
            // otherwise Item is the fallback.
            if (RemoveAllElements.Value)
            {
                ActionType.Value = RemoveActionType.All;
            }
            else if (Index.Value != null)
            {
                ActionType.Value = RemoveActionType.Index;
            }
            else
            {
                ActionType.Value = RemoveActionType.Item;
            }
        }

        public enum RemoveActionType
        {
            [LocalizedDisplayName("Activity_RemoveFromCollection_Property_ActionType_Item_DisplayName")]
            Item,
            [LocalizedDisplayName("Activity_RemoveFromCollection_Property_ActionType_Index_DisplayName")]
            Index,
            [LocalizedDisplayName("Activity_RemoveFromCollection_Property_ActionType_All_DisplayName")]
            All
        }

        protected override void ManualRegisterDependencies()
        {
            base.ManualRegisterDependencies();
            // The string must match the rule name passed to Rule in InitializeRulesAsync.
            RegisterDependency(ActionType, nameof(ActionType.Value), "ActionType");
        }

        protected override async ValueTask InitializeRulesAsync()
        {
            // Base rules are set up before this rule is added.
            await base.InitializeRulesAsync();

            Rule(
                "ActionType",
                () =>
                {
                    // All mode needs neither input, so both Item and Index are cleared and hidden.
                    if (ActionType.Value == RemoveActionType.All)
                    {
                        RemoveAllElements.Value = true;

                        Item.Value = null;
                        Item.IsVisible = false;

                        Index.Value = null;
                        Index.IsVisible = false;
                    }
                    else if (ActionType.Value == RemoveActionType.Item)
                    {
                        // Item mode keeps any existing Item value and clears only Index.
                        RemoveAllElements.Value = false;

                        Item.IsVisible = true;

                        Index.Value = null;
                        Index.IsVisible = false;
                    }
                    else
                    {
                        // This branch is Index mode. Item is cleared and hidden, and Index is
                        // shown with its value kept.
                        RemoveAllElements.Value = false;

                        Item.Value = null;
                        Item.IsVisible = false;

                        Index.IsVisible = true;
                    }
                });
        }
    }
}
