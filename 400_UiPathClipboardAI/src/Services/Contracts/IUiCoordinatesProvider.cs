/*
 * Screen and window geometry for one window: screen info, getting and setting the window area,
 * placement inside screen bounds from transparent margins and an expand direction, and a
 * disposable per-monitor awareness scope.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Controls;
using UiPath.Shared.Recorder.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUiCoordinatesProvider
    {
        Rectangle? GetWpfScreenArea();

        IScreenInfo GetScreenInfo();

        IEnumerable<IScreenInfo> GetScreenInfos();

        Rectangle GetWindowArea();

        /// <summary>
        /// Unlike the parameterless overload, this one returns a nullable Rectangle.
        /// </summary>
        Rectangle? GetWindowArea(double heightOffset);

        Rectangle GetWindowPositionInScreenBounds(int transparentLeftMargin, int transparentRightMargin, ExpandDirection expandDirection);

        void SetWindowArea(Rectangle area);

        IDisposable UsePerMonitorAwareness();
    }
}
