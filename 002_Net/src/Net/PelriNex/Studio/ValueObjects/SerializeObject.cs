/*
 * A serializable pairing of a type string with a System.Drawing point.
 */
using System;
using System.Drawing;

namespace Net.PelriNex.Studio.ValueObjects
{
    [Serializable]
    public class SerializeObject
    {
        public String type { get; set; }
        public System.Drawing.Point location { get; set; }
    }
}
