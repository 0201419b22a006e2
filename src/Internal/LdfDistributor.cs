using torneTec.SystemDesk.ImportExportBasics;
using torneTec.SystemDesk.Entities.Systems;
using torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper;
using torneTec.SystemDesk.Entities;
using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Messages;
using torneTec.SystemDesk.Core.Messages;


namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal
{
    /// <summary>
    /// Ldf-specific implementation of the distributor.
    /// </summary>
    public class LdfDistributor : DataDistributor
    {
        #region Constructors

        /// <summary>
        /// Creates a new <see cref="LdfDistributor"/> instance.
        /// </summary>
        /// <param name="results">The result object with data from intermediate results
        /// for the distributor.</param>
        /// <param name="parent">The import to which the distributor resp. viewer belongs.</param>
        public LdfDistributor(IntermediateResults results, ImportBase parent)
        : base(results, parent)
        {
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Distributes all objects from the intermediate results into the system.
        /// </summary>
        /// <returns><value>true</value> if success; otherwise <value>false</value>.
        /// </returns>
        public override bool Distribute()
        {
            // Progress advances before the target check, so it also moves when the target is not a
            // system and false is returned.
            parent.DoProgressImport();

            if (parent.ImportTarget is SystemValue)
            {
                // The mapping is built once per results object and reused on later calls. Clear
                // sets it back to null, so the next import builds a fresh mapping against the new
                // RootSystem.
                if (LdfResults.BusImportMapping == null)
                {
                    LdfResults.BusImportMapping = new BusImportMapping(LdfResults.RootSystem,
                        ((SystemValue)parent.ImportTarget));
                }
                UpdateHelper.Update(LdfResults.BusImportMapping);
                return true;
            }
            // Any target other than a SystemValue gives false and leaves the results untouched.
            return false;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// The as cast gives null when the base holds results of another type, and Distribute would
        /// then throw when it reads BusImportMapping.
        /// </summary>
        internal LdfIntermediateResults LdfResults
        {
            get { return intermediateResults as LdfIntermediateResults; }
        }

        #endregion Properties
    }
}
