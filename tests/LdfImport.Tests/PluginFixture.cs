namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using torneTec.SystemDesk.Core;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal;
    using Xunit;

    /// <summary>
    /// The one plug-in of the test run: its converter subscribes the parser bridge's static events.
    /// </summary>
    public sealed class PluginFixture
    {
        /// <summary>Gets the plug-in.</summary>
        public LdfImportPlugin Plugin { get; } = new LdfImportPlugin();

        /// <summary>
        /// Gets the path of a test data file.
        /// </summary>
        /// <param name="fileName">The file name in Data/.</param>
        /// <returns>The path.</returns>
        public static string DataFile(string fileName)
        {
            // Resolving against the application base directory keeps the path independent of the
            // process's working directory, which a test runner may set elsewhere.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", fileName);
        }

        /// <summary>
        /// Clears the host's message list and converts a test data file through the plug-in's converter.
        /// </summary>
        /// <param name="fileName">The file name in Data/.</param>
        /// <returns>The results, or null when the conversion failed.</returns>
        public LdfIntermediateResults Import(string fileName)
        {
            // The message list is static and shared by every test in the collection, so clearing
            // it here makes Texts report only this conversion's messages.
            MessageForwarder.Messages.Clear();
            // A failed conversion returns null, and the cast lets that null through to the caller.
            return (LdfIntermediateResults)this.Plugin.Converter.Import(new[] { DataFile(fileName) });
        }

        /// <summary>
        /// Gets a folder of the imported communication folder, e.g. "Frames".
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="name">The folder name.</param>
        /// <returns>The folder.</returns>
        public static CommunicationFolderValue Folder(LdfIntermediateResults results, string name)
        {
            // Single throws unless there is exactly one top-level folder and exactly one subfolder
            // with this name.
            return results.RootSystem.NetworkCommunication.ContainingFolders.Single().ContainingFolders.Single(folder => folder.Name == name);
        }

        /// <summary>
        /// Gets the texts of the submitted messages of one type.
        /// </summary>
        /// <typeparam name="T">The message type.</typeparam>
        /// <returns>The texts.</returns>
        public static string[] Texts<T>()
            where T : RawMessage
        {
            // OfType also matches subclasses of T, and the texts keep the order in which the
            // messages were submitted.
            return MessageForwarder.Messages.OfType<T>().Select(MessageForwarder.GetMessageText).ToArray();
        }
    }

    /// <summary>
    /// The tests that share the plug-in; they run one after the other.
    /// </summary>
    [CollectionDefinition("Plugin")]
    public class PluginCollection : ICollectionFixture<PluginFixture>
    {
    }
}
