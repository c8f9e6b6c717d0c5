// Stands in for the Silverlight plug-in: opens a .xap, starts the application its manifest names,
// serves the package's entries, runs the dispatcher's queue and fires the started timers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

namespace Silverlight.Hosting
{
    public sealed class PluginHost
    {
        private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public PluginHost(Stream xap)
        {
            using (var zip = new ZipArchive(xap, ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    using (Stream stream = entry.Open())
                    {
                        var copy = new MemoryStream();
                        stream.CopyTo(copy);
                        entries[entry.FullName.Replace('\\', '/')] = copy.ToArray();
                    }
                }
            }
        }

        public static PluginHost Current { get; private set; }

        public Application Application { get; private set; }

        public static PluginHost Open(string xapPath)
        {
            using (FileStream stream = File.OpenRead(xapPath))
            {
                return new PluginHost(stream);
            }
        }

        internal byte[] GetEntry(string name)
        {
            entries.TryGetValue(name.TrimStart('/'), out byte[] data);
            return data;
        }

        // Loads the manifest's assembly parts, creates the entry point type and raises Startup.
        public void Start()
        {
            Current = this;
            Deployment.Current = new Deployment();
            byte[] manifestData = GetEntry("AppManifest.xaml");
            if (manifestData == null)
            {
                throw new InvalidDataException("The package has no AppManifest.xaml");
            }
            var manifest = new XmlDocument();
            manifest.Load(new MemoryStream(manifestData));
            string entryPointAssembly = manifest.DocumentElement.GetAttribute("EntryPointAssembly");
            string entryPointType = manifest.DocumentElement.GetAttribute("EntryPointType");

            Assembly entryAssembly = null;
            foreach (XmlElement part in manifest.GetElementsByTagName("AssemblyPart", manifest.DocumentElement.NamespaceURI))
            {
                byte[] assemblyData = GetEntry(part.GetAttribute("Source"));
                if (assemblyData == null)
                {
                    throw new InvalidDataException("The package has no " + part.GetAttribute("Source"));
                }
                Assembly assembly = Assembly.Load(assemblyData);
                if (assembly.GetName().Name == entryPointAssembly)
                {
                    entryAssembly = assembly;
                }
            }
            if (entryAssembly == null)
            {
                throw new InvalidDataException("No assembly part is " + entryPointAssembly);
            }
            Application = (Application)Activator.CreateInstance(entryAssembly.GetType(entryPointType, true));
            Run(Application.RaiseStartup);
        }

        // Fires Tick on every started timer, count times.
        public void Tick(int count)
        {
            // Interval is ignored: each round fires every started timer once. The plug-in fires
            // each timer only when its own Interval has passed.
            for (int i = 0; i < count; i++)
            {
                // The list is copied first, so a timer that another timer's handler stops still
                // fires in this round. In the plug-in, a stopped timer no longer ticks.
                foreach (DispatcherTimer timer in Deployment.Current.Dispatcher.timers.ToArray())
                {
                    Run(timer.RaiseTick);
                }
            }
        }

        public void Stop()
        {
            Run(Application.RaiseExit);
        }

        // An exception goes to UnhandledException, as the plug-in does; one that no handler marks
        // handled stops the application. The queued work runs afterwards.
        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                if (!Application.RaiseUnhandledException(ex))
                {
                    throw;
                }
            }
            Queue<Action> queue = Deployment.Current.Dispatcher.queue;
            while (queue.Count > 0)
            {
                queue.Dequeue()();
            }
        }
    }
}
