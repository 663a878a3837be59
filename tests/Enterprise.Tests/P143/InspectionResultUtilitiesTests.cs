using System;
using System.Threading;
using UiPath.Studio.Plugin.AutomationGateway.Contracts.Utilities;
using Xunit;

namespace Enterprise.Tests.P143
{
    public class InspectionResultUtilitiesTests
    {
        [Fact]
        public void FunctionResultIsWrappedWithItsDuration()
        {
            Func<string> inspect = () => { Thread.Sleep(30); return "menu"; };

            var result = inspect.ToInspectionResult();

            Assert.Equal("menu", result.Result);
            Assert.InRange(result.Duration, 20, 10_000);
        }

        [Fact]
        public void FailingInspectionThrowsInsteadOfGivingAResult()
        {
            Func<int> inspect = () => throw new InvalidOperationException("no designer");

            Assert.Throws<InvalidOperationException>(() => inspect.ToInspectionResult());
        }
    }
}
