using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Windows.Art {
    /// <summary>
    /// Holds the current colour and the last value of every RGB, HSV and Lab channel. A channel
    /// the colour leaves undefined keeps its last value: the hue of a grey, the saturation of
    /// black. Setting one channel composes a new colour in that channel's space from the kept
    /// values.
    /// </summary>
    public class ColorAccumulator : INotifyPropertyChanged {
        private static readonly ColorSpace[] Spaces = { ColorSpaces.Rgb, ColorSpaces.Hsv, ColorSpaces.Lab };

        private readonly Dictionary<ColorChannel, Double> values = new Dictionary<ColorChannel, Double>();
        private IColor color;

        public ColorAccumulator(RgbColor color) {
            this.Color = color;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IColor Color {
            get {
                return this.color;
            }
            set {
                if (ReferenceEquals(this.color, value)) {
                    return;
                }
                this.color = value;
                this.Remember(value);
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null) {
                    handler(this, new PropertyChangedEventArgs("Color"));
                }
            }
        }

        public Double GetValue(ColorChannel channel) {
            return this.values[channel];
        }

        /// <summary>
        /// Sets one channel, keeping the others of its space, and returns the new colour.
        /// </summary>
        public IColor SetValue(ColorChannel channel, Double value) {
            ColorSpace space = channel.Space;
            Double[] components = new Double[4];
            components[0] = this.values[ColorSpaces.Rgb.Alpha];
            foreach (ColorChannel other in space.Channels) {
                components[other.Index] = this.values[other];
            }
            components[channel.Index] = value;
            this.Color = space.Compose(components);
            return this.color;
        }

        private void Remember(IColor value) {
            foreach (ColorSpace space in Spaces) {
                Double[] components = space.Components(value);
                // A colour's own space defines all its channels; converted to HSV, a grey has no
                // hue and black no saturation either.
                Boolean own = space.Owns(value);
                foreach (ColorChannel channel in space.Channels) {
                    Boolean undefined = !own && space == ColorSpaces.Hsv
                        && ((channel.Index == 1 && components[2] == 0) || (channel.Index != 3 && components[3] == 0));
                    if (!undefined || !this.values.ContainsKey(channel)) {
                        this.values[channel] = components[channel.Index];
                    }
                }
            }
        }
    }
}
