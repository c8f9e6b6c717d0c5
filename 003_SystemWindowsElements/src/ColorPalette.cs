/*
 * A Grid that stacks a PaletteChrome under a Canvas holding an Ellipse marker. Mixer maps a point
 * scaled to 0..1 to a colour, and InverseMixer maps a colour back to such a point. A press
 * captures the mouse and picks, a move picks only while captured, and a release frees the capture.
 * Color binds two-way by default, so each pick flows back to its binding source. The marker is
 * placed again when Color, InverseMixer or the size changes.
 */
using System;
using System.Windows;
using System.Windows.Art;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Elements {
    /// <summary>
    /// A palette or colour bar: its PaletteChrome paints Mixer's colours, a click or drag sets Color
    /// to Mixer of the point scaled to 0..1, and a marker sits at InverseMixer(Color).
    /// </summary>
    public class ColorPalette : Grid {
        /// <summary>
        /// Hands Mixer to the chrome, so the painted colours and the picked ones come from the same
        /// function. A new Mixer does not move the marker.
        /// </summary>
        public static readonly DependencyProperty MixerProperty = DependencyProperty.Register(
            "Mixer",
            typeof(Func<Point, IColor>),
            typeof(ColorPalette),
            new FrameworkPropertyMetadata(null, (d, e) => {
                ((ColorPalette)d).chrome.Mixer = (Func<Point, IColor>)e.NewValue;
            }));

        public static readonly DependencyProperty InverseMixerProperty = DependencyProperty.Register(
            "InverseMixer",
            typeof(Func<IColor, Point>),
            typeof(ColorPalette),
            new FrameworkPropertyMetadata(null, (d, e) => {
                ((ColorPalette)d).PlaceMarker();
            }));

        public static readonly DependencyProperty IsAlphaDisplayedProperty = DependencyProperty.Register(
            "IsAlphaDisplayed",
            typeof(Boolean),
            typeof(ColorPalette),
            new FrameworkPropertyMetadata(false, (d, e) => {
                ((ColorPalette)d).chrome.IsAlphaDisplayed = (Boolean)e.NewValue;
            }));

        /// <summary>
        /// Two-way by default, so Pick's assignment writes back to whatever Color is bound to.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color",
            typeof(IColor),
            typeof(ColorPalette),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => {
                ((ColorPalette)d).PlaceMarker();
            }));

        private const Double MarkerSize = 10;

        private readonly PaletteChrome chrome = new PaletteChrome();
        private readonly Ellipse marker = new Ellipse();
        private readonly Canvas markerLayer = new Canvas();

        public ColorPalette() {
            this.marker.Width = MarkerSize;
            this.marker.Height = MarkerSize;
            this.marker.Stroke = Brushes.White;
            this.marker.StrokeThickness = 2;
            // Clicks pass through the marker layer to the palette, and ClipToBounds cuts off the
            // half of the marker that hangs over an edge.
            this.markerLayer.IsHitTestVisible = false;
            this.markerLayer.ClipToBounds = true;
            this.markerLayer.Children.Add(this.marker);
            // The chrome is added first, so the marker layer draws above it.
            this.Children.Add(this.chrome);
            this.Children.Add(this.markerLayer);
            // A Transparent background, unlike a null one, makes the Grid itself hit-testable, so
            // clicks reach OnMouseLeftButtonDown.
            this.Background = Brushes.Transparent;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            // The marker's pixel position depends on ActualWidth and ActualHeight, so a resize
            // must move it.
            this.PlaceMarker();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            // Capture keeps moves flowing while dragging outside; Pick clamps those points to the
            // edge.
            this.CaptureMouse();
            this.Pick(e.GetPosition(this));
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            if (this.IsMouseCaptured) {
                this.Pick(e.GetPosition(this));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonUp(e);
            this.ReleaseMouseCapture();
        }

        /// <summary>
        /// Takes the colour under a point, kept inside the palette.
        /// </summary>
        private void Pick(Point position) {
            Func<Point, IColor> mixer = this.Mixer;
            // A zero size would divide by zero when scaling the position below.
            if ((mixer == null) || (this.ActualWidth == 0) || (this.ActualHeight == 0)) {
                return;
            }
            // With a width of 200, x 50 gives 0.25, x 250 gives 1 and x -10 gives 0.
            Double x = Math.Max(0, Math.Min(1, position.X / this.ActualWidth));
            Double y = Math.Max(0, Math.Min(1, position.Y / this.ActualHeight));
            // Setting Color runs its changed callback, which moves the marker to the new colour.
            this.Color = mixer(new Point(x, y));
        }

        private void PlaceMarker() {
            Func<IColor, Point> inverseMixer = this.InverseMixer;
            IColor color = this.Color;
            // Hidden rather than Collapsed, so the marker keeps its place in the layout.
            this.marker.Visibility = ((inverseMixer == null) || (color == null)) ? Visibility.Hidden : Visibility.Visible;
            if (this.marker.Visibility == Visibility.Visible) {
                Point point = inverseMixer(color);
                // Centres the marker on the point: (0.25, 0.5) on a 200 by 100 palette gives left
                // 45 and top 45.
                Canvas.SetLeft(this.marker, point.X * this.ActualWidth - MarkerSize / 2);
                Canvas.SetTop(this.marker, point.Y * this.ActualHeight - MarkerSize / 2);
            }
        }

        public Func<Point, IColor> Mixer {
            get {
                return (Func<Point, IColor>)this.GetValue(MixerProperty);
            }
            set {
                this.SetValue(MixerProperty, value);
            }
        }

        public Func<IColor, Point> InverseMixer {
            get {
                return (Func<IColor, Point>)this.GetValue(InverseMixerProperty);
            }
            set {
                this.SetValue(InverseMixerProperty, value);
            }
        }

        public Boolean IsAlphaDisplayed {
            get {
                return (Boolean)this.GetValue(IsAlphaDisplayedProperty);
            }
            set {
                this.SetValue(IsAlphaDisplayedProperty, value);
            }
        }

        public IColor Color {
            get {
                return (IColor)this.GetValue(ColorProperty);
            }
            set {
                this.SetValue(ColorProperty, value);
            }
        }
    }
}
