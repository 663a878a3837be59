using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Agent;
using UiPath.Agent.Properties;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Service.Api;
using Xunit;

namespace Enterprise.Tests.P442
{
    [Collection("Agent")]
    public class AgentServiceConnectionTests
    {
        /// <summary>
        /// The user's robot services as the agent reaches them: a status request answers through
        /// the caller's callback.
        /// </summary>
        private sealed class AgentService : IAgentOperations
        {
            public List<object> Calls { get; } = new List<object>();

            public async Task RefreshStatus(RefreshStatusParameters parameters)
            {
                Calls.Add(parameters);
                var agent = parameters.GetCallback<IAgentEvents>();
                await agent.OnRobotStatusChanged(new RobotStatusChangedEventArgs(RobotStatus.Licensed));
                await agent.OnProcessListUpdated(new ProcessListUpdatedArgs(new[]
                {
                    new LocalProcessInformation(new ProcessData("Invoices", "1.0.2", "invoices-key"), ProcessInstallationState.UpToDate),
                }));
            }

            public Task<JobData> StartAgentJob(StartJobParameters parameters)
            {
                Calls.Add(parameters);
                return Task.FromResult(new JobData(new ProcessData("Invoices", "1.0.2", parameters.ProcessKey), "Invoices", Guid.NewGuid()));
            }

            public Task<bool> InstallProcess(InstallProcessParameters parameters, CancellationToken ct = default) => Task.FromResult(true);
            public Task<bool> StopJob(StopJobParameters parameters) => Task.FromResult(true);
            public Task PauseJob(PauseJobParameters parameters) => Task.CompletedTask;
            public Task ResumeJob(ResumeJobParameters parameters) => Task.CompletedTask;
            public Task<ProjectDetails> GetProjectDetails(GetProjectDetailsParameters parameters, CancellationToken ct = default) => Task.FromResult(new ProjectDetails());
        }

        [Fact]
        public async Task TheAgentGetsTheRobotStatusAndProcessesOverTheUsersPipe()
        {
            var service = new AgentService();
            var provider = new ServiceCollection().AddIpc().AddSingleton<IAgentOperations>(service).BuildServiceProvider();
            using (var host = new ServiceHostBuilder(provider).UseNamedPipes(Communication.UserServicesPipe()).AddEndpoint<IAgentOperations, IAgentEvents>().Build())
            {
                var running = host.RunAsync();
                var proxy = new RobotProxy();
                var status = new RobotStatusInfo(proxy);
                var processes = new List<ProcessListUpdatedArgs>();
                proxy.ProcessListUpdated += processes.Add;

                await proxy.RefreshStatus(new RefreshStatusParameters { ForceProcessListUpdate = true });
                var job = await proxy.StartAgentJob(new StartJobParameters("invoices-key"));

                Assert.True(Assert.IsType<RefreshStatusParameters>(service.Calls[0]).ForceProcessListUpdate);
                Assert.Equal(Resources.ServiceStateViewModel_StateName_Licensed, status.StateName);
                Assert.Equal("Invoices", Assert.Single(Assert.Single(processes).Processes).Process.Name);
                Assert.Equal(("invoices-key", "Invoices"), (job.Process.Key, job.DisplayName));
            }
        }
    }
}
