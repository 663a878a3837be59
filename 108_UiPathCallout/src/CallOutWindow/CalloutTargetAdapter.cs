/*
 * Finds where to put a callout of a given size beside a target rectangle within a screen area. It
 * is a builder: Adapter creates it, the three With/Targeting calls store the inputs, and Adapt
 * returns a CalloutPosition. All inputs must be set before Adapt. Adapt tries the right of the
 * target, then left, top and bottom. Each check accepts the rectangle, slides it along one screen
 * edge, or returns null to pass to the next side. If no side fits, it centres the callout on the
 * target. Direction names the side the anchor sits on, opposite to the placement side, so a
 * callout to the right of the target gets Left.
 */
using System;
using System.Diagnostics;
using System.Drawing;

namespace UiPath.Callout.CallOutWindow
{
    public class CalloutTargetAdapter
    {
        /// <summary>
        /// Used here only in trace output.
        /// </summary>
        private Rectangle _target;
        private int _calloutWidth;
        private int _calloutHeight;
        private Rectangle _screenRectangle;
        /// <summary>
        /// Mid-points of the target's sides, filled by Targeting: index 0 is right, 1 left, 2 top
        /// and 3 bottom.
        /// </summary>
        private Point[] _targetPoints = new Point[4];
        /// <summary>
        /// A default style, so placement always uses the default ControlMargin and ContentMargin.
        /// </summary>
        private CallOutControlStyle _styles = new CallOutControlStyle();

        /// <summary>
        /// Private, so instances come only from Adapter.
        /// </summary>
        private CalloutTargetAdapter()
        {
        }

        public static CalloutTargetAdapter Adapter()
        {
            return new CalloutTargetAdapter();
        }

        public CalloutTargetAdapter WithCalloutSize(int width, int height)
        {
            _calloutWidth = width;
            _calloutHeight = height;
            return this;
        }

        public CalloutTargetAdapter WithScreenSize(Rectangle screen)
        {
            // Shrinks the screen by ControlMargin on each side. With the default margin of 5, a
            // 1920x1080 area at 0,0 becomes 1910x1070 at 5,5.
            _screenRectangle = new Rectangle(
                screen.Left + (int) _styles.ControlMargin,
                screen.Top + (int) _styles.ControlMargin,
                screen.Width - 2 * (int) _styles.ControlMargin,
                screen.Height - 2 * (int) _styles.ControlMargin);
            return this;
        }

        public CalloutTargetAdapter Targeting(Rectangle targetRectangle)
        {
            _target = targetRectangle;
            // Integer division rounds down. A target at 100,100 sized 50x31 gives right 150,115,
            // left 100,115, top 125,100 and bottom 125,131.
            _targetPoints[0].X = targetRectangle.X + targetRectangle.Width;
            _targetPoints[0].Y = targetRectangle.Y + targetRectangle.Height / 2;
            _targetPoints[1].X = targetRectangle.X;
            _targetPoints[1].Y = targetRectangle.Y + targetRectangle.Height / 2;
            _targetPoints[2].X = targetRectangle.X + targetRectangle.Width / 2;
            _targetPoints[2].Y = targetRectangle.Y;
            _targetPoints[3].X = targetRectangle.X + targetRectangle.Width / 2;
            _targetPoints[3].Y = targetRectangle.Y + targetRectangle.Height;
            return this;
        }

        public CalloutPosition Adapt()
        {
            // Both callout sizes must be positive, the shrunken screen must be non-empty, and the
            // callout must be strictly smaller than the screen in both dimensions.
            Utils.CheckArg(_calloutWidth > 0, $"{nameof(_calloutWidth)} ");
            Utils.CheckArg(_calloutHeight > 0, $"{nameof(_calloutHeight)} ");
            Utils.CheckArg(_screenRectangle.Height > 0, $"{nameof(_screenRectangle)} height");
            Utils.CheckArg(_screenRectangle.Width > 0, $"{nameof(_screenRectangle)} width");
            Utils.CheckArg(_screenRectangle.Height > _calloutHeight && _screenRectangle.Width > _calloutWidth,
                $"{nameof(_screenRectangle)} {nameof(_calloutHeight)} {nameof(_calloutWidth)}");

            // Placed at the origin only to carry the size; each Translate method positions it
            // relative to the target.
            Rectangle initialRectangle = new Rectangle(0, 0, _calloutWidth, _calloutHeight);
            Trace.WriteLine("Initial Rectangle: " + initialRectangle);
            var translatedRectRight = TranslateCalloutRectToRight(initialRectangle);
            Trace.WriteLine("Translate to target Rect: " + _target);

            // The first non-null result wins, in the order right, left, top, bottom.
            CalloutPosition calloutPosition = CheckRightPosition(translatedRectRight);
            if (calloutPosition != null)
            {
                return calloutPosition;
            }

            var translatedRectLeft = TranslateCalloutRectToLeft(initialRectangle);
            CalloutPosition calloutPositionLeft = CheckLeftPosition(translatedRectLeft);
            if (calloutPositionLeft != null)
            {
                return calloutPositionLeft;
            }

            var translatedRectTop = TranslateCalloutRectToUp(initialRectangle);
            CalloutPosition calloutPositionTop = CheckTopPosition(translatedRectTop);
            if (calloutPositionTop != null)
            {
                return calloutPositionTop;
            }

            var translatedRectDown = TranslateCalloutRectToDown(initialRectangle);
            CalloutPosition calloutPositionDown = CheckBottomPosition(translatedRectDown);
            if (calloutPositionDown != null)
            {
                return calloutPositionDown;
            }

            Trace.WriteLine(
                $"Border callout does not fit in any direction, showing Center positioned callout with left anchor");

            // Fallback when no side fits: the callout is centred on the target with its anchor on
            // the left edge, and the result is not checked against the screen.
            var targetCenterRect = TranslateCalloutRectToCenter(initialRectangle);

            return new CalloutPosition()
            {
                Direction = CalloutDirection.Left,
                CalloutRectangle = targetCenterRect,
                AnchorPoint = new Point(-(int) _styles.ControlMargin,
                    -(int) _styles.ContentMargin + _calloutHeight / 2)
            };
        }

        /// <summary>
        /// Tries placing the callout right of the target with its left edge on the right mid-point.
        /// A rectangle fully inside the screen is used as is, and one crossing the right edge is
        /// rejected. One crossing only the bottom or top keeps its X but is slid to that screen
        /// edge, and the anchor Y is recomputed so it still points at the mid-point. In the
        /// contained case a 300x200 callout gets its anchor at -5, 95.
        /// </summary>
        private CalloutPosition CheckRightPosition(Rectangle translatedRectRight)
        {
            if (_screenRectangle.Contains(translatedRectRight))
            {
                Trace.WriteLine("Right positioned callout fits in screen.");
                return new CalloutPosition()
                {
                    Direction = CalloutDirection.Left,
                    CalloutRectangle = translatedRectRight,
                    AnchorPoint = new Point(
                        -(int) _styles.ControlMargin,
                        -(int) _styles.ControlMargin + _calloutHeight / 2)
                };
            }

            // Right is tested before bottom and top, so a rectangle crossing both right and bottom
            // is rejected rather than slid.
            if (IntersectsWithRightSide(translatedRectRight))
            {
                Trace.WriteLine("Right positioned callout intersects with right border of screen");
                return null;
            }

            if (IntersectsWithBottom(translatedRectRight))
            {
                Trace.WriteLine("Right positioned callout intersects with bottom border of screen");
                // Bottom-aligned with an extra ControlMargin gap. Screen bottom 1075 and height
                // 200 give top 1075 - 200 - 5 = 870, and a mid-point at Y 1000 then gives anchor Y
                // 1000 - 870 - 5 = 125.
                var moveUpRect = new Rectangle(_targetPoints[0].X,
                    _screenRectangle.Bottom - _calloutHeight - (int) _styles.ControlMargin, _calloutWidth,
                    _calloutHeight);
                return new CalloutPosition()
                {
                    Direction = CalloutDirection.Left,
                    CalloutRectangle = new Rectangle(_targetPoints[0].X,
                        _screenRectangle.Bottom - _calloutHeight - (int) _styles.ControlMargin, _calloutWidth,
                        _calloutHeight),
                    AnchorPoint = new Point(
                        -(int) _styles.ControlMargin,
                        _targetPoints[0].Y - moveUpRect.Top - (int) _styles.ControlMargin)
                };
            }

            if (IntersectsWithTop(translatedRectRight))
            {
                Trace.WriteLine("Right positioned callout intersects with top border of screen");
                // Aligned to the shrunken screen top. With top 5 and a mid-point at Y 40, the
                // anchor Y is 40 - (5 + 5) = 30.
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Left,
                    CalloutRectangle = new Rectangle(_targetPoints[0].X, _screenRectangle.Top, _calloutWidth,
                        _calloutHeight),
                    AnchorPoint = new Point(
                        -(int) _styles.ControlMargin,
                        _targetPoints[0].Y - (_screenRectangle.Top + (int) _styles.ControlMargin))
                };
            }

            return null;
        }

        /// <summary>
        /// Mirror of the right-side check, placing the callout left of the target with its right
        /// edge on the left mid-point. The anchor sits on the callout's right side at width minus
        /// ControlMargin; a contained 300x200 callout gets 295, 95. Crossing the left edge rejects
        /// the placement, while crossing bottom or top slides it vertically as on the right.
        /// </summary>
        private CalloutPosition CheckLeftPosition(Rectangle translatedRectLeft)
        {
            if (_screenRectangle.Contains(translatedRectLeft))
            {
                Trace.WriteLine($"Left positioned callout fits in screen.");
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Right,
                    CalloutRectangle = new Rectangle(translatedRectLeft.X, translatedRectLeft.Y, _calloutWidth,
                        _calloutHeight),
                    AnchorPoint = new Point(
                        _calloutWidth - (int) _styles.ControlMargin, _calloutHeight / 2 - (int) _styles.ControlMargin)
                };
            }

            if (IntersectsWithLeftSide(translatedRectLeft))
            {
                Trace.WriteLine($"Left positioned callout intersects with left border of screen");
                return null;
            }

            if (IntersectsWithBottom(translatedRectLeft))
            {
                Trace.WriteLine($"Left positioned callout intersects with bottom border of screen");
                // Bottom-aligned like the right-side case. The anchor Y is again the mid-point's
                // distance below this top, less ControlMargin.
                var moveUpRect = new Rectangle(_targetPoints[1].X,
                    _screenRectangle.Bottom - _calloutHeight - (int) _styles.ControlMargin, _calloutWidth,
                    _calloutHeight);
                return new CalloutPosition()
                {
                    Direction = CalloutDirection.Right,
                    CalloutRectangle = new Rectangle(_targetPoints[1].X - _calloutWidth,
                        _screenRectangle.Bottom - _calloutHeight - (int) _styles.ControlMargin, _calloutWidth,
                        _calloutHeight),
                    AnchorPoint = new Point(
                        _calloutWidth - (int) _styles.ControlMargin,
                        _targetPoints[1].Y - moveUpRect.Y - (int) _styles.ControlMargin)
                };
            }

            if (IntersectsWithTop(translatedRectLeft))
            {
                Trace.WriteLine($"Left positioned callout intersects with top border of screen");
                // The right edge stays on the target's left mid-point while the top snaps to the
                // shrunken screen top.
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Right,
                    CalloutRectangle = new Rectangle(_targetPoints[1].X - _calloutWidth, _screenRectangle.Top,
                        _calloutWidth, _calloutHeight),
                    AnchorPoint = new Point(
                        _calloutWidth - (int) _styles.ControlMargin,
                        _targetPoints[1].Y - _screenRectangle.Top - (int) _styles.ControlMargin)
                };
            }

            return null;
        }

        /// <summary>
        /// Tries placing the callout above the target, centred on its top mid-point, with the
        /// anchor on the bottom edge; a contained 300x200 callout gets 145, 195. Crossing the
        /// screen top rejects it. Crossing the left or right side moves it horizontally while
        /// keeping its Y.
        /// </summary>
        private CalloutPosition CheckTopPosition(Rectangle translatedRectTop)
        {
            if (_screenRectangle.Contains(translatedRectTop))
            {
                Trace.WriteLine($"Top positioned callout fits in screen.");
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Down,
                    CalloutRectangle = translatedRectTop,
                    AnchorPoint = new Point(_calloutWidth / 2 - (int) _styles.ControlMargin,
                        _calloutHeight - (int) _styles.ControlMargin)
                };
            }

            if (IntersectsWithTop(translatedRectTop))
            {
                Trace.WriteLine($"Top positioned callout intersects with Top side");
                return null;
            }

            if (IntersectsWithLeftSide(translatedRectTop))
            {
                Trace.WriteLine($"Top positioned callout intersects with left border of screen");
                // The left edge moves to the target's top mid-point X, which lies right of the
                // screen's left edge whenever the target does.
                var solvedRectLeft =
                    new Rectangle(_targetPoints[2].X, translatedRectTop.Y, _calloutWidth, _calloutHeight);
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Down,
                    CalloutRectangle = solvedRectLeft,
                    AnchorPoint = new Point(0, -(solvedRectLeft.Height))
                };
            }


            if (IntersectsWithRightSide(translatedRectTop))
            {
                Trace.WriteLine($"Top positioned callout intersects with right border of screen");
                // Right-aligned to the shrunken screen so it ends at the screen's right edge.
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Down,
                    CalloutRectangle = new Rectangle(_screenRectangle.Right - _calloutWidth, translatedRectTop.Y,
                        _calloutWidth, _calloutHeight),
                    AnchorPoint = new Point(0, _targetPoints[1].Y)
                };
            }

            return null;
        }

        /// <summary>
        /// Tries placing the callout below the target, centred on its bottom mid-point, with the
        /// anchor on the top edge; a contained 300x200 callout gets 145, 0. Crossing the screen
        /// bottom rejects it. Crossing a side moves it horizontally while keeping its top at the
        /// target's bottom.
        /// </summary>
        private CalloutPosition CheckBottomPosition(Rectangle translatedRectTop)
        {
            if (_screenRectangle.Contains(translatedRectTop))
            {
                Trace.WriteLine($"Bottom positioned callout fits in screen.");
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Up,
                    CalloutRectangle = translatedRectTop,
                    AnchorPoint = new Point(_calloutWidth / 2 - (int) _styles.ControlMargin, 0)
                };
            }

            if (IntersectsWithBottom(translatedRectTop))
            {
                Trace.WriteLine($"Bottom positioned callout intersects with bottom border of screen");
                return null;
            }

            if (IntersectsWithLeftSide(translatedRectTop))
            {
                Trace.WriteLine($"Bottom positioned callout intersects with left border of screen");
                // The left edge moves to the target's bottom mid-point X.
                var solvedRectLeft =
                    new Rectangle(_targetPoints[3].X, translatedRectTop.Y, _calloutWidth, _calloutHeight);
                return new CalloutPosition()
                {
                    Direction = CalloutDirection.Up,
                    CalloutRectangle = solvedRectLeft,
                    AnchorPoint = new Point(0, (0))
                };
            }


            if (IntersectsWithRightSide(translatedRectTop))
            {
                Trace.WriteLine($"Bottom positioned callout intersects with right border of screen");
                // Right-aligned to the shrunken screen; its top is the bottom mid-point Y, the
                // same Y as the centred rectangle.
                return new CalloutPosition
                {
                    Direction = CalloutDirection.Up,
                    CalloutRectangle = new Rectangle(_screenRectangle.Right - _calloutWidth, _targetPoints[3].Y,
                        _calloutWidth, _calloutHeight),
                    AnchorPoint = new Point(0, _targetPoints[3].Y)
                };
            }

            return null;
        }

        /// <summary>
        /// The edge tests use strict comparisons against the shrunken screen, so a rectangle
        /// touching an edge exactly does not count as crossing it. Rectangle.Contains is likewise
        /// inclusive, so such a rectangle fits.
        /// </summary>
        private bool IntersectsWithLeftSide(Rectangle rect)
        {
            return rect.Left < _screenRectangle.Left;
        }

        private bool IntersectsWithTop(Rectangle rect)
        {
            return rect.Top < _screenRectangle.Top;
        }

        private bool IntersectsWithBottom(Rectangle rect)
        {
            // Top + Height and Left + Width below are the far edges, the same values as
            // Rectangle.Bottom and Rectangle.Right.
            return rect.Top + rect.Height > _screenRectangle.Top + _screenRectangle.Height;
        }

        private bool IntersectsWithRightSide(Rectangle rect)
        {
            return rect.Left + rect.Width > _screenRectangle.Left + _screenRectangle.Width;
        }

        private Rectangle TranslateCalloutRectToRight(Rectangle rect)
        {
            // The left edge is on the right mid-point and the callout is centred on it vertically.
            // Mid-point 150,115 and a 300x200 callout give a rectangle at 150, 15.
            var center = new Point() {X = _targetPoints[0].X, Y = _targetPoints[0].Y - rect.Height / 2};

            return new Rectangle(center.X, center.Y, rect.Width, rect.Height);
        }

        private Rectangle TranslateCalloutRectToLeft(Rectangle rect)
        {
            // The right edge is on the left mid-point. Mid-point 100,115 and a 300x200 callout
            // give 100 - 300 = -200 and 115 - 100 = 15.
            var center = new Point() {X = _targetPoints[1].X - rect.Width, Y = _targetPoints[1].Y - rect.Height / 2};

            return new Rectangle(center.X, center.Y, rect.Width, rect.Height);
        }

        private Rectangle TranslateCalloutRectToUp(Rectangle rect)
        {
            // The bottom edge is on the top mid-point, centred horizontally. Mid-point 125,100 and
            // a 300x200 callout give -25, -100.
            var center = new Point() {X = _targetPoints[2].X - rect.Width / 2, Y = _targetPoints[2].Y - rect.Height};
            return new Rectangle(center.X, center.Y, rect.Width, rect.Height);
        }

        private Rectangle TranslateCalloutRectToDown(Rectangle rect)
        {
            // The top edge is on the bottom mid-point, centred horizontally. Mid-point 125,131 and
            // a 300x200 callout give -25, 131.
            var center = new Point() {X = _targetPoints[3].X - rect.Width / 2, Y = _targetPoints[3].Y};
            return new Rectangle(center.X, center.Y, rect.Width, rect.Height);
        }

        private Rectangle TranslateCalloutRectToCenter(Rectangle rect)
        {
            // Averages the four mid-points, which is the target's centre up to rounding, and
            // centres the callout vertically on it with its left edge at that X. With the example
            // points, X is 500 / 4 = 125 and Y is 461 / 4 - 100 = 15.
            var center = new Point()
            {
                X = (_targetPoints[0].X + _targetPoints[1].X + _targetPoints[2].X + _targetPoints[3].X) / 4,
                Y = (_targetPoints[0].Y + _targetPoints[1].Y + _targetPoints[2].Y + _targetPoints[3].Y) / 4 -
                    rect.Height / 2
            };
            return new Rectangle(center.X, center.Y, rect.Width, rect.Height);
        }
    }
}
