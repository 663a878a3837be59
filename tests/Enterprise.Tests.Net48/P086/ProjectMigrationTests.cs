using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.ProjectMigration.Behaviors;
using UiPath.Studio.ProjectMigration.Services;
using Xunit;

namespace Enterprise.Tests.P086
{
    public class ProjectMigrationTests
    {
        [Fact]
        public async Task CleanupIsConfirmedByTheShell()
        {
            var shell = new Shell { Answer = true };
            var endpoint = new ProjectMigrationServiceProjectEndpoint();
            endpoint.Connect(shell);
            var errors = new[] { "BC30002: Type 'Foo' is not defined." };
            var imports = new[] { "System.Data" };

            Assert.True(await endpoint.CleanupWorkflowsWithConfirmation(errors, imports));
            Assert.Same(errors, shell.Errors);
            Assert.Same(imports, shell.Imports);
        }

        [Fact]
        public async Task OpenedDesignerIsWatchedOnlyWhileCleanupMayBeNeeded()
        {
            var endpoint = new ProjectMigrationServiceProjectEndpoint();
            var owner = new Owner();
            new WorkflowOpenBehavior(null, endpoint).Execute(owner, null);
            Assert.Equal(0, owner.Events.Handlers);

            await endpoint.SetMayRequireCleanup(true);
            var behavior = new WorkflowOpenBehavior(null, endpoint);
            behavior.Execute(owner, null);
            behavior.Execute(owner, null);
            Assert.Equal(1, owner.Events.Handlers);

            behavior.Dispose();
            Assert.Equal(0, owner.Events.Handlers);
        }

        private sealed class Shell : IProjectMigrationServiceShellEndpoint
        {
            public bool Answer { get; set; }
            public IReadOnlyCollection<string> Errors { get; private set; }
            public IReadOnlyCollection<string> Imports { get; private set; }

            public Task<bool> CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors, IReadOnlyCollection<string> imports)
            {
                Errors = errors;
                Imports = imports;
                return Task.FromResult(Answer);
            }
        }

        private sealed class Events : IDesignerEventsSubscriber
        {
            private EventHandler _handler;
            public int Handlers => _handler?.GetInvocationList().Length ?? 0;

            public event EventHandler ValidationCompleted
            {
                add => _handler += value;
                remove => _handler -= value;
            }
        }

        private sealed class Owner : IDesignerOwner
        {
            public Events Events { get; } = new Events();
            public string UniqueId => "designer";
            public string FilePath => "Main.xaml";
            public T GetService<T>() where T : class => Events as T;
        }
    }
}
