using System;
using System.Linq;
using System.Reflection;
using SapCo2.Abstraction.Attributes;
using UiPath.TestManagementHub.Heatmap.Abstractions.Constants;
using UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;
using UiPath.TestManagementHub.Heatmap.Abstractions.SAP.Models;
using Xunit;

namespace Enterprise.Tests.P393
{
    public class HeatmapAbstractionsTests
    {
        private static HeatmapSapRfcRequestDto Request() => new HeatmapSapRfcRequestDto
        {
            IPAddress = "10.0.0.1", SystemName = "S", SystemNumber = "00", Client = "100",
            Username = "u", Password = "p", ConnectorId = Guid.Empty, User = 1, Exes = 2, Time = 3, Comp = 4, Intense = 5
        };

        [Fact]
        public void SapRfcRequest_EqualsOverEveryFieldAndHashesTheConnection()
        {
            var a = Request();
            var b = Request();
            var otherWeight = Request();
            otherWeight.Intense = 9;
            var otherPassword = Request();
            otherPassword.Password = "q";

            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a.Equals(otherWeight));
            Assert.Equal(a.GetHashCode(), otherWeight.GetHashCode());
            Assert.False(a.Equals(otherPassword));
            Assert.True(a.GetHashCode() >= 0);
        }

        private static string FieldName(Type type, string property) =>
            type.GetProperty(property).GetCustomAttribute<RfcEntityPropertyAttribute>().Name;

        [Fact]
        public void RfcEntityConstants_NameTheFieldsOfTheTransportAnalysisModels()
        {
            Assert.Equal(RfcEntityConstants.TransportNumber, FieldName(typeof(SapAnalyseTransportRfcOutputDirectory), "TransportNumber"));
            Assert.Equal(RfcEntityConstants.TCode, FieldName(typeof(SapAnalyseTransportRfcOutputDirectory), "TCode"));
            Assert.Equal(RfcEntityConstants.TCodeDesc, FieldName(typeof(SapAnalyseTransportRfcOutputDirectory), "TCodeDesc"));
            Assert.Equal(RfcEntityConstants.TCodesImpacted, FieldName(typeof(SapAnalyseTransportRfcOutputParameter), "TCodesImpacted"));
            Assert.Equal(RfcEntityConstants.GetTransports, FieldName(typeof(SapAnalyseTransportRfcRequestParameters), "TransportNumbers"));
            Assert.Equal(RfcEntityConstants.SendImpactedUsers, FieldName(typeof(SapAnalyseTransportRfcRequestParameters), "SendImpactedUsers"));
            Assert.Equal(RfcEntityConstants.TransportNumber, FieldName(typeof(TransportNumbersRequestTable), "TransportNumber"));
            Assert.Empty(new GetHeatmapRfcOutputParameter().FinalHeatmap);
        }
    }
}
