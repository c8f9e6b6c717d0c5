/*
 * Draws a colour palette by sampling a Mixer function over a grid of points and stretching the
 * result over the element. Each non-zero size change builds a bitmap whose sides are the element's
 * sides divided by ReductionFactor, then paints it. A new Mixer or IsAlphaDisplayed value repaints
 * the existing bitmap, and a new factor rebuilds it. OnRender draws the optional Background first,
 * then the bitmap over the full render size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Art;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Elements {
    public class PaletteChrome : FrameworkElement {
        /// <summary>
        /// The function receives a point whose coordinates run from 0 toward 1 across the width and
        /// height, and returns the colour for that spot.
        /// </summary>
        public static readonly DependencyProperty MixerProperty = DependencyProperty.Register(
            "Mixer",
            typeof(Func<Point, IColor>),
            typeof(PaletteChrome),
            new FrameworkPropertyMetadata() {
                AffectsRender = true,
                PropertyChangedCallback = (d, e) => {
                    ((PaletteChrome)d).InvalidatePalette();
                },
            });

        public static readonly DependencyProperty ReductionFactorProperty = DependencyProperty.Register(
            "ReductionFactor",
            typeof(Double),
            typeof(PaletteChrome),
            new FrameworkPropertyMetadata() {
                DefaultValue = 8d,
                AffectsRender = true,
                PropertyChangedCallback = (d, e) => {
                    // The bitmap size follows the factor, so a sized palette is built again.
                    PaletteChrome chrome = (PaletteChrome)d;
                    if (chrome.colorMixerPalette != null) {
                        chrome.InitializePalette(chrome.RenderSize.Width, chrome.RenderSize.Height);
                    }
                },
                CoerceValueCallback = (d, o) => {
                    // Factors below 1 become 1, so the bitmap never has more pixels per side than
                    // the element has units, and a zero or negative factor never reaches the
                    // division below.
                    return (Double)o < 1 ? 1d : o;
                },
            });

        public static readonly DependencyProperty IsAlphaDisplayedProperty = DependencyProperty.Register(
            "IsAlphaDisplayed",
            typeof(Boolean),
            typeof(PaletteChrome),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.AffectsRender,
                (d, e) => ((PaletteChrome)d).InvalidatePalette()));

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background",
            typeof(Brush),
            typeof(PaletteChrome),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Null until the element first gets a non-zero size, and InvalidatePalette does nothing
        /// before then.
        /// </summary>
        private WriteableBitmap colorMixerPalette = null;
        /// <summary>
        /// Holds the pixels between repaints, so each repaint fills this buffer and copies it over
        /// instead of allocating a new one.
        /// </summary>
        private Byte[] palettePixels = null;

        private Int32 paletteWidth;
        private Int32 paletteHeight;
        private Int32 paletteStride;
        private Int32 paletteBpp;
        private Double dpiX;
        private Double dpiY;

        public PaletteChrome() {

        }

        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);

            if (this.Background != null) {
                drawingContext.DrawRectangle(this.Background, null, new Rect(this.RenderSize));
            }

            // The small bitmap is scaled up to the full render size, so each bitmap pixel covers
            // about ReductionFactor units on each side.
            drawingContext.DrawImage(this.colorMixerPalette, new Rect(0, 0, this.RenderSize.Width, this.RenderSize.Height));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);

            Size size = sizeInfo.NewSize;
            // A zero width or height is skipped, so the previous bitmap is kept until the element
            // has a real size again.
            if ((size.Width != 0) && (size.Height != 0)) {
                this.InitializePalette(size.Width, size.Height);
            }
        }

        private void InitializePalette(Double width, Double height) {
            // The device transform's scale sets the bitmap's dpi: at a 150 percent display scale
            // M11 is 1.5, so dpiX is 144.
            Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;

            this.dpiX = 96 * m.M11;
            this.dpiY = 96 * m.M22;
            this.paletteBpp = 4;
            // Example: a 200 by 100 element with factor 8 gives a 25 by 12 bitmap, since
            // Math.Round(12.5) gives the even number 12. Each side is at least 1 pixel, since a
            // bitmap cannot be empty.
            this.paletteHeight = Math.Max(1, (Int32)Math.Round(height / ReductionFactor));
            this.paletteWidth = Math.Max(1, (Int32)Math.Round(width / ReductionFactor));
            // Rows have no padding: a palette 25 pixels wide has a stride of 100 bytes, and 12
            // rows need a 1200-byte buffer.
            this.paletteStride = paletteWidth * paletteBpp;
            this.palettePixels = new Byte[paletteHeight * paletteStride];
            this.colorMixerPalette = new WriteableBitmap(paletteWidth, paletteHeight, dpiX, dpiY, PixelFormats.Bgra32, null);

            // The new bitmap is blank until it is painted from the current Mixer.
            this.InvalidatePalette();
        }

        public void InvalidatePalette() {
            Func<Point, IColor> mixerColorFunc = this.Mixer;
            if ((colorMixerPalette != null) && (mixerColorFunc != null)) {
                Boolean isAlphaDisplayed = this.IsAlphaDisplayed;

                for (Int32 y = 0; y < paletteHeight; y++) {
                    for (Int32 x = 0; x < paletteWidth; x++) {
                        // Pixels are stored row by row; in a palette 25 pixels wide, the pixel at
                        // x 3, y 2 starts at byte 4 * (50 + 3) = 212.
                        Int32 offset = paletteBpp * (paletteWidth * y + x);

                        // The point is the pixel's top-left corner as a fraction of the bitmap, so
                        // with 25 columns x runs from 0 to 0.96 and never reaches 1.
                        Point point = new Point((Double)x / (Double)paletteWidth, (Double)y / (Double)paletteHeight);
                        Color mixerColor = mixerColorFunc(point).ToColor();

                        palettePixels[offset] = mixerColor.B;
                        palettePixels[offset + 1] = mixerColor.G;
                        palettePixels[offset + 2] = mixerColor.R;
                        // Bgra32 stores bytes in blue, green, red, alpha order. Alpha is forced to
                        // 255 unless IsAlphaDisplayed is set; changing IsAlphaDisplayed repaints
                        // the pixels.
                        palettePixels[offset + 3] = (isAlphaDisplayed) ? mixerColor.A : (Byte)255;
                    }
                }

                // The whole buffer is copied into the bitmap in one call.
                colorMixerPalette.WritePixels(new Int32Rect(0, 0, paletteWidth, paletteHeight), palettePixels, paletteStride, 0);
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

        public Double ReductionFactor {
            get {
                return (Double)this.GetValue(ReductionFactorProperty);
            }
            set {
                this.SetValue(ReductionFactorProperty, value);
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

        public Brush Background {
            get {
                return (Brush)this.GetValue(BackgroundProperty);
            }
            set {
                this.SetValue(BackgroundProperty, value);
            }
        }
    }
}
