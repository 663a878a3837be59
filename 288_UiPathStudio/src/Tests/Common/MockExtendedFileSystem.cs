/*
 * Gives tests an in-memory file system that also meets the extended file system contract, with
 * behaviour only for access notifications and trash. BeginAccessAsync grants exactly the requested
 * access mode. It raises OnBeginAccess and then returns the result read back from the event args
 * after handlers have run. EndAccessAsync raises OnEndAccess with the path and completes at once.
 * The move and operations-changed events accept subscriptions but never raise. Most other members
 * throw NotImplementedException, so a test that reaches them fails.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.Tests.Common;

public class MockExtendedFileSystem : MockFileSystem, IExtendedFileSystem
{
	public IServiceRepository ServiceRepository => throw new NotImplementedException();

	public bool HasDefaultFileSystemOperations => throw new NotImplementedException();

	/// <summary>
	/// The dictionary seeds the in-memory files, keyed by path, before any test call.
	/// </summary>
	public MockExtendedFileSystem(Dictionary<string, MockFileData> init) : base(init) { }

	public event EventHandler<BeginAccessEventArgs> OnBeginAccess;
	public event EventHandler<FileSystemInfoBase> OnEndAccess;
	/// <summary>
	/// Both accessors are empty, so handlers are dropped and this event never fires.
	/// </summary>
	public event EventHandler<(FileSystemInfoBase From, FileSystemInfoBase To)> OnFileSystemItemMoved
	{
		add { }
		remove { }
	}

	public event EventHandler OnFileSystemOperationsChanged
	{
		add { }
		remove { }
	}

	public Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args)
	{
		// The default result grants the desired access unchanged.
		var eventArgs = new BeginAccessEventArgs(args.Path, new BeginAccessResult { AccessMode = args.DesiredAccess });
		OnBeginAccess?.Invoke(this, eventArgs);
		return Task.FromResult<IBeginAccessResult>(eventArgs.Result);
	}

	public bool CanHandle(FileSystemInfoBase path)
	{
		throw new NotImplementedException();
	}

	public Task<bool> CanHandleAsync(FileSystemInfoBase path)
	{
		throw new NotImplementedException();
	}

	public void Delete(FileSystemInfoBase item)
	{
		throw new NotImplementedException();
	}

	public Task DeleteAsync(FileSystemInfoBase item)
	{
		throw new NotImplementedException();
	}

	public Task EndAccessAsync(IEndAccessArgs args)
	{
		OnEndAccess?.Invoke(this, args.Path);
		return Task.CompletedTask;
	}

	public IEnumerable<ServiceType> EnumerateRegisteredServices<ServiceType>() where ServiceType : class
	{
		throw new NotImplementedException();
	}

	public IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path)
	{
		throw new NotImplementedException();
	}

	public void Move(FileSystemInfoBase from, FileSystemInfoBase to)
	{
		throw new NotImplementedException();
	}

	public Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to)
	{
		throw new NotImplementedException();
	}

	public void RegisterService<ServiceType>(ServiceType service, ServicePriority priority = ServicePriority.Low) where ServiceType : class
	{
		throw new NotImplementedException();
	}

	public void SendToTrash(FileSystemInfoBase fileInfo)
	{
		// Deletes the item directly through its own Delete instead of moving it anywhere.
		fileInfo.Delete();
	}

	public void UnregisterService<ServiceType>(ServiceType service) where ServiceType : class
	{
		throw new NotImplementedException();
	}
}
