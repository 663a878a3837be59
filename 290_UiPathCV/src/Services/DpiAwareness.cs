/*
 * DPI awareness levels for IUiDpiService.ChangeDpiAwareness; Invalid (-1) lies outside the three
 * awareness levels.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using UiPath.CV.Client;
using UiPath.CV.Models;

namespace UiPath.CV.Services
{
    public enum DpiAwareness
    {
        Invalid = -1,
        Unaware = 0,
        SystemAware = 1,
        PerMonitorAware = 2
    }
}
