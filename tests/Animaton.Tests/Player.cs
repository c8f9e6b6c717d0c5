/*
 * Builds a .xap in memory from AppManifest.xaml in the test output folder, the assembly holding
 * App stored as Animaton.dll, and any caller entries, then hands it to PluginHost and starts it.
 * The static builders Xml, Movie, Item, Effect and Element produce the Animaton.xml text that
 * callers pass as an entry. Once started, Tick drives the host's frames while Stage and Child walk
 * the root visual down to the canvas the tests read.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Silverlight.Hosting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Animaton.Tests
{
    // Zips a .xap from the built player, its AppManifest.xaml and the given entries, and starts it
    // on the plug-in's stand-in as the host does.
    internal sealed class Player
    {
        /// <summary>
        /// Appended by Movie, Item and Effect so every fragment declares its own default namespace
        /// and parses on its own.
        /// </summary>
        public const string AnimatonNamespace = "xmlns=\"clr-namespace:Animaton;assembly=Animator\"";
        public const string PresentationNamespace = "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"";

        public PluginHost Host { get; }

        private Player(PluginHost host)
        {
            Host = host;
        }

        // Entries are name and content pairs; a string content is written as UTF-8.
        public static Player Start(params (string Name, object Content)[] entries)
        {
            // Fixes the current culture so number parsing and colour strings do not vary with the
            // machine's settings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var xap = new MemoryStream();
            // leaveOpen is true so disposing the archive, which writes the zip directory, leaves
            // the MemoryStream usable; the stream is a complete zip only after this block.
            using (var zip = new ZipArchive(xap, ZipArchiveMode.Create, true))
            {
                Add(zip, "AppManifest.xaml", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "AppManifest.xaml")));
                Add(zip, "Animaton.dll", File.ReadAllBytes(typeof(App).Assembly.Location));
                foreach (var entry in entries)
                {
                    // Byte arrays go in unchanged and anything else is cast to string, so content
                    // of another type throws InvalidCastException.
                    Add(zip, entry.Name, entry.Content as byte[] ?? Encoding.UTF8.GetBytes((string)entry.Content));
                }
            }
            xap.Position = 0;
            var host = new PluginHost(xap);
            // Startup runs before the Player is returned, so callers see the stage as loaded, or a
            // null root visual if startup failed.
            host.Start();
            return new Player(host);
        }

        // Animaton.xml as the editor writes it: XamlWriter fragments, each followed by a Separator.
        public static (string, object) Xml(params string[] fragments)
        {
            // For example Xml("A", "B") yields the declaration, the opening PelriNexAnimation tag,
            // A and B each followed by a Separator and two line breaks, then the closing tag; the
            // tuple fits straight into Start.
            return ("Animaton.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<PelriNexAnimation>\r\n"
                + string.Concat(fragments.Select(f => f + "<Separator />\r\n\r\n")) + "</PelriNexAnimation>");
        }

        /// <summary>
        /// The default gives a white background and no picture; passing attributes replaces both,
        /// while the 600 by 400 size and frame rate of 40 stay fixed.
        /// </summary>
        public static string Movie(string attributes = "BackgroundBrush=\"#FFFFFFFF\" ImageSrc=\"{x:Null}\"")
        {
            return "<MovieParameters FrameRate=\"40\" PlayMode=\"Repeat\" FrameExtension=\"0\" " + attributes
                + " SnapToGrid=\"1\" DisplayGrid=\"0\" GridSize=\"5\" MovieWidth=\"600\" MovieHeight=\"400\" "
                + AnimatonNamespace + " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" />";
        }

        public static string Item(string type)
        {
            return "<AnimatableObject _type=\"" + type + "\" _refString=\"\" " + AnimatonNamespace + " />";
        }

        public static string Effect(string name, string type = "Entry", string more = "startTime=\"1\" duration=\"40\"")
        {
            // Passing more replaces both timing attributes, so callers that set parameters restate
            // startTime and duration.
            return "<Effects effectsName=\"" + name + "\" effectsType=\"" + type + "\" " + more
                + " param7=\"{x:Null}\" _classStr=\"Basic\" _classProperty=\"\" _refString=\"\" " + AnimatonNamespace + " />";
        }

        public static string Element(string name, string attributes)
        {
            return "<" + name + " " + attributes + " " + PresentationNamespace + " />";
        }

        public void Tick(int count)
        {
            Host.Tick(count);
        }

        // Page → LayoutRoot → TimeLineController → mainCanvas.
        public Canvas Stage
        {
            get
            {
                var page = (UserControl)Host.Application.RootVisual;
                // The page's Grid must hold the controller UserControl as its first child, and
                // that control's content is the canvas.
                var controller = (UserControl)((Grid)page.Content).Children[0];
                return (Canvas)controller.Content;
            }
        }

        public T Child<T>(int index) where T : UIElement
        {
            return (T)Stage.Children[index];
        }

        private static void Add(ZipArchive zip, string name, byte[] data)
        {
            // Each entry stream is disposed before the next Add, since in Create mode only one
            // entry may be open for writing at a time.
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
