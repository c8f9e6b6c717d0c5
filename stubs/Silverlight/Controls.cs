// Stands in for the Silverlight runtime: System.Windows.Controls, as plain property holders. Nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Replacing an item through the indexer goes through Collection.SetItem, which is not
    /// overridden here, so parent is neither checked nor set. Silverlight applies its one-parent
    /// rule there as well.
    /// </summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly DependencyObject owner;

        internal UIElementCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        // As in Silverlight, an element can have only one parent.
        protected override void InsertItem(int index, UIElement item)
        {
            if (item.parent != null)
            {
                throw new InvalidOperationException("Element is already the child of another element.");
            }
            item.parent = owner;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (UIElement item in this)
            {
                item.parent = null;
            }
            base.ClearItems();
        }
    }

    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                if (content != null)
                {
                    content.parent = null;
                }
                content = value;
                // An element that already has a parent is taken without a check, and its old
                // parent still holds it. Silverlight throws InvalidOperationException in this
                // case.
                if (value != null)
                {
                    value.parent = this;
                }
            }
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
    }

    public class Grid : Panel
    {
    }

    public class Canvas : Panel
    {
        public static double GetLeft(UIElement element)
        {
            return element.canvasLeft;
        }

        public static void SetLeft(UIElement element, double length)
        {
            element.canvasLeft = length;
        }

        public static double GetTop(UIElement element)
        {
            return element.canvasTop;
        }

        public static void SetTop(UIElement element, double length)
        {
            element.canvasTop = length;
        }

        public static int GetZIndex(UIElement element)
        {
            return element.canvasZIndex;
        }

        public static void SetZIndex(UIElement element, int value)
        {
            element.canvasZIndex = value;
        }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");
        public double FontSize { get; set; } = 11;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public TextDecorationCollection TextDecorations { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.Left;
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
        public Brush Foreground { get; set; } = new SolidColorBrush(Colors.Black);
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }
}
