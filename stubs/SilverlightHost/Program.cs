// Stands in for the Silverlight plug-in's page: starts a .xap on the stand-in runtime, fires its
// timers the given number of times and prints the stage the player built.
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Silverlight.Hosting;

namespace SilverlightHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SilverlightHost path/to/Animaton.xap [ticks]");
                return 2;
            }
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            int ticks = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0;

            PluginHost host = PluginHost.Open(args[0]);
            host.Start();
            host.Tick(ticks);

            Canvas stage = FindStage(host.Application.RootVisual);
            if (stage == null)
            {
                Console.WriteLine("No stage");
            }
            else
            {
                Console.WriteLine("Stage " + stage.Width + "x" + stage.Height + " background " + Describe(stage.Background));
                foreach (UIElement child in stage.Children)
                {
                    Console.WriteLine(Describe(child));
                }
            }
            host.Stop();
            return 0;
        }

        // The stage is the first Canvas under the root visual.
        private static Canvas FindStage(UIElement element)
        {
            if (element is Canvas canvas)
            {
                return canvas;
            }
            if (element is UserControl userControl)
            {
                return FindStage(userControl.Content);
            }
            if (element is Panel panel)
            {
                foreach (UIElement child in panel.Children)
                {
                    Canvas found = FindStage(child);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static string Describe(UIElement element)
        {
            var framework = (FrameworkElement)element;
            string text = element.GetType().Name
                + " left " + Canvas.GetLeft(element) + " top " + Canvas.GetTop(element) + " z " + Canvas.GetZIndex(element)
                + " size " + framework.Width + "x" + framework.Height + " opacity " + element.Opacity;
            if (element.RenderTransform is ScaleTransform scale)
            {
                text += " scale " + scale.ScaleX + "," + scale.ScaleY + " about " + scale.CenterX + "," + scale.CenterY;
            }
            else if (element.RenderTransform is RotateTransform rotate)
            {
                text += " rotate " + rotate.Angle + " about " + rotate.CenterX + "," + rotate.CenterY;
            }
            if (element is TextBlock textBlock)
            {
                text += " text \"" + textBlock.Text + "\" foreground " + Describe(textBlock.Foreground);
            }
            else if (element is Shape shape)
            {
                text += " fill " + Describe(shape.Fill) + " stroke " + Describe(shape.Stroke) + " thickness " + shape.StrokeThickness;
            }
            return text;
        }

        private static string Describe(Brush brush)
        {
            if (brush == null)
            {
                return "none";
            }
            if (brush is ImageBrush)
            {
                return "picture";
            }
            return brush.ToString();
        }
    }
}
