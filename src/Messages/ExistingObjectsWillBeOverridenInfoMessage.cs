using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Core.Messages;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Messages
{
    /// <summary>
    /// Class wrapping the information message that existing objects will be overridden.
    /// </summary>
    public class ExistingObjectsWillBeOverridenInfoMessage : InfoMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ExistingObjectsWillBeOverridenInfoMessage"/> class.
        /// </summary>
        public ExistingObjectsWillBeOverridenInfoMessage()
            : base()
        {
            // Uses the same module name and numbers as every LdfImport message. MessageCode 1000
            // alone sets it apart, and the text has no placeholders to fill.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1000;
            DialogFormat = DialogFormat.MessageBoxSimple;

            //no parameters for this message.
        }
    }
}
