/*
 * Contract for a copy destination: after initialization it writes one transferred item at a time,
 * from a URI or a stream.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Storage.Copy.Abstractions
{
	public interface IUploader
	{
		bool CanUploadFromUri { get; }
		Task InitializeAsync(CancellationToken ct = default);
		Task UploadFromUriAsync(TransferData<Uri> uriTransfer, CancellationToken ct = default);
		Task UploadFromStreamAsync(TransferData<Stream> stream, CancellationToken ct = default);
	}
}
