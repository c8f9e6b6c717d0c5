/*
 * Holds one animated item: its UI element, a type name defaulting to TextBlock, an empty reference
 * string, and its effects list.
 */
using System.Collections.Generic;
using System.Windows;
namespace Animaton
{
    public class AnimatableObject
    {

        public string _type { get; set; }
        public UIElement _element;
        public string _refString { get; set; }
        public List<Effects> _effectsList = new List<Effects>();
        public AnimatableObject()
        {
            _refString = "";
            _type = "TextBlock";
        }

    }
}
