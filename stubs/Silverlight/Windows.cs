// Stands in for the Silverlight runtime: System.Windows, as plain property holders. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Resources;
using System.Windows.Threading;
using Silverlight.Hosting;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // Serves entries of the running package; a relative URI names an entry, and a missing
        // one gives null.
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // Silverlight also resolves /Assembly;component/Path URIs to resources inside an
            // assembly. Here every URI is looked up only as a package entry, so such a URI gives
            // null unless the package has an entry of that very name.
            byte[] data = PluginHost.Current?.GetEntry(uriResource.OriginalString);
            return data == null ? null : new StreamResourceInfo(new MemoryStream(data, false), null);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.LoadComponent(component, resourceLocator);
        }

        internal void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        internal void RaiseExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }

        // Returns whether a handler marked the error handled.
        internal bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Deployment
    {
        public static Deployment Current { get; internal set; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public abstract class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
        // Canvas.Left, Canvas.Top and Canvas.ZIndex, stored on the element as attached values.
        internal double canvasLeft;
        internal double canvasTop;
        internal int canvasZIndex;

        internal DependencyObject parent;

        public double Opacity { get; set; } = 1.0;
        public Media.Transform RenderTransform { get; set; }
        public Media.Geometry Clip { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        // Names registered when this element was loaded as the root of a XAML component.
        internal Dictionary<string, object> nameScope;

        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public string Name { get; set; } = "";

        public object FindName(string name)
        {
            for (DependencyObject element = this; element != null; element = (element as UIElement)?.parent)
            {
                var scope = (element as FrameworkElement)?.nameScope;
                if (scope != null)
                {
                    scope.TryGetValue(name, out object found);
                    return found;
                }
            }
            return null;
        }
    }

    public struct Rect
    {
        /// <summary>
        /// Negative sizes are kept as given, whereas Silverlight's Rect throws ArgumentException
        /// for a negative width or height.
        /// </summary>
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct FontWeight
    {
        internal string name;

        public override string ToString()
        {
            return name;
        }
    }

    public static class FontWeights
    {
        /// <summary>
        /// Only Normal and Bold exist here. Silverlight's FontWeights also has weights such as
        /// Light, SemiBold and Black.
        /// </summary>
        public static FontWeight Normal { get { return new FontWeight { name = "Normal" }; } }
        public static FontWeight Bold { get { return new FontWeight { name = "Bold" }; } }
    }

    public struct FontStyle
    {
        internal string name;

        public override string ToString()
        {
            return name;
        }
    }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle { name = "Normal" }; } }
        public static FontStyle Italic { get { return new FontStyle { name = "Italic" }; } }
    }

    public sealed class TextDecorationCollection
    {
    }

    public static class TextDecorations
    {
        public static TextDecorationCollection Underline { get; } = new TextDecorationCollection();
    }

    public enum TextAlignment
    {
        Center,
        Left,
        Right
    }

    public enum TextWrapping
    {
        Wrap,
        NoWrap
    }
}
