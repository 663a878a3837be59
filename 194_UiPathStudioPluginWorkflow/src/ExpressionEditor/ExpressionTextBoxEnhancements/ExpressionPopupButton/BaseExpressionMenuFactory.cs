/*
 * Shared base for the expression popup menu factories. Subclasses build the menu items and
 * autocomplete options, while this class holds the injected context, services, editor and
 * callbacks and supplies common helpers. A submenu made lazy gets a disabled loading stub. Its
 * first opening awaits the subclass callback on the dispatcher and swaps the stub for the loaded
 * items. The context dictionaries built here always carry the expander function, target type and
 * target property, plus an optional data source.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public abstract class BaseExpressionMenuFactory
    {
        // extracted and stored locally only to improve code readability
        private Type _contextTargetType;

        //extracted and stored for re-usability and go easier on the GC
        private readonly Func<string, string> _stringExpanderFunc;

        public abstract IEnumerable<NestedMenuItem> CreateMenuItems();
        public abstract IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument);

        protected IMenuFactoryContext Context { get; }
        protected IMenuFactoryServices Services { get; }
        protected IExpressionEditorWrapper Editor { get; }
        protected IExpressionMenuItemCallbacks Callbacks { get; }

        /// <summary>
        /// Computed from Context on first read and then cached. If ComputeTargetType returns null,
        /// the null is not cached, so the next read computes it again.
        /// </summary>
        protected Type ContextTargetType
        {
            get
            {
                if (_contextTargetType == null)
                {
                    _contextTargetType = Context.ComputeTargetType();
                }

                return _contextTargetType;
            }
        }

        /// <summary>
        /// A null dependency throws ArgumentNullException and a context without Options throws
        /// ArgumentException, so later code reads these without checks.
        /// </summary>
        protected BaseExpressionMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Services = factoryServices ?? throw new ArgumentNullException(nameof(factoryServices));
            Editor = editor ?? throw new ArgumentNullException(nameof(editor));
            Callbacks = callbacks ?? throw new ArgumentNullException(nameof(callbacks));

            if (Context.Options == null)
            {
                throw new ArgumentException("Context options must not be null");
            }

            // The lambda reads Services.ExpanderService each time it runs, so this one delegate is
            // reused in every context dictionary.
            _stringExpanderFunc = value => Services.ExpanderService.ExpandString(value);
        }

        /// <summary>
        /// Appends a disabled Stub item labelled as loading, creating Children first if it is null.
        /// It then sets SubmenuOpenedCommand to a task command that hands callback to
        /// LoadLazyChildItemsHandler.
        /// </summary>
        protected void MakeLazy(NestedMenuItem menuItem, Func<NestedMenuItem, Task<IEnumerable<NestedMenuItem>>> callback)
        {
            if (menuItem.Children == null)
                menuItem.Children = new ObservableCollection<NestedMenuItem>();
            ((IList<NestedMenuItem>)menuItem.Children).Add(new NestedMenuItem(KnownUIElements.LoadingMenuItem)
            {
                Label = strings.ExpressionDropdown_Loading,
                IsEnabled = false,
                Type = NestedMenuItemType.Stub
            });
            // Both lambdas capture this flag. The execute delegate clears it before the load
            // starts and the second delegate returns it, so after the first opening it reports
            // false even while loading is still in progress.
            bool shouldResolveDynamicItems = true;
            menuItem.SubmenuOpenedCommand = (ICommand)Services.CommandFactory.CreateTaskCommand((Func<NestedMenuItem, Task>)(nmi =>
            {
                shouldResolveDynamicItems = false;
                return LoadLazyChildItemsHandler(nmi, callback);
            }), (Func<NestedMenuItem, bool>)(nmi => shouldResolveDynamicItems));
        }

        /// <summary>
        /// Tries IconBrushUri as a UiPath brush URI first. If that yields null, the same string is
        /// looked up as an icon key.
        /// </summary>
        protected DrawingBrush GetAutoCompleteOptionIcon(AutoCompleteOption option)
        {
            return DrawingBrushHelper.FromUiPathUri(option.IconBrushUri) ?? Services.IconsService.GetBrushFromKey(option.IconBrushUri);
        }

        /// <summary>
        /// The callback and the edits to Children run inside one dispatcher invocation. Any
        /// exception is traced and swallowed, so the menu stays as it was when the failure
        /// happened.
        /// </summary>
        private async Task LoadLazyChildItemsHandler(NestedMenuItem nestedMenuItem, Func<NestedMenuItem, Task<IEnumerable<NestedMenuItem>>> callback)
        {
            await Services.DispatcherService.InvokeAsync(async () =>
            {
                try
                {
                    IList<NestedMenuItem> childrenList = (IList<NestedMenuItem>)(nestedMenuItem.Children);
                    if (childrenList == null)
                    {
                        return;
                    }

                    var loadingMenuItem = childrenList?.FirstOrDefault(mi => mi.Type == NestedMenuItemType.Stub);
                    var dynamicMenuItems = (await callback(nestedMenuItem)).ToList();
                    // Without a placeholder, the new items go in just before the current last
                    // child.
                    int insertIndex = childrenList.Count - 1;
                    // Example: the children are [Loading, Tools, Quick] and the callback returns
                    // [A, B]. The stub at 0 is removed, leaving [Tools, Quick]. Tools is not a
                    // separator, so a separator is inserted at 0. InsertRange at 0 then gives [A,
                    // B, separator, Tools, Quick].
                    if (loadingMenuItem != null)
                    {
                        insertIndex = childrenList.IndexOf(loadingMenuItem);
                        childrenList?.Remove(loadingMenuItem);

                        //add separator if any new menu items were added and there is another item under the Loading menu item
                        InsertSeparatorIfRequired(childrenList, insertIndex, dynamicMenuItems);
                    }

                    childrenList?.InsertRange(insertIndex, dynamicMenuItems);
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }
            });
        }

        /// <summary>
        /// Inserts a separator only when an item already sits at insertIndex, that item is not a
        /// separator, and newItems is non-empty. The caller then inserts the new items at the same
        /// index, so the separator ends up below them.
        /// </summary>
        private void InsertSeparatorIfRequired(IList<NestedMenuItem> childrenList, int insertIndex, List<NestedMenuItem> newItems)
        {
            var nextItem = childrenList.ElementAtOrDefault(insertIndex);
            if (nextItem != null && !nextItem.IsSeparator && newItems.Any())
            {
                childrenList.Insert(insertIndex, new NestedMenuItem
                {
                    IsSeparator = true
                });
            }
        }

        protected Dictionary<string, object> CreateContextFromDataSource(object dataSource)
        {
            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                {
                    AutoCompleteService.ContextKeys.DataSource, dataSource
                }
            };

            AddStandardContextKeys(data);
            return data;
        }

        protected Dictionary<string, object> CreateEmptyContext()
        {
            var context = new Dictionary<string, object>();
            AddStandardContextKeys(context);
            return context;
        }

        /// <summary>
        /// Writes through the indexer, so existing keys are overwritten rather than raising a
        /// duplicate-key error. Reading ContextTargetType here may trigger its first computation.
        /// </summary>
        protected void AddStandardContextKeys(Dictionary<string, object> target)
        {
            target["StringExpanderFunction"] = _stringExpanderFunc;
            target["PropertyType"] = ContextTargetType;
            target["ModelPropertyKey"] = Context.TargetProperty;
        }
    }
}
