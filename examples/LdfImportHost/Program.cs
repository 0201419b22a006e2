namespace torneTec.SystemDesk.Examples.LdfImportHost
{
    using System;
    using torneTec.SystemDesk.Core;
    using torneTec.SystemDesk.Core.MessageHelper;
    using torneTec.SystemDesk.Entities.Systems;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport;

    /// <summary>
    /// Does the host's part for the LDF import plug-in: loads it, gives it a target system and a file, and runs it.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Imports the .ldf file named by the argument into a new target system.
        /// </summary>
        /// <param name="args">The path of the .ldf file.</param>
        /// <returns>0 on success, 1 when the import is not allowed or fails, 2 on a usage error.</returns>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono LdfImportHost.exe <file.ldf>");
                return 2;
            }

            LdfImportPlugin plugin = new LdfImportPlugin();
            Console.WriteLine("Plug-in:     " + plugin.Name);
            Console.WriteLine("Caption:     " + plugin.Caption);
            Console.WriteLine("Description: " + plugin.Description);
            Console.WriteLine("File filter: " + plugin.ImportFileSelector.Filter);

            SystemValue target = new SystemValue("Target", null);
            plugin.ImportTarget = target;
            plugin.ImportFileSelector.FileName = args[0];
            if (!plugin.CanImport(target, null))
            {
                Console.WriteLine("The bus-import licence is not available: the LDF file cannot be imported.");
                return 1;
            }

            SubmittedMessageAdapter messages;
            bool imported = plugin.DoImportNonInteractive(null, out messages);
            foreach (RawMessage message in messages.Messages)
            {
                Console.WriteLine(MessageForwarder.GetMessageText(message));
            }

            Console.WriteLine(imported ? "Imported " + args[0] + " into " + target.Name + "." : "The import failed.");
            return imported ? 0 : 1;
        }
    }
}
