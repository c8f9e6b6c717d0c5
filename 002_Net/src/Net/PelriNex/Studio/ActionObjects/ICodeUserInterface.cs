/*
 * Requires implementers to supply an EffectsValueObject through getEffectsValueObject.
 */
using Net.PelriNex.Studio.ValueObjects;
using System.Windows;
using System.Windows.Controls;

namespace Net.PelriNex.Studio.ActionObjects
{
    interface ICodeUserInterface
    {
        EffectsValueObject getEffectsValueObject();
    }
}
