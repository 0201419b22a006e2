/*
 * Tests the steps that follow a conversion. The result viewer shows a mapping dialog, and the
 * button pressed there decides whether the mapping is kept. An import with nothing in it shows no
 * dialog. The distributor copies the import into whatever object the plug-in's ImportTarget points
 * at. xUnit builds a new instance for every test, and the constructor points the shared plug-in at
 * that instance's own empty target system, so assertions about the target never see data from
 * earlier tests.
 */
namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.Systems;
    using torneTec.SystemDesk.Plugins.ImportExport.BusImExportHelper;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal;
    using Xunit;

    /// <summary>
    /// The steps after the conversion: the mapping dialog and the distribution into the target system.
    /// </summary>
    [Collection("Plugin")]
    public class ImportStepsTests
    {
        private readonly PluginFixture fixture;

        /// <summary>
        /// A new, empty target for each test, so the single-cluster and single-folder assertions
        /// after distribution hold.
        /// </summary>
        private readonly SystemValue target = new SystemValue("Target", null);

        public ImportStepsTests(PluginFixture fixture)
        {
            this.fixture = fixture;
            // Distribute writes into ImportTarget, so the target has to be set before any test
            // calls it.
            fixture.Plugin.ImportTarget = this.target;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ShowsTheMappingDialogAndKeepsTheMappingOnOk(bool pressOk)
        {
            LdfIntermediateResults results = this.fixture.Import("Body.ldf");
            bool shown = false;
            // ShowResults blocks while the modal dialog is open. This Windows Forms timer ticks on
            // the UI thread through the dialog's message loop, which is how it can find the form
            // and close it.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms.OfType<BusImportMappingForm>().SingleOrDefault();
                    if (form != null)
                    {
                        // The timer is stopped before the click so that a later tick cannot press
                        // a button a second time.
                        timer.Stop();
                        shown = true;
                        ((Button)(pressOk ? form.AcceptButton : form.CancelButton)).PerformClick();
                    }
                };
                timer.Start();

                // ShowResults returns true when the dialog is confirmed and false when it is
                // cancelled.
                Assert.Equal(pressOk, this.fixture.Plugin.ResultViewer.ShowResults(results));
            }

            Assert.True(shown);
            // The mapping is set on the results only when OK was pressed.
            Assert.Equal(pressOk, results.BusImportMapping != null);
        }

        [Fact]
        public void ShowsNothingWhenNothingWasImported()
        {
            LdfIntermediateResults empty = new LdfIntermediateResults(this.fixture.Plugin);
            // The results are cleared so nothing is left to show, and ShowResults returns false.
            empty.Clear();

            Assert.False(this.fixture.Plugin.ResultViewer.ShowResults(empty));
        }

        [Fact]
        public void DistributesTheImportIntoTheTargetSystem()
        {
            this.fixture.Import("Body.ldf");

            Assert.True(this.fixture.Plugin.Distributor.Distribute());
            Assert.Equal("Body", this.target.HardwareTopology.Clusters.Single().Name);
            Assert.Equal(new[] { "CEM", "LSM", "RSM" }, this.target.HardwareTopology.Ecus.Select(ecu => ecu.Name));
            Assert.Equal("Body", this.target.NetworkCommunication.ContainingFolders.Single().Name);

            // A communication folder is not a system, so distributing into it fails and returns
            // false.
            this.fixture.Plugin.ImportTarget = new CommunicationFolderValue();
            Assert.False(this.fixture.Plugin.Distributor.Distribute());
        }
    }
}
