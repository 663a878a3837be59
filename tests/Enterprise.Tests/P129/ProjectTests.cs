using System.IO;
using UiPath.Constants;
using Xunit;

namespace Enterprise.Tests.P129
{
    public class ProjectTests
    {
        [Fact]
        public void Location_IsAnExistingFolderEndingInASeparator()
        {
            Assert.EndsWith(Path.DirectorySeparatorChar.ToString(), Project.Location);
            Assert.True(Directory.Exists(Project.Location));
        }
    }
}
