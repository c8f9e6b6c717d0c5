/*
 * A WPF TextBox that also carries an EffectsValueObject. The object is null until set, is written
 * through the one-argument getEffectsValueObject overload and is read back through the
 * parameterless one.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Net.PelriNex.Studio.ActionObjects;
using Net.PelriNex;

namespace Net.PelriNex.Studio.ValueObjects
{
    public class TextBoxObject : TextBox,  ICodeUserInterface 
    {
        private EffectsValueObject evo = null;

        public TextBoxObject()
        {
        }

        public EffectsValueObject getEffectsValueObject()
        {
            return evo;
        }

        public void getEffectsValueObject(EffectsValueObject evo)
        {
            this.evo = evo;
        }

    }

}
