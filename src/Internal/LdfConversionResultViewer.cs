using torneTec.SystemDesk.Entities.Projects;
using torneTec.SystemDesk.ImportExportBasics;
using torneTec.SystemDesk.Entities.Systems;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Entities.Topology;
using torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal
{
    // Delegate class for the ImportExportPlugin base class providing an API for the viewing and editing of intermediate results
    internal class LdfConversionResultViewer: IntermediateResultViewer
    {
        /// <summary>
        /// The LDF Importer plugin, which this intermediate result viewer belongs to.
        /// </summary>
        private readonly LdfImportPlugin parent;

        /// <summary>
        /// Initializes the new instance to belong to the given LDF Importer plugin.
        /// </summary>
        /// <param name="parent">The LDF Importer plugin to which the new instance belongs.</param>
        public LdfConversionResultViewer (LdfImportPlugin parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Displays the intermediate results of the LDF parsing, conversion and verification (step 2 in the base plugin framework)
        /// </summary>
        /// <param name="results">The intermediate results obtained by parsing, conversion and verification of a LDF file.</param>
        /// <returns><b>True</b> if the intermediate results shall be exported into SYSTEM DESK. <b>False</b> otherwise.</returns>
        public override bool ShowResults(IntermediateResults results)
        {
            // The cast throws for any other results type. Without a root system, or without a
            // communication that holds at least one folder, nothing can be mapped, so the import
            // is declined.
            SystemValue system = ((LdfIntermediateResults) results).RootSystem;
            if ((system == null) || (system.NetworkCommunication == null) || system.NetworkCommunication.ContainingFolders.Count < 1)
            {
                return false;
            }

            // Missing communication and topology containers are created on the target first, so
            // the mapping form always has both to map into.
            SystemValue importTarget = (SystemValue) parent.ImportTarget;
            if (importTarget.NetworkCommunication == null)
                importTarget.TrySetNetworkCommunication (new CommunicationValue (importTarget));
            if (importTarget.HardwareTopology == null)
                importTarget.TrySetHardwareTopology (new TopologyValue (importTarget));

            // The using block disposes the form on both the confirm and the cancel path.
            using (BusImportMappingForm busImportForm = new BusImportMappingForm (system, importTarget, parent.RpDialogManager))
            {
                if (busImportForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ((LdfIntermediateResults)results).BusImportMapping = busImportForm.GetBusImportMapping();
                    string importedName =  ((LdfIntermediateResults) results).ImportedName;
                    // ImportedName is the file name before spaces were replaced, as set in
                    // LdfConverter.Import. It is cleared on the target only after the user
                    // confirms the mapping.
                    BusImportMapping.ClearAssociatedCommunicationFolderImportedName (importTarget.NetworkCommunication, importedName);
                    return true;
                }
                else
                    return false;
            }
        }
    }
}
