/*
 * Builds a Moq stub of IPathConstants whose ProjectTemplatesFolder returns the given folder, while
 * other members return Moq defaults.
 */
using Moq;
using UiPath.Studio.Contracts.Configuration;

namespace UiPath.Studio.Tests.Common;
public static class PathConstantUtils
{
	public static IPathConstants Generate(string projectTemplateFolder)
	{
		Mock<IPathConstants> pathConstantsMock = new Mock<IPathConstants>();
		pathConstantsMock.Setup(p => p.ProjectTemplatesFolder).Returns(projectTemplateFolder);

		return pathConstantsMock.Object;
	}
}
