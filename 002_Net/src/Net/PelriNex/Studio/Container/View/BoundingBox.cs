/*
 * Adorner that draws drag handles on a canvas item and moves or resizes it by changing its
 * Canvas.Left/Top and Width/Height. Four corner thumbs and four side thumbs resize the item. A
 * rich text box gets four thin mover strips along its edges, and any other item gets one mover
 * covering it. Each thumb's DragDelta goes to one handler, which first gives an auto-sized item a
 * concrete size and then, when snapping is on, runs the proposed edges through SnapPosAdd. The
 * thumbs live in a VisualCollection that the overrides at the end expose as the adorner's
 * children.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;
using System.Windows.Markup;

namespace Net.PelriNex.Studio.Container.View
{
    /// <summary>
    /// The handlers read Canvas.Left/Top of the adorned element, which are NaN unless they were
    /// set, so the element is expected to be placed on a Canvas with both set.
    /// </summary>
    public class BoundingBox : Adorner
    {
        private Thumb SizerThumbAtLeft;
        private Thumb SizerThumbAtRight;
        private Thumb SizerThumbAtTop;
        private Thumb SizerThumbAtBottom;

        /// <summary>
        /// Exactly one set of movers is created, depending on the element type, so either the four
        /// edge movers or MoverThumb stays null; the arrange and wiring code branch the same way.
        /// </summary>
        private Thumb MoverThumbAtLeft;
        private Thumb MoverThumbAtRight;
        private Thumb MoverThumbAtBottom;
        private Thumb MoverThumbAtTop;
        private Thumb MoverThumb;

        private Thumb SizerThumbAtTopLeft;
        private Thumb SizerThumbAtTopRight;
        private Thumb SizerThumbAtBottomLeft;
        private Thumb SizerThumbAtBottomRight;

        /// <summary>
        /// Full type name of the adorned element. "System.Windows.Controls.RichTextBox" selects
        /// edge movers, leaving the middle of the box free of a mover thumb.
        /// </summary>
        private string _elementType;

        /// <summary>
        /// Only the value 1 turns snapping on; any other value leaves drags unsnapped.
        /// </summary>
        int _snapToGrid;
        /// <summary>
        /// Grid step in pixels. SnapPosAdd divides by it, so it must not be zero while snapping is
        /// on.
        /// </summary>
        int _snapSize;
        private VisualCollection visualcollection;
        /// <summary>
        /// A change takes effect on the next drag event; the snap size stays fixed from
        /// construction.
        /// </summary>
        public int SnapToGrid
        {
            get { return _snapToGrid; }
            set { _snapToGrid = value; }
        }
        // constructor
        public BoundingBox(UIElement _element, string elementType, int snap, int snapsize)
            : base(_element)
        {
            _elementType = elementType;
            _snapToGrid = snap;
            _snapSize = snapsize;
            this.Cursor = Cursors.SizeAll;
            visualcollection = new VisualCollection(this);
            // Creation order is the order of the visual children: corners, then movers, then
            // sides. Later children render above earlier ones, so the side thumbs lie above a
            // full-size mover.
            CreateSizerThumbs(ref SizerThumbAtTopLeft, Cursors.SizeNWSE);
            CreateSizerThumbs(ref SizerThumbAtTopRight, Cursors.SizeNESW);
            CreateSizerThumbs(ref SizerThumbAtBottomLeft, Cursors.SizeNESW);
            CreateSizerThumbs(ref SizerThumbAtBottomRight, Cursors.SizeNWSE);
            System.Diagnostics.Debug.WriteLine(_elementType);
            if (_elementType == "System.Windows.Controls.RichTextBox")
            {
                CreateMoverThumbs(ref MoverThumbAtLeft, Cursors.SizeAll);
                CreateMoverThumbs(ref MoverThumbAtRight, Cursors.SizeAll);
                CreateMoverThumbs(ref MoverThumbAtBottom, Cursors.SizeAll);
                CreateMoverThumbs(ref MoverThumbAtTop, Cursors.SizeAll);
            }
            else
            {
                CreateMoverThumbs(ref MoverThumb, Cursors.SizeAll);
            }
            CreateSizerThumbsAtSide(ref SizerThumbAtLeft, Cursors.SizeWE);
            CreateSizerThumbsAtSide(ref SizerThumbAtRight, Cursors.SizeWE);
            CreateSizerThumbsAtSide(ref SizerThumbAtBottom, Cursors.SizeNS);
            CreateSizerThumbsAtSide(ref SizerThumbAtTop, Cursors.SizeNS);

            // Each thumb gets one handler; all edge movers share MoveObject.
            SizerThumbAtBottomLeft.DragDelta += new DragDeltaEventHandler(ResizeAtBottomLeft);
            SizerThumbAtBottomRight.DragDelta += new DragDeltaEventHandler(ResizeAtBottomRight);
            SizerThumbAtTopLeft.DragDelta += new DragDeltaEventHandler(ResizeAtTopLeft);
            SizerThumbAtTopRight.DragDelta += new DragDeltaEventHandler(ResizeAtTopRight);
            if (_elementType == "System.Windows.Controls.RichTextBox")
            {
                MoverThumbAtLeft.DragDelta += new DragDeltaEventHandler(MoveObject);
                MoverThumbAtRight.DragDelta += new DragDeltaEventHandler(MoveObject);
                MoverThumbAtTop.DragDelta += new DragDeltaEventHandler(MoveObject);
                MoverThumbAtBottom.DragDelta += new DragDeltaEventHandler(MoveObject);
            }
            else
            {
                MoverThumb.DragDelta += new DragDeltaEventHandler(MoveObject);
            }
            SizerThumbAtLeft.DragDelta += new DragDeltaEventHandler(ResizeAtSideLeft);
            SizerThumbAtRight.DragDelta += new DragDeltaEventHandler(ResizeAtSideRight);
            SizerThumbAtTop.DragDelta += new DragDeltaEventHandler(ResizeAtSideTop);
            SizerThumbAtBottom.DragDelta += new DragDeltaEventHandler(ResizeAtSideBottom);

        }

        // drag of bottom right thumb resizes the object
        private void ResizeAtBottomRight(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            // ensure we are valid sizes
            EnsureSizeIsValid(adornedElement);

            // bottom side
            double oldTop = Canvas.GetTop(adornedElement);
            // The bottom edge is taken as the last pixel row, top + height - 1, so snapping places
            // that row on a grid line.
            double oldBottom = oldTop + adornedElement.Height - 1.0;
            double newBottom = this.SnapPosAdd(oldBottom, args.VerticalChange);
            // When snapping, the change is the snapped edge minus the old edge; otherwise it is
            // the raw drag delta.
            double vAdj = this.SnapSubtractChanges(newBottom, oldBottom, args.VerticalChange);
            // right side
            double oldLeft = Canvas.GetLeft(adornedElement);
            double oldRight = oldLeft + adornedElement.Width - 1.0;
            double newRight = this.SnapPosAdd(oldRight, args.HorizontalChange);
            double hAdj = this.SnapSubtractChanges(newRight, oldRight, args.HorizontalChange);

            // The thumb's desired size is the lower bound, so a drag cannot shrink the item below
            // one handle.
            adornedElement.Width = Math.Max(adornedElement.Width + hAdj, tempThumb.DesiredSize.Width);
            adornedElement.Height = Math.Max(vAdj + adornedElement.Height, tempThumb.DesiredSize.Height);

        }

        /// <summary>
        /// Moves the left edge and the bottom edge together. The left edge moves through
        /// Canvas.Left while the width shrinks by the same amount; the bottom edge moves through
        /// Height alone.
        /// </summary>
        private void ResizeAtBottomLeft(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // left side
            double oldLeft = Canvas.GetLeft(adornedElement);
            double newLeft = this.SnapPosAdd(oldLeft, args.HorizontalChange);
            // hAdj is used only when snapping; the unsnapped branch below uses the raw delta.
            double hAdj = this.SnapAddChanges(newLeft, oldLeft);

            // bottom side
            double oldTop = Canvas.GetTop(adornedElement);
            double oldBottom = oldTop + adornedElement.Height - 1.0;
            double newBottom = this.SnapPosAdd(oldBottom, args.VerticalChange);
            double vAdj = this.SnapSubtractChanges(newBottom, oldBottom, args.VerticalChange);

            Canvas.SetLeft(adornedElement, newLeft);
            // Sets the top to its current value, so the top edge stays in place.
            Canvas.SetTop(adornedElement, oldTop);
            if (this._snapToGrid == 1)
            {
                // Moving the left edge right by hAdj narrows the item by hAdj, so the right edge
                // stays put unless the lower bound clamps the width; e.g. left 20 to 30 turns
                // width 50 into 40.
                adornedElement.Width = Math.Max(adornedElement.Width - hAdj, tempThumb.DesiredSize.Width);
            }
            else
            {
                adornedElement.Width = Math.Max(adornedElement.Width - args.HorizontalChange, tempThumb.DesiredSize.Width);
            }
            adornedElement.Height = Math.Max(vAdj + adornedElement.Height, tempThumb.DesiredSize.Height);
        }

        /// <summary>
        /// Moves the right edge and the top edge: the right edge changes Width only, while the top
        /// edge moves through Canvas.Top and Height shrinks by the same amount.
        /// </summary>
        private void ResizeAtTopRight(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // right side
            double oldLeft = Canvas.GetLeft(adornedElement);
            double oldRight = oldLeft + adornedElement.Width - 1.0;
            double newRight = this.SnapPosAdd(oldRight, args.HorizontalChange);
            double hAdj = this.SnapSubtractChanges(newRight, oldRight, args.HorizontalChange);

            // top side
            double oldTop = Canvas.GetTop(adornedElement);
            double newTop = this.SnapPosAdd(oldTop, args.VerticalChange);
            double vAdj = this.SnapAddChanges(newTop, oldTop);
            // The top is set before the height is adjusted, and both use the same vertical change.
            Canvas.SetTop(adornedElement, newTop);

            adornedElement.Width = Math.Max(adornedElement.Width + hAdj, tempThumb.DesiredSize.Width);
            if (_snapToGrid == 1)
            {
                adornedElement.Height = Math.Max(adornedElement.Height - vAdj, tempThumb.DesiredSize.Height);
            }
            else
            {
                adornedElement.Height = Math.Max(adornedElement.Height - args.VerticalChange, tempThumb.DesiredSize.Height);
            }

        }

        /// <summary>
        /// Moves the left and top edges together, shifting the position and shrinking the size by
        /// the same amounts so the bottom-right corner stays put, unless a lower bound clamps the
        /// size.
        /// </summary>
        private void ResizeAtTopLeft(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // left side
            double oldLeft = Canvas.GetLeft(adornedElement);
            double newLeft = this.SnapPosAdd(oldLeft, args.HorizontalChange);
            double hAdj = this.SnapAddChanges(newLeft, oldLeft);
            // top side
            double oldTop = Canvas.GetTop(adornedElement);
            double newTop = this.SnapPosAdd(oldTop, args.VerticalChange);
            double vAdj = this.SnapAddChanges(newTop, oldTop);

            Canvas.SetLeft(adornedElement, newLeft);
            Canvas.SetTop(adornedElement, newTop);

            if (_snapToGrid == 1)
            {
                adornedElement.Width = Math.Max(adornedElement.Width - hAdj, tempThumb.DesiredSize.Width);
            }
            else
            {
                adornedElement.Width = Math.Max(adornedElement.Width - args.HorizontalChange, tempThumb.DesiredSize.Width);
            }

            if (_snapToGrid == 1)
            {
                adornedElement.Height = Math.Max(adornedElement.Height - vAdj, tempThumb.DesiredSize.Height);
            }
            else
            {
                adornedElement.Height = Math.Max(adornedElement.Height - args.VerticalChange, tempThumb.DesiredSize.Height);
            }
        }


        /// <summary>
        /// Moves only the right edge by changing Width; the position is untouched.
        /// </summary>
        private void ResizeAtSideRight(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // right side
            double oldLeft = Canvas.GetLeft(adornedElement);
            double oldRight = oldLeft + adornedElement.Width - 1.0;
            double newRight = this.SnapPosAdd(oldRight, args.HorizontalChange);
            double hAdj = this.SnapSubtractChanges(newRight, oldRight, args.HorizontalChange);

            adornedElement.Width = Math.Max(adornedElement.Width + hAdj, tempThumb.DesiredSize.Width);

        }

        /// <summary>
        /// Moves only the bottom edge by changing Height; the top is written back unchanged.
        /// </summary>
        private void ResizeAtSideBottom(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // bottom side
            double oldTop = Canvas.GetTop(adornedElement);
            double oldBottom = oldTop + adornedElement.Height - 1.0;
            double newBottom = this.SnapPosAdd(oldBottom, args.VerticalChange);
            double vAdj = this.SnapSubtractChanges(newBottom, oldBottom, args.VerticalChange);

            Canvas.SetTop(adornedElement, oldTop);
            adornedElement.Height = Math.Max(vAdj + adornedElement.Height, tempThumb.DesiredSize.Height);

        }

        /// <summary>
        /// Moves only the left edge: Canvas.Left moves and Width shrinks by the same amount.
        /// </summary>
        private void ResizeAtSideLeft(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // left side
            double oldLeft = Canvas.GetLeft(adornedElement);
            double newLeft = this.SnapPosAdd(oldLeft,args.HorizontalChange);
            double hAdj = this.SnapAddChanges(newLeft, oldLeft);

            Canvas.SetLeft(adornedElement, newLeft);
            if (_snapToGrid == 1)
            {
                adornedElement.Width = Math.Max(adornedElement.Width - hAdj, tempThumb.DesiredSize.Width);
            }
            else
            {
                adornedElement.Width = Math.Max(adornedElement.Width - args.HorizontalChange, tempThumb.DesiredSize.Width);
            }

        }

        /// <summary>
        /// Moves only the top edge: Canvas.Top moves and Height shrinks by the same amount.
        /// </summary>
        private void ResizeAtSideTop(object senderobj, DragDeltaEventArgs args)
        {
            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            EnsureSizeIsValid(adornedElement);

            // top side
            double oldTop = Canvas.GetTop(adornedElement);
            double newTop = this.SnapPosAdd(oldTop, args.VerticalChange);
            double vAdj = this.SnapAddChanges(newTop, oldTop);
            Canvas.SetTop(adornedElement, newTop);
            if (_snapToGrid == 1)
            {
                adornedElement.Height = Math.Max(adornedElement.Height - vAdj, tempThumb.DesiredSize.Height);
            }
            else
            {
                adornedElement.Height = Math.Max(adornedElement.Height - args.VerticalChange, tempThumb.DesiredSize.Height);
            }

        }

        /// <summary>
        /// Shifts the item without changing its size. Unsnapped, the raw drag delta is applied.
        /// Snapped, the delta is computed twice, once snapping the leading edge (left or top) and
        /// once the trailing edge (right or bottom). The move that is smaller in absolute value
        /// wins, so the edge nearer to a grid line lands on it.
        /// </summary>
        private void MoveObject(object senderobj, DragDeltaEventArgs args)
        {

            FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
            Thumb tempThumb = senderobj as Thumb;
            if (adornedElement == null || tempThumb == null) return;

            double oldLeft = Canvas.GetLeft(adornedElement);
            double oldTop = Canvas.GetTop(adornedElement);

            double ChgLeft;
            double ChgTop;
            if (_snapToGrid == 1)
            {
                // The trailing edges need a size, which an auto-sized item does not have yet.
                EnsureSizeIsValid(adornedElement);
                double newLeft = this.SnapPosAdd(oldLeft, args.HorizontalChange);
                double hAdjStart = this.SnapAddChanges(newLeft, oldLeft);
                double oldleftPlusWidth = oldLeft + adornedElement.Width - 1.0;
                double newleftPlusWidth = this.SnapPosAdd(oldleftPlusWidth, args.HorizontalChange);
                double hAdjEnd = this.SnapSubtractChanges(newleftPlusWidth, oldleftPlusWidth, args.HorizontalChange);

                double newTop = this.SnapPosAdd(oldTop, args.VerticalChange);
                double vAdjStart = this.SnapAddChanges(newTop, oldTop);
                double oldTopPlusHeight = oldTop + adornedElement.Height - 1.0;
                double newTopPlusHeight = this.SnapPosAdd(oldTopPlusHeight, args.VerticalChange);
                double vAdjEnd = this.SnapSubtractChanges(newTopPlusHeight, oldTopPlusHeight, args.VerticalChange);

                double AbsChgLeftStart = Math.Abs(hAdjStart);
                double AbsChgLeftEnd = Math.Abs(hAdjEnd);
                double AbsChgTopStart = Math.Abs(vAdjStart);
                double AbsChgTopEnd = Math.Abs(vAdjEnd);
                ChgLeft = hAdjEnd;
                ChgTop = vAdjEnd;
                // With a tie, the strict comparison keeps the trailing-edge change.
                if (AbsChgLeftStart < AbsChgLeftEnd)
                {
                    ChgLeft = hAdjStart;
                }
                if (AbsChgTopStart < AbsChgTopEnd)
                {
                    ChgTop = vAdjStart;
                }
            }
            else
            {
                ChgTop = args.VerticalChange;
                ChgLeft = args.HorizontalChange;
            }

            double left = oldLeft + ChgLeft;
            double top = oldTop + ChgTop;

            Canvas.SetLeft(adornedElement, left);
            Canvas.SetTop(adornedElement, top);
        }

        /// <summary>
        /// With snapping on, returns adjustedPos minus originalPos. With it off, it returns
        /// originalPos itself rather than a change; every caller then takes the raw drag delta in
        /// its unsnapped branch instead.
        /// </summary>
        private double SnapAddChanges(double adjustedPos, double originalPos)
        {
            double Chg = originalPos;
            if (_snapToGrid == 1)
                Chg = adjustedPos - originalPos;
            return Chg;
        }

        /// <summary>
        /// Falls back to the raw drag delta when snapping is off, so callers can use the result
        /// directly either way.
        /// </summary>
        private double SnapSubtractChanges(double adjustedPos, double originalPos, double originalChange)
        {
            double Chg = originalChange;
            if (_snapToGrid == 1)
                Chg = adjustedPos - originalPos;
            return Chg;
        }

        /// <summary>
        /// Returns original + change, unchanged when snapping is off. When snapping is on, the sum
        /// is truncated to an int and rounded to the nearest multiple of the snap size, with a
        /// remainder of at least half rounding up, and then 2.5 is subtracted. Example: snap 10 and
        /// 20 + 7 = 27; 27 / 10 = 2 and the remainder 7 ≥ 5, so the result is 20 - 2.5 + 10 = 27.5.
        /// For odd snap sizes half is truncated (5 / 2 = 2).
        /// </summary>
        private double SnapPosAdd(double originalPos, double argchange)
        {
            double adjSize = 1.5+1;
            int Original = (int)(originalPos + argchange);
            double NewPos = originalPos + argchange;
            if (_snapToGrid == 1)
            {
                int halfSnapSize = _snapSize / 2;
                // Integer division and remainder truncate toward zero, so a negative sum such as
                // -7 gives 0 and -7, never rounds up, and yields -2.5.
                int originalPosMulByGridSize = (Original / _snapSize);
                int ModulusScope = Original % _snapSize;
                NewPos = (originalPosMulByGridSize * _snapSize)-adjSize;
                if (ModulusScope >= halfSnapSize)
                {
                    NewPos += _snapSize;
                }
            }
            return NewPos;
        }

        /// <summary>
        /// Same rounding as SnapPosAdd, applied to original minus change.
        /// </summary>
        private double SnapPosSubtract(double originalPos, double argchange)
        {
            double adjSize = 1.5+1;
            int Original = (int)(originalPos - argchange);
            double NewPos = originalPos - argchange;
            if (_snapToGrid == 1)
            {
                int halfSnapSize = _snapSize / 2;
                int originalPosMulByGridSize = (Original / _snapSize);
                int ModulusScope = Original % _snapSize;
                NewPos = (originalPosMulByGridSize * _snapSize) - adjSize;
                if (ModulusScope >= halfSnapSize)
                {
                    NewPos += _snapSize;
                }
            }
            return NewPos;
        }

        // arrange the thumbs 
        protected override Size ArrangeOverride(Size finalSize)
        {
            // desiredWidth divides the item size when placing the side thumbs below.
            double desiredWidth = 8 * 6;
            double adornedElementWidth = this.AdornedElement.DesiredSize.Width;
            double adornedElementHeight = this.AdornedElement.DesiredSize.Height;

            // Each thumb rectangle takes its size from the adorner's own DesiredSize. The corner
            // thumbs are offset by half that size so they centre on the item's corners.
            double width = this.DesiredSize.Width;
            double height = this.DesiredSize.Height;

            // adorners size and locaiton should track by the bounded element.
            SizerThumbAtTopLeft.Arrange(new Rect(-width / 2, -height / 2, width, height));
            SizerThumbAtTopRight.Arrange(new Rect(adornedElementWidth - width / 2, -height / 2, width, height));
            SizerThumbAtBottomLeft.Arrange(new Rect(-width / 2, adornedElementHeight - height / 2, width, height));
            SizerThumbAtBottomRight.Arrange(new Rect(adornedElementWidth - width / 2, adornedElementHeight - height / 2, width, height));

            // The left and right thumbs sit on the vertical edge lines and the top and bottom
            // thumbs on the horizontal ones; their offset along the edge is computed from the
            // item's size and desiredWidth.
            SizerThumbAtLeft.Arrange(new Rect(-width / 2, (adornedElementHeight - 10) / desiredWidth, width, height));
            SizerThumbAtRight.Arrange(new Rect(adornedElementWidth - width / 2, (adornedElementHeight - 10) / desiredWidth, width, height));

            SizerThumbAtBottom.Arrange(new Rect(-(adornedElementWidth - 10) / desiredWidth, adornedElementHeight - height / 2, width, height));
            SizerThumbAtTop.Arrange(new Rect(-(adornedElementWidth - 10) / desiredWidth, -height / 2, width, height));

            // Edge movers are 10-pixel strips centred on each edge and inset 5 pixels from the
            // corners. Width and Height are also set so later measure passes match the strip
            // instead of the 10x10 size given at creation.
            if (_elementType == "System.Windows.Controls.RichTextBox")
            {
                MoverThumbAtLeft.Arrange(new Rect(-5, 5, 10, adornedElementHeight - 10));
                MoverThumbAtLeft.Height = adornedElementHeight - 10;
                MoverThumbAtLeft.Width = 10;
                MoverThumbAtRight.Arrange(new Rect(adornedElementWidth - 5, 5, 10, adornedElementHeight - 10));
                MoverThumbAtRight.Height = adornedElementHeight - 10;
                MoverThumbAtRight.Width = 10;

                MoverThumbAtTop.Arrange(new Rect(5, -5, adornedElementWidth - 10, 10));
                MoverThumbAtTop.Height = 10;
                MoverThumbAtTop.Width = adornedElementWidth - 10;
                MoverThumbAtBottom.Arrange(new Rect(5, adornedElementHeight - 5, adornedElementWidth - 10, 10));
                MoverThumbAtBottom.Height = 10;
                MoverThumbAtBottom.Width = adornedElementWidth - 10;
            }
            else
            {
                // The single mover covers the whole item, so dragging anywhere on it moves the
                // item.
                MoverThumb.Arrange(new Rect(0,0, adornedElementWidth, adornedElementHeight));
                MoverThumb.Height = adornedElementHeight;
                MoverThumb.Width = adornedElementWidth;
            }
            return finalSize;
        }

        /// <summary>
        /// Does nothing if the field is already set, so each thumb is made only once. The ref
        /// parameter writes the new thumb back into the field passed in.
        /// </summary>
        private void CreateSizerThumbs(ref Thumb sizerThumb, Cursor customizedCursor)
        {
            if (sizerThumb != null) return;
            sizerThumb = new Thumb();
            sizerThumb.Cursor = customizedCursor;
            sizerThumb.Background = new SolidColorBrush(Colors.DarkSlateBlue);
            sizerThumb.Opacity = 0.5;
            sizerThumb.Height = sizerThumb.Width = 10;
            visualcollection.Add(sizerThumb);
        }

        /// <summary>
        /// Makes the side sizer thumbs with the same look and 10x10 size as the corner ones.
        /// </summary>
        private void CreateSizerThumbsAtSide(ref Thumb sideSizerThumb, Cursor customizedCursor)
        {
            if (sideSizerThumb != null) return;
            sideSizerThumb = new Thumb();
            sideSizerThumb.Cursor = customizedCursor;
            sideSizerThumb.Background = new SolidColorBrush(Colors.DarkSlateBlue);
            sideSizerThumb.Opacity = 0.5;
            sideSizerThumb.Height = sideSizerThumb.Width = 10;
            visualcollection.Add(sideSizerThumb);
        }

        /// <summary>
        /// Movers are nearly transparent (opacity 0.1) so the item stays visible underneath a
        /// full-size mover.
        /// </summary>
        private void CreateMoverThumbs(ref Thumb moverThumb, Cursor customizedCursor)
        {
            if (moverThumb != null) return;
            moverThumb = new Thumb();
            moverThumb.Cursor = customizedCursor;
            moverThumb.Height = 10;
            moverThumb.Width = 10;
            moverThumb.Opacity = 0.1;
            moverThumb.Background = new SolidColorBrush(Colors.SteelBlue);
            visualcollection.Add(moverThumb);
        }

        /// <summary>
        /// An auto-sized element has Width/Height NaN, and arithmetic on NaN stays NaN, so each one
        /// is replaced with the last measured size before any handler adds to it. Equals is used
        /// because NaN == NaN is false.
        /// </summary>
        private void EnsureSizeIsValid(FrameworkElement _element)
        {
            if (_element.Width.Equals(Double.NaN))
            {
                _element.Width = _element.DesiredSize.Width;
            }
            if (_element.Height.Equals(Double.NaN))
            {
                _element.Height = _element.DesiredSize.Height;
            }
        }

        /// <summary>
        /// The adorner's visual children are exactly the thumbs in visualcollection; without these
        /// overrides WPF would neither render nor hit-test them.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return visualcollection.Count; }
        }
        protected override Visual GetVisualChild(int index)
        {
            return visualcollection[index];
        }
    }
}
