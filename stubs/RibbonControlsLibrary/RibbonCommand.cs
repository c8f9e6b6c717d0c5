// Stands in for the ribbon control library's command: a routed command with a caption, a tooltip
// and Executed handlers. Clicking a control whose Command it is runs those handlers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Windows.Controls.Ribbon
{
    public class RibbonCommand : RoutedCommand
    {
        public RibbonCommand()
        {
            // A class binding on every UIElement catches the command at the control that runs it,
            // wherever that control sits (the ribbon, a drop-down or the application menu).
            CommandManager.RegisterClassCommandBinding(typeof(UIElement), new CommandBinding(this, OnExecuted));
        }

        public string LabelTitle { get; set; }
        public string ToolTipTitle { get; set; }

        public event ExecutedRoutedEventHandler Executed;

        private void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Executed?.Invoke(sender, e);
        }

        // Shows a control's command: its LabelTitle as caption and its ToolTipTitle as tooltip.
        internal static void Show(DependencyObject control, DependencyPropertyChangedEventArgs e)
        {
            var command = e.NewValue as RibbonCommand;
            if (command == null)
            {
                return;
            }
            if (control is HeaderedContentControl headered)
            {
                headered.Header = command.LabelTitle;
            }
            else if (control is HeaderedItemsControl menu)
            {
                menu.Header = command.LabelTitle;
            }
            else if (control is ContentControl content)
            {
                content.Content = command.LabelTitle;
            }
            ((FrameworkElement)control).ToolTip = command.ToolTipTitle;
        }
    }
}
