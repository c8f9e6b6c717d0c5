/*
 * Base for actions whose Execute always runs the same three steps: debug output, the subclass's
 * doExecute, then debug output again. The subclasses shown assign the protected mainWindow field
 * in their constructors.
 */
using Net.PelriNex.Studio.ValueObjects;
using System.Diagnostics;

namespace Net.PelriNex.Studio.ActionObjects
{
    public abstract class CodeAction : ICodeAction
    {
        protected CodeObject codeObject = null;
        protected MainWindow mainWindow = null;

        public CodeAction()
        {

        }
        public void Execute()
        {
            doPreExecute();
            doExecute();
            doPostExecute();
        }

        protected void doPreExecute()
        {
            Debug.WriteLine("doPreExecute");
        }

        protected void doPostExecute()
        {
            Debug.WriteLine("doPostExecute");
        }

        protected abstract void doExecute();

    }
}
