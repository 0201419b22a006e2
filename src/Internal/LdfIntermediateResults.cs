/*
 * Carries an LDF import's outcome between steps: the root system built from the file, the bus
 * import mapping that ShowResults stores after the mapping dialog is confirmed, and the imported
 * name it reads.
 */
using torneTec.SystemDesk.ImportExportBasics;
using torneTec.SystemDesk.Entities.Systems;
using torneTec.SystemDesk.Entities.Projects;
using torneTec.SystemDesk.Components.DialogManager;
using torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal
{
    public class LdfIntermediateResults : IntermediateResults
    {
        /// <summary>
        /// The parent argument is not used; RootSystem stays null until Clear runs.
        /// </summary>
        public LdfIntermediateResults (LdfImportPlugin parent)
        {

        }

        /// <summary>
        /// Replaces the root with a fresh folderless system named "System" and drops the mapping,
        /// while ImportedName is kept.
        /// </summary>
        public override void Clear()
        {
            rootSystem = new SystemValue ("System", (Folder) null);
            busImportMapping = null;
        }

        private SystemValue rootSystem;
        public SystemValue RootSystem
        {
            get { return rootSystem; }
            set { rootSystem = value; }
        }

        private IBusImportMapping busImportMapping;
        public IBusImportMapping BusImportMapping
        {
            get { return busImportMapping; }
            set { busImportMapping = value; }
        }

        private string importedName;
        public string ImportedName
        {
            get { return importedName; }
            set { importedName = value; }
        }
    }
}
