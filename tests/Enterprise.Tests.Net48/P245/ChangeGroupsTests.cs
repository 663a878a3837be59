using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.Core;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;
using Xunit;

namespace Enterprise.Tests.P245
{
    public class ChangeGroupsTests
    {
        [Fact]
        public async Task Changes_are_grouped_by_folder_below_the_root_and_root_files_stay_ungrouped()
        {
            var groups = await new FolderOrganizer().GetGroupsAsync("/repo", new[]
            {
                "/repo/Main.xaml", "/repo/Flows/b.xaml", "/repo/Flows/Deep/c.xaml", "/repo/Data/d.json", "/elsewhere/e.xaml"
            });

            Assert.Equal(new[] { "Data", "Flows" }, groups.Select(g => g.DisplayName));
            var flows = groups.Last();
            Assert.Equal(new[] { "/repo/Flows/b.xaml" }, flows.Paths);
            Assert.Equal("/repo/Flows/Deep/c.xaml", flows.Children.Single().Paths.Single());
            Assert.DoesNotContain(groups.SelectMany(g => g.Paths), p => p.EndsWith("Main.xaml") || p.StartsWith("/elsewhere"));
        }

        [Fact]
        public async Task As_a_group_service_the_root_is_the_folder_that_holds_all_the_paths()
        {
            IChangeGroupService service = new FolderOrganizer();

            var groups = await service.GetGroupsAsync(new[] { "/repo/a.xaml", "/repo/Sub/b.xaml" });

            Assert.Equal("Sub", groups.Single().DisplayName);
            Assert.Equal("/repo/Sub/b.xaml", groups.Single().Paths.Single());
        }

        [Fact]
        public void A_selected_rename_brings_its_other_side_and_the_changed_folders_above_it()
        {
            var renamed = new Change("/repo/New.xaml", Status.Renamed, "/repo/Old.xaml");
            var deletedSide = new Change("/repo/Old.xaml", Status.Deleted);
            var folder = new Change("/repo", Status.Edited);
            var other = new Change("/other/x.xaml");
            var all = new IChange[] { renamed, deletedSide, folder, other };

            var result = new RelatedChangesService().WithRelatedChanges(all, new IChange[] { renamed });

            Assert.Equal(new IChange[] { renamed, deletedSide, folder }.OrderBy(c => c.LocalItemPath), result.OrderBy(c => c.LocalItemPath));
        }
    }
}
