/*
 * Stores credential store host entities so that their Secret field is encrypted when saved and
 * decrypted when read back. Create and update protect the entity's Secret in place before the base
 * manager saves it. The read methods unprotect each loaded entity before returning it. Create runs
 * in its own new unit of work, and decrypts the saved entity only after that unit completes. A
 * duplicate-key failure during create or update is turned into a conflict error that names the
 * host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.CredentialStore;
using UiPath.Orchestrator.Resources;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Services.CredentialStoreHosts;

public class CredentialStoreHostsManager : EntityManager<UiCredentialStoreHost>
{
	private readonly IUnitOfWorkManager _unitOfWorkManager;

	private readonly IDataProtectionService _encryptionProvider;

	public CredentialStoreHostsManager(IUiPathRepository<UiCredentialStoreHost> mainRepo, IUnitOfWorkManager unitOfWorkManager, IDataProtectionService encryptionProvider)
		: base(mainRepo)
	{
		_unitOfWorkManager = unitOfWorkManager;
		_encryptionProvider = encryptionProvider;
	}

	public async override Task<UiCredentialStoreHost> CreateAsync(UiCredentialStoreHost credentialStoreHost)
	{
		try
		{
			UiCredentialStoreHost uiCredentialStoreHost;
			// RequiresNew opens a transaction separate from any surrounding one, so this insert
			// commits or fails here regardless of the caller's unit of work.
			using (IUnitOfWorkCompleteHandle uow = base.UnitOfWorkManager.Begin(System.Transactions.TransactionScopeOption.RequiresNew))
			{
				await EncryptSecrets(credentialStoreHost);
				uiCredentialStoreHost = await base.CreateAsync(credentialStoreHost);
				// Saving before completion pushes the insert to the database inside the try, so a
				// duplicate name raises here and becomes the conflict error below.
				await _unitOfWorkManager.Current.SaveChangesAsync();
				await uow.CompleteAsync();
			}
			// The entity was encrypted before saving, so it is unprotected again to hand plaintext
			// back to the caller.
			await DecryptSecrets(uiCredentialStoreHost);
			return uiCredentialStoreHost;
		}
		catch (Exception e) when (e.IsDuplicateKeyException())
		{
			throw new BusinessConflictException(ErrorCode.DuplicateResourceKey, LocalizableMessage.Create("NameAlreadyUsed", credentialStoreHost.Name));
		}
	}

	public async override Task UpdateAsync(UiCredentialStoreHost credentialStoreHost)
	{
		try
		{
			// The caller's entity is changed in place, and nothing decrypts it afterwards: once
			// this returns, its Secret holds the protected value.
			await EncryptSecrets(credentialStoreHost);
			await base.UpdateAsync(credentialStoreHost);
			// Saving inside the try makes a duplicate-key error from the update surface here
			// rather than at a later commit.
			await _unitOfWorkManager.Current.SaveChangesAsync();
		}
		catch (Exception e) when (e.IsDuplicateKeyException())
		{
			throw new BusinessConflictException(ErrorCode.DuplicateResourceKey, LocalizableMessage.Create("NameAlreadyUsed", credentialStoreHost.Name));
		}
	}

	public async override Task DeleteAsync(long hostId)
	{
		// The host is loaded and decrypted first, with the result discarded, so a failing lookup
		// stops the call before the base delete runs.
		await GetInstanceAsync(hostId);
		await base.DeleteAsync(hostId);
	}

	public async override Task<UiCredentialStoreHost> GetInstanceAsync(long id, string[] includedPaths = null, bool noTracking = true)
	{
		UiCredentialStoreHost credentialStoreHost = await MainRepo.GetAsync(id, includedPaths, noTracking);
		await DecryptSecrets(credentialStoreHost);
		return credentialStoreHost;
	}

	public async Task<List<UiCredentialStoreHost>> GetAllByIdsAsync(IList<long> credentialStoreHostIds)
	{
		// An empty id list returns at once and skips building a query with an empty set of ids.
		if (credentialStoreHostIds.Count == 0)
		{
			return new List<UiCredentialStoreHost>();
		}
		List<UiCredentialStoreHost> list = await MainRepo.GetAll().WhereInParameterized((UiCredentialStoreHost c) => c.Id, credentialStoreHostIds).ToListAsync();
		await DecryptSecrets(list);
		return list;
	}

	private async Task EncryptSecrets(UiCredentialStoreHost credentialStoreHost)
	{
		// Overwrites Secret with its protected form on the same object.
		credentialStoreHost.Secret = await _encryptionProvider.ProtectAsync(credentialStoreHost.Secret);
	}

	private async Task DecryptSecrets(IList<UiCredentialStoreHost> credentialStoreHosts)
	{
		foreach (UiCredentialStoreHost credentialStoreHost in credentialStoreHosts)
		{
			await DecryptSecrets(credentialStoreHost);
		}
	}

	private async Task DecryptSecrets(UiCredentialStoreHost credentialStoreHost)
	{
		// Overwrites Secret with its unprotected form on the same object.
		credentialStoreHost.Secret = await _encryptionProvider.UnprotectAsync(credentialStoreHost.Secret);
	}
}
