using System;
using System.Threading.Tasks;
using Moq;
using UiPath.Studio.Activities.Api.AiRobot;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Contracts.AiRobot;
using UiPath.Studio.WebViewPanels.Services;
using Xunit;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace Enterprise.Tests.P044
{
    /// <summary>
    /// The autopilot experience the user chooses (kept in the settings) and the project process's side of the
    /// panel's cards: a package adds a card, the shell gives it an id, and the shell's clicks run its action.
    /// </summary>
    public class AutopilotPanelTests
    {
        private static (AutopilotExperienceService Service, AutopilotExperienceSettings Settings, Mock<ISettingsService> Store) Experience(
            AutopilotExperience experience, bool bannerDismissed = false)
        {
            var settings = new AutopilotExperienceSettings { Experience = experience, PanelBannerDismissed = bannerDismissed };
            var store = new Mock<ISettingsService>();
            store.Setup(s => s.GetSettingObject<AutopilotExperienceSettings>()).Returns(settings);
            return (new AutopilotExperienceService(store.Object), settings, store);
        }

        [Fact]
        public void Choosing_another_experience_saves_it_and_tells_the_listeners()
        {
            var (service, settings, store) = Experience(AutopilotExperience.Panel);
            var raised = 0;
            service.ExperienceChanged += (s, e) =>
            {
                Assert.Equal(AutopilotExperience.Chat, service.Experience);
                store.Verify(x => x.SetSettingObject(settings), Times.Once());
                raised++;
            };

            service.SetExperience(AutopilotExperience.Chat);

            Assert.Equal(1, raised);
            Assert.Equal(AutopilotExperience.Chat, settings.Experience);
        }

        [Fact]
        public void The_same_experience_again_changes_nothing_but_quick_switch_brings_a_dismissed_banner_back()
        {
            var (service, _, store) = Experience(AutopilotExperience.QuickSwitch);
            var raised = 0;
            service.ExperienceChanged += (s, e) => raised++;

            service.SetExperience(AutopilotExperience.QuickSwitch);
            store.Verify(x => x.SetSettingObject(It.IsAny<AutopilotExperienceSettings>()), Times.Never());

            service.DismissPanelBanner();
            service.DismissPanelBanner();
            Assert.True(service.IsPanelBannerDismissed);
            store.Verify(x => x.SetSettingObject(It.IsAny<AutopilotExperienceSettings>()), Times.Once());

            service.SetExperience(AutopilotExperience.QuickSwitch);

            Assert.False(service.IsPanelBannerDismissed);
            store.Verify(x => x.SetSettingObject(It.IsAny<AutopilotExperienceSettings>()), Times.Exactly(2));
            Assert.Equal(0, raised);
        }

        private static (AutopilotPanelApiProjectEndpoint Endpoint, Mock<IAutopilotPanelApiShellEndpoint> Shell) Endpoint(params string[] ids)
        {
            var shell = new Mock<IAutopilotPanelApiShellEndpoint>();
            var next = 0;
            shell.Setup(s => s.RegisterCard(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()))
                .ReturnsAsync(() => ids[next++]);
            shell.Setup(s => s.RemoveCard(It.IsAny<string>())).ReturnsAsync(new Void());
            var endpoint = new AutopilotPanelApiProjectEndpoint();
            endpoint.Connect(shell.Object);
            return (endpoint, shell);
        }

        [Fact]
        public async Task A_card_added_by_a_package_runs_its_action_when_the_shell_clicks_it_and_is_removed_once()
        {
            var (endpoint, shell) = Endpoint("card-1");
            var clicks = 0;
            IAutopilotPanel panel = endpoint;

            var id = await panel.AddCard(new AutopilotPanelCard
            {
                Title = "Fix selectors",
                Description = "Two selectors no longer match",
                ActionDisplayName = "Fix",
                Action = () => { clicks++; return Task.CompletedTask; }
            }, true);

            Assert.Equal("card-1", id);
            shell.Verify(s => s.RegisterCard("Fix selectors", "Two selectors no longer match", "Fix", true));

            await endpoint.ExecuteCardAction(id);
            Assert.Equal(1, clicks);

            Assert.True(await endpoint.RemoveCard(id));
            Assert.False(await endpoint.RemoveCard(id));
            shell.Verify(s => s.RemoveCard(id), Times.Once());
            await Assert.ThrowsAsync<InvalidOperationException>(() => endpoint.ExecuteCardAction(id));
        }

        [Fact]
        public async Task A_card_needs_both_an_action_and_its_name_or_neither()
        {
            var (endpoint, shell) = Endpoint("card-1", "card-1");

            await Assert.ThrowsAsync<ArgumentException>(() => endpoint.AddCard(new AutopilotPanelCard { Title = "a", ActionDisplayName = "Run" }));
            await Assert.ThrowsAsync<ArgumentException>(() => endpoint.AddCard(new AutopilotPanelCard { Title = "a", Action = () => Task.CompletedTask }));
            shell.Verify(s => s.RegisterCard(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()), Times.Never());

            // A card with no action can be shown, but a click on it fails; an id the shell gives twice is refused.
            var id = await endpoint.AddCard(new AutopilotPanelCard { Title = "Note" });
            await Assert.ThrowsAsync<InvalidOperationException>(() => endpoint.ExecuteCardAction(id));
            await Assert.ThrowsAsync<InvalidOperationException>(() => endpoint.AddCard(new AutopilotPanelCard { Title = "Again" }));
        }
    }
}
