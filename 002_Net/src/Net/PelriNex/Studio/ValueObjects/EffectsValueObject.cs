/*
 * An empty class with only a parameterless constructor.
 */
namespace Net.PelriNex.Studio.ValueObjects
{
    public class EffectsValueObject
    {
        public EffectsValueObject()
        {
        }

    }
}
