/*
 * Runs the AnchorProvider activity to get a UI element, wraps it with AnchorPosition in an Anchor,
 * publishes it as an execution property named by Resources.AnchorName, then runs Action with that
 * Anchor as its argument. Both scheduled children report faults to the same handler, which either
 * rethrows or, when ContinueOnError is true, cancels the children and swallows the fault.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
	public class AnchorBase : NativeActivity
	{
		[Browsable(false)]
		public ActivityAction<Anchor> Action { get; set; }

		[Browsable(false)]
		[RequiredArgument]
		public Activity<UiElement> AnchorProvider { get; set; }

		[Category("Input")]
		public AnchorPosition AnchorPosition { get; set; }

        [Category("Common")]
        [DefaultValue(null)]
        public InArgument<bool> ContinueOnError { get; set; }

		public AnchorBase()
		{
			// The delegate argument is named with Resources.AnchorName, the same name later used
			// for the execution property.
			Action = new ActivityAction<Anchor>
			{
				Argument = new DelegateInArgument<Anchor>(Resources.AnchorName)
			};
		}

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			if (Action == null || Action.Handler == null)
				metadata.AddValidationError("Action must be provided");
			else if (Action.Handler is FindImageMatches || Action.Handler is WaitImageVanish)
				metadata.AddValidationError("Activity not supported for Action");

			if (AnchorProvider == null)
				metadata.AddValidationError("Anchor must be provided by a Find activity");

			base.CacheMetadata(metadata);
		}

		protected override void Execute(NativeActivityContext context)
		{
			context.ScheduleActivity<UiElement>(AnchorProvider, OnAnchorCompleted, OnFaulted);
		}

		private void OnAnchorCompleted(NativeActivityContext context, ActivityInstance completedInstance,
			UiElement result)
		{
			// A faulted or canceled provider yields no Anchor, and Action is never scheduled.
			if (completedInstance.State == ActivityInstanceState.Faulted ||
				completedInstance.State == ActivityInstanceState.Canceled)
			{
				return;
			}

			var anchor = new Anchor()
			{
				Element = result,
				Position = AnchorPosition
			};

			// Removing first means Add does not collide with a property of the same name already
			// registered in this scope.
			context.Properties.Remove(Resources.AnchorName);
			context.Properties.Add(Resources.AnchorName, anchor);

			context.ScheduleAction<Anchor>(Action, anchor, null, OnFaulted);
		}

		private void OnFaulted(NativeActivityFaultContext faultContext, Exception propagatedException,
			ActivityInstance propagatedFrom)
		{
            var isContinueOnError = ContinueOnError.Get(faultContext);
            if (!isContinueOnError)
            {
                throw propagatedException;
            }
			faultContext.CancelChildren();
			faultContext.HandleFault();
		}
	}
}
