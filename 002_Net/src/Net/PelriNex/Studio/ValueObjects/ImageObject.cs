using System.Windows.Controls;

namespace Net.PelriNex.Studio.ValueObjects
{
    /// <summary>
    /// The image placed on the page. Its type name is compared exactly and written into saved
    /// projects and Animaton.xml, where the player reads it as ImageObject.
    /// </summary>
    public class ImageObject : Image
    {
        public ImageObject()
        {
        }
    }
}
