/*
 * Contract for a copy source: it is initialized, then yields items either as URIs or as streams,
 * each paired with its storage location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;

namespace UiPath.Storage.Copy.Abstractions
{
	public class TransferData<T>
	{
		public T Data { get; set; }
		public StorageLocation Location { get; set; }
	}

	public interface IDownloader
	{
		/// <summary>
		/// Tells the copy manager whether the URI route is available from this source.
		/// </summary>
		bool CanDownloadFromUri { get; }
		Task InitializeAsync(CancellationToken ct = default);
		IAsyncEnumerable<TransferData<Uri>> GetUrisAsync(CancellationToken ct = default);
		IAsyncEnumerable<TransferData<Stream>> GetStreamsAsync(CancellationToken ct = default);
	}
}
