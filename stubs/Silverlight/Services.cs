// Stands in for the Silverlight runtime: resources, the dispatcher and its timers, and the browser
// bridge. The host (Silverlight.Hosting.PluginHost) drives the queue and the timers.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream streamResource, string contentType)
        {
            Stream = streamResource;
        }

        public Stream Stream { get; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();

        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (!Deployment.Current.Dispatcher.timers.Contains(this))
            {
                Deployment.Current.Dispatcher.timers.Add(this);
            }
        }

        public void Stop()
        {
            Deployment.Current.Dispatcher.timers.Remove(this);
        }

        internal void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public sealed class HtmlWindow
    {
        // The script is written to standard error, as a browser's console would show it.
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}
