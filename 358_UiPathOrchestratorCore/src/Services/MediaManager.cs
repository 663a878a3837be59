/*
 * Provides create, read, update and delete for media files stored in a repository keyed by Guid.
 * Create turns a uniqueness violation from the repository into a conflict error. Delete looks the
 * file up first and removes it only when the lookup returns an entity.
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Resources;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Services;

public class MediaManager : DomainServiceBase
{
	private readonly IUiPathRepository<UiMediaFile, Guid> _mediaFileReposiory;

	public MediaManager(IUiPathRepository<UiMediaFile, Guid> mediaFileRepository)
	{
		_mediaFileReposiory = mediaFileRepository;
	}

	public async Task<UiMediaFile> CreateAsync(UiMediaFile mediaFile)
	{
		try
		{
			// The id returned by the insert is ignored, and the same object passed in is returned
			// to the caller.
			await _mediaFileReposiory.InsertAndGetIdAsync(mediaFile);
			return mediaFile;
		}
		catch (UniquenessViolationException innerException)
		{
			// The original uniqueness exception is kept as the inner exception.
			throw new BusinessConflictException(ErrorCode.DuplicateReference, LocalizableMessage.Create("DuplicateReference", typeof(UiMediaFile).FullName), innerException);
		}
	}

	public Task<UiMediaFile> GetInstanceAsync(Guid key)
	{
		return _mediaFileReposiory.GetAsync(key);
	}

	public Task<UiMediaFile> UpdateAsync(UiMediaFile mediaFile)
	{
		return _mediaFileReposiory.UpdateAsync(mediaFile);
	}

	public async Task<UiMediaFile> DeleteAsync(Guid key)
	{
		UiMediaFile file = await GetInstanceAsync(key);
		if (file != null)
		{
			await _mediaFileReposiory.DeleteAsync(file);
		}
		// The looked-up file is returned whether or not a deletion happened.
		return file;
	}
}
