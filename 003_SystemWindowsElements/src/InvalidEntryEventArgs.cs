using System;
using System.Windows;

namespace System.Windows.Elements {
    public delegate void InvalidEntryEventHandler(Object sender, InvalidEntryEventArgs e);

    /// <summary>
    /// Raised by NumericBox when text is rejected; Text is the rejected text.
    /// </summary>
    public class InvalidEntryEventArgs : RoutedEventArgs {
        public InvalidEntryEventArgs(RoutedEvent routedEvent, String text)
            : base(routedEvent) {
            this.Text = text;
        }

        public String Text { get; private set; }

        protected override void InvokeEventHandler(Delegate genericHandler, Object genericTarget) {
            ((InvalidEntryEventHandler)genericHandler)(genericTarget, this);
        }
    }
}
