/*
 * Runs its child activities one after another, all sharing one Excel process. Execute gets the
 * IExcelActivitiesController extension and asks the before-execution analyzer to allow the run. It
 * then publishes a SequenceXScope holding the global process under SequenceXScopeTag and schedules
 * the first child. Each child's completion schedules the next child, with _lastIndexHint tracking
 * the position. CleanUp runs after the last child, on abort and on cancel; it disposes disposable
 * variable values and the controller.
 */
using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Markup;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
	[ToolboxItemFilter("Modern")]
	[ContentProperty(nameof(Activities))]
	public sealed class SequenceX : NativeActivity
	{
		private Collection<Activity> _activities;

		private Collection<Variable> _variables;

		private IExcelActivitiesController _activitiesController;

		private readonly Variable<int> _lastIndexHint;

		private readonly CompletionCallback _onChildComplete;

		internal const string SequenceXScopeTag = "SequenceXScope";

		public SequenceX()
		{
			_lastIndexHint = new Variable<int>();
			_onChildComplete = OnChildComplete;
			// This constraint forbids placing the sequence inside another SequenceX or an
			// ExcelProcessScopeX, comparing the types by their Name.
			base.Constraints.Add(ActivityConstraints.HasNoParent<SequenceX>((Activity act) => act.GetType().Name == typeof(ExcelProcessScopeX).Name || act.GetType().Name == typeof(SequenceX).Name, UiPath.Excel.Activities.Properties.UiPath_Excel_Activities.Activity_SingleExcelProcessScope_ValidationError_CannotUseInAnotherProcessScope));
		}

		[BrowsableAttribute(false)]
		public Collection<Variable> Variables
		{
			get
			{
				if (_variables == null)
				{
					// The collection is created on first access, and adding a null variable
					// throws.
					_variables = new ValidatingCollection<Variable>
					{
						OnAddValidationCallback = delegate (Variable item)
						{
							if (item == null)
							{
								throw new ArgumentNullException("item");
							}
						}
					};
				}
				return _variables;
			}
		}

		[DependsOn(nameof(Variables))]
		[BrowsableAttribute(false)]
		public Collection<Activity> Activities
		{
			get
			{
				if (_activities == null)
				{
					_activities = new ValidatingCollection<Activity>
					{
						OnAddValidationCallback = delegate (Activity item)
						{
							if (item == null)
							{
								throw new ArgumentNullException("item");
							}
						}
					};
				}
				return _activities;
			}
		}

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			metadata.SetChildrenCollection(Activities);
			metadata.SetVariablesCollection(Variables);
			metadata.AddImplementationVariable(_lastIndexHint);
			// The workflow runtime uses this default controller only when no
			// IExcelActivitiesController extension is already registered.
			metadata.AddDefaultExtensionProvider(() => new ExcelActivitiesControllerInit());
		}

		protected override void Execute(NativeActivityContext context)
		{
			_activitiesController = context.GetExtension<IExcelActivitiesController>();
			// Without a controller, the error is traced and no child runs.
			if (_activitiesController == null)
			{
				Trace.TraceError("IExcelActivitiesController extension not registered");
				return;
			}
			IBeforeExcelExecutionAnalyzer beforeExecutionAnalyzer = _activitiesController.GetBeforeExecutionAnalyzer();
			// Children are scheduled only when there is at least one child and the analyzer
			// returns true.
			if (_activities != null && Activities.Count > 0 && beforeExecutionAnalyzer.EnsureOnlyOneProcessIsRunning())
			{
				IExcelProcess globalProcess = _activitiesController.GetGlobalProcess();
				if (globalProcess != null)
				{
					Activity child = Activities[0];
					context.Properties.Add(SequenceXScopeTag, new SequenceXScope
					{
						ExcelProcess = globalProcess
					});
					context.ScheduleActivity(child, _onChildComplete);
				}
			}
		}

		private void OnChildComplete(NativeActivityContext context, ActivityInstance completedInstance)
		{
			int num = _lastIndexHint.Get(context);
			// The hint is trusted only if it is in range and points at the activity that just
			// finished; otherwise the position is found with IndexOf. With three children, the
			// first completion gives 0, so child 1 is scheduled. The completion of child 2 gives
			// 3, which equals Count, so CleanUp runs.
			if (num >= Activities.Count || Activities[num] != completedInstance.Activity)
			{
				num = Activities.IndexOf(completedInstance.Activity);
			}
			int num2 = num + 1;
			if (num2 == Activities.Count)
			{
				CleanUp(context);
				return;
			}
			Activity child = Activities[num2];
			context.ScheduleActivity(child, _onChildComplete);
			// The hint is saved so that the next completion usually avoids the IndexOf search.
			_lastIndexHint.Set(context, num2);
		}

		protected override void Abort(NativeActivityAbortContext context)
		{
			base.Abort(context);
			CleanUp(context);
		}

		protected override void Cancel(NativeActivityContext context)
		{
			base.Cancel(context);
			CleanUp(context);
		}

		private void CleanUp(ActivityContext context)
		{
			DisposeVariables(context);
			if (_activitiesController != null)
			{
				_activitiesController.Dispose();
			}
		}

		private void DisposeVariables(ActivityContext context)
		{
			foreach (Variable variable in Variables)
			{
				DisposeVariable(context.DataContext, variable);
			}
		}

		/// <summary>
		/// A disposal failure is only traced, so the remaining variables are still disposed.
		/// </summary>
		private static void DisposeVariable(WorkflowDataContext dataContext, Variable variable)
		{
			try
			{
				(dataContext.GetProperties()[variable.Name].GetValue(dataContext) as IDisposable)?.Dispose();
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}
	}
}
