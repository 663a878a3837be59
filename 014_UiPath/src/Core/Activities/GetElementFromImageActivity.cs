/*
 * Finds a UI element by image on a worker task and returns it through Result. When the context
 * carries an anchor with an element, the search is made relative to that anchor and polled until
 * Element's timeout; otherwise the work goes to FromImage.WaitImageAsync. The task is bridged to
 * the async activity pattern through a TaskCompletionSource, and EndExecute turns cancellation
 * into a canceled activity and other failures into errors unless ContinueOnError is true.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
	internal class GetElementFromImageActivity : AsyncNativeActivity
	{
		public ImageTarget FromImage { get; set; }
		public InArgument<UiElement> Element { get; set; }
		public OutArgument<UiElement> Result { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);

			if (FromImage != null)
				FromImage.CacheMetadata(metadata);
		}

		protected override IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state)
		{
			var cts = new CancellationTokenSource();
			// The token source is stored in the CancellationToken variable before the search
			// starts, and its token is handed to whichever search path runs.
			CancellationToken.Set(context, cts);

			var element = Element.Get(context);
			Task<UiElement> task = null;
			var contextAnchor = context.GetContextAnchor();
			if (contextAnchor != null && contextAnchor.Element != null)
			{
				task = GetElementFromImageWithAnchorAsync(
					contextAnchor,
					context,
					cts.Token);
			}
			else
			{
				task = FromImage.WaitImageAsync(context, element, cts.Token);
			}

			var taskCompletionSource = new TaskCompletionSource<UiElement>(state);
			task.Unwrap(taskCompletionSource, callback, cts);

			return taskCompletionSource.Task;
		}

		protected override void EndExecute(
			NativeActivityContext context,
			IAsyncResult result)
		{
			var imageMatchTask = (Task<UiElement>)result;
			try
			{
				if (imageMatchTask.IsFaulted)
				{
					// The inner exception is rethrown so it reaches the catches below: a
					// cancellation marks the activity canceled, and anything else goes through the
					// ContinueOnError check.
					throw imageMatchTask.Exception.InnerException;
				}
				if (imageMatchTask.IsCanceled)
				{
					context.MarkCanceled();
				}
				else
				{
					Result.Set(context, imageMatchTask.Result);
				}
			}
			catch (OperationCanceledException)
			{
				context.MarkCanceled();
			}
			catch (Exception)
			{
				var isContinueOnError = ContinueOnError.Get(context);
				if (!isContinueOnError)
				{
					throw;
				}
			}
		}

		private Task<UiElement> GetElementFromImageWithAnchorAsync(Anchor anchor, ActivityContext context, CancellationToken cancellationToken)
		{
			var timeout = Element.Get(context).Timeout;
			var baseElem = Element.Get(context);
			var img = FromImage.GetRuntimeImage(context);
			var accuracy = FromImage.Accuracy.Get(context);
			return Task.Factory.StartNew(() => GetElementFromImageWithAnchor(anchor, baseElem, img, accuracy, timeout, cancellationToken), cancellationToken);
		}

		private UiElement GetElementFromImageWithAnchor(Anchor anchor, UiElement baseElement, Image img, double accuracy, int timeout, CancellationToken cancellationToken)
		{
			DateTime wStart;
			wStart = DateTime.Now;
			var interval = 50;
			var retries = 0;

			while (true)
			{
				retries++;
				var result = anchor.FindElementByImage(baseElement, img, accuracy);
				if (result != null)
				{
					return result;
				}

				var hold = DateTime.Now - wStart;
				// The timeout is tested before cancellation, and a timeout leaves the loop to
				// throw "Image not found" rather than a cancellation.
				if ((int)hold.TotalMilliseconds > timeout)
				{
					break;
				} //timeout
				if (cancellationToken.IsCancellationRequested)
				{
					throw new OperationCanceledException();
				} //cancellation requested

				// Sleep schedule: passes 1 to 6 wait 50 ms, 7 to 19 wait 200 ms, pass 20 matches
				// neither test and keeps the 200 from before, and every later pass waits 1000 ms.
				if (retries > 6 && retries < 20)
				{
					interval = 200;
				}
				if (retries > 20)
				{
					interval = 1000;
				}

				System.Threading.Thread.Sleep(interval);
			}
			throw new Exception("Image not found");
		}
	}
}
