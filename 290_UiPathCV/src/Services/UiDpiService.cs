/*
 * Converts rectangles between per-monitor-aware physical and system-aware logical coordinates.
 * TransformRectangle picks the screen that overlaps the region most under the source awareness and
 * finds the screen with the same device name under the target awareness. It rescales the region
 * relative to the first screen's origin and re-anchors it at the second screen's origin. When
 * either screen cannot be found, the region comes back unchanged.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using UiPath.CV.Extensions;

namespace UiPath.CV.Services
{
    public class UiDpiService : IUiDpiService
    {
        public IDpiAwarenessScope ChangeDpiAwareness( DpiAwareness awareness )
        {
            return new DpiAwarenessScope( awareness );
        }

        public Rectangle PerMonitorToSystem( Rectangle region, double monitorDpi )
        {
            return TransformRectangle( region, monitorDpi, DpiAwareness.PerMonitorAware, DpiAwareness.SystemAware );
        }

        public Rectangle SystemToPerMonitor( Rectangle region, double monitorDpi )
        {
            return TransformRectangle( region, monitorDpi, DpiAwareness.SystemAware, DpiAwareness.PerMonitorAware );
        }

        private static Rectangle TransformRectangle( Rectangle region, double monitorDpi, DpiAwareness source,
            DpiAwareness target )
        {
            var sourceScreen = GetOwnerScreen( region, source );
            if( sourceScreen == null )
            {
                return region;
            }

            var targetScreens = GetScreens( target );
            // targetScreens is null when the per-monitor scope could not be set up or the
            // awareness has no case.
            var targetScreen = targetScreens?.FirstOrDefault( s => s.DeviceName == sourceScreen.DeviceName );
            if( targetScreen == null )
            {
                return region;
            }

            var screenBounds = sourceScreen.Bounds;
            // The region is made relative to its screen before scaling, so only its offset and
            // size are scaled. A screen at (1920, 0) and a region at (2020, 100) give (100, 100),
            // which is scaled with monitorDpi and then shifted by the target screen's origin.
            var positionInScreen = new Point( region.Location.X - screenBounds.X, region.Location.Y - screenBounds.Y );
            var targetRegion = new Rectangle( positionInScreen, region.Size );
            var transformedRectangle = targetRegion;
            if( source == DpiAwareness.PerMonitorAware )
            {
                transformedRectangle = targetRegion.PhysicalToLogical( monitorDpi );
            }
            else if( source == DpiAwareness.SystemAware )
            {
                transformedRectangle = targetRegion.LogicalToPhysical( monitorDpi );
            }

            transformedRectangle.Offset( targetScreen.Bounds.X, targetScreen.Bounds.Y );
            return transformedRectangle;
        }

        private static Screen GetOwnerScreen( Rectangle region, DpiAwareness awareness )
        {
            var screens = GetScreens( awareness );
            return GetOwnerScreen( region, screens );
        }

        private static Screen GetOwnerScreen( Rectangle region, System.Collections.Generic.IEnumerable<Screen> allScreens )
        {
            if( allScreens == null )
            {
                return null;
            }

            // Only screens that intersect the region count, so a region touching none yields null.
            // Among the rest, the largest overlap wins, and the stable sort keeps ties in
            // enumeration order.
            return allScreens
                .Where( s => s.Bounds.IntersectsWith( region ) ).ToArray()
                .Select( s => new {Screen = s, IntersectionArea = s.Bounds.IntersectionArea( region )} )
                .OrderByDescending( s => s.IntersectionArea )
                .Select( s => s.Screen )
                .FirstOrDefault();
        }

        private static Screen[] GetScreens( DpiAwareness awareness )
        {
            if( awareness == DpiAwareness.PerMonitorAware )
            {
                // The array is read inside a temporary per-monitor scope. It stays in hand after
                // Dispose restores the awareness and clears the cache.
                using( var perMonitorAwareScope = new DpiAwarenessScope( DpiAwareness.PerMonitorAware ) )
                {
                    return perMonitorAwareScope.IsValid ? perMonitorAwareScope.GetScreens() : null;
                }
            }

            // Any awareness other than the two handled here yields null.
            return awareness == DpiAwareness.SystemAware ? Screen.AllScreens : null;
        }
    }
}
