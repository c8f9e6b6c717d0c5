/*
 * A TextBox that accepts only text that parses as a number, and keeps a nullable Decimal Value in
 * step with its Text. Typed input is checked in OnPreviewTextInput against the text it would
 * produce, and blocked when that text does not parse. Other edits are checked in OnTextChanged and
 * undone to the last valid text. Each new Value is clamped to MinValue and MaxValue and rounded in
 * integer mode; when that changes a parsed number, the Text is rewritten to match. Flags raised
 * just before a Text change tell OnTextChanged which kind of change it is handling.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace System.Windows.Elements {
    public class NumericBox : TextBox {
        private const String Minus = "-";

        /// <summary>
        /// Null means no number; coercion replaces it with MinValue whenever IsNullAllowed is
        /// false.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(Decimal?),
                typeof(NumericBox),
                new FrameworkPropertyMetadata(
                    (Decimal?)null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnValueChanged,
                    CoerceValue));

        public static readonly DependencyProperty IsNullAllowedProperty =
            DependencyProperty.Register(
                "IsNullAllowed",
                typeof(Boolean),
                typeof(NumericBox),
                new FrameworkPropertyMetadata(
                    true,
                    OnIsNullAllowedChanged));

        public static readonly DependencyProperty IsIntegerModeProperty =
            DependencyProperty.Register(
                "IsIntegerMode",
                typeof(Boolean),
                typeof(NumericBox),
                new FrameworkPropertyMetadata(false, OnIsIntegerModeChanged));

        /// <summary>
        /// The default is 0, so under default settings a negative entry is clamped: typing "-5"
        /// sets Value to 0 and rewrites the Text to "0".
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register(
                "MinValue",
                typeof(Decimal),
                typeof(NumericBox),
                new FrameworkPropertyMetadata(0m, OnMinValueChanged, CoerceMinValue));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register(
                "MaxValue",
                typeof(Decimal),
                typeof(NumericBox),
                new FrameworkPropertyMetadata(Decimal.MaxValue, OnMaxValueChanged, CoerceMaxValue));

        public static readonly RoutedEvent InvalidEntryEvent =
            EventManager.RegisterRoutedEvent(
                "InvalidEntry",
                RoutingStrategy.Bubble,
                typeof(InvalidEntryEventHandler),
                typeof(NumericBox));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent(
                "ValueChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<Decimal?>),
                typeof(NumericBox));

        /// <summary>
        /// Null data gives false, while data that holds no text counts as an empty entry and is
        /// accepted.
        /// </summary>
        private Boolean TryParse(IDataObject data) {
            Boolean canParse = false;

            if (data != null) {
                String text = data.GetData(DataFormats.Text) as String;
                canParse = this.TryParse(text);
            }

            return canParse;
        }

        private Boolean TryParse(String text) {
            // Stays set for the whole parse so CoerceValue records any coercion and OnValueChanged
            // leaves the Text alone, since the Text is already being edited.
            this.isParsingFlag = true;

            Boolean canParse = false;
            Decimal? value = null;

            // Empty text means no number: Value becomes null, or 0 when nulls are not allowed, and
            // coercion then raises 0 to MinValue if needed.
            if (String.IsNullOrEmpty(text)) {
                canParse = true;
                if (!this.IsNullAllowed) {
                    value = 0m;
                }
            }
            else if (text.Trim() == NumericBox.Minus) {
                canParse = true;
                if (!this.IsNullAllowed) {
                    value = 0m;
                }
            }
            else if (this.IsIntegerMode) {
                Int64 valuei = 0;

                // The null provider means the current culture. NumberStyles.Integer allows a sign
                // and surrounding white space but no decimal point, so "12.5" is rejected here.
                canParse = Int64.TryParse(
                    text,
                    NumberStyles.Integer,
                    null,
                    out valuei);

                if (canParse) {
                    value = valuei;
                }
            }
            else {
                Decimal valued = 0;

                // NumberStyles.Number also allows the current culture's decimal point and group
                // separators, so "1,234.5" parses where the culture uses those symbols.
                canParse = Decimal.TryParse(
                    text,
                    NumberStyles.Number,
                    null,
                    out valued);

                if (canParse) {
                    value = valued;
                }
            }

            if (canParse) {
                // The setter coerces, so Value can end up different from the parsed number;
                // CoerceValue flags that case for OnTextChanged.
                this.Value = value;
            }
            else {
                InvalidEntryEventArgs e = new InvalidEntryEventArgs(
                    InvalidEntryEvent,
                    text);

                this.OnInvalidEntry(e);
            }

            this.isParsingFlag = false;

            return canParse;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e) {
            // Copies the caret, selection and text so the result of the input can be worked out
            // without touching the box.
            Int32 newCaretIndex = this.CaretIndex;
            Int32 newSelectionStart = this.SelectionStart;
            Int32 newSelectionLength = this.SelectionLength;

            String newText = this.Text;

            // A read-only box, or one that the input would take past MaxLength, may not take the
            // text as built below, so nothing is parsed or locked here and OnTextChanged checks
            // whatever change does arrive.
            if (this.IsReadOnly || (this.MaxLength > 0 && newText.Length - newSelectionLength + e.Text.Length > this.MaxLength)) {
                base.OnPreviewTextInput(e);
                return;
            }

            // Typed text replaces the selection, and a caret at the end of the selection moves
            // back by its length. Example: "1234" with start 1, length 2 and caret 3 becomes "14"
            // with caret 1, and typing "9" then gives "194".
            if (newSelectionLength > 0) {
                if (newCaretIndex > newSelectionStart) {
                    newCaretIndex -= newSelectionLength;
                }

                newText = newText.Remove(newSelectionStart, newSelectionLength);
            }

            String textExpected = (newCaretIndex < newText.Length)
                ? newText.Substring(0, newCaretIndex) + e.Text + newText.Substring(newCaretIndex)
                : newText + e.Text;

            // Marking the event handled drops the input, so text that does not parse never reaches
            // Text; TryParse has already raised InvalidEntry for it.
            e.Handled = !this.TryParse(textExpected);

            if (!e.Handled) {
                // The lock is taken here and released in the OnTextChanged that this input causes,
                // on the same thread. Monitor counts repeated entries by one thread.
                System.Threading.Monitor.Enter(this.syncLock);

                // The text was parsed above, so OnTextChanged does not parse it again.
                this.skipValidationFlag = true;

                base.OnPreviewTextInput(e);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e) {
            // This change came from this method setting Text further down. It is neither parsed
            // nor passed to base, and the lock taken before that set is released.
            if (this.undoTextChangesFlag) {
                this.undoTextChangesFlag = false;
                System.Threading.Monitor.Exit(this.syncLock);

                return;
            }

            Boolean success;

            if (!this.skipValidationFlag) {
                // Edits that do not pass through OnPreviewTextInput, such as deletions and pastes,
                // are parsed here.
                success = this.TryParse(this.Text);
            }
            else {
                this.skipValidationFlag = false;
                System.Threading.Monitor.Exit(this.syncLock);

                success = true;
            }

            // A rejected edit is replaced by the last valid text. That set calls this method
            // again, which takes the first branch. Neither call reaches base.OnTextChanged, so
            // TextChanged handlers never see the rejected text.
            if (!success) {
                System.Threading.Monitor.Enter(this.syncLock);

                this.undoTextChangesFlag = true;
                this.Text = this.lastValidText;

                return;
            }

            // The parsed number was clamped or rounded, so the Text is rewritten to the coerced
            // Value. Example: with MaxValue 100, typing "150" sets Value to 100 and the Text
            // becomes "100".
            if (this.coercedWhileParsingFlag) {
                this.coercedWhileParsingFlag = false;

                System.Threading.Monitor.Enter(this.syncLock);

                this.undoTextChangesFlag = true;
                this.Text = this.Value.ToString();
            }

            // Read after any rewrite above, so it holds the text actually shown.
            this.lastValidText = this.Text;

            base.OnTextChanged(e);
        }

        public Decimal? Value {
            get { 
                return (Decimal?)this.GetValue(NumericBox.ValueProperty);
            }
            set {
                // Coerces here before storing; the metadata callback then applies the same rules
                // again.
                this.SetValue(NumericBox.ValueProperty, NumericBox.CoerceValue(this, value));
            }
        }

        private static Object CoerceValue(DependencyObject d, Object value) {
            NumericBox numericBox = (NumericBox)d;

            // Checks run in order: null, below MinValue, above MaxValue, then integer rounding.
            // Each coercion made during a parse is recorded, so OnTextChanged rewrites the Text.
            if (value == null) {
                if (numericBox.IsNullAllowed) {
                    return null;
                }
                else {
                    if (numericBox.isParsingFlag) {
                        numericBox.coercedWhileParsingFlag = true;
                    }

                    return numericBox.MinValue;
                }
            }
            else {
                Decimal valueAsDecimal = (Decimal)value;

                Decimal minValue = numericBox.MinValue;
                if (valueAsDecimal < minValue) {
                    if (numericBox.isParsingFlag) {
                        numericBox.coercedWhileParsingFlag = true;
                    }

                    return minValue;
                }

                Decimal maxValue = numericBox.MaxValue;
                if (valueAsDecimal > maxValue) {
                    if (numericBox.isParsingFlag) {
                        numericBox.coercedWhileParsingFlag = true;
                    }

                    return maxValue;
                }

                if (numericBox.IsIntegerMode) {
                    // Math.Round on a Decimal rounds halves to even, so in integer mode 2.5
                    // becomes 2 and 3.5 becomes 4.
                    Decimal roundedValue = Math.Round(valueAsDecimal);
                    if (valueAsDecimal != roundedValue) {
                        if (numericBox.isParsingFlag) {
                            numericBox.coercedWhileParsingFlag = true;
                        }

                        return roundedValue;
                    }
                }

                return value;
            }
        }

        protected static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericBox numericBox = (NumericBox)d;

            Decimal? oldValue = (Decimal?)e.OldValue;
            Decimal? newValue = (Decimal?)e.NewValue;

            // Outside a parse, the change came from code or from re-coercion after a limit
            // changed, so the Text is rewritten. The lock and skip flag let the resulting
            // OnTextChanged accept it without parsing. A null Value gives empty text.
            if (!numericBox.isParsingFlag) {
                System.Threading.Monitor.Enter(numericBox.syncLock);

                numericBox.skipValidationFlag = true;
                numericBox.Text = newValue.ToString();
            }
            
            // Raised for every change, whether typed or set from code.
            RoutedPropertyChangedEventArgs<Decimal?> args = new RoutedPropertyChangedEventArgs<Decimal?>(oldValue, newValue, ValueChangedEvent);
            numericBox.OnValueChanged(args);
        }

        public Boolean IsNullAllowed {
            get {
                return (Boolean)this.GetValue(NumericBox.IsNullAllowedProperty);
            }
            set {
                this.SetValue(NumericBox.IsNullAllowedProperty, value);
            }
        }

        protected static void OnIsNullAllowedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericBox numericBox = (NumericBox)d;

            Boolean oldValue = (Boolean)e.OldValue;
            Boolean newValue = (Boolean)e.NewValue;

            // Turning nulls off replaces a missing Value with MinValue; turning them on leaves
            // Value as it is.
            if (!newValue) {
                if (!numericBox.Value.HasValue) {
                    numericBox.Value = numericBox.MinValue;
                }
            }
        }

        public Boolean IsIntegerMode {
            get {
                return (Boolean)this.GetValue(NumericBox.IsIntegerModeProperty);
            }
            set {
                this.SetValue(NumericBox.IsIntegerModeProperty, value);
            }
        }

        protected static void OnIsIntegerModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericBox numericBox = (NumericBox)d;

            Boolean oldValue = (Boolean)e.OldValue;
            Boolean newValue = (Boolean)e.NewValue;

            if (newValue) {
                // The limits are re-coerced first, so Value is then rounded and clamped against
                // the rounded limits. Switching integer mode off leaves the rounded values as they
                // are.
                numericBox.CoerceValue(NumericBox.MinValueProperty);
                numericBox.CoerceValue(NumericBox.MaxValueProperty);
                numericBox.CoerceValue(NumericBox.ValueProperty);
            }
        }

        public Decimal MinValue {
            get {
                return (Decimal)this.GetValue(NumericBox.MinValueProperty);
            }
            set {
                this.SetValue(NumericBox.MinValueProperty, value);
            }
        }

        private static void OnMinValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericBox numericBox = (NumericBox)d;

            // MaxValue is re-coerced so it never stays below the new MinValue. WPF coerces from
            // the value last set: raising MinValue to 50 over a set MaxValue of 20 gives 50, and
            // lowering MinValue to 0 again gives 20 back.
            numericBox.CoerceValue(NumericBox.MaxValueProperty);
            numericBox.CoerceValue(NumericBox.ValueProperty);
        }

        private static Object CoerceMinValue(DependencyObject d, Object value) {
            NumericBox numericBox = (NumericBox)d;

            // MinValue is not checked against MaxValue here; CoerceMaxValue raises MaxValue
            // instead.
            if (numericBox.IsIntegerMode) {
                return Math.Round((Decimal)value);
            }

            return value;
        }

        public Decimal MaxValue {
            get {
                return (Decimal)this.GetValue(NumericBox.MaxValueProperty);
            }
            set {
                this.SetValue(NumericBox.MaxValueProperty, value);
            }
        }

        private static void OnMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            NumericBox numericBox = (NumericBox)d;

            numericBox.CoerceValue(NumericBox.ValueProperty);
        }

        private static Object CoerceMaxValue(DependencyObject d, Object value) {
            NumericBox numericBox = (NumericBox)d;

            Decimal maxValue = (Decimal)value;

            // A MaxValue below MinValue is returned as MinValue, which in integer mode
            // CoerceMinValue has already rounded.
            if (maxValue < numericBox.MinValue) {
                return numericBox.MinValue;
            }
            else if (numericBox.IsIntegerMode) {
                return Math.Round((Decimal)value);
            }

            return value;
        }

        public event InvalidEntryEventHandler InvalidEntry {
            add {
                this.AddHandler(NumericBox.InvalidEntryEvent, value);
            }
            remove {
                this.RemoveHandler(NumericBox.InvalidEntryEvent, value);
            }
        }

        public event RoutedPropertyChangedEventHandler<Decimal?> ValueChanged {
            add {
                this.AddHandler(NumericBox.ValueChangedEvent, value);
            }
            remove {
                this.RemoveHandler(NumericBox.ValueChangedEvent, value);
            }
        }

        protected virtual void OnInvalidEntry(InvalidEntryEventArgs e) {
            this.RaiseEvent(e);
        }

        protected virtual void OnValueChanged(RoutedPropertyChangedEventArgs<Decimal?> e) {
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Taken before each Text change this class starts, and released by the OnTextChanged that
        /// the change triggers.
        /// </summary>
        private Object syncLock = new Object();
        /// <summary>
        /// Set before Text is restored or rewritten, so the resulting OnTextChanged returns at
        /// once.
        /// </summary>
        private Boolean undoTextChangesFlag = false;
        /// <summary>
        /// The text to fall back to when an edit does not parse; it starts empty.
        /// </summary>
        private String lastValidText = String.Empty;
        /// <summary>
        /// Set when Text changes to text already known to be valid, so OnTextChanged skips parsing.
        /// </summary>
        private Boolean skipValidationFlag = false;
        private Boolean isParsingFlag = false;
        /// <summary>
        /// Set by CoerceValue when it changes a value during TryParse; OnTextChanged clears it
        /// after rewriting the Text.
        /// </summary>
        private Boolean coercedWhileParsingFlag = false;
    }
}
