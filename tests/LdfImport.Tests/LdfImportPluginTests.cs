/*
 * Checks the plug-in from the host's side: which converter, distributor, viewer and file filter it
 * offers, its texts, and the checks made before an import. The plug-in instance is the one shared
 * by the Plugin collection. Setting ImportTarget here changes it for the other tests as well,
 * which each set their own target when they need one.
 */
namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Tests
{
    using System;
    using torneTec.SystemDesk.Core.MessageHelper;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.Systems;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal;
    using Xunit;

    /// <summary>
    /// The plug-in as the host sees it: what it offers and when it imports.
    /// </summary>
    [Collection("Plugin")]
    public class LdfImportPluginTests
    {
        private readonly LdfImportPlugin plugin;

        public LdfImportPluginTests(PluginFixture fixture)
        {
            this.plugin = fixture.Plugin;
        }

        [Fact]
        public void OffersItselfWithItsPartsAndTexts()
        {
            Assert.IsType<LdfConverter>(this.plugin.Converter);
            Assert.IsType<LdfDistributor>(this.plugin.Distributor);
            Assert.NotNull(this.plugin.ResultViewer);
            Assert.Equal("LDF files (*.ldf)|*.ldf", this.plugin.ImportFileSelector.Filter);
            Assert.Equal("LDF Import", this.plugin.Caption);
            Assert.StartsWith("Imports a LIN Description File", this.plugin.Description);
            // The tooltip uses the same text as the status line.
            Assert.Equal(this.plugin.StatusLineText, this.plugin.ToolTip);
            Assert.Equal("LdfImport", this.plugin.Name);
        }

        [Fact]
        public void ImportsOnlyIntoASystemAndOnlyWithTheBusImportLicence()
        {
            SubmittedMessageAdapter messages;
            SystemValue system = new SystemValue("Target", null);

            // A null target throws ArgumentNullException, and a folder target is refused.
            Assert.Throws<ArgumentNullException>(() => this.plugin.CanImport(null, null));
            Assert.False(this.plugin.CanImport(new CommunicationFolderValue(), null));
            // A SystemValue is also refused when the second argument is null.
            Assert.False(this.plugin.CanImport(system, null));

            this.plugin.ImportTarget = system;
            // Both import paths reject a null argument with ArgumentException, even with a system
            // as the target.
            Assert.Throws<ArgumentException>(() => this.plugin.DoImport(null, out messages));
            Assert.Throws<ArgumentException>(() => this.plugin.DoImportNonInteractive(null, out messages));
        }
    }
}
