using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Entities.EntityFoundation.Core;
using torneTec.SystemDesk.ImportExportBasics;
using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal;
using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Properties;
using torneTec.SystemDesk.Entities.Systems;
using torneTec.SystemDesk.Core.MessageHelper;
using System;
using System.Xml.XPath;
using torneTec.SystemDesk.Core.Messages;
using System.Windows.Forms;
using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Messages;



using torneTec.SystemDesk.Entities.Communication;
using torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport
{
    /// <summary>
    /// Class representing the LDF import plugin.
    /// </summary>
    public class LdfImportPlugin : ImportBase
    {
        #region Instance variables

        /// <summary>
        /// Ldf-specific implementation of the <see cref="IntermediateResults"/> class.
        /// </summary>
        protected LdfIntermediateResults intermediateResults;
        #endregion Instance variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="LdfImportPlugin"/> class.
        /// </summary>
        public LdfImportPlugin()
        {
            // set all the callbacks for the
            // framework to use.
            intermediateResults = new LdfIntermediateResults(this);
            // intermediateResults must be assigned before this point, because LdfResults returns
            // that field. The distributor created on the next line would otherwise get null.
            Converter = new LdfConverter(this);
            Distributor = new LdfDistributor(LdfResults, this);
            ResultViewer = new LdfConversionResultViewer(this);

            // Restricts the file dialog to the filter taken from the resources.
            ImportFileSelector.Filter = Resources.FileFilter;
            // sets the caption, description and so on.
            caption = Resources.Caption;
            description = Resources.Description;
            statusLineText = Resources.StatusLineText;
            // The tool tip reuses the status line text.
            toolTip = Resources.StatusLineText;

            // this overrides the name generated from the assembly name
            // (which defaults to the file name)
            name = Resources.PluginName;
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        /// Determines whether this instance can import the specified import target.
        /// </summary>
        /// <param name="importTarget">The import target.</param>
        /// <param name="hint">The hint(null if none).</param>
        /// <returns>
        ///   <c>true</c> if this instance can import the specified import target; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanImport(BaseElement importTarget, object hint)
        {
            // A null target throws here, although IsValidTarget alone would give false for null.
            if (importTarget == null)
            {
                throw new ArgumentNullException("importTarget");
            }
            return IsValidTarget(importTarget);
        }

        internal static bool IsValidTarget(BaseElement importTarget)
        {
            // The type is checked first, so the license is only queried for system targets.
            if (!(importTarget is SystemValue)) return false;
            
            return BusLicenseCheck.BusImportAvailable();
        }
        /// <summary>
        /// Calling the DoImport() method from the base class which in turn calls all virtual functions.
        /// </summary>
        /// <param name="hint">The import system to which LDF file will be imported.</param>
        /// <param name="messages">Collected message of the LDF import.</param>
        /// <returns>true on success, else false</returns>
        public override bool DoImport(object hint, out SubmittedMessageAdapter messages)
        {
            // Checked again so that an import started without CanImport, or after the license
            // became unavailable, throws instead of running. A null ImportTarget also fails here.
            if (!IsValidTarget(ImportTarget))
            {
                throw new ArgumentException("LDF Import started for unsupported target.");
            }
            
            return base.DoImport(hint, out messages);
        }

        /// <summary>
        /// Starts the data import without user interaction.
        /// </summary>
        /// <param name="hint">The import system to which the import file will be imported.</param>
        /// <param name="messages">Collected message of the import.</param>
        /// <returns>true on success, else false</returns>
        public override bool DoImportNonInteractive(object hint, out SubmittedMessageAdapter messages)
        {
            // Same rule as DoImport for the path without user interaction.
            if (!IsValidTarget(ImportTarget))
            {
                throw new ArgumentException("LDF Import started for unsupported target.");
            }
            return base.DoImportNonInteractive(hint, out messages);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the result object with data from all intermediate results.
        /// </summary>
        /// <value>The result object with data from all intermediate results.</value>
        internal LdfIntermediateResults LdfResults
        {
            get
            {
                // This is the same object the distributor was given, so both work on one set of
                // results.
                return intermediateResults;
            }
        }

        #endregion Properties
    } // class LdfImportPlugin
}
