/*
 * Loads the colour picker cursor once, when the class is first used. Exposes the colour channels
 * of the RGB, HSV, HSL and Lab spaces from ColorSpaces as static fields and properties. Also
 * declares dictionaries keyed by channel whose value types map a point to a colour, and a colour
 * back to a point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Art;

namespace System.Windows.Elements {
    internal static class StaticHelper {
        /// <summary>
        /// Loaded from an embedded resource in a static initializer, so a failure surfaces as a
        /// TypeInitializationException on first use of any member of this class. Each read of
        /// ColorPickerCursor returns this same Cursor.
        /// </summary>
        private static readonly Cursor colorPickerCursor = new Cursor(
            Application.GetResourceStream(
            new Uri("/System.Windows.Elements;component/Resources/ColorPickerCursor.cur",
            UriKind.RelativeOrAbsolute)).Stream);

        private static readonly Dictionary<ColorChannel, Func<Point, IColor>> MixersColorBar = new Dictionary<ColorChannel, Func<Point, IColor>>();
        private static readonly Dictionary<ColorChannel, Func<Point, IColor>> MixersPalette = new Dictionary<ColorChannel, Func<Point, IColor>>();
        private static readonly Dictionary<ColorChannel, Func<IColor, Point>> InverseMixersColorBar = new Dictionary<ColorChannel, Func<IColor, Point>>();
        private static readonly Dictionary<ColorChannel, Func<IColor, Point>> InverseMixersPalette = new Dictionary<ColorChannel, Func<IColor, Point>>();

        /// <summary>
        /// These fields read ColorSpaces once, when the class is initialized, while the properties
        /// below read it on each call. The HSL channels are available only as these fields, since
        /// no property exposes them.
        /// </summary>
        internal static readonly ColorChannel 
            ccRgbA = ColorSpaces.Rgb.Alpha,
            ccRgbR = ColorSpaces.Rgb.Red,
            ccRgbG = ColorSpaces.Rgb.Green,
            ccRgbB = ColorSpaces.Rgb.Blue,
            ccLabL = ColorSpaces.Lab.Lightness,
            ccLabA = ColorSpaces.Lab.a,
            ccLabB = ColorSpaces.Lab.b,
            ccHsvH = ColorSpaces.Hsv.Hue,
            ccHsvS = ColorSpaces.Hsv.Saturation,
            ccHsvV = ColorSpaces.Hsv.Value,
            ccHslH = ColorSpaces.Hsl.Hue,
            ccHslS = ColorSpaces.Hsl.Saturation,
            ccHslL = ColorSpaces.Hsl.Lightness;


        public static Cursor ColorPickerCursor {
            get {
                return StaticHelper.colorPickerCursor;
            }
        }

        public static ColorChannel RgbAlpha {
            get {
                return ColorSpaces.Rgb.Alpha;
            }
        }

        public static ColorChannel RgbRed {
            get {
                return ColorSpaces.Rgb.Red;
            }
        }

        public static ColorChannel RgbGreen {
            get {
                return ColorSpaces.Rgb.Green;
            }
        }

        public static ColorChannel RgbBlue {
            get {
                return ColorSpaces.Rgb.Blue;
            }
        }

        public static ColorChannel HsvHue {
            get {
                return ColorSpaces.Hsv.Hue;
            }
        }

        public static ColorChannel HsvSaturation {
            get {
                return ColorSpaces.Hsv.Saturation;
            }
        }

        public static ColorChannel HsvValue {
            get {
                return ColorSpaces.Hsv.Value;
            }
        }

        public static ColorChannel LabLightness {
            get {
                return ColorSpaces.Lab.Lightness;
            }
        }

        public static ColorChannel LabA {
            get {
                return ColorSpaces.Lab.a;
            }
        }

        public static ColorChannel LabB {
            get {
                return ColorSpaces.Lab.b;
            }
        }
    }
}
