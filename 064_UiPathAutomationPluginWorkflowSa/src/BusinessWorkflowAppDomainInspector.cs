/*
 * Exposes a remotable inspector that reads and drives the workflow designer's UI from another app
 * domain: expression editors and their popup menus, common-scenario search results, the data
 * manager tree and the business toolbox. Initialize has to run before anything else, because every
 * method resolves its services through the locator it stores. Work that touches WPF objects is
 * pushed onto the UI dispatcher, while the calling thread waits for the outcome. Menu and editor
 * descriptions are numbered with an IndexGenerator, so a caller can name an item by index, as
 * ActivateDecoratorMenuItem does.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Automation.Plugin.Workflow.Satellite.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Implementation;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox;
using Misc = UiPath.Automation.Plugin.Workflow.Satellite.Utilities.Misc;

namespace UiPath.Automation.Plugin.Workflow.Satellite
{
	/// <summary>
	/// Derives from MarshalByRefObject, so callers in another app domain reach this instance
	/// through a proxy instead of a copy.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public sealed class BusinessWorkflowAppDomainInspector : MarshalByRefObject, IBusinessWorkflowAppDomainInspector, IDisposable, IInitializeWithServiceHost
	{
		/// <summary>
		/// Set by Initialize; until then every method that resolves a service dereferences null.
		/// </summary>
		private IServiceLocator _locator;

		/// <summary>
		/// Makes Dispose idempotent, so RemotingServices.Disconnect runs at most once.
		/// </summary>
		private bool _isDisposed;

		public void Initialize(IServiceHost serviceHost)
		{
			// If the host does not implement IServiceLocatorExposer, the as-cast yields null and
			// reading ServiceLocator throws.
			_locator = (serviceHost as IServiceLocatorExposer).ServiceLocator;
		}

		/// <summary>
		/// A null lease means the remoting lifetime never expires, so the object stays reachable
		/// for as long as proxies exist; Dispose ends it explicitly.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public IInspectionResult<EditorDescription[]> GetEditorsDescription(string workflowId, string activityId)
		{
			return InspectionResultUtilities.ToInspectionResult(() => GetEditors(workflowId, activityId)
				.Select(e => e.ToDescription())
				.WithIndex(new IndexGenerator())
				.ToArray());
		}

		/// <summary>
		/// Returns plain null, not a wrapped result, when the search service or the parent
		/// activity's model item cannot be found.
		/// </summary>
		public IInspectionResult<CommonScenarioDescription[]> GetCommonScenarios(string workflowId, string parentId, int index, string projectPath)
		{
			IDesignerSearchLocation designerSearchLocation = null;
			// The service is resolved on the dispatcher thread.
			Misc.RunOnDispatcher(_locator, delegate
			{
				designerSearchLocation = ((IServiceResolver)_locator).ResolveType<IDesignerSearchLocation>();
			});
			if (designerSearchLocation == null)
			{
				return null;
			}
			ModelItem parentModelItem = WfInspection.GetModelItemForActivity(_locator, workflowId, parentId);
			if (parentModelItem == null)
			{
				return null;
			}
			return InspectionResultUtilities.ToInspectionResult(delegate
			{
				CommonScenarioDescription[] scenarios = null;
				// Scopes the search to the parent container and the insert position where a
				// scenario would be placed.
				ActivityLocation searchLocation = new ActivityLocation
				{
					ContainerIdRef = WorkflowViewState.GetIdRef(parentModelItem.GetCurrentValue()),
					InsertIndex = index
				};
				HashSet<string> tags = new HashSet<string> { "CommonScenario" };
				// Searches with empty text and only the CommonScenario tag, so everything carrying
				// that tag matches.
				SearchParameters searchParameters = new SearchParameters(string.Empty, tags, SearchOptions.None, searchLocation);
				// The handler is attached before the search starts so results raised during it are
				// captured; if no event fires, scenarios stays null, and if several fire, the last
				// one wins.
				EventHandler<SearchResult[]> resultsHandler = delegate(object sender, SearchResult[] e)
				{
					scenarios = ToCommonScenarioDescriptions(e);
				};
				designerSearchLocation.ResultsReceived += resultsHandler;
				Application.Current.Dispatcher.Invoke((Action)delegate
				{
					((IStatefulService)designerSearchLocation).ClearState();
					using (AppDomainAwaitable<bool> searchResults = designerSearchLocation.GetSearchResults(searchParameters, new string[1] { workflowId }, projectPath))
					{
						using (IAppDomainAwaitable<bool> resultsTask = searchResults.AsAwaitable())
						{
							// Blocks the dispatcher call until the search finishes, so scenarios
							// is filled before it is returned.
							resultsTask.GetAwaiter().GetResult();
						}
					}
				});
				// Detaches the handler so later searches do not write into this call's captured
				// variable.
				designerSearchLocation.ResultsReceived -= resultsHandler;
				return scenarios;
			});
		}

		/// <summary>
		/// Picks data manager tree nodes by display name: the workspace is the first node whose
		/// name starts with "Notebook", the others need an exact match, and a node that is absent
		/// leaves its field null.
		/// </summary>
		public IInspectionResult<DataManagerDescription> GetDataManager(string workflowId)
		{
			DataManagerViewModel dataManagerVM = ((IServiceResolver)_locator).ResolveType<DataManagerViewModel>();
			IDataManagerMenuProvider menuProvider = ((IServiceResolver)_locator).ResolveType<IDataManagerMenuProvider>();
			return InspectionResultUtilities.ToInspectionResult(delegate
			{
				DataManagerDescription dataManagerDescription = new DataManagerDescription
				{
					Workspace = dataManagerVM.TreeItems.FirstOrDefault(a => a.DisplayName.StartsWith("Notebook"))?.ToDescription(menuProvider, workflowId),
					Resources = dataManagerVM.TreeItems.FirstOrDefault(a => a.DisplayName == "Resources")?.ToResourceDescription(menuProvider),
					SavedValues = dataManagerVM.TreeItems.FirstOrDefault(a => a.DisplayName == "Saved Values")?.ToSavedValuesDescription(menuProvider),
					Variables = dataManagerVM.TreeItems.FirstOrDefault(a => a.DisplayName == "Value Mappings")?.ToVariablesDescription(menuProvider)
				};
				// Numbers every element of the assembled description in one pass.
				dataManagerDescription.WithIndex(new IndexGenerator());
				return dataManagerDescription;
			});
		}

		/// <summary>
		/// Rebuilds the editor's popup menu, walks the nested menu tree and wraps execution of the
		/// item whose Index equals menuItemIndex. Returns null when the menu or its items are
		/// missing or no index matches. The menu is built and numbered the same way as in
		/// GetEditorPopupMenuDescription, so indexes from that call line up here.
		/// </summary>
		public IInspectionResult ActivateDecoratorMenuItem(string workflowId, string activityId, int editorIndex, int menuItemIndex)
		{
			IInspectionResult inspectionResult = null;
			PopupMenuDescription result = GetEditorPopupMenuDescription(workflowId, activityId, editorIndex).Result;
			if (result == null)
			{
				return inspectionResult;
			}
			NestedMenuItemDescription[] menuItems = result.MenuItems;
			if (menuItems == null)
			{
				return inspectionResult;
			}
			menuItems.WalkMenuItems(delegate(NestedMenuItemDescription m)
			{
				if (m.Index == menuItemIndex)
				{
					Action action = delegate
					{
						// Only internal descriptions carry the live menu item; for any other
						// description the action does nothing.
						if (m is NestedMenuItemDescriptionInternal extendedM)
						{
							Misc.RunOnDispatcher(_locator, delegate
							{
								// The command runs on the dispatcher and receives the menu item
								// itself as its parameter.
								ICommand command = ((ActionControlDescription)extendedM.ActualMenuItem).Command;
								command?.Execute(extendedM.ActualMenuItem);
							});
						}
					};
					inspectionResult = InspectionResultUtilities.ToInspectionResult(action);
				}
			});
			return inspectionResult;
		}

		/// <summary>
		/// Finds the editor at editorIndex, takes the ExpressionPopupButtonViewModel from the
		/// DataContext of its decorator and builds the menu description asynchronously. The wait
		/// happens after the dispatcher call has returned, so the UI thread is not held while the
		/// task runs. Duration covers building the description and numbering its items.
		/// </summary>
		public IInspectionResult<PopupMenuDescription> GetEditorPopupMenuDescription(string workflowId, string activityId, int editorIndex, bool stripDynamicElements = false)
		{
			PopupMenuDescription description = null;
			ICustomExpressionTextBoxComponentProvider componentProvider = null;
			ExpressionActivityEditor[] editors = GetEditors(workflowId, activityId);
			Misc.RunOnDispatcher(_locator, delegate
			{
				componentProvider = ((IServiceResolver)_locator).ResolveType<ICustomExpressionTextBoxComponentProvider>();
			});
			Stopwatch stopwatch = new Stopwatch();
			Task<PopupMenuDescription> descriptionTask = null;
			Misc.RunOnDispatcher(_locator, delegate
			{
				// An index past the end, for example 3 when two editors exist, leaves the task
				// null, which gives a null result and a zero duration.
				if (editorIndex < editors.Length)
				{
					ExpressionActivityEditor obj = editors[editorIndex];
					ExpressionPopupButtonViewModel expressionPopupButtonViewModel = ((FrameworkElement)componentProvider.GetEditorDecoratorFor(obj)).DataContext as ExpressionPopupButtonViewModel;
					stopwatch.Start();
					descriptionTask = expressionPopupButtonViewModel.ToDescription(stripDynamicElements);
				}
			});
			if (descriptionTask != null)
			{
				descriptionTask.Wait();
				description = descriptionTask.Result;
				description.MenuItems.WithIndex(new IndexGenerator());
			}
			stopwatch.Stop();
			return new MarshallableInspectionResult<PopupMenuDescription>
			{
				Result = description,
				Duration = stopwatch.ElapsedMilliseconds
			};
		}

		public IInspectionResult<CategoryDescription[]> GetToolboxCategories()
		{
			// Takes a snapshot of the name and filter string of each toolbox category.
			return InspectionResultUtilities.ToInspectionResult(() => (from c in ((IServiceResolver)_locator).ResolveType<BusinessToolboxControlViewModel>().Categories
				select new CategoryDescription
				{
					Name = c.Name,
					FilterString = c.FilterString
				}).ToArray());
		}

		/// <summary>
		/// Selects a category in the live toolbox and lists the activities it shows; the toolbox
		/// stays on that category afterwards.
		/// </summary>
		public IInspectionResult<ActivityListItemDescription[]> GetActivityListByCategory(string categoryName)
		{
			return InspectionResultUtilities.ToInspectionResult(delegate
			{
				BusinessToolboxControlViewModel businessToolboxControlViewModel = ((IServiceResolver)_locator).ResolveType<BusinessToolboxControlViewModel>();
				if (categoryName == null)
				{
					// A null name selects the all-categories entry.
					categoryName = "Category.All";
				}
				BusinessCategoryViewModel businessCategoryViewModel = businessToolboxControlViewModel.Categories.FirstOrDefault((BusinessCategoryViewModel c) => c.IsChecked);
				// A category matches on its filter string, its id or its name, in that order; null
				// members count as no match.
				BusinessCategoryViewModel businessCategoryViewModel2 = businessToolboxControlViewModel.Categories.FirstOrDefault((BusinessCategoryViewModel c) => (c.FilterString?.Equals(categoryName)).GetValueOrDefault() || (c.Id?.Equals(categoryName)).GetValueOrDefault() || (c.Name?.Equals(categoryName)).GetValueOrDefault());
				if (businessCategoryViewModel2 == null)
				{
					// When nothing matches, the current selection is left as it was.
					return Array.Empty<ActivityListItemDescription>();
				}
				if (businessCategoryViewModel != null)
				{
					businessCategoryViewModel.IsChecked = false;
				}
				businessCategoryViewModel2.IsChecked = true;
				// Running the item applies the newly checked category, so FilteredChildren
				// reflects it before it is read.
				businessToolboxControlViewModel.ExecuteItem(businessCategoryViewModel2, null);
				// Flattens one level: the filtered activities under each filtered root node.
				return (from activity in businessToolboxControlViewModel.FilteredChildren.SelectMany((BusinessRootNodeModel root) => root.FilteredChildren)
					select new ActivityListItemDescription
					{
						Name = activity.Name,
						Category = activity.Category
					}).ToArray();
			});
		}

		public IInspectionResult<ActivityListItemDescription[]> GetActivityListByTextFilter(string textFilter)
		{
			return InspectionResultUtilities.ToInspectionResult(delegate
			{
				BusinessToolboxControlViewModel businessToolboxControlViewModel = ((IServiceResolver)_locator).ResolveType<BusinessToolboxControlViewModel>();
				if (textFilter == null)
				{
					textFilter = string.Empty;
				}
				// Runs the toolbox search with the text (null becomes empty), then reads the
				// filtered activities the same way as the category lookup.
				businessToolboxControlViewModel.StartSearchCommand.Execute(textFilter);
				return (from activity in businessToolboxControlViewModel.FilteredChildren.SelectMany((BusinessRootNodeModel root) => root.FilteredChildren)
					select new ActivityListItemDescription
					{
						Name = activity.Name,
						Category = activity.Category
					}).ToArray();
			});
		}

		private ExpressionActivityEditor[] GetEditors(string workflowId, string activityId)
		{
			ExpressionActivityEditor[] editors = null;
			ModelItem activityModelItem = WfInspection.GetModelItemForActivity(_locator, workflowId, activityId);
			// Polls every 20 ms until the activity's view is reported fully initialized, because
			// editors are only found in the visual tree once it exists.
			while (!Misc.IsModelItemViewFullyInitialized(_locator, activityModelItem))
			{
				Thread.Sleep(20);
			}
			Misc.RunOnDispatcher(_locator, delegate
			{
				// Collects every ExpressionActivityEditor below the activity's view in visual-tree
				// order; that order is what editorIndex refers to.
				editors = UiTreeHelper.FindVisualChildren<ExpressionActivityEditor>(activityModelItem.View).ToArray();
			});
			return editors;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (!_isDisposed)
			{
				// Cuts this instance off from remoting, so later proxy calls fail.
				RemotingServices.Disconnect(this);
				_isDisposed = true;
			}
		}

		/// <summary>
		/// Keeps only results tagged CommonScenario, copies each name as a label and recurses into
		/// non-empty children. For example, result A tagged with children B tagged and C untagged
		/// becomes A with the single child B.
		/// </summary>
		internal static CommonScenarioDescription[] ToCommonScenarioDescriptions(SearchResult[] results)
		{
			return results.Where((SearchResult result) => result.Tags.FirstOrDefault((string tag) => tag == "CommonScenario") != null).Select(delegate(SearchResult result)
			{
				CommonScenarioDescription scenario = new CommonScenarioDescription();
				scenario.Label = result.Name;
				if (result.Children != null && result.Children.Length != 0)
				{
					scenario.Children = ToCommonScenarioDescriptions(result.Children);
				}
				return scenario;
			}).ToArray();
		}
	}
}
