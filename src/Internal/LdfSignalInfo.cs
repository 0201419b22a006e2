using System.Collections.Generic;
using torneTec.SystemDesk.Entities.Communication;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal
{
    /// <summary>
    /// Used to store signal import information. Stores a list of Rx nodes
    /// for the signal before import.
    /// </summary>
    public class LdfSignalInfo
    {
        /// <summary>
        /// The accessors only pass values through to the fields, so the constructor and the setters
        /// both accept null without any check.
        /// </summary>
        private SystemSignalValue systemSignal;
        public SystemSignalValue SystemSignal
        {
            get { return systemSignal; }
            set { systemSignal = value; }
        }

        private string txNode;
        public string TxNode
        {
            get { return txNode; }
            set { txNode = value; }
        }

        private List<string> rxNodes;
        public List<string> RxNodes
        {
            get { return rxNodes; }
            set { rxNodes = value; }
        }

        /// <summary>
        /// Initializes the LdfSignalInfo class.
        /// </summary>
        /// <param name="systemSignal">The signal.</param>
        /// <param name="txNode">The Tx node path.</param>
        /// <param name="rxNodes">The Rx node paths.</param>
        public LdfSignalInfo(SystemSignalValue systemSignal, string txNode, List<string> rxNodes)
        {
            this.systemSignal = systemSignal;
            this.txNode = txNode;
            // Stores the caller's list itself, not a copy, so later changes made through either
            // reference show up in RxNodes.
            this.rxNodes = rxNodes;
        }
    }
}
