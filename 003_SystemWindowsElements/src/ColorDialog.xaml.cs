/*
 * Runs a modal color-picking window whose two-dimensional palette and one-dimensional bar each get
 * a Mixer, which turns a point in the unit square into a color, and an InverseMixer, which turns a
 * color back into a point. Both are chosen for whichever RGB, HSV or Lab channel is active. The
 * private ActiveChannel dependency property drives this: a change to it, or to the picker's color,
 * calls InvalidatePalettes, which rebuilds both mappings around the current color. Numeric boxes
 * bind two-way to the picker's color, one channel each. The starting color is applied only once
 * the window's source is initialized, and Color reads the picked result back.
 */
using System.Windows.Art;
using System.Windows.Data;
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows.Elements
{
    /// <summary>
    /// Interaction logic for ColorDialog.xaml
    /// </summary>
    public sealed partial class ColorDialog : Window
    {
        #region Static ctor

        /// <summary>
        /// Registers ActiveChannel with Hue as its default and with a change callback that rebuilds
        /// the palettes.
        /// </summary>
        static ColorDialog()
        {
            var metadata = new FrameworkPropertyMetadata();
            metadata.AffectsRender = true;
            metadata.DefaultValue = ColorSpaces.Hsv.Hue;
            metadata.PropertyChangedCallback = OnActiveChannelChanged;
            // Coercion turns a null assignment into the property's current value, so the channel
            // cannot be cleared; any non-null channel passes through unchanged.
            metadata.CoerceValueCallback = (d, o) => { return o == null 
                ? ((ColorDialog)d).ActiveChannel : o; };

            ActiveChannelProperty = DependencyProperty.Register("ActiveChannel",
                typeof(ColorChannel), typeof(ColorDialog), metadata);
        }
        /// <summary>
        /// Handles a switch of the active channel. It updates the bar's transparency display,
        /// installs a special palette blend when alpha is chosen, and then rebuilds the mixers for
        /// the new channel around the unchanged picker color.
        /// </summary>
        private static void OnActiveChannelChanged(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            ColorDialog dlg = (ColorDialog)d;
            ColorChannel oldChannel = (ColorChannel)e.OldValue;
            ColorChannel newChannel = (ColorChannel)e.NewValue;

            // whether to display colors with transparency
            bool rgbA = newChannel == ColorSpaces.Rgb.Alpha;
            dlg.colorBar.IsAlphaDisplayed = rgbA;
            if (rgbA)
            {
                // precalculated alpha and anchors indices for later
                double alphaValue = dlg.colorPicker.Accumulator.GetValue(newChannel);
                // Each anchor pulls the palette toward one primary. At z = (0.1, 0.1) the red
                // distance is 0, so red is 1; green is 0.8 away, giving (0.2)² = 0.04; blue is
                // about 0.894 away, giving about 0.011. That point is almost pure red.
                Point redAnchor = new Point(0.1, 0.1);
                Point greenAnchor = new Point(0.9, 0.1);
                Point blueAnchor = new Point(0.5, 0.9);

                // mixing function
                dlg.palette.Mixer = z =>
                {
                    double r = (redAnchor - z).Length;
                    double g = (greenAnchor - z).Length;
                    double b = (blueAnchor - z).Length;
                    // The weight falls off quadratically with distance and is 0 beyond 1, so no
                    // channel ever goes negative. The alpha is the value captured when the channel
                    // switched and does not follow later alpha edits.
                    r = r > 1 ? 0 : (1 - r) * (1 - r);
                    g = g > 1 ? 0 : (1 - g) * (1 - g);
                    b = b > 1 ? 0 : (1 - b) * (1 - b);
                    return RgbColor.FromScRgb(alphaValue, r, g, b);
                };
            }

            var color = dlg.colorPicker.Color;
            // Old and new color are the same because only the channel changed. For alpha,
            // InvalidatePalettes reassigns only the bar, so the anchor blend set above stays on
            // the palette.
            dlg.InvalidatePalettes(color, color, oldChannel, newChannel);
        }

        #endregion

        #region Constructor

        public ColorDialog()
            : this(Colors.Black)
        { }
        /// <summary>
        /// The color is only stored here. It reaches the picker in OnSourceInitialized, after
        /// InitializeComponent has created the named controls.
        /// </summary>
        public ColorDialog(System.Windows.Media.Color currentColor)
        {
            this.currentColor = currentColor;
            this.InitializeComponent();
        }

        #endregion

        #region Event/abstract overrides

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The channel is set before the color, so the color is laid out against Hue. If the
            // property still holds its default Hue, this assignment does not itself raise the
            // change callback.
            this.ActiveChannel = ColorSpaces.Hsv.Hue;
            this.colorPicker.Color = currentColor.ToHsv();
        }

        #endregion

        #region Event handlers

        private void NumericBoxLoadedHandler(object sender, RoutedEventArgs e)
        {
            // Each box's Tag must hold the ColorChannel it edits; otherwise the cast below throws.
            var box = (NumericBox)e.Source;

            var binding = new Binding("Color");
            binding.Source = colorPicker;
            binding.Mode = BindingMode.TwoWay;
            // The converter maps the picker's whole color to this box's single channel and back,
            // using the picker's Accumulator. Edits in the box therefore flow into the picker's
            // Color.
            binding.Converter = new ClassicChannelSplitter(
                (ColorChannel)box.Tag, this.colorPicker.Accumulator);
            box.SetBinding(NumericBox.ValueProperty, binding);
        }

        private void ChannelSelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            // The selected channel becomes the one the palette and the bar show.
            ActiveChannel = (ColorChannel)((ListBox)sender).SelectedValue;
        }

        private void OKButtonHandler(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, and ShowDialog
            // returns true.
            DialogResult = true;
        }
        private void ColorChangedHandler(object sender,
            RoutedPropertyChangedEventArgs<IColor> e)
        {
            // The channel stays the same, so only the mixers' captured channel values need
            // rebuilding.
            InvalidatePalettes(e.OldValue, e.NewValue, ActiveChannel, ActiveChannel);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Every mixer below captures values from newColor at call time, so the method must run
        /// again whenever the color or the channel changes. Bar mixers use 1 - z.Y so the top of
        /// the bar is the channel's maximum, and their inverses keep x at 0.5. Palette mixers hold
        /// the active channel at fixedChannelValue and spread the other two across x and y.
        /// </summary>
        private void InvalidatePalettes(IColor oldColor, IColor newColor,
            ColorChannel oldChannel, ColorChannel newChannel)
        {
            var rgbColor = newColor.Translate(ColorSpaces.Rgb);
            var hsvColor = newColor.Translate(ColorSpaces.Hsv);
            var labColor = newColor.Translate(ColorSpaces.Lab);

            double alphaValue = rgbColor.ScAlpha;
            // This is the active channel's value from the picker's Accumulator. It is the
            // coordinate the palette keeps constant.
            double fixedChannelValue = this.colorPicker.Accumulator.GetValue(newChannel);
            if (newChannel == StaticHelper.ccRgbA)
            {
                // For alpha only the bar is replaced; the palette keeps the blend set in
                // OnActiveChannelChanged.
                colorBar.Mixer = z => RgbColor.FromScRgb(1 - z.Y,
                    rgbColor.ScRed, rgbColor.ScGreen, rgbColor.ScBlue);
                colorBar.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(0.5, 1 - rgb.ScAlpha);
                    };

            }
            else if (newChannel == StaticHelper.ccRgbR)
            {
                colorBar.Mixer = z => RgbColor.FromScRgb(alphaValue, 1 - z.Y,
                    rgbColor.ScGreen, rgbColor.ScBlue);
                colorBar.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(0.5, 1 - rgb.ScRed);
                    };

                // With red fixed, z = (0.25, 0.75) gives green 0.25 and blue 0.25. The inverse
                // maps that color back to (blue, 1 - green) = (0.25, 0.75), the same point.
                palette.Mixer = z => RgbColor.FromScRgb(alphaValue, fixedChannelValue, 1 - z.Y, z.X);
                palette.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(rgb.ScBlue, 1 - rgb.ScGreen);
                    };
            }
            else if (newChannel == StaticHelper.ccRgbG)
            {
                colorBar.Mixer = z => RgbColor.FromScRgb(alphaValue, rgbColor.ScRed, 1 - z.Y,
                    rgbColor.ScBlue);
                colorBar.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(0.5, 1 - rgb.ScGreen);
                    };

                palette.Mixer = z => RgbColor.FromScRgb(alphaValue, 1 - z.Y, fixedChannelValue, z.X);
                palette.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(rgb.ScBlue, 1 - rgb.ScRed);
                    };
            }
            else if (newChannel == StaticHelper.ccRgbB)
            {
                colorBar.Mixer = z => RgbColor.FromScRgb(alphaValue, rgbColor.ScRed, rgbColor.ScGreen,
                    1 - z.Y);
                colorBar.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(0.5, 1 - rgb.ScBlue);
                    };

                palette.Mixer = z => RgbColor.FromScRgb(alphaValue, z.X, 1 - z.Y, fixedChannelValue);
                palette.InverseMixer = c =>
                    {
                        var rgb = c.Translate(ColorSpaces.Rgb);
                        return new Point(rgb.ScRed, 1 - rgb.ScGreen);
                    };
            }
            else // Hsv
                if (newChannel == StaticHelper.ccHsvH)
                {
                    // Scaling by 0.9999 makes the top row give hue 0.9999 rather than a full 1.
                    // Every other row is scaled slightly too.
                    colorBar.Mixer = z => HsvColor.FromScHsv(alphaValue, 0.9999 * (1 - z.Y),
                        hsvColor.ScSaturation, hsvColor.ScValue);
                    colorBar.InverseMixer = c =>
                        {
                            var hsv = c.Translate(ColorSpaces.Hsv);
                            return new Point(0.5, 1 - hsv.ScHue);
                        };

                    // Hue is fixed, saturation grows to the right and value grows upward.
                    palette.Mixer = z => HsvColor.FromScHsv(alphaValue, fixedChannelValue, z.X, 1 - z.Y);
                    palette.InverseMixer = c =>
                        {
                            var hsv = c.Translate(ColorSpaces.Hsv);
                            return new Point(hsv.ScSaturation, 1 - hsv.ScValue);
                        };
                }
                else if (newChannel == StaticHelper.ccHsvS)
                {
                    colorBar.Mixer = z => HsvColor.FromScHsv(alphaValue, hsvColor.ScHue,
                        1 - z.Y, hsvColor.ScValue);
                    colorBar.InverseMixer = c =>
                    {
                        var hsv = c.Translate(ColorSpaces.Hsv);
                        return new Point(0.5, 1 - hsv.ScSaturation);
                    };

                    palette.Mixer = z => HsvColor.FromScHsv(alphaValue, z.X, fixedChannelValue, 1 - z.Y);
                    palette.InverseMixer = c =>
                    {
                        var hsv = c.Translate(ColorSpaces.Hsv);
                        return new Point(hsv.ScHue, 1 - hsv.ScValue);
                    };
                }
                else if (newChannel == StaticHelper.ccHsvV)
                {
                    colorBar.Mixer = z => HsvColor.FromScHsv(alphaValue, hsvColor.ScHue,
                        hsvColor.ScSaturation, 1 - z.Y);
                    colorBar.InverseMixer = c =>
                    {
                        var hsv = c.Translate(ColorSpaces.Hsv);
                        return new Point(0.5, 1 - hsv.ScValue);
                    };

                    palette.Mixer = z => HsvColor.FromScHsv(alphaValue, z.X, 1 - z.Y, fixedChannelValue);
                    palette.InverseMixer = c =>
                    {
                        var hsv = c.Translate(ColorSpaces.Hsv);
                        return new Point(hsv.ScHue, 1 - hsv.ScSaturation);
                    };
                }
                else // Lab
                    if (newChannel == StaticHelper.ccLabL)
                    {
                        colorBar.Mixer = z => LabColor.FromScLab(alphaValue, 1 - z.Y, labColor.ScA, labColor.ScB);
                        colorBar.InverseMixer = c =>
                        {
                            var lab = c.Translate(ColorSpaces.Lab);
                            return new Point(0.5, 1 - lab.ScLightness);
                        };

                        // The a and b components are centered: z = (0.8, 0.3) gives a = 0.3 and b
                        // = 0.2. The inverse gives (0.3 + 0.5, 0.5 - 0.2) = (0.8, 0.3), and the
                        // palette's center is a = b = 0.
                        palette.Mixer = z => LabColor.FromScLab(alphaValue, fixedChannelValue, z.X - 0.5, 0.5 - z.Y);
                        palette.InverseMixer = c =>
                        {
                            var lab = c.Translate(ColorSpaces.Lab);
                            return new Point(lab.ScA + 0.5, 0.5 - lab.ScB);
                        };
                    }
                    else if (newChannel == StaticHelper.ccLabA)
                    {
                        // The bar runs from a = 0.5 at the top to a = -0.5 at the bottom, with its
                        // middle at 0.
                        colorBar.Mixer = z => LabColor.FromScLab(alphaValue, labColor.ScLightness, 0.5 - z.Y, labColor.ScB);
                        colorBar.InverseMixer = c =>
                        {
                            var lab = c.Translate(ColorSpaces.Lab);
                            return new Point(0.5, 0.5 - lab.ScA);
                        };

                        palette.Mixer = z => LabColor.FromScLab(alphaValue, 1 - z.Y, fixedChannelValue, z.X - 0.5);
                        palette.InverseMixer = c =>
                        {
                            var lab = c.Translate(ColorSpaces.Lab);
                            return new Point(lab.ScB + 0.5, 1 - lab.ScLightness);
                        };
                    }
                    else if (newChannel == StaticHelper.ccLabB)
                    {
                        colorBar.Mixer = z => LabColor.FromScLab(alphaValue, labColor.ScLightness, labColor.ScA, 0.5 - z.Y);
                        colorBar.InverseMixer = c =>
                        {
                            var lab = c.Translate(ColorSpaces.Lab);
                            return new Point(0.5, 0.5 - lab.ScB);
                        };

                        palette.Mixer = z => LabColor.FromScLab(alphaValue, 1 - z.Y, z.X - 0.5, fixedChannelValue);
                        palette.InverseMixer = c =>
                        {
                            var lab = c.Translate(ColorSpaces.Lab);
                            return new Point(lab.ScA + 0.5, 1 - lab.ScLightness);
                        };
                    }
        }

        #endregion

        #region Fields/Properties

        /// <summary>
        /// This is read only in OnSourceInitialized. Setting it after the window's source is
        /// initialized does not move the picker.
        /// </summary>
        public System.Windows.Media.Color CurrentColor { get { return currentColor; } set { currentColor = value; } }
        /// <summary>
        /// Returns whatever the picker currently holds, converted to a media color. This is the
        /// dialog's result whether or not OK was pressed.
        /// </summary>
        public System.Windows.Media.Color Color { get { return colorPicker.Color.ToColor(); } }

        private static readonly
            DependencyProperty ActiveChannelProperty;
        /// <summary>
        /// Storing the channel in a dependency property routes every assignment, including the
        /// list's selection handler, through coercion and the change callback.
        /// </summary>
        private System.Windows.Art.ColorChannel ActiveChannel
        {
            get { return (ColorChannel)GetValue(ActiveChannelProperty); }
            set { SetValue(ActiveChannelProperty, value); }
        }

        private System.Windows.Media.Color currentColor;

        #endregion
    }
}
