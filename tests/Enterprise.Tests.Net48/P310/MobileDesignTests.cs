extern alias P310;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using P310::UiPath.MobileAutomation.Activities.Design.Extensions;
using P310::UiPath.MobileAutomation.Activities.Design.Models;
using P310::UiPath.MobileAutomation.Activities.Design.Services;
using P310::UiPath.MobileAutomation.Activities.Design.ViewModels.Element;
using UiPath.MobileAutomation.Contracts;
using P310::UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.MobileAutomation.Enums;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Descriptor;
using UiPath.Shared.Recorder;
using P310::UiPath.Shared.Recorder.Contracts;
using P310::UiPath.Shared.Recorder.Design;
using P310::UiPath.Shared.Recorder.Design.Services.Contracts;
using P310::UiPath.Shared.Recorder.Design.ViewModels;
using P310::UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using P310::UiPath.Shared.Recorder.Enums;
using P310::UiPath.Shared.Recorder.Main;
using P310::UiPath.Shared.Recorder.Main.Contracts;
using Xunit;

namespace Enterprise.Tests.P310
{
    /// <summary>
    /// The mobile designer's views and workflow arguments need WPF and System.Activities, which don't run
    /// here (the placeholder text service's methods take workflow arguments, so Mono can't load it); the
    /// variables cache, the recorder's key handling, colours and data consumer, the target editor's deletion
    /// rule and the interaction client's disposal are plain logic.
    /// </summary>
    public class MobileDesignTests
    {
        private sealed class VariablesProvider : BaseVariablesProvider
        {
            protected override IDictionary<string, VariableInfo> Cache { get; } = new Dictionary<string, VariableInfo>();

            public override void SaveChanges(bool forceRefresh = true)
            {
            }

            public override bool IsValidVariableName(string name) => !string.IsNullOrEmpty(name) && char.IsLetter(name[0]);
        }

        private sealed class Selection : ISelectionInteraction, ISelectionActions
        {
            public readonly List<string> Calls = new List<string>();
            public bool IsInteractive { get; set; } = true;
            public SelectionMode SelectionMode { get; set; }
            public void SetSelected(IDescriptorElement element) => Calls.Add("select");
            public void Stop() => Calls.Add("stop");
            public void Cancel() => Calls.Add("cancel");
            public void Hide(TimeSpan duration) => Calls.Add("hide " + duration.TotalSeconds);
        }

        private sealed class SelectionContext : ISelectionContext, ISelectionElement
        {
            public IReadOnlyList<ISelectionElement> Elements { get; set; } = new ISelectionElement[0];
            public ElementType Type { get; set; }
            public IDescriptorElement Element { get; set; }
        }

        [Fact]
        public void The_variables_cache_keeps_rules_for_names_renames_and_defaults()
        {
            var variables = new VariablesProvider();
            variables.AddOrUpdate(new[]
            {
                new VariableInfo("1bad", typeof(string), VariableType.Variable, "x"),
                new VariableInfo("fresh", typeof(string), VariableType.Variable, null, isNew: true),
                new VariableInfo("old", typeof(string), VariableType.Variable, "o"),
                new VariableInfo("arg", typeof(bool), VariableType.Argument, true),
            });
            Assert.Equal(new[] { "fresh", "old" }, variables.Variables.Select(v => v.Name).ToArray());
            Assert.Equal(new[] { "arg" }, variables.Arguments.Select(v => v.Name).ToArray());

            Assert.False(variables.TryGetDefaultVariableValueAsObject("fresh", out _));
            variables.UpdateVariableName("fresh", "renamed");
            Assert.True(variables.TryGetVariable("renamed", out _));
            Assert.False(variables.TryGetVariable("fresh", out _));
            Assert.Throws<InvalidOperationException>(() => variables.UpdateVariableName("old", "other"));

            // Only string and int variables take a default other than null.
            variables.UpdateVariableDefaultValue("arg", false);
            variables.TryGetDefaultVariableValueAsObject("arg", out var argValue);
            Assert.Equal(true, argValue);
            variables.AddOrUpdate(new[] { new VariableInfo("old", typeof(string), VariableType.Variable, "new") });
            variables.TryGetDefaultVariableValueAsObject("old", out var oldValue);
            Assert.Equal("new", oldValue);
        }

        [Fact]
        public void The_helper_panel_turns_keys_into_selection_actions_only_while_interactive()
        {
            var selection = new Selection();
            var viewModel = new DefaultHelperControlViewModel(selection, selection);

            viewModel.KeyPress(new KeyboardInputEventArgs(Key.Escape, ModifierKeys.None));
            viewModel.KeyPress(new KeyboardInputEventArgs(Key.Enter, ModifierKeys.None));
            viewModel.KeyPress(new KeyboardInputEventArgs(Key.F2, ModifierKeys.None));
            viewModel.KeyPress(new KeyboardInputEventArgs(Key.Escape, ModifierKeys.None) { Handled = true });
            selection.IsInteractive = false;
            viewModel.KeyPress(new KeyboardInputEventArgs(Key.Enter, ModifierKeys.None));

            Assert.Equal(new[] { "cancel", "stop", "hide 3" }, selection.Calls.ToArray());
        }

        [Fact]
        public void Element_colours_follow_the_role_unless_a_state_flag_overrides_it()
        {
            Assert.Equal(SelectionElementColors.Target, SelectionElementColors.FromTypeAndState(ElementType.Container, ElementState.Hover | ElementState.Faded));
            Assert.Equal(SelectionElementColors.Anchor, SelectionElementColors.FromTypeAndState(ElementType.Anchor, ElementState.Selected));
            Assert.Equal(SelectionElementColors.ReadOnly, SelectionElementColors.FromTypeAndState(ElementType.Target, ElementState.ReadOnly | ElementState.Duplicate));
            Assert.Equal(SelectionElementColors.Duplicate, SelectionElementColors.FromTypeAndState(ElementType.Target, ElementState.Duplicate | ElementState.Invalid));
            Assert.Equal(SelectionElementColors.Default, SelectionElementColors.FromTypeAndState(ElementType.Target, ElementState.Hover | ElementState.Selected));
            Assert.Equal(0x030201u, Color.FromArgb(9, 1, 2, 3).ToUint());
        }

        [Fact]
        public void A_target_editor_is_deleted_on_apply_once_it_left_the_selection_or_lost_its_selectors()
        {
            var target = new Target { FullSelector = "<node id='a'/>" };
            var descriptor = new TargetDescriptorElement(target);
            var viewModel = new TargetViewModel(null, null, null) { TargetDescriptor = descriptor };
            var deleted = 0;
            viewModel.Deleted += (s, e) => deleted++;

            var context = new SelectionContext();
            context.Elements = new ISelectionElement[] { new SelectionContext { Type = ElementType.Target, Element = descriptor } };
            viewModel.SelectionUpdated(context, null);
            viewModel.ApplyChanges();
            Assert.Equal(0, deleted);

            target.FullSelector = null;
            viewModel.ApplyChanges();
            Assert.Equal(1, deleted);

            target.FullSelector = "<node id='a'/>";
            viewModel.SelectionUpdated(new SelectionContext(), null);
            viewModel.ApplyChanges();
            Assert.Equal(2, deleted);
            Assert.True(viewModel.IsTarget);
        }

        [Fact]
        public void The_data_consumer_hands_data_on_until_disposed_and_commands_honour_their_predicate()
        {
            var received = new List<int>();
            var consumer = new DefaultDataConsumer<int> { ConsumerTask = (data, token) => { received.Add(data); return Task.CompletedTask; } };
            consumer.Process(7);
            consumer.Dispose();
            Assert.Throws<ObjectDisposedException>(() => consumer.Process(8));
            Assert.Equal(new[] { 7 }, received.ToArray());

            var runs = 0;
            var enabled = false;
            var command = new Command(() => runs++, () => enabled);
            command.Execute(null);
            enabled = true;
            command.Execute(null);
            Assert.Equal(1, runs);
            Assert.False(new Command(p => runs++, p => p != null).CanExecute(null));
        }

        [Fact]
        public void The_interaction_client_forwards_calls_and_disposes_the_service_it_wraps()
        {
            var service = new InteractionService();
            var client = new DisposableInteractionServiceClient(service);

            Assert.Equal(42, client.GetWindowHandle(CancellationToken.None).Result);
            client.Dispose();
            Assert.Equal(1, service.Disposed);
        }

        private sealed class InteractionService : IInteractionService, IDisposable
        {
            public int Disposed;
            public void Dispose() => Disposed++;
            public Task<int> GetWindowHandle(CancellationToken token) => Task.FromResult(42);

            public Task<MobileReferenceDescriptorElement> GetElementDescriptorAtPosition(System.Windows.Point[] points, MobileSelectionContext context, CancellationToken token) => throw new NotSupportedException();
            public Task<UiPath.MobileAutomation.Contracts.Find.ISearchResult> FindTarget(UiPath.MobileAutomation.Contracts.Find.ITargetFindRequest request, CancellationToken token) => throw new NotSupportedException();
            public Task<IValidationResult> Validate(IValidationContext context, UiPath.MobileAutomation.Contracts.Find.ITargetFindRequest request, CancellationToken token) => throw new NotSupportedException();
            public Task<bool> GetIsGeneratingInnerElementSelectors(CancellationToken token) => throw new NotSupportedException();
            public Task<UiPath.MobileAutomation.Models.RecordedActions.RecordedActionModel[]> GetRecordedActions(CancellationToken token) => throw new NotSupportedException();
            public Task<string> GetScreenshotFromRectangle(System.Windows.Rect rectangle, CancellationToken token) => throw new NotSupportedException();
            public Task<TargetDescriptorElement> GetTargetFromElementDescriptor(MobileReferenceDescriptorElement element, UiPath.MobileAutomation.Models.Actions.TargetBuilderRequest request, CancellationToken token) => throw new NotSupportedException();
            public Task<System.Windows.Point?> ProjectDeviceIndependentOnDesktopScreen(System.Windows.Point point, CancellationToken token) => throw new NotSupportedException();
            public Task<System.Windows.Point?> ProjectDeviceIndependentToScreenshot(System.Windows.Point point, CancellationToken token) => throw new NotSupportedException();
            public Task<MobileReferenceDescriptorElement> GetWindowDescriptorAtPosition(int x, int y, MobileSelectionContext context, CancellationToken token) => throw new NotSupportedException();
            public Task SetIsGeneratingInnerElementSelectors(bool generate, CancellationToken token) => throw new NotSupportedException();
            public Task ToggleWebViewNativeSelectors(CancellationToken token) => throw new NotSupportedException();
            public Task StartIndicate(CancellationToken token) => throw new NotSupportedException();
            public Task StopIndicate(CancellationToken token) => throw new NotSupportedException();
            public Task<bool> ValidateTarget(ITarget target, CancellationToken token) => throw new NotSupportedException();
            public Task<IEnumerable<UiPath.Shared.Anchor2.ElementMatches.IElementMatch>> GetMatchesByMultiSearchStep(IBaseTarget target, TargetSearchSteps step, int timeout, CancellationToken token) => throw new NotSupportedException();
            public Task<System.Windows.Point?> ProjectDesktopScreenOnDeviceIndependent(System.Windows.Point point, CancellationToken token) => throw new NotSupportedException();
            public Task<System.Windows.Point?> ProjectDesktopScreenOnDevice(System.Windows.Point point, CancellationToken token) => throw new NotSupportedException();
            public Task<float> GetAppZoomFactor(CancellationToken token) => throw new NotSupportedException();
            public Task CancelOperations() => throw new NotSupportedException();
            public Task EnsureCanIndicateTarget() => throw new NotSupportedException();
        }
    }
}
