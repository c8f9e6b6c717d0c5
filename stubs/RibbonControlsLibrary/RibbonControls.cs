// Stands in for the ribbon control library: plain WPF controls under the ribbon's names, each
// showing its RibbonCommand's caption and tooltip and running the command when clicked.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Microsoft.Windows.Controls.Ribbon
{
    /// <summary>
    /// An empty Window in this stub, whereas the library's RibbonWindow draws its own ribbon-style
    /// window frame.
    /// </summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// A bar with the application menu, the quick access toolbar and the title, above the tabs.
    /// </summary>
    [ContentProperty("Tabs")]
    public class Ribbon : DockPanel
    {
        private readonly Menu applicationMenuHost = new Menu();
        private readonly StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly TextBlock title = new TextBlock { Margin = new Thickness(8, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly TabControl tabs = new TabControl();
        private RibbonApplicationMenu applicationMenu;
        private RibbonQuickAccessToolBar quickAccessToolBar;

        public Ribbon()
        {
            bar.Children.Add(applicationMenuHost);
            bar.Children.Add(title);
            SetDock(bar, Dock.Top);
            Children.Add(bar);
            Children.Add(tabs);
            ContextualTabGroups.CollectionChanged += (sender, e) =>
            {
                foreach (RibbonContextualTabGroup group in ContextualTabGroups)
                {
                    group.Owner = this;
                }
                UpdateContextualTabs();
            };
            ((INotifyCollectionChanged)tabs.Items).CollectionChanged += (sender, e) => UpdateContextualTabs();
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public RibbonApplicationMenu ApplicationMenu
        {
            get { return applicationMenu; }
            set
            {
                applicationMenuHost.Items.Remove(applicationMenu);
                applicationMenu = value;
                applicationMenuHost.Items.Add(value);
            }
        }

        public RibbonQuickAccessToolBar QuickAccessToolBar
        {
            get { return quickAccessToolBar; }
            set
            {
                bar.Children.Remove(quickAccessToolBar);
                quickAccessToolBar = value;
                bar.Children.Insert(1, value);
            }
        }

        public ObservableCollection<RibbonContextualTabGroup> ContextualTabGroups { get; } = new ObservableCollection<RibbonContextualTabGroup>();

        public IList Tabs
        {
            get { return tabs.Items; }
        }

        // The XAML loader adds a tab before it sets the tab's ContextualTabGroupLabel, so the tabs
        // are looked at once more when the ribbon has loaded.
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            UpdateContextualTabs();
        }

        // A contextual tab shows only while its group is active, in the group's colour.
        internal void UpdateContextualTabs()
        {
            foreach (RibbonTab tab in tabs.Items.OfType<RibbonTab>().Where(t => !string.IsNullOrEmpty(t.ContextualTabGroupLabel)))
            {
                RibbonContextualTabGroup group = ContextualTabGroups.FirstOrDefault(g => g.Label == tab.ContextualTabGroupLabel);
                bool shown = group != null && group.IsActive;
                tab.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
                tab.Background = group == null ? null : new SolidColorBrush(group.Color);
                if (!shown && tab.IsSelected)
                {
                    tabs.SelectedIndex = 0;
                }
            }
        }
    }

    [ContentProperty("Groups")]
    public class RibbonTab : TabItem
    {
        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTab()
        {
            Content = panel;
        }

        public UIElementCollection Groups
        {
            get { return panel.Children; }
        }

        public string Label
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public string ContextualTabGroupLabel { get; set; }
    }

    public class RibbonContextualTabGroup : DependencyObject
    {
        private bool isActive;

        internal Ribbon Owner { get; set; }

        public string Label { get; set; }
        public Color Color { get; set; }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                Owner?.UpdateContextualTabs();
            }
        }
    }

    /// <summary>
    /// A captioned group of controls laid out in a row; its command's LabelTitle is the caption.
    /// </summary>
    [ContentProperty("Children")]
    public class RibbonGroup : GroupBox
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(RibbonCommand), typeof(RibbonGroup), new FrameworkPropertyMetadata(null, RibbonCommand.Show));

        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonGroup()
        {
            Content = panel;
        }

        public RibbonCommand Command
        {
            get { return (RibbonCommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public UIElementCollection Children
        {
            get { return panel.Children; }
        }
    }

    public class RibbonApplicationMenu : MenuItem
    {
        static RibbonApplicationMenu()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonApplicationMenu), new FrameworkPropertyMetadata(RibbonCommand.Show));
        }
    }

    public class RibbonApplicationMenuItem : MenuItem
    {
        static RibbonApplicationMenuItem()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonApplicationMenuItem), new FrameworkPropertyMetadata(RibbonCommand.Show));
        }
    }

    public class RibbonQuickAccessToolBar : StackPanel
    {
        public RibbonQuickAccessToolBar()
        {
            Orientation = Orientation.Horizontal;
        }
    }

    public class RibbonButton : Button
    {
        static RibbonButton()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonButton), new FrameworkPropertyMetadata(RibbonCommand.Show));
        }
    }

    public class RibbonToggleButton : ToggleButton
    {
        static RibbonToggleButton()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonToggleButton), new FrameworkPropertyMetadata(RibbonCommand.Show));
        }
    }

    public class RibbonCheckBox : CheckBox
    {
        static RibbonCheckBox()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonCheckBox), new FrameworkPropertyMetadata(RibbonCommand.Show));
        }
    }

    /// <summary>
    /// A button that runs its command and drops its panel down below it while checked, until an
    /// entry of the panel is clicked.
    /// </summary>
    [ContentProperty("DropDown")]
    public class RibbonDropDownButton : ToggleButton
    {
        private readonly Popup popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };

        static RibbonDropDownButton()
        {
            CommandProperty.OverrideMetadata(typeof(RibbonDropDownButton), new FrameworkPropertyMetadata(RibbonCommand.Show));
        }

        public RibbonDropDownButton()
        {
            popup.PlacementTarget = this;
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
            AddLogicalChild(popup);
            // A click on an entry runs the entry's command, then closes the drop-down.
            AddHandler(CommandManager.ExecutedEvent, new ExecutedRoutedEventHandler((sender, e) =>
            {
                if (e.OriginalSource != this)
                {
                    IsChecked = false;
                }
            }), true);
        }

        public UIElement DropDown
        {
            get { return popup.Child; }
            set { popup.Child = value; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { popup }.GetEnumerator(); }
        }
    }

    public class RibbonToolBarStackPanel : StackPanel
    {
    }

    public class RibbonComboBox : ComboBox
    {
    }

    public class RibbonComboBoxItem : ComboBoxItem
    {
    }

    public static class PopularApplicationSkins
    {
        /// <summary>
        /// An empty dictionary in this stub, so merging it changes no looks, whereas the library's
        /// skin carries the Office 2007 blue styles.
        /// </summary>
        public static ResourceDictionary Office2007Blue { get; } = new ResourceDictionary();
    }
}
