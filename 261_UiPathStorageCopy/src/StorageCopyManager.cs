/*
 * Copies every item from a downloader to an uploader through a bounded channel: one producer task
 * reads items from the source and several consumer tasks upload them concurrently. Both sides are
 * initialized first. The URI route is used when both sides support it, otherwise the stream route.
 * Upload failures are either collected into the result or, with BreakOnError, cancel the shared
 * token source and raise a StorageCopyException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UiPath.Storage.Copy.Abstractions;

namespace UiPath.Storage.Copy
{
	public class StorageCopyManager
	{
		private readonly IDownloader _downloader;
		private readonly IUploader _uploader;
		private readonly StorageCopyOptions _options;
		/// <summary>
		/// Several consumers add to this at once, hence a concurrent bag.
		/// </summary>
		private ConcurrentBag<BlobItemCopyResult> _failedBlobs;

		public StorageCopyManager(IDownloader downloader, IUploader uploader, StorageCopyOptions options)
		{
			_downloader = downloader;
			_uploader = uploader;
			_options = options;
			_failedBlobs = new ConcurrentBag<BlobItemCopyResult>();
		}

		/// <summary>
		/// Iterate over download source and upload the blobs to upload destination
		/// </summary>
		public async Task<StorageCopyResult> CopyStorageAsync(CancellationToken ct = default)
		{
			await _uploader.InitializeAsync(ct);
			await _downloader.InitializeAsync(ct);

			// Reset per run so failures from an earlier call are not reported again.
			_failedBlobs = new ConcurrentBag<BlobItemCopyResult>();

			using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);

			// URIs are used only when both sides support them; otherwise every item travels as a
			// stream.
			if (_uploader.CanUploadFromUri && _downloader.CanDownloadFromUri)
			{
				await InternalCopyAsync<Uri>(ProduceUrisAsync, ConsumeUrisAsync, cts);
			}
			else
			{
				await InternalCopyAsync<Stream>(ProduceStreamAsync, ConsumeStreamAsync, cts);
			}

			return new StorageCopyResult
			{
				FailedBlobs = _failedBlobs.ToList()
			};
		}

		private async Task InternalCopyAsync<T>(
			Func<ChannelWriter<TransferData<T>>, CancellationToken, Task> producer,
			Func<ChannelReader<TransferData<T>>, CancellationTokenSource, Task> consumer,
			CancellationTokenSource cts)
		{
			// Wait mode makes the producer pause when MaxProducerCapacity items are queued (50
			// with Default) until consumers catch up.
			Channel<TransferData<T>> channel = Channel.CreateBounded<TransferData<T>>(
				new BoundedChannelOptions(_options.MaxProducerCapacity)
				{
					FullMode = BoundedChannelFullMode.Wait,
					Capacity = _options.MaxProducerCapacity,
					SingleWriter = true,
					SingleReader = false
				});

			var producerTask = producer(channel.Writer, cts.Token);

			// Runs NoOfUploaders consumers beside the one producer, e.g. 5 + 1 = 6 tasks with
			// Default; the lazy Select starts the consumers when WhenAll enumerates it.
			await Task.WhenAll(SpawnTasks(() => consumer(channel.Reader, cts)).Concat(new List<Task> { producerTask }));
		}

		private IEnumerable<Task> SpawnTasks(Func<Task> action)
		{
			return Enumerable.Range(0, _options.NoOfUploaders).Select(_ => action());
		}

		#region Uri Specialization
		private async Task ProduceUrisAsync(ChannelWriter<TransferData<Uri>> writer, CancellationToken ct = default)
		{
			try
			{
				await foreach (var item in _downloader.GetUrisAsync(ct))
				{
					await writer.WriteAsync(item, ct);
				}
				// Completing the writer makes consumers' WaitToReadAsync return false once the
				// queue is drained, ending their loops.
				writer.Complete();
			}
			catch (Exception ex)
			{
				var exception = new StorageCopyException($"Exception while getting files URIs: {ex.Message}");
				// Completing with an exception makes consumers' WaitToReadAsync throw it once the
				// queue drains, so a listing failure surfaces from CopyStorageAsync.
				writer.Complete(exception);
			}
		}

		private async Task ConsumeUrisAsync(ChannelReader<TransferData<Uri>> reader, CancellationTokenSource cts)
		{
			while (await reader.WaitToReadAsync(cts.Token))
			{
				// TryRead can return false when another consumer took the item first; the loop
				// then waits again.
				if (reader.TryRead(out TransferData<Uri> item))
				{
					try
					{
						await _uploader.UploadFromUriAsync(item, cts.Token);
					}
					catch (Exception ex)
					{
						HandleConsumerExceptions(item, cts, ex);
					}
				}
			}
		}
		#endregion

		#region Stream Specialization
		private async Task ProduceStreamAsync(ChannelWriter<TransferData<Stream>> writer, CancellationToken ct = default)
		{
			try
			{
				await foreach (var item in _downloader.GetStreamsAsync(ct))
				{
					await writer.WriteAsync(item, ct);
				}
				writer.Complete();
			}
			catch (Exception ex)
			{
				var exception = new StorageCopyException($"Exception while gettings files streams: {ex.Message}");
				writer.Complete(exception);
			}
		}

		private async Task ConsumeStreamAsync(ChannelReader<TransferData<Stream>> reader, CancellationTokenSource cts)
		{
			// No token is passed here, so after cancellation this loop keeps draining the channel
			// and disposes each remaining stream without uploading it.
			while (await reader.WaitToReadAsync())
			{
				if (reader.TryRead(out TransferData<Stream> item))
				{
					if (cts.IsCancellationRequested)
					{
						using var disposableStream = item.Data;
						continue;
					}

					try
					{
						using var stream = item.Data;
						await _uploader.UploadFromStreamAsync(item, cts.Token);
					}
					catch (Exception ex)
					{
						HandleConsumerExceptions(item, cts, ex);
					}
				}
			}
		}
		#endregion

		private void HandleConsumerExceptions<T>(TransferData<T> item, CancellationTokenSource cts, Exception ex)
		{
			// With BreakOnError, the first failure cancels the shared source, which stops the
			// producer and the other uploads, then throws; failures seen after cancellation return
			// quietly.
			if (_options.BreakOnError)
			{
				if (cts.IsCancellationRequested)
				{
					return;
				};
				cts.Cancel();

				throw new StorageCopyException($"Exception while uploading files: {ex.Message}");
			}

			// Otherwise the item is recorded and copying goes on; BlobName is null when the item
			// has no location.
			_failedBlobs.Add(new BlobItemCopyResult
			{
				BlobName = item.Location?.ToPath('/'),
				Error = ex.Message
			});
		}
	}
}
