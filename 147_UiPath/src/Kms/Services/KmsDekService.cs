using System;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.Kms.Infrastructure;

namespace UiPath.KMS.Services
{
    /// <summary>
    /// The data encryption keys stored in the service's database.
    /// </summary>
    public class KmsDekService : IKmsDekService
    {
        private readonly KmsDbContext _dbContext;

        public KmsDekService(KmsDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public Task<KmsDek> GetKmsDekByKmsKeyIdAsync(Guid kmsKeyId)
            => _dbContext.KmsDeks.AsNoTracking().FirstOrDefaultAsync(dek => dek.KmsKeyId == kmsKeyId);
    }
}
