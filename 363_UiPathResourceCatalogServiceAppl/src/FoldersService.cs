/*
 * Keeps stored folder records in step with incoming folder models. It reads a folder by key,
 * inserts one, updates one (inserting it when missing), and deletes one together with the other
 * folders that share its code and the entities those folders hold. Each write path calls Begin,
 * makes its changes and then calls CompleteAsync. The update and delete paths roll back and
 * rethrow on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Interfaces;

namespace UiPath.ResourceCatalogService.Application;

public class FoldersService : IFoldersService
{
    private readonly IFolderRepository _folderRepository;
    private readonly IEntityRepository _entityRepository;
    private readonly IUnitOfWork _unitOfWork;

    private readonly ILogger<EntitiesService> _logger;

    public FoldersService(IFolderRepository folderRepository, IEntityRepository entityRepository, IUnitOfWork unitOfWork, ILogger<EntitiesService> logger)
    {
        _folderRepository = folderRepository;
        _entityRepository = entityRepository;
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    /// <summary>
    /// Returns null when no folder has this key; otherwise it copies the stored fields into a new
    /// model and leaves UserKey unset.
    /// </summary>
    public async Task<FolderModel> GetFolderAsync(Guid folderKey, CancellationToken cancellationToken = default)
    {
        var folder = await _folderRepository.GetAsync(folderKey, null, cancellationToken);

        if (folder is null)
        {
            return null;
        }

        return new FolderModel
        {
            AccountKey = folder.AccountKey,
            Code = folder.Code,
            DisplayName = folder.DisplayName,
            FullyQualifiedName = folder.FullyQualifiedName,
            Key = folder.Key,
            TenantKey = folder.TenantKey,
            Timestamp = folder.Timestamp
        };
    }

    public async Task InsertAsync(FolderModel folderModel, CancellationToken cancellationToken = default)
    {
        // A key that already exists is logged and skipped without throwing, so a repeated insert
        // leaves the stored row unchanged.
        var folderInfo = await _folderRepository.GetAsync(folderModel.Key, cancellationToken: cancellationToken);

        if (folderInfo is not null)
        {
            _logger.LogError("Insert: Folder {folderKey} already exists!", folderModel.Key);
            return;
        }

        _unitOfWork.Begin();
        await _folderRepository.InsertAsync(new Folder()
        {
            Key = folderModel.Key,
            Code = folderModel.Code,
            UserKey = folderModel.UserKey,
            DisplayName = folderModel.DisplayName,
            FullyQualifiedName = folderModel.FullyQualifiedName,
            TenantKey = folderModel.TenantKey,
            AccountKey = folderModel.AccountKey,
            Timestamp = folderModel.Timestamp
        }, cancellationToken);

        await _unitOfWork.CompleteAsync();
    }

    /// <summary>
    /// Acts as an upsert: a key with no stored folder goes through InsertAsync, which looks the key
    /// up again before writing.
    /// </summary>
    public async Task UpdateAsync(FolderModel folderModel, CancellationToken cancellationToken = default)
    {
        var dbFolder = await _folderRepository.GetAsync(folderModel.Key, cancellationToken: cancellationToken);

        if (dbFolder is null)
        {
            await InsertAsync(folderModel, cancellationToken);
            return;
        }

        await UpdateInternalAsync(folderModel, dbFolder, cancellationToken);
    }

    public async Task DeleteAsync(FolderModel folderModel, CancellationToken cancellationToken = default)
    {
        var dbFolderInfo = await _folderRepository.GetAsync(folderModel.Key, cancellationToken: cancellationToken);

        if (dbFolderInfo is null)
        {
            _logger.LogError("Delete: Folder {folderKey} doesn't exist!", folderModel.Key);
            return;
        }

        // Gathers every folder that GetAllByCodeAsync returns for this code within the same tenant
        // and account; all of them are removed, not only the one with the given key.
        var dbFoldersTree = await _folderRepository.GetAllByCodeAsync(dbFolderInfo.Code, dbFolderInfo.TenantKey, dbFolderInfo.AccountKey, cancellationToken: cancellationToken);
        var entityIdsToRemove = new List<long>();

        // Select is lazy, so each entity-id query starts only when the loop reaches it and is
        // awaited before the next one starts, which runs the queries one after another.
        foreach (var entityIdList in dbFoldersTree.Select(async entityInfo => await _folderRepository.GetAllEntityIdsFromFolderAsync(entityInfo.Id, cancellationToken)))
        {
            var resultFromTask = await entityIdList;
            if (resultFromTask.Any())
            {
                entityIdsToRemove.AddRange(resultFromTask);
            }
        }

        // The lookups above run before Begin; only the two deletes and the commit share the unit
        // of work.
        _unitOfWork.Begin();
        try
        {
            // Entities are deleted first, then the folders that held them, and both are committed
            // together.
            await _entityRepository.DeleteEntityAsync(entityIdsToRemove, cancellationToken);
            await _folderRepository.DeleteAsync(dbFoldersTree.Select(x => x.Id), cancellationToken);
            await _unitOfWork.CompleteAsync(cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Delete: Failed to delete folder {}", folderModel.Key);
            // CancellationToken.None lets the rollback run even when the caller's token has
            // already been cancelled; throw then passes the original exception up unchanged.
            await _unitOfWork.RollbackAsync(CancellationToken.None);
            throw;
        }
    }

    /// <summary>
    /// Applies a changed model to a folder that is already loaded. A new Code is pushed down to
    /// every folder that GetAllByCodeAsync returns for the old code, while DisplayName and
    /// FullyQualifiedName are copied onto this folder only. No repository update is called;
    /// CompleteAsync follows the edits made to the loaded objects.
    /// </summary>
    private async Task UpdateInternalAsync(FolderModel newFolder, Folder oldFolder, CancellationToken cancellationToken = default)
    {
        _unitOfWork.Begin();

        try
        {
            // Held in its own variable so the pattern and the query keep the old value while the
            // loop rewrites Code on the loaded folders.
            var oldCode = oldFolder.Code;

            if (oldFolder.Code != newFolder.Code)
            {
                var codeTree = await _folderRepository.GetAllByCodeAsync(oldCode, oldFolder.TenantKey, oldFolder.AccountKey, cancellationToken: cancellationToken);

                // Update Code for itself and all childs
                foreach (var dbInfo in codeTree)
                {
                    // The escaped code matches literally, and Replace with a count of 1 changes
                    // only its first occurrence; for example, old code A.B, new code X and a
                    // stored code A.B.C give X.C.
                    var findCodeAtStartPattern = new Regex(Regex.Escape(oldCode));
                    dbInfo.Code = findCodeAtStartPattern.Replace(dbInfo.Code, newFolder.Code, 1);
                }
            }

            // Update info for itself
            oldFolder.DisplayName = newFolder.DisplayName;
            // Tenant, account, user and timestamp keep their stored values.
            oldFolder.FullyQualifiedName = newFolder.FullyQualifiedName;

            await _unitOfWork.CompleteAsync(cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Update: Failed to update folder {}", oldFolder.Key);
            await _unitOfWork.RollbackAsync(CancellationToken.None);
            throw;
        }
    }
}
