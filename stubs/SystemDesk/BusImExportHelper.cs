// Stand-in for the host program (torneTec.SystemDesk): its bus import/export helper (mapping dialog,
// merge into the target system, folder names) and the bus-import licence check, which always refuses.
namespace torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using torneTec.SystemDesk.Components.DialogManager;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;
    using torneTec.SystemDesk.Entities.Systems;

    /// <summary>
    /// How an imported system maps into a target system.
    /// </summary>
    public interface IBusImportMapping
    {
    }

    /// <summary>
    /// The mapping of an imported system into a target system.
    /// </summary>
    public class BusImportMapping : IBusImportMapping
    {
        /// <summary>
        /// Initializes the mapping of <paramref name="source"/> into <paramref name="target"/>.
        /// </summary>
        /// <param name="source">The imported system.</param>
        /// <param name="target">The target system.</param>
        public BusImportMapping(SystemValue source, SystemValue target)
        {
            this.Source = source;
            this.Target = target;
        }

        /// <summary>Gets the imported system.</summary>
        public SystemValue Source { get; private set; }

        /// <summary>Gets the target system.</summary>
        public SystemValue Target { get; private set; }

        /// <summary>
        /// Clears the imported name of the child folders of <paramref name="root"/> that carry <paramref name="importedName"/>.
        /// </summary>
        /// <param name="root">The communication folder.</param>
        /// <param name="importedName">The import name.</param>
        public static void ClearAssociatedCommunicationFolderImportedName(CommunicationFolderValue root, string importedName)
        {
            foreach (CommunicationFolderValue folder in root.ContainingFolders.Where(folder => folder.ImportedName == importedName))
            {
                folder.TrySetImportedName(null);
            }
        }
    }

    /// <summary>
    /// Merges an imported system into its target.
    /// </summary>
    public static class UpdateHelper
    {
        /// <summary>
        /// Moves the source's clusters and ECUs into the target's topology and its communication folders into
        /// the target's communication; a same-named element of the target is replaced.
        /// </summary>
        /// <param name="mapping">The mapping.</param>
        public static void Update(IBusImportMapping mapping)
        {
            BusImportMapping busImportMapping = (BusImportMapping)mapping;
            SystemValue source = busImportMapping.Source;
            SystemValue target = busImportMapping.Target;
            foreach (CommunicationClusterValue cluster in source.HardwareTopology.Clusters.ToList())
            {
                target.HardwareTopology.Take(cluster);
            }

            foreach (var ecu in source.HardwareTopology.Ecus.ToList())
            {
                target.HardwareTopology.Take(ecu);
            }

            foreach (CommunicationFolderValue folder in source.NetworkCommunication.ContainingFolders.ToList())
            {
                target.NetworkCommunication.Take(folder);
            }
        }
    }

    /// <summary>
    /// Stands in for the bus-import licence.
    /// </summary>
    public static class BusLicenseCheck
    {
        /// <summary>
        /// Tells whether the bus-import licence is available: the stand-in never has one.
        /// </summary>
        /// <returns>Always false.</returns>
        public static bool BusImportAvailable()
        {
            return false;
        }
    }

    /// <summary>
    /// The bus-import mapping dialog: lists the imported clusters and ECUs and names the target system.
    /// </summary>
    public class BusImportMappingForm : Form
    {
        private readonly SystemValue source;

        private readonly SystemValue target;

        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        /// <param name="source">The imported system.</param>
        /// <param name="target">The target system.</param>
        /// <param name="dialogManager">The host's dialog manager (may be null).</param>
        public BusImportMappingForm(SystemValue source, SystemValue target, IDialogManager dialogManager)
        {
            this.source = source;
            this.target = target;
            this.Text = "Bus Import";
            this.ClientSize = new Size(360, 260);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            Label label = new Label { Text = "Import into system '" + target.Name + "':", Location = new Point(10, 10), AutoSize = true };
            ListBox elements = new ListBox { Location = new Point(10, 35), Size = new Size(340, 180) };
            foreach (INamedEntity cluster in source.HardwareTopology.Clusters)
            {
                elements.Items.Add("Cluster " + cluster.Name);
            }

            foreach (INamedEntity ecu in source.HardwareTopology.Ecus)
            {
                elements.Items.Add("ECU " + ecu.Name);
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(190, 225) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 225) };
            this.Controls.AddRange(new Control[] { label, elements, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>
        /// Gets the mapping of the imported system into the target system.
        /// </summary>
        /// <returns>The mapping.</returns>
        public IBusImportMapping GetBusImportMapping()
        {
            return new BusImportMapping(this.source, this.target);
        }
    }
}

namespace torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper.Properties
{
    /// <summary>
    /// The bus import/export helper's folder names.
    /// </summary>
    public static class Resources
    {
        /// <summary>Gets the name of the frames folder.</summary>
        public static string FrameFolderName
        {
            get { return "Frames"; }
        }

        /// <summary>Gets the name of the signal IPdus folder.</summary>
        public static string SignalIPduFolderName
        {
            get { return "SignalIPdus"; }
        }

        /// <summary>Gets the name of the ISignals folder.</summary>
        public static string ISignalFolderName
        {
            get { return "ISignals"; }
        }

        /// <summary>Gets the name of the system signals folder.</summary>
        public static string SystemSignalFolderName
        {
            get { return "SystemSignals"; }
        }

        /// <summary>Gets the name of the system signal groups folder.</summary>
        public static string SystemSignalGroupFolderName
        {
            get { return "SystemSignalGroups"; }
        }
    }
}
