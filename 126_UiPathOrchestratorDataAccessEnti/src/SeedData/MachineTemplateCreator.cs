using System;
using System.Linq;
using UiPath.Orchestrator.Core.Model.Machine;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData
{
    public class MachineTemplateCreator
    {
        public const string DefaultTemplateName = "Default Machine Template";

        private readonly UiPathDbContext _context;
        private readonly int _tenantId;

        public MachineTemplateCreator(UiPathDbContext context, int tenantId)
        {
            _context = context;
            _tenantId = tenantId;
        }

        /// <summary>
        /// Adds a machine template with a new key when the tenant has none, so that a host can
        /// connect with that key without a machine made for it.
        /// </summary>
        public void Create()
        {
            if (_context.Machines.Any(m => m.TenantId == _tenantId && m.Type == MachineType.Template && !m.IsDeleted))
                return;

            _context.Machines.Add(new UiMachine
            {
                TenantId = _tenantId,
                Name = DefaultTemplateName,
                LicenseKey = Guid.NewGuid().ToString(),
                Type = MachineType.Template,
            });
            _context.SaveChanges();
        }
    }
}
