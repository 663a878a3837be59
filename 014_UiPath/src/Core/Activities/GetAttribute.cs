/*
 * Builds a composite activity. A try/catch wraps a sequence that first resolves Target into a
 * UiElement held in a workflow variable. A second activity then reads the named attribute from
 * that element on a background task and writes it to Result. When ContinueOnError evaluates to
 * true, any exception is dropped; otherwise it is rethrown under this activity's display name.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Retrieves the value of a specified attribute of a UI element
	/// </summary>
	public class GetAttribute : ElementActivity
	{
		/// <summary>
		/// Result of the get attribute operation.
		/// <para>*Type - Object</para>
		/// </summary>
		[Category("Output")]
		public OutArgument Result { get; set; }

		/// <summary>
		/// The attribute name to get for the current element.
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InArgument<string> Attribute { get; set; }

		protected override void CacheMetadata(ActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			// Registers the untyped Result argument under the name "Result", so the runtime binds
			// it even though its type comes from the designer.
			metadata.CacheOutArgument(Result, "Result");
		}

		public GetAttribute()
		{
			Variable<UiElement> targetElement = new Variable<UiElement>("targetElement");
			DelegateInArgument<Exception> exception = new DelegateInArgument<Exception>("exception");

			// Implementation is a lambda, so Target, Attribute and Result are read when the
			// runtime builds the tree, not when the constructor runs.
			Implementation = () => new TryCatch()
			{
				Try = new Sequence()
				{
					Variables =
					{
						targetElement
					},
					Activities =
					{
						new GetElementActivity
						{
							// GetElementActivity writes this shared variable and
							// GetElementAttribute reads it, so their order in Activities must stay
							// as it is.
							UiElement = targetElement,
							Target = Target
						},
						new GetElementAttribute
						{
							Attribute = new InArgument<string>(ctx => Attribute.Get(ctx)),
							Element = targetElement,
							Result = (OutArgument)Argument.CreateReference(Result ?? new OutArgument<object>(), "Result")
						}
					}
				},
				Catches =
				{
					new Catch<Exception>()
					{
						// The If has no Then branch, so a true ContinueOnError swallows the
						// exception and leaves Result unset.
						Action = new ActivityAction<Exception>()
						{
							Argument = exception,
							Handler = new If()
							{
								Condition = new InArgument<bool>((context) => ContinueOnError.Get(context)),
								Else = new Throw()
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
	class GetElementAttribute : TaskAsyncCodeActivityWithResult<object>
	{
		public OutArgument Result { get; set; }
		public InArgument<string> Attribute { get; set; }
		public InArgument<UiElement> Element { get; set; }

		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			metadata.CacheOutArgument(Result, "Result");
		}

		protected override Task<object> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
		{
			var node = Element.Get(context);
			var attributeName = Attribute.Get(context);

			// The attribute is read on a separate task, with true passed as the second argument to
			// node.Get.
			return Task.Factory.StartNew(() => node.Get(attributeName, true));
		}

		protected override void OutputResult(AsyncCodeActivityContext context, object result)
		{
			// Called with the completed task's value, which is then copied into Result.
			context.SetOutArgument(Result, result);
		}
	}
}
