using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.Project.Contracts.Ipc;
using Xunit;

namespace Enterprise.Tests.P094
{
    public class ProjectProcessOpenArgsTests
    {
        [Fact]
        public void EntitiesToRepairReachTheProjectProcessWithTheirType()
        {
            IReadOnlyCollection<IEntitiesProjectInstallParams> repairs = new List<IEntitiesProjectInstallParams>
            {
                new EntitiesProjectInstallParams
                {
                    ServiceDocument = "orders",
                    UniqueReference = "Orders.v1",
                    CompilerParams = new EntitiesCompilerParams { Namespace = "Orders" }
                }
            };
            var sent = new ProjectProcessOpenStageOneArgs
            {
                ProjectDirectory = "/projects/Invoices",
                TargetFramework = TargetFramework.Windows,
                ExpressionLanguage = ExpressionLanguage.CSharp,
                EntitiesRepairArgs = JsonValueFactory.Create(repairs)
            };

            var received = JsonConvert.DeserializeObject<ProjectProcessOpenStageOneArgs>(JsonConvert.SerializeObject(sent));

            var repair = received.EntitiesRepairArgs.Unwrap().Single();
            Assert.IsType<EntitiesProjectInstallParams>(repair);
            Assert.Equal("Orders.v1", repair.UniqueReference);
            Assert.Equal("Orders", repair.CompilerParams.Namespace);
            Assert.Equal(TargetFramework.Windows, received.TargetFramework);
        }
    }
}
