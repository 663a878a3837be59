/*
 * Lets the designer show only one of several alternative properties at a time, with menu actions
 * that switch between them. Each registered property gets a menu action labelled with its label.
 * Build adds that action to every other property's menu, so each property offers a switch to the
 * rest. Choosing an action shows the mapped property and clears and hides all the others, both on
 * the design property and on the activity's model item. The call order is RegisterProperty for
 * each property, then SetDefaultProperty, then Build. The three-argument constructor does all of
 * these itself.
 */
using System.Activities.DesignViewModels;
using System.Activities.Presentation.Model;
using System.Activities.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Linq;

namespace UiPath.Core.Activities
{
    internal class MenuActionsService
    {
        /// <summary>
        /// Property shown when no registered property has a value at Build time.
        /// </summary>
        private DesignProperty _defaultProperty;
        private readonly ModelItem _activityViewModel;
        private readonly IList<DesignProperty> _properties;
        /// <summary>
        /// Maps each generated menu action back to the property it reveals; the handler looks up
        /// the chosen action here.
        /// </summary>
        private readonly IDictionary<MenuAction, DesignProperty> _menuActionsMap;

        public MenuActionsService(ModelItem activityModelItem, DesignProperty[] propertiesToRegister, string[] propertyLabels) : this(activityModelItem)
        {
            // A null or empty property array, null labels, or arrays of different lengths register
            // nothing and skip Build. Labels pair with properties by position.
            if (propertiesToRegister == null || propertiesToRegister.Length < 1 || propertiesToRegister.Length != propertyLabels?.Length)
            {
                return;
            }

            foreach (var (designProperty, label) in propertiesToRegister.Zip(propertyLabels))
            {
                RegisterProperty(designProperty, label);
            }

            // The first property becomes the fallback. For example, with { File, FileName } and no
            // value set, File is shown and FileName is hidden.
            SetDefaultProperty(propertiesToRegister.First()).Build();
        }

        public MenuActionsService(ModelItem activityModelItem)
        {
            _activityViewModel = activityModelItem;
            _properties = new List<DesignProperty>();
            _menuActionsMap = new Dictionary<MenuAction, DesignProperty>();
        }

        public MenuActionsService RegisterProperty(DesignProperty designProperty, string label)
        {
            _properties.Add(designProperty);
            _menuActionsMap.Add(GenerateMenuAction(label, MenuActionVisibilityHandler), designProperty);
            return this;
        }

        public MenuActionsService SetDefaultProperty(DesignProperty designProperty)
        {
            _defaultProperty = designProperty;
            return this;
        }

        public void Build()
        {
            // Adds each action to every property except the one it reveals. With properties A and
            // B, A's menu gets "switch to B" and B's menu gets "switch to A".
            foreach (var pair in _menuActionsMap)
            {
                foreach (var property in _properties)
                {
                    if (property != pair.Value)
                    {
                        property.AddMenuAction(pair.Key);
                    }
                }
            }

            // A property that already has a value wins over the default, so reopening an activity
            // keeps showing the argument the user filled in.
            var assignedProperty = _properties.FirstOrDefault(property => property.Value != null);
            HandleArgumentSwitch(assignedProperty ?? _defaultProperty);
        }

        private static MenuAction GenerateMenuAction(string displayName, Func<MenuAction, Task> handler, Dictionary<string, string> metadata = null)
        {
            return new MenuAction
            {
                Handler = handler,
                DisplayName = displayName,
                Metadata = metadata ?? new Dictionary<string, string>()
            };
        }

        // Handler of argument menu actions
        private Task MenuActionVisibilityHandler(MenuAction action = null)
        {
            // With no action it falls back to the first property that has a value. Otherwise it
            // reveals the property mapped to the chosen action. The work is synchronous, so an
            // already completed task is returned.
            HandleArgumentSwitch(action != null ? _menuActionsMap[action] : _properties.FirstOrDefault(property => property.Value != null));
            return Task.CompletedTask;
        }

        private void HandleArgumentSwitch(DesignProperty propertyToShow)
        {
            propertyToShow.IsVisible = true;

            foreach (var property in _properties)
            {
                if (property != propertyToShow)
                {
                    property.Value = null;
                    property.IsVisible = false;
                    // Clears the stored value on the activity's model item by the property's name
                    // as well, so that only one alternative keeps a value.
                    _activityViewModel.Properties[property.Name].SetValue(null);
                }
            }
        }
    }
}
