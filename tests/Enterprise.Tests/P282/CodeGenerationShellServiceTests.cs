using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P282
{
    public class CodeGenerationShellServiceTests
    {
        [Fact]
        public async Task GenerationRequestsGoToTheProjectProcessWithTheirToken()
        {
            var endpoint = new ProjectEndpoint();
            var service = new CodeGenerationShellService(new Controller(endpoint));
            var options = new CodeGenerationOptions { PromptText = "sum two numbers", FilePath = "Main.cs", Line = 3 };
            using var cts = new CancellationTokenSource();

            await service.GenerateCode(options, cts.Token);

            Assert.Same(options, endpoint.Options);
            Assert.Equal(cts.Token, endpoint.Token);
        }

        [Fact]
        public async Task AFailureInTheProjectProcessReachesTheCaller()
        {
            var service = new CodeGenerationShellService(new Controller(new ProjectEndpoint { Fail = true }));

            await Assert.ThrowsAsync<InvalidOperationException>(() => service.GenerateCode(new CodeGenerationOptions()));
        }

        private sealed class ProjectEndpoint : ICodeGenerationProjectEndpoint
        {
            public bool Fail { get; init; }
            public CodeGenerationOptions Options { get; private set; }
            public CancellationToken Token { get; private set; }

            public async Task GenerateCode(CodeGenerationOptions options, CancellationToken cancellationToken = default)
            {
                await Task.Yield();
                if (Fail)
                    throw new InvalidOperationException("no model");
                Options = options;
                Token = cancellationToken;
            }
        }

        private sealed class Controller(ICodeGenerationProjectEndpoint endpoint) : IProjectProcessController
        {
            public TService GetService<TService>() => (TService)endpoint;
            public void Dispose() { }
            public void RegisterServiceProxy<TService>(UiPath.Studio.Ipc.Shared.Interfaces.IIpcProxy<TService> proxy, Type serviceImplType = null) where TService : class { }
        }
    }
}
