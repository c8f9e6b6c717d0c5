/*
 * Pairs one colour channel with its own NumericBox. Style and value range pass straight through to
 * that box, and the box is tagged with the channel; Postfix is only stored.
 */
using System;
using System.Windows;
using System.Windows.Art;
using System.Windows.Controls;

namespace System.Windows.Elements {
    internal class ListBoxChannelItem {
        /// <summary>
        /// Created with the item and never replaced, so a style or range set before the box is
        /// shown is kept.
        /// </summary>
        private readonly NumericBox child = new NumericBox();

        private ColorChannel channel;
        private String postfix;

        public ColorChannel Channel {
            get {
                return this.channel;
            }
            set {
                this.channel = value;
                // The box carries the channel in Tag, so code that holds only the box can tell
                // which channel it edits.
                this.child.Tag = value;
            }
        }

        public String Postfix {
            get {
                return this.postfix;
            }
            set {
                postfix = value;
            }
        }

        public NumericBox Child {
            get {
                return this.child;
            }
        }

        public Style NumericStyle {
            get {
                return this.child.Style;
            }
            set {
                this.child.Style = value;
            }
        }

        public Decimal MinValue {
            get {
                return this.child.MinValue;
            }
            set {
                this.child.MinValue = value;
            }
        }

        public Decimal MaxValue {
            get {
                return this.child.MaxValue;
            }
            set {
                this.child.MaxValue = value;
            }
        }
    }
}
