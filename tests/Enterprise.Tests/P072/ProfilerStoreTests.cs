using System;
using System.Globalization;
using System.Linq;
using UiPath.StudioWeb.Profiling;
using Xunit;

namespace Enterprise.Tests.P072
{
    public class ProfilerStoreTests
    {
        [Fact]
        public void Timings_add_up_per_method_in_milliseconds_and_export_as_csv()
        {
            ProfilerStore.ClearProfilingData();
            ProfilerStore.Log(typeof(ProfilerStoreTests), "Load", TimeSpan.FromMilliseconds(10), "first");
            ProfilerStore.Log(typeof(ProfilerStoreTests), "Load", TimeSpan.FromMilliseconds(30), "second");
            ProfilerStore.Log(typeof(ProfilerStoreTests), "Save", TimeSpan.FromMilliseconds(5), null);

            var rows = ProfilerStore.GetProfilingData().ToArray();
            Assert.Equal(new[] { "ProfilerStoreTests.Load", "ProfilerStoreTests.Save" }, rows.Select(r => r.Name));
            Assert.Equal((10m, 20m, 30m, 40m, 2m), (rows[0].MinTime, rows[0].AvgTime, rows[0].MaxTime, rows[0].TotalTime, rows[0].TotalCalls));

            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var csv = ProfilerStore.GetProfilingDataCsv().Split(Environment.NewLine);
            CultureInfo.CurrentCulture = culture;
            Assert.Equal("\"Name\";\"MinTime\";\"AvgTime\";\"MaxTime\";\"TotalTime\";\"TotalCalls\";", csv[0]);
            Assert.Equal("\"ProfilerStoreTests.Load\";10.00;20.00;30.00;40.00;2;", csv[1]);
        }
    }
}
