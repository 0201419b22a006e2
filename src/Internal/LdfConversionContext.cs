/*
 * Holds the working state of one LDF conversion: string-keyed tables of signal info, frame
 * triggerings, slave controllers, connectors, data types, initial values and event-triggered
 * frames, plus a single master controller. Every table starts empty, and each property hands out
 * the live collection rather than a copy. Clear empties the tables in place and drops the master
 * so the same context can serve another run. LdfResults gives a typed view of the base class's
 * Results.
 */
using System.Collections.Generic;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.Topology;
using torneTec.SystemDesk.Entities.SoftwareSystems.Datatype;
using torneTec.SystemDesk.ImportExportBasics;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal
{
    public class LdfConversionContext: ConversionContextBase
    {
        #region Properties
        private Dictionary<string, LdfSignalInfo> ldfSignalInfoList = new Dictionary<string, LdfSignalInfo>();
        /// <summary>
        /// The setter swaps the whole dictionary, so Clear later empties whichever instance was
        /// assigned, including one a caller still holds.
        /// </summary>
        public Dictionary<string, LdfSignalInfo> LdfSignalInfoList
        {
            get { return ldfSignalInfoList; }
            set { ldfSignalInfoList = value; }
        }

        private Dictionary<string, LinFrameTriggeringValue> frameTriggerings = new Dictionary<string, LinFrameTriggeringValue>();
        public Dictionary<string, LinFrameTriggeringValue> FrameTriggerings
        {
            get { return frameTriggerings; }
            set { frameTriggerings = value; }
        }

        /// <summary>
        /// The only member that is not a collection; it stays null until assigned, and Clear sets
        /// it back to null.
        /// </summary>
        private LinMasterValue masterController;
        public LinMasterValue MasterController
        {
            get { return masterController; }
            set { masterController = value; }
        }

        private Dictionary<string, LinSlaveValue> slaveControllers = new Dictionary<string, LinSlaveValue> ();
        public Dictionary<string, LinSlaveValue> SlaveControllers
        {
            get { return slaveControllers; }
            set { slaveControllers = value; }
        }

        private Dictionary<string, LinCommunicationConnectorValue> connectors = new Dictionary<string, LinCommunicationConnectorValue>();
        public Dictionary<string, LinCommunicationConnectorValue> Connectors
        {
            get { return connectors; }
            set { connectors = value; }
        }

        private Dictionary<string, DataTypeValue> dataTypes = new Dictionary<string, DataTypeValue>();
        public Dictionary<string, DataTypeValue> DataTypes
        {
            get { return dataTypes; }
            set { dataTypes = value; }
        }

        /// <summary>
        /// Each key maps to a list of integers; the lists are stored as given, not copied.
        /// </summary>
        private Dictionary<string, List<int>> initValues = new Dictionary<string, List<int>>();
        public Dictionary<string, List<int>> InitValues
        {
            get { return initValues; }
            set { initValues = value; }
        }

        /// <summary>
        /// Each key maps to a list of event-triggered frames; any IList implementation may be
        /// stored.
        /// </summary>
        private Dictionary<string, IList<LinEventTriggeredFrameValue>> linFramesWithCollisionTable = new Dictionary<string, IList<LinEventTriggeredFrameValue>>();
        public Dictionary<string, IList<LinEventTriggeredFrameValue>> LinFramesWithCollisionTable
        {
            get { return linFramesWithCollisionTable; }
            set { linFramesWithCollisionTable = value; }
        }

        /// <summary>
        /// The getter uses a cast with as, so it returns null when Results is null or holds another
        /// IntermediateResults type.
        /// </summary>
        public LdfIntermediateResults LdfResults
        {
            get { return Results as LdfIntermediateResults; }
            set { Results = value; }
        }
        #endregion

        /// <summary>
        /// Clears the tables in place instead of allocating new ones, so references fetched earlier
        /// through the getters also see the emptied tables.
        /// </summary>
        public override void Clear()
        {
            connectors.Clear();
            dataTypes.Clear();
            frameTriggerings.Clear ();
            initValues.Clear();
            ldfSignalInfoList.Clear();
            linFramesWithCollisionTable.Clear();
            masterController = null;
            slaveControllers.Clear();
        }
    }
}
