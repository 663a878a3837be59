/*
 * Stores one credential per robot, with the credential's Id equal to the robot id.
 * SetCredentialAsync upserts with the soft-delete filter disabled, so a previously deleted row is
 * found and revived rather than inserted again under the same id.
 */
using Abp.Domain.Uow;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Extensions;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;

namespace UiPath.Core.Services
{
    public class RobotCredentialsManager : EntityManager<UiRobotCredential>
	{
		public RobotCredentialsManager(IUiPathRepository<UiRobotCredential> mainRepo) : base(mainRepo)
		{
		}

		public async Task<UiRobotCredential> GetByIdOrDefaultAsync(long id)
		{
			// Looks up the row through the repository query; inside SetCredentialAsync's scope
			// this also finds soft-deleted rows.
			return (await mainRepo.ExecuteQueryAsync(mainRepo.GetQuery().Where(x => x.Id == id))).FirstOrDefault();
		}

		public async Task SetCredentialAsync(long robotId, string userName, string password)
		{
			using (UnitOfWorkManager.Current.DisableFilter(AbpDataFilters.SoftDelete))
			{
				var credential = await GetByIdOrDefaultAsync(robotId);
				if (credential == null)
				{
					// The password is stored protected; DefaultCredentialsProvider calls Unprotect
					// when reading it back.
					var robotCredential = new UiRobotCredential { Id = robotId, UserName = userName, Password = password.Protect() };
					await CreateAsync(robotCredential);
				}
				else
				{
					credential.UserName = userName;
					credential.Password = password.Protect();
					// Clearing the deletion fields makes a soft-deleted row active again.
					credential.IsDeleted = false;
					credential.DeletionTime = null;
					credential.DeleterUserId = null;
					await UpdateAsync(credential);
				}
			}
		}
    }
}
