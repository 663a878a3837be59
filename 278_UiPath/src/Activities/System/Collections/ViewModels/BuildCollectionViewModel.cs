/*
 * Builds the designer model for a collection-building activity whose items come from one of two
 * inputs: NextItems, a list of single item arguments, or Items, a whole collection.
 * InitializeModel chooses which input is visible from whether Items already holds a value. It then
 * gives each input a menu action that switches to the other. The two switch handlers keep the pair
 * exclusive by hiding one input and clearing its value.
 */
using System.Activities;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using UiPath.Activities.System.Properties;

namespace UiPath.Activities.System.Collections.ViewModels
{
    public class BuildCollectionViewModel<T> : DesignPropertiesViewModel
    {
        #region Properties
        public DesignInArgument<T> FirstItem { get; set; }

        public DesignProperty<List<InArgument<T>>> NextItems { get; set; }

        public DesignInArgument<ICollection<T>> Items { get; set; }

        public DesignOutArgument<List<T>> Result { get; set; }

        #endregion


        #region Constructors
        public BuildCollectionViewModel(IDesignServices services) : base(services)
        {
        }



        #endregion


        #region Protected Methods

        protected override void InitializeModel()
        {
            base.InitializeModel();

            // An existing Items value wins: a model loaded with Items set shows Items and hides
            // NextItems, and any other model shows NextItems instead.
            if (Items.HasValue)
            {
                NextItems.IsVisible = false;
                Items.IsVisible = true;
            }
            else
            {
                NextItems.IsVisible = true;
                Items.IsVisible = false;
            }

            var nextItemsMenuAction = new MenuAction
            {
                DisplayName = UiPath_System_Activities.Activity_BuildCollection_MenuAction_UseNextItems,
                Handler = UseNextItemsHandler,
            };

            var itemsMenuAction = new MenuAction
            {
                DisplayName = UiPath_System_Activities.Activity_BuildCollection_MenuAction_UseItems,
                Handler = UseItemsHandler,
            };

            // Each action sits on the opposite input, so the menu on NextItems offers the switch
            // to Items and the menu on Items offers the switch back.
            NextItems.AddMenuAction(itemsMenuAction);
            Items.AddMenuAction(nextItemsMenuAction);
        }

        #endregion


        #region Private Methods

        private Task UseNextItemsHandler(MenuAction action)
        {
            Items.IsVisible = false;
            NextItems.IsVisible = true;
            // Clearing the hidden input's value, not just hiding it, leaves only one item source
            // set; the handler does no asynchronous work and returns a completed task.
            Items.Value = null;

            return Task.CompletedTask;
        }

        private Task UseItemsHandler(MenuAction action)
        {
            NextItems.IsVisible = false;
            Items.IsVisible = true;
            NextItems.Value = null;

            return Task.CompletedTask;
        }

        #endregion
    }
}
