using System;
using System.IO;
using System.Linq;
using UiPath.Common.Helpers;
using Xunit;

namespace Enterprise.Tests.P349
{
    public class ConfigHelperTests
    {
        private const string WebConfig =
            "<configuration><appSettings><add key=\"A\" value=\"1\" /></appSettings>" +
            "<connectionStrings><add name=\"Default\" connectionString=\"Server=.\" /></connectionStrings></configuration>";

        [Fact]
        public void InsertOrUpdateKey_CreatesTheMissingElementWithItsAttributeThenUpdatesIt()
        {
            var config = ConfigHelper.FromString(WebConfig);

            config.InsertOrUpdateKey("/configuration/appSettings/add[@key='B']/@value", "2");
            Assert.Equal("2", config.GetXmlAttributeValue("/configuration/appSettings/add[@key='B']/@value"));

            config.InsertOrUpdateKey("/configuration/appSettings/add[@key='B']/@value", "3");
            Assert.Equal("3", config.GetXmlAttributeValue("/configuration/appSettings/add[@key='B']/@value"));
            Assert.Equal(2, config.Document.Root.Element("appSettings").Elements("add").Count());
        }

        [Fact]
        public void InsertOrUpdateNode_PutsXmlInsideAndTextInPlaceOfTheElement()
        {
            var config = ConfigHelper.FromString(WebConfig);

            config.InsertOrUpdateNode("/configuration/connectionStrings", "<clear />");
            Assert.Equal("<connectionStrings><clear /></connectionStrings>", config.Document.Root.Element("connectionStrings").ToString(System.Xml.Linq.SaveOptions.DisableFormatting));

            config.InsertOrUpdateNode("/configuration/connectionStrings", "plain");
            Assert.Equal("plain", config.Document.Root.Element("connectionStrings").Value);
        }

        [Theory]
        [InlineData("plain")]
        [InlineData("a & b < c")]
        public void InsertOrUpdateKey_PutsTextIntoAnExistingElementAndKeepsItsAttributes(string value)
        {
            var config = ConfigHelper.FromString(WebConfig);

            config.InsertOrUpdateKey("/configuration/connectionStrings/add[@name='Default']", value);

            Assert.Equal(value, config.Document.Root.Element("connectionStrings").Element("add").Value);
            Assert.Equal("Server=.", config.GetXmlAttributeValue("/configuration/connectionStrings/add[@name='Default']/@connectionString"));
        }

        [Fact]
        public void InsertNodeIfNotExist_AddsOnlyOnce()
        {
            var config = ConfigHelper.FromString(WebConfig);

            Assert.True(config.InsertNodeIfNotExist("/configuration/system.web/machineKey", "<machineKey validation=\"SHA1\" />"));
            Assert.False(config.InsertNodeIfNotExist("/configuration/system.web/machineKey", "<machineKey validation=\"AES\" />"));
            Assert.Equal("SHA1", config.GetXmlAttributeValue("/configuration/system.web/machineKey/@validation"));
        }

        [Fact]
        public void GetXmlAttributeValue_NullWhenMissingAndThrowsForAnElement()
        {
            var config = ConfigHelper.FromString(WebConfig);

            Assert.Equal("Server=.", config.GetXmlAttributeValue("/configuration/connectionStrings/add[@name='Default']/@connectionString"));
            Assert.Null(config.GetXmlAttributeValue("/configuration/appSettings/add[@key='Z']/@value"));
            Assert.Throws<ArgumentException>(() => config.GetXmlAttributeValue("/configuration/appSettings"));
        }

        [Fact]
        public void UpdateConfigByDictionary_UpdatesKnownKeysAndAddsNewOnes()
        {
            var config = ConfigHelper.FromString(WebConfig);

            config.UpdateConfigByDictionary("A=10;C=x=y;", "/configuration/appSettings");

            Assert.Equal("10", config.GetXmlAttributeValue("/configuration/appSettings/add[@key='A']/@value"));
            Assert.Equal("x=y", config.GetXmlAttributeValue("/configuration/appSettings/add[@key='C']/@value"));
            Assert.Throws<ArgumentException>(() => config.UpdateConfigByDictionary("A;B=1", "/configuration/appSettings"));
        }

        [Fact]
        public void ReplaceAttributeValue_OnlyWhenTheOldValueMatches()
        {
            var config = ConfigHelper.FromString(WebConfig);

            Assert.False(config.ReplaceAttributeValue("/configuration/appSettings/add[@key='A']/@value", "2", "3"));
            Assert.False(config.ReplaceAttributeValue("/configuration/appSettings/add[@key='Z']/@value", "1", "3"));
            Assert.True(config.ReplaceAttributeValue("/configuration/appSettings/add[@key='A']/@value", "1", "3"));
            Assert.Equal("3", config.GetXmlAttributeValue("/configuration/appSettings/add[@key='A']/@value"));
        }

        [Fact]
        public void SaveToFile_WritesUtf8WithoutBomThatFromFileReadsBack()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            try
            {
                ConfigHelper.FromString(WebConfig).SaveToFile(path);

                var bytes = File.ReadAllBytes(path);
                Assert.Equal((byte)'<', bytes[0]);
                Assert.Equal("1", ConfigHelper.FromFile(path).GetXmlAttributeValue("/configuration/appSettings/add[@key='A']/@value"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
