/*
 * Declares an empty public class with no state and only a parameterless constructor.
 */
namespace Net.PelriNex.Studio.ValueObjects
{
    public class CodeObject
    {
        public CodeObject()
        {

        }
    }
}
