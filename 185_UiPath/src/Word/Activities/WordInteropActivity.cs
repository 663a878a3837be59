/*
 * Base class for Word activities that act on a document supplied by an enclosing
 * WordApplicationScope. The constructor adds a constraint that requires that scope as a parent.
 * BeginExecute copies the scope's document from the data context into Document, calls the
 * subclass's ExecuteAsync, and wraps that task in a TaskCompletionSource so the workflow runtime
 * gets an IAsyncResult carrying its state. EndExecute rethrows a fault or marks cancellation;
 * subclasses call it first and then read the task result.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
	/// <summary>
	/// Base class for Word Application that contains only the Word Document.
	/// </summary>
	public abstract class WordInteropActivity : AsyncCodeActivity
	{
		#region Fields

		#region Internal
		/// <summary>
		/// Assigned in BeginExecute; if no scope property is found, it keeps whatever value it held
		/// before.
		/// </summary>
		internal WordDocument Document;
		#endregion Internal

		#endregion Fields

		#region Constructors

		protected WordInteropActivity()
		{
			Constraints.Add(ActivityConstraints.HasParentType<WordInteropActivity, WordApplicationScope>(string.Format(Resources.ValidateParentError, nameof(WordApplicationScope))));
		}

		#endregion Constructors

		#region Protected Methods

		protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
		{
			var variable = context.DataContext.GetProperties()[WordApplicationScope.DocumentScopePropertyTag];
			if (variable is not null)
			{
				// The as cast leaves Document null if the stored value is not a WordDocument.
				Document = variable.GetValue(context.DataContext) as WordDocument;
			}

			var executionTask = ExecuteAsync(context);

			// Creating the completion source with state makes the returned task's AsyncState equal
			// to the state the runtime passed in, as the begin/end pattern expects.
			var tacs = new TaskCompletionSource<object>(state);
			executionTask.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					// Passing the inner exceptions avoids wrapping the AggregateException in a
					// second one.
					tacs.TrySetException(t.Exception.InnerExceptions);
				}
				else if (t.IsCanceled)
				{
					tacs.TrySetCanceled();
				}
				else
				{
					tacs.TrySetResult(t.Result);
				}
				// The callback runs only after the completion source is settled, so EndExecute
				// always receives a finished task.
				callback?.Invoke(tacs.Task);
			});
			return tacs.Task;
		}

		protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
		{
			var task = result as Task<object>;

			if (task!.IsFaulted)
			{
				// Only the first inner exception is rethrown, so callers see the original
				// exception type rather than an AggregateException.
				throw task.Exception.InnerException;
			}
			// Cancellation requested on the context is also honoured when the task itself
			// completed normally.
			if (task.IsCanceled || context.IsCancellationRequested)
			{
				context.MarkCanceled();
				return;
			}
		}

		protected abstract Task<object> ExecuteAsync(AsyncCodeActivityContext context);

		#endregion Protected Methods
	}
}
