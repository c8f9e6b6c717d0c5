/*
 * Exposes a bindable Color on an element and keeps it in step with a ColorAccumulator that belongs
 * to this instance. Color and the private InternalColor copy each other in their change callbacks.
 * InternalColor is also bound two-way to the accumulator's Color, so a change on either side
 * reaches the other. Each change of Color raises the bubbling ColorChanged event with the old and
 * new colours. The constructor must give the instance its accumulator before the binding is made,
 * because the binding takes that object as its source.
 */
using System.Windows;
using System.Windows.Art;

namespace System.Windows.Elements {
    public class ColorPicker : FrameworkElement {
        /// <summary>
        /// Only this class can write Accumulator through the key; other code reads it through
        /// AccumulatorProperty.
        /// </summary>
        private static readonly DependencyPropertyKey AccumulatorKey;

        private static readonly DependencyProperty AccumulatorProperty;

        /// <summary>
        /// Acts as the private binding target, so the binding to the accumulator never displaces a
        /// value or binding that callers put on Color itself.
        /// </summary>
        private static readonly DependencyProperty InternalColorProperty;

        public static readonly DependencyProperty ColorProperty;

        public static readonly RoutedEvent ColorChangedEvent =
            EventManager.RegisterRoutedEvent(
                "ColorChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<IColor>),
                typeof(ColorPicker));

        public event RoutedPropertyChangedEventHandler<IColor> ColorChanged {
            add {
                this.AddHandler(ColorChangedEvent, value);
            }
            remove {
                this.RemoveHandler(ColorChangedEvent, value);
            }
        }

        protected virtual void OnColorChanged(IColor oldValue, IColor newValue) {
            RoutedPropertyChangedEventArgs<IColor> e = new RoutedPropertyChangedEventArgs<IColor>(
                oldValue,
                newValue);
            e.RoutedEvent = ColorPicker.ColorChangedEvent;
            this.RaiseEvent(e);
        }

        static ColorPicker() {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ColorPicker),
                new FrameworkPropertyMetadata(typeof(ColorPicker)));

            // Black is the default for Color and InternalColor and the start colour of the default
            // accumulator. That accumulator is created once in the metadata, so each picker sets
            // its own in the constructor rather than share it.
            RgbColor value = ColorSpaceConverter.ToRgb(Media.Colors.Black);
            AccumulatorKey =
                DependencyProperty.RegisterReadOnly(
                    "Accumulator",
                    typeof(ColorAccumulator),
                    typeof(ColorPicker),
                    new FrameworkPropertyMetadata(new ColorAccumulator(value)));
            AccumulatorProperty =
                AccumulatorKey.DependencyProperty;

            ColorProperty =
                DependencyProperty.Register(
                    "Color",
                    typeof(IColor),
                    typeof(ColorPicker),
                    new FrameworkPropertyMetadata(value, OnColorChanged));

            InternalColorProperty =
                DependencyProperty.Register(
                    "InternalColor",
                    typeof(IColor),
                    typeof(ColorPicker),
                    new FrameworkPropertyMetadata(value, OnInternalColorChanged));
        }

        public ColorPicker() {
            this.SetValue(AccumulatorKey, new ColorAccumulator(ColorSpaceConverter.ToRgb(Media.Colors.Black)));
            // Must come after the SetValue above, because the binding takes whichever accumulator
            // instance is present when it is created.
            this.InitializeBindings();
        }

        private void InitializeBindings() {
            Data.Binding colorBinding = new Data.Binding("Color");
            // The source is fixed to this accumulator object, so the binding reads and writes that
            // instance's Color property.
            colorBinding.Source = this.Accumulator;
            colorBinding.Mode = Data.BindingMode.TwoWay;
            this.SetBinding(InternalColorProperty, colorBinding);
        }

        /// <summary>
        /// Runs for every change to Color, including one that returns from InternalColor. Copying
        /// the value to InternalColor lets the two-way binding carry it on to the accumulator. The
        /// back-and-forth stops because WPF raises no change when a property is set to the value it
        /// already holds.
        /// </summary>
        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ColorPicker colorPicker = (ColorPicker)d;
            IColor newValue = (IColor)e.NewValue;

            colorPicker.SetValue(InternalColorProperty, newValue);

            colorPicker.OnColorChanged((IColor)e.OldValue, newValue);
        }

        /// <summary>
        /// Completes the loop for changes that start in the accumulator: the binding updates
        /// InternalColor, this copies the value to Color, and OnColorChanged then raises
        /// ColorChanged.
        /// </summary>
        private static void OnInternalColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ColorPicker colorPicker = (ColorPicker)d;
            IColor newValue = (IColor)e.NewValue;

            colorPicker.SetValue(ColorProperty, newValue);
        }

        public ColorAccumulator Accumulator {
            get {
                return (ColorAccumulator)this.GetValue(AccumulatorProperty);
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
