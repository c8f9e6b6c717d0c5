// Stands in for the Silverlight runtime: one placeholder type in each namespace that the player
// only imports.
namespace System.Windows.Ink
{
    public class StrokeCollection
    {
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

namespace System.Windows.Documents
{
    public class Run
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Popup
    {
    }
}

namespace System.Windows.Automation
{
    public static class AutomationProperties
    {
    }
}

namespace System.Windows.Automation.Peers
{
    public abstract class AutomationPeer
    {
    }
}
