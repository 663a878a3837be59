namespace UiPath.Studio.Plugin.Git.Services.UI
{
    using System.Threading.Tasks;

    using UiPath.Studio.Plugin.Git.Interfaces.Core;
    using UiPath.Studio.Plugin.Git.Interfaces.UI;

    public class MergeUiService : IMergeUiService
    {
        private readonly IConflictsUiService _conflictsUiService;

        private readonly IMergeService _mergeService;

        private readonly ISignatureUiService _signatureUiService;

        private readonly ICommitUiService _commitUiService;

        public MergeUiService(
            ISignatureUiService signatureUiService,
            IMergeService mergeService,
            IConflictsUiService conflictsUiService,
            ICommitUiService commitUiService)
        {
            _signatureUiService = signatureUiService;
            _mergeService = mergeService;
            _conflictsUiService = conflictsUiService;
            _commitUiService = commitUiService;
        }

        public async Task Merge(IGitSession session, string sourceBranchName)
        {
            LibGit2Sharp.MergeResult result;
            var signature = await _signatureUiService.GetSignatureAsync(session, System.DateTimeOffset.Now);

#if DEBUG
            await Task.Delay(100);
#endif
            result = await session.ExecuteAsync(r =>
            {
                var branch = r.Branches[sourceBranchName];

                if (branch == null)
                {
                    return null;
                }

                return _mergeService.Merge(r, branch, signature);
            });

            if (result == null)
            {
                return;
            }

            if (result.Status == LibGit2Sharp.MergeStatus.Conflicts)
            {
                await _conflictsUiService.SolveConflicts(session);

                if (await session.ExecuteAsync(r => _mergeService.IsInMerge(r)))
                {
                    await _commitUiService.CommitAsync(session, null);
                }
            }
        }
    }
}
