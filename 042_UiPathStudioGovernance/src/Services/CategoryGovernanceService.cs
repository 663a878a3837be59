using System;
using UiPath.Studio.Governance.Models;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// The governance of one category for a profile: the policy's config of the category, read on first use and
    /// again each time the policy in force changes (then <see cref="GovernanceStateChanged"/> is raised).
    /// </summary>
    public abstract class CategoryGovernanceService<TConfig> : ICategoryGovernanceService
        where TConfig : GovernanceCategoryConfig
    {
        protected readonly string _profileKey;
        protected readonly IGovernanceService _governanceService;
        protected readonly IRoboticsOpsGovernanceService _roboticsOpsGovernanceService;
        private readonly object _sync = new object();
        private TConfig _config;
        private bool _isLoaded;

        protected CategoryGovernanceService(string profileKey, IGovernanceService governanceService, IRoboticsOpsGovernanceService roboticsOpsGovernanceService)
        {
            _profileKey = profileKey;
            _governanceService = governanceService;
            _roboticsOpsGovernanceService = roboticsOpsGovernanceService;
            governanceService.StateChanged += OnGovernanceStateChanged;
        }

        public event EventHandler GovernanceStateChanged;

        /// <summary>The category's config in the policy in force; null when the policy has none.</summary>
        protected TConfig Config
        {
            get
            {
                lock (_sync)
                {
                    if (!_isLoaded)
                    {
                        Load();
                    }

                    return _config;
                }
            }
        }

        /// <summary>Whether the policy in force was newly loaded (not the same one again, nor a cached one).</summary>
        protected bool IsNewCategoryConfig => _governanceService.State == GovernanceState.NewLoaded;

        /// <summary>Called after each read that gave a config.</summary>
        protected virtual void Log(TConfig config)
        {
        }

        private void Load()
        {
            _isLoaded = true;
            _config = _governanceService.GetCategoryConfig<TConfig>(_profileKey);
            if (_config != null)
            {
                Log(_config);
            }
        }

        private void OnGovernanceStateChanged(object sender, EventArgs e)
        {
            lock (_sync)
            {
                Load();
            }

            GovernanceStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
