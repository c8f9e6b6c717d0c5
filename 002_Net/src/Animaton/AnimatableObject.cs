/*
 * Pairs a type name and reference string, which XamlWriter saves as properties, with a runtime UI
 * element and an effects list that are public fields and so are not saved.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Animaton
{
    public class AnimatableObject
    {
        public AnimatableObject()
        {
            _refString = "";
            _type = "TextBlock";
        }

        public string _type { get; set; }
        public string _refString { get; set; }
        
        public UIElement _element;
        public List<Effects> _effectsList = new List<Effects>();
    }
}
