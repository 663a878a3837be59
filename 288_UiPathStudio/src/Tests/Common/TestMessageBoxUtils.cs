/*
 * Builds Moq mocks for the message box service and its fluent builder, so code under test can show
 * dialogs without any UI. GetBuilder on the service returns the builder mock, and each set-up
 * With... method returns that same builder. Show returns the chosen result, so a chain made only
 * of these calls ends in that value.
 */
using System;
using Moq;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop.UserControls.CustomMessageBox;
using System.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shared.MVVM.Services;

namespace UiPath.Studio.Tests.Common
{
    public static class TestMessageBoxUtils
    {
        /// <summary>
        /// showResult defaults to true; passing false or null makes Show return that value instead.
        /// </summary>
        public static (Mock<IMessageBoxService> messageBoxServiceMock, Mock<IMessageBoxBuilder> messageBoxBuilderMock) CreateMocks(bool? showResult = true)
        {
            var messageBoxBuilderMock = new Mock<IMessageBoxBuilder>();
            var messageBoxMock = new Mock<IMessageBoxService>();

            messageBoxBuilderMock.Setup(b => b.Show()).Returns(showResult);

            // Builder methods left without a setup return null under Moq's default loose behavior,
            // which would break a fluent chain that goes through them.
            messageBoxBuilderMock
                .Setup(b => b.WithButtonSet(
                    It.IsAny<MessageBoxButton>(),
                    It.IsAny<MessageBoxButtonCaptions>(),
                    It.IsAny<MessageBoxButtonImages>()))
                .Returns(messageBoxBuilderMock.Object);

            messageBoxBuilderMock.Setup(b => b.WithCopyToClipboardCommand()).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithDetails(It.IsAny<string>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithException(It.IsAny<Exception>(), It.IsAny<string>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithImage(It.IsAny<MessageBoxImage>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithOpenLogsCommand()).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithHeader(It.IsAny<string>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithSubHeader(It.IsAny<string>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithUriHandler(It.IsAny<MessageBoxUriHandler>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithUrisAsLinks()).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithDefaultResult(It.IsAny<MessageBoxResult>())).Returns(messageBoxBuilderMock.Object);
            messageBoxBuilderMock.Setup(b => b.WithOwner(It.IsAny<Window>())).Returns(messageBoxBuilderMock.Object);

            messageBoxBuilderMock
                .Setup(b => b.WithCheckbox(It.IsAny<string>(), It.IsAny<Action<bool?>>(), It.IsAny<MessageBoxButtonsEnum?>(), It.IsAny<bool>()))
                .Returns(messageBoxBuilderMock.Object);

            messageBoxBuilderMock.Setup(b => b.WithReportCommand()).Returns(messageBoxBuilderMock.Object);

            // Any two string arguments match, so every GetBuilder call yields the same builder
            // mock.
            messageBoxMock
                .Setup(m => m.GetBuilder(It.IsAny<string>(), It.IsAny<string>()))
                .Returns(messageBoxBuilderMock.Object);

            // The builder mock is returned as well so that tests can verify which With... calls
            // were made or override setups.
            return (messageBoxMock, messageBoxBuilderMock);
        }
    }
}
