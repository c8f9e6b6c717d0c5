/*
 * Declares a single parameterless, result-free Execute operation.
 */
using Net.PelriNex.Studio.ValueObjects;
using System.Windows;

namespace Net.PelriNex.Studio.ActionObjects {
    interface ICodeAction
    {
        void Execute();
    }
}
