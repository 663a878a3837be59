using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Selects multiple values from a multiple selection list element
	/// </summary>
	public class SelectMultipleItems : ElementActivity
	{
		//Inputs

		/// <summary>
		/// Indicates the value that should be selected
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InArgument<string[]> MultipleItems { get; set; }

		/// <summary>
		/// Indicates that the multiple items should be added to the current selection
		/// </summary>
		[Category("Input")]
		[DefaultValue(false)]
		public bool AddToSelection { get; set; }

		/// <summary>
		/// Additional delay in milliseconds after the target is acquired before performing the action
		/// </summary>
		[Category("Common")]
		public InArgument<int> DelayBefore { get; set; }

		/// <summary>
		/// Additional delay in milliseconds after the action is performed
		/// </summary>
		[Category("Common")]
		public InArgument<int> DelayAfter { get; set; }

		public SelectMultipleItems()
		{
			Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
			DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");

			// Same shape as GetAttribute: find the element, then act on it. Failures are swallowed
			// only when ContinueOnError is true. AddToSelection is a plain bool, so the attribute
			// name is fixed when the tree is built. "selectItems" adds to the selection, and
			// "selectedItems" replaces it.
			Implementation = () => new TryCatch
			{
				Try = new Sequence
				{
					Variables =
					{
						targetElement
					},
					Activities =
					{
						new GetElementActivity
						{
							// The delays default to 200 ms before and 300 ms after only when no
							// expression is bound. A bound 0 means no delay.
							UiElement = targetElement,
							Target = Target,
							DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
						},
						new SetAttribute<string[]>
						{
							AttributeName = new InArgument<string>(AddToSelection ? "selectItems" : "selectedItems"),
							AttributeValue = new InArgument<string[]>(ctx => MultipleItems.Get(ctx)),
							Element = targetElement,
							DelayAfter = new InArgument<int>(ctx => DelayAfter.Expression != null ? DelayAfter.Get(ctx) : 300)
						}
					}
				},
				Catches =
				{
					new Catch<Exception>
					{
						Action = new ActivityAction<Exception>
						{
							Argument = exception,
							Handler = new If
							{
								Condition = new InArgument<bool>((context) => ContinueOnError.Get(context)),
								Else = new Throw
								{
									Exception = new InArgument<Exception>((context)=> exception.Get(context)),
									DisplayName = DisplayName
								}
							}
						}
					}
				}
			};
		}
	}
}
