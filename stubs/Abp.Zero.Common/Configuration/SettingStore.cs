// Stand-in for the module-zero library of the application framework (not served here): the setting
// store over the settings repository. Each call runs under the setting's tenant (the host when it
// has none), so the tenant filter of the unit of work selects the right rows.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Abp.Configuration
{
    public class SettingStore : ISettingStore, ITransientDependency
    {
        private readonly IRepository<Setting, long> _settingRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public SettingStore(IRepository<Setting, long> settingRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _settingRepository = settingRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public virtual async Task<List<SettingInfo>> GetAllListAsync(int? tenantId, long? userId)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var settings = await _settingRepository.GetAllListAsync(s => s.UserId == userId && s.TenantId == tenantId);
                await unitOfWork.CompleteAsync();
                return settings.Select(ToSettingInfo).ToList();
            }
        }

        public virtual List<SettingInfo> GetAllList(int? tenantId, long? userId)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var settings = _settingRepository.GetAllList(s => s.UserId == userId && s.TenantId == tenantId);
                unitOfWork.Complete();
                return settings.Select(ToSettingInfo).ToList();
            }
        }

        public virtual async Task<SettingInfo> GetSettingOrNullAsync(int? tenantId, long? userId, string name)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var setting = await _settingRepository.FirstOrDefaultAsync(s => s.UserId == userId && s.TenantId == tenantId && s.Name == name);
                await unitOfWork.CompleteAsync();
                return setting == null ? null : ToSettingInfo(setting);
            }
        }

        public virtual SettingInfo GetSettingOrNull(int? tenantId, long? userId, string name)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                var setting = _settingRepository.FirstOrDefault(s => s.UserId == userId && s.TenantId == tenantId && s.Name == name);
                unitOfWork.Complete();
                return setting == null ? null : ToSettingInfo(setting);
            }
        }

        public virtual async Task DeleteAsync(SettingInfo settingInfo)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                await _settingRepository.DeleteAsync(s => s.UserId == settingInfo.UserId && s.TenantId == settingInfo.TenantId && s.Name == settingInfo.Name);
                await unitOfWork.CompleteAsync();
            }
        }

        public virtual void Delete(SettingInfo settingInfo)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                _settingRepository.Delete(s => s.UserId == settingInfo.UserId && s.TenantId == settingInfo.TenantId && s.Name == settingInfo.Name);
                unitOfWork.Complete();
            }
        }

        public virtual async Task CreateAsync(SettingInfo settingInfo)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                await _settingRepository.InsertAsync(new Setting(settingInfo.TenantId, settingInfo.UserId, settingInfo.Name, settingInfo.Value));
                await unitOfWork.CompleteAsync();
            }
        }

        public virtual void Create(SettingInfo settingInfo)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                _settingRepository.Insert(new Setting(settingInfo.TenantId, settingInfo.UserId, settingInfo.Name, settingInfo.Value));
                unitOfWork.Complete();
            }
        }

        public virtual async Task UpdateAsync(SettingInfo settingInfo)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                var setting = await _settingRepository.FirstOrDefaultAsync(s => s.TenantId == settingInfo.TenantId && s.UserId == settingInfo.UserId && s.Name == settingInfo.Name);
                if (setting != null)
                {
                    setting.Value = settingInfo.Value;
                    await _settingRepository.UpdateAsync(setting);
                }

                await unitOfWork.CompleteAsync();
            }
        }

        public virtual void Update(SettingInfo settingInfo)
        {
            using (var unitOfWork = _unitOfWorkManager.Begin())
            using (_unitOfWorkManager.Current.SetTenantId(settingInfo.TenantId))
            {
                var setting = _settingRepository.FirstOrDefault(s => s.TenantId == settingInfo.TenantId && s.UserId == settingInfo.UserId && s.Name == settingInfo.Name);
                if (setting != null)
                {
                    setting.Value = settingInfo.Value;
                    _settingRepository.Update(setting);
                }

                unitOfWork.Complete();
            }
        }

        private static SettingInfo ToSettingInfo(Setting setting)
            => new SettingInfo(setting.TenantId, setting.UserId, setting.Name, setting.Value);
    }
}
