/*
 * Turns an LDF file into SystemDesk entities. Import first builds a LIN cluster with one physical
 * channel and a set of communication folders, then passes the file to LdfBridge, whose parser
 * raises the events hooked up in the constructor. Each handler writes into the model and into the
 * shared LdfConversionContext, which maps names to signals, data types, frame triggerings,
 * connectors and controllers so that later handlers can resolve references made by earlier ones. A
 * lookup that finds nothing mostly just skips the link or emits a warning. Errors go through
 * SubmitErrorMessage, which clears the context and sets conversionValid to false; after that every
 * handler except OnErrorCallback returns at once, and Import yields null. Messages are
 * de-duplicated by their text, while CheckResult reports failed setters as warnings without
 * stopping the import.
 */
namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using torneTec.LdfParserBridge;
    using torneTec.SystemDesk.Core;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;
    using torneTec.SystemDesk.Entities.SoftwareSystems.Datatype;
    using torneTec.SystemDesk.Entities.SoftwareSystems.Variables;
    using torneTec.SystemDesk.Entities.Systems;
    using torneTec.SystemDesk.Entities.Topology;
    using torneTec.SystemDesk.ImportExportBasics;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Messages;
    using ScheduleTableEntry = torneTec.SystemDesk.Entities.Communication.ScheduleTableEntry;

    /// <summary>
    /// Conversion class for the import of an LDF file into SystemDesk.
    /// Drives the actual import process.
    /// </summary>
    public class LdfConverter : ConverterBase
    {
        /// <summary>
        /// Plugin that supplies the result container in the constructor. It receives every progress
        /// tick and, through SubmitMessage, each first occurrence of a message text.
        /// </summary>
        private readonly LdfImportPlugin importPlugin;

        /// <summary>
        /// Holds all messages by name and the count until a new message entity can be created.
        /// </summary>
        private Dictionary<string, int> errorMessagesCount;

        /// <summary>
        /// The physical cluster of the LIN file.
        /// </summary>
        private LinClusterValue cluster;

        /// <summary>
        /// The channel inside the cluster.
        /// </summary>
        private LinPhysicalChannelValue channel;

        /// <summary>
        /// Communication folder contained in the root network communication folder.
        /// </summary>
        private CommunicationFolderValue communicationFolder;

        /// <summary>
        /// The folder containing all created frames.
        /// </summary>
        private CommunicationFolderValue frameFolder;

        /// <summary>
        /// The folder containing all created IPdu signals.
        /// </summary>
        private CommunicationFolderValue signalIPduFolder;

        /// <summary>
        /// The folder containing all created ISignals.
        /// </summary>
        private CommunicationFolderValue iSignalFolder;

        /// <summary>
        /// The folder containing all created SystemSignals.
        /// </summary>
        private CommunicationFolderValue systemSignalFolder;

        /// <summary>
        /// The folder containing all created SystemSignalGroups.
        /// </summary>
        private CommunicationFolderValue systemSignalGroupFolder;

        /// <summary>
        /// This enumeration defines diagnostic frame command IDs.
        /// </summary>
        private enum ECommand
        {
            /// <summary>
            /// The Frame command.
            /// </summary>
            EFRAME = 1,

            /// <summary>
            /// The Master_Req command.
            /// </summary>
            EMASTERREQ,

            /// <summary>
            /// The Slave_Resp command.
            /// </summary>
            ESLAVERESP,

            /// <summary>
            /// The AssignFrameID command.
            /// </summary>
            EASSIGNID,

            /// <summary>
            /// The UnassignFrameID command.
            /// </summary>
            EUNASSIGNID,

            /// <summary>
            /// The AssignNAD command.
            /// </summary>
            EASSIGNNAD,

            /// <summary>
            /// The FreeFormat command.
            /// </summary>
            EFREEFORMAT,

            /// <summary>
            /// The AssignFrameIdRange command.
            /// </summary>
            EASSIGNIDRANGE,

            /// <summary>
            /// The ConditionalChangeNAD command.
            /// </summary>
            ECONDITIONALCHANGENAD,

            /// <summary>
            /// The DataDump command.
            /// </summary>
            EDATADUMP,

            /// <summary>
            /// The SaveConfiguration command.
            /// </summary>
            ESAVECONFIGURATION
        }

        /// <summary>
        /// Gets the conversion context instance.
        /// </summary>
        internal LdfConversionContext Context
        {
            // The constructor stores an LdfConversionContext in the inherited field, so this cast
            // yields that object. All name lookups shared between handlers go through it.
            get { return this.conversionContext as LdfConversionContext; }
        }

        /// <summary>
        /// Cleared by SubmitErrorMessage and reset to true at the start of each Import. While
        /// false, the handlers create nothing and Import returns null after parsing.
        /// </summary>
        private bool conversionValid = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="LdfConverter" /> class.
        /// </summary>
        /// <param name="importPlugin">The plugin with which the import should be performed.</param>
        public LdfConverter(LdfImportPlugin importPlugin)
        {
            // Kept for progress updates and message submission from inside the parser handlers.
            this.importPlugin = importPlugin;
            // Results is the plugin's LdfResults object, so everything the handlers create lands
            // in the plugin's result container. Import clears that container before parsing and
            // returns it on success.
            this.conversionContext = new LdfConversionContext()
            {
                Results = importPlugin.LdfResults
            };

            // Subscribing here happens once per converter instance, so this object's handlers also
            // serve every later Import call. The events are static on LdfBridge, so every
            // subscribed converter instance receives them.
            this.RegisterCallbacks();
        }

        #region LDF callback functions

        /// <summary>
        /// Hooks each LdfBridge parser event to the handler below that turns that kind of LDF
        /// section into model entities.
        /// </summary>
        private void RegisterCallbacks()
        {
            LdfBridge.LDF_Callback_error += this.OnErrorCallback;
            LdfBridge.LDF_Callback_prot_version += this.OnProtocolVersionCallback;
            LdfBridge.LDF_Callback_speed += this.OnSpeedCallback;
            LdfBridge.LDF_Callback_channel_name += this.OnChannelNameCallback;
            LdfBridge.LDF_Callback_node_master += this.OnMasterNodeCallback;
            LdfBridge.LDF_Callback_node_slaves += this.OnSlaveNodesCallback;
            LdfBridge.LDF_Callback_node_attribute += this.OnNodeAttributeCallback;
            LdfBridge.LDF_Callback_node_diag_addr_entries += this.OnDiagnosticAddressCallback;
            LdfBridge.LDF_Callback_frame_entries += this.OnIPduFrameCallback;
            LdfBridge.LDF_Callback_evt_trig_frm_entries += this.OnEventTriggeredFramesCallback;
            LdfBridge.LDF_Callback_sporadic_frames_entries += this.OnSporadicFramesCallback;
            LdfBridge.LDF_Callback_diag_frame += this.OnDiagnosticFrameCallback;
            LdfBridge.LDF_Callback_signal_entries += this.OnSignalCallback;
            LdfBridge.LDF_Callback_signal_encoding_lists += this.OnSignalEncodingCallback;
            LdfBridge.LDF_Callback_diagnostic_signal += this.OnDiagnosticSignalCallback;
            LdfBridge.LDF_Callback_signal_group_lists += this.OnSignalGroupsCallback;
            LdfBridge.LDF_Callback_signal_representation_entries += this.OnSignalRepresentationCallback;
            LdfBridge.LDF_Callback_schedule_table_lists += this.OnScheduleTableCallback;
        }

        /// <summary>
        /// Returns the first child of parentFolder whose Name equals name. When none matches, a new
        /// child is created and named; a naming failure is only reported through CheckResult, and
        /// the folder is still returned.
        /// </summary>
        private CommunicationFolderValue GetOrCreateFolderByName(CommunicationFolderValue parentFolder, string name)
        {
            CommunicationFolderValue folder = parentFolder.ContainingFolders.Where(
                    childFolder =>
                        childFolder.Name == name)
                    .FirstOrDefault();

            if (folder == null)
            {
                folder = parentFolder.AddNewCommunicationFolder();
                CheckResult(folder, folder.TrySetName(name));
            }

            return folder;
        }

        #endregion

        #region Import

        /// <summary>
        /// Performs the actual import.
        /// </summary>
        /// <param name="importFiles">List containing a single path to the LDF file that should be imported.</param>
        /// <returns>The intermediate results containing the imported objects, or null if the import failed.</returns>
        public override IntermediateResults Import(string[] importFiles)
        {
            // Rejects a null or empty list or a null first path. Only importFiles[0] is parsed,
            // and any further paths are ignored.
            if ((importFiles == null) || (importFiles.Length == 0) || (importFiles[0] == null))
            {
                throw new ArgumentException("Import called with argument importFiles that is null or empty.");
            }

            // Clearing the shared results first keeps entities from a previous run out of this
            // one.
            this.conversionContext.Results.Clear();

            // Per-run state must be reset before parsing starts, because handlers read the
            // validity flag and SubmitMessage uses the de-duplication table.
            this.conversionValid = true;

            this.errorMessagesCount = new Dictionary<string, int>();

            // The cluster and its single channel exist before parsing because the speed,
            // channel-name, frame and schedule handlers write into them directly.
            this.cluster = this.Context.LdfResults.RootSystem.HardwareTopology.AddNewCluster<LinClusterValue>();
            CheckResult(this.cluster, this.cluster.TrySetSpeed(20000)); // just a default because it is mandatory
            CheckResult(this.cluster, this.cluster.TrySetMaxFrameLength(8)); // just a default because it is mandatory
            // This channel receives every IPdu, frame and signal triggering and every schedule
            // table created during the run.
            this.channel = (LinPhysicalChannelValue)this.cluster.AddNewPhysicalChannel();

            // All frames, PDUs and signals of this file go below this new folder, which is named
            // after the file if naming succeeds.
            this.communicationFolder = this.Context.LdfResults.RootSystem.NetworkCommunication.AddNewCommunicationFolder();

            // Use file name as cluster name
            string file = importFiles[0];

            if (!string.IsNullOrEmpty(file))
            {
                // Any exception while deriving names is swallowed. A path that Path rejects
                // therefore leaves the cluster, channel and folder with their default names, and
                // the import continues.
                try
                {
                    // Example: a file named "Body LIN.ldf" gives ImportedName "Body LIN" with the
                    // space kept, then "Body_LIN" as the base for the identifier.
                    string fileNameWithoutExtensions = Path.GetFileNameWithoutExtension(file);
                    this.Context.LdfResults.ImportedName = fileNameWithoutExtensions;
                    fileNameWithoutExtensions = fileNameWithoutExtensions.Replace(" ", "_");

                    // The identifier helper is called with the hardware topology as its scope. Its
                    // result, not the raw file name, names the cluster and the folder and is
                    // appended to the channel's default name.
                    fileNameWithoutExtensions = Namespace.CreateNewDefaultNameCIdentifier(this.Context.LdfResults.RootSystem.HardwareTopology, string.Empty, fileNameWithoutExtensions);
                    CheckResult(this.cluster, this.cluster.TrySetName(fileNameWithoutExtensions));
                    CheckResult(this.channel, this.channel.TrySetName(this.channel.Name + "_" + fileNameWithoutExtensions));
                    CheckResult(this.communicationFolder, this.communicationFolder.TrySetName(fileNameWithoutExtensions));
                    CheckResult(this.communicationFolder, this.communicationFolder.TrySetImportedName(fileNameWithoutExtensions));
                }
                catch (Exception)
                {
                }
            }

            // The five standard subfolders are created once per run before parsing. The create
            // handlers put every frame, IPdu, ISignal, system signal and signal group into these
            // fields.
            this.frameFolder = this.GetOrCreateFolderByName(this.communicationFolder, BusImExportHelper.Properties.Resources.FrameFolderName);

            this.signalIPduFolder = this.GetOrCreateFolderByName(this.communicationFolder, BusImExportHelper.Properties.Resources.SignalIPduFolderName);
            this.iSignalFolder = this.GetOrCreateFolderByName(this.communicationFolder, BusImExportHelper.Properties.Resources.ISignalFolderName);

            this.systemSignalFolder = this.GetOrCreateFolderByName(this.communicationFolder, BusImExportHelper.Properties.Resources.SystemSignalFolderName);
            this.systemSignalGroupFolder = this.GetOrCreateFolderByName(this.communicationFolder, BusImExportHelper.Properties.Resources.SystemSignalGroupFolderName);

            // One progress tick before parsing; each handler adds another.
            this.importPlugin.DoProgressImport();

            // The model is built by the registered handlers while the file is parsed. The returned
            // status code is only looked at afterwards.
            int result = LdfBridge.LDF_LDFParse(importFiles[0]);

            // An error reported by any handler takes precedence over the parser's status code. The
            // context is cleared again and no results are returned.
            if (!this.conversionValid)
            {
                this.Context.Clear();
                return null;
            }

            // Codes 0 and 3 count as success and return the filled results. Any other code submits
            // a generic error and returns null. Context.Clear runs on every exit path.
            switch (result)
            {
                case 0:
                case 3:
                    this.Context.Clear(); // Release the nodes so they get deleted in the garbage collection.
                    return this.conversionContext.Results;

                default:
                    this.importPlugin.SubmitMessage(new Messages.UnknownErrorWhileReadingFileErrorMessage());
                    this.Context.Clear();
                    return null;
            }
        }

        #endregion

        #region Callbacks
        /// <summary>
        /// Every parser error, with its line number, becomes an InvalidLdfFileErrorMessage. Through
        /// SubmitErrorMessage it clears the context and makes later handlers return early. This
        /// handler has no validity guard, so several parse errors are each submitted, but identical
        /// texts only once.
        /// </summary>
        private void OnErrorCallback(int line, string error)
        {
            this.SubmitErrorMessage(new InvalidLdfFileErrorMessage(error, line));
        }

        /// <summary>
        /// Protocol name and version are set only while the cluster has no version yet. A later
        /// version event in the same run therefore cannot overwrite the first one.
        /// </summary>
        private void OnProtocolVersionCallback(string protocolVersion)
        {
            this.importPlugin.DoProgressImport();

            // Once an error has invalidated the run, handlers stop adding entities, since Import
            // discards the results anyway.
            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            // Pattern shared by all handlers: an exception is reported with its inner messages
            // joined by GetExceptionText, which invalidates the run, and is then rethrown to
            // whoever raised the event.
            try
            {
                if (string.IsNullOrEmpty(this.cluster.ProtocolVersion))
                {
                    CheckResult(this.cluster, this.cluster.TrySetProtocolName("LIN"));
                    CheckResult(this.cluster, this.cluster.TrySetProtocolVersion(protocolVersion));
                }
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// The LDF speed is multiplied by 1000 and rounded by Convert.ToInt32, replacing the 20000
        /// default from Import; for example 19.2 becomes 19200.
        /// </summary>
        private void OnSpeedCallback(double speed, string unit)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                // Convert.ToInt32 throws OverflowException for results beyond the int range, which
                // is then handled by the error path below.
                CheckResult(this.cluster, this.cluster.TrySetSpeed(Convert.ToInt32(1000d * speed)));
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Replaces the channel name that Import built from the channel's default name and the file
        /// name.
        /// </summary>
        private void OnChannelNameCallback(string channelName)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                // A name the channel rejects only produces a CheckResult warning; the earlier name
                // stays.
                CheckResult(this.channel, this.channel.TrySetName(channelName));
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Joins the message of ex and of each inner exception with " - ", skipping empty messages.
        /// For an outer "A" wrapping an empty message that wraps "B", the result is "A - B". The
        /// separator is only inserted once some text exists.
        /// </summary>
        internal static string GetExceptionText(Exception ex)
        {
            StringBuilder fullException = new StringBuilder();
            if (!string.IsNullOrEmpty(ex.Message))
            {
                fullException = new StringBuilder(ex.Message);
            }

            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (fullException.Length > 0)
                    {
                        fullException.Append(" - ");
                    }

                    fullException.Append(ex.Message);
                }
            }

            return fullException.ToString();
        }

        /// <summary>
        /// Diagnostic addresses can only be applied to nodes already created by the master or slave
        /// handlers. Unknown names, and connectors whose owner is not an EcuInstanceValue, are
        /// ignored without a message.
        /// </summary>
        private void OnDiagnosticAddressCallback(string nodeName, int diagnosticAddress)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                if (this.Context.Connectors.ContainsKey(nodeName))
                {
                    EcuInstanceValue ecu = this.Context.Connectors[nodeName].Owner as EcuInstanceValue;
                    if (ecu != null)
                    {
                        CheckResult(ecu, ecu.TrySetDiagnosticAddress(diagnosticAddress));
                    }
                }
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Creates the master ECU with its timing values divided by 1000; for example, a time base
        /// of 5 becomes 0.005 and a jitter of 0.1 becomes 0.0001. An empty node name creates
        /// nothing.
        /// </summary>
        private void OnMasterNodeCallback(string nodeName, double timeBase, double jitter)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                if (!string.IsNullOrEmpty(nodeName))
                {
                    CreateEcu(nodeName, true, timeBase / 1000d, jitter / 1000d);
                }
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        private void OnSlaveNodesCallback(ArrayList nodeList)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                foreach (var node in nodeList)
                {
                    // Each entry is cast to string, so a non-string entry throws and takes the
                    // error path. Empty names are skipped, and the rest become slave ECUs.
                    string nodeName = (string)node;
                    if (!string.IsNullOrEmpty(nodeName))
                    {
                        CreateEcu(nodeName, false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Node attributes update slave controllers and connectors that the slave node handler
        /// created earlier.
        /// </summary>
        private void OnNodeAttributeCallback(NodeAttribute nodeAttribute)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.SetNodeAttribute(nodeAttribute);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Applies one node's attribute block. Protocol version and configured NAD are set first,
        /// and product ids only when flagged as used. Then, through the node's connector, come the
        /// initial NAD and the configurable frames.
        /// </summary>
        private void SetNodeAttribute(NodeAttribute nodeAttribute)
        {
            string nodeName = nodeAttribute.node_name;
            // Only slave controllers are looked up, so attributes for the master or for an unknown
            // node are dropped silently.
            LinSlaveValue controller = this.GetLinSlaveController(nodeName);
            if (controller == null)
            {
                return;
            }

            // overwrite supplier ids as well as protocol version and configured NAD of already created slave controllers
            CheckResult(controller, controller.TrySetProtocolVersion(nodeAttribute.version));
            CheckResult(controller, controller.TrySetConfiguredNad(nodeAttribute.configured_NAD));
            // The *_used fields act as presence flags from the parser: any value above zero means
            // the optional part was given.
            if (nodeAttribute.product_id_used > 0)
            {
                CheckResult(controller, controller.TrySetSupplierId(nodeAttribute.product_id.supplier_id));
                CheckResult(controller, controller.TrySetFunctionId(nodeAttribute.product_id.function_id));
                CheckResult(controller, controller.TrySetVariantId(nodeAttribute.product_id.variant));
            }

            // The rest needs the existing Ecus, they are created from the node list, therefore test is necessary.
            if (this.Context.Connectors.ContainsKey(nodeName))
            {
                // Connectors is filled by CreateEcu under the ECU name, the same key as
                // SlaveControllers.
                LinCommunicationConnectorValue connector = this.Context.Connectors[nodeName];
                if (nodeAttribute.initial_NAD_used > 0)
                {
                    CheckResult(connector, connector.TrySetInitialNad(nodeAttribute.initial_NAD));
                }

                // Create configurable frames.
                foreach (ConfigurableFrame configurableFrame in nodeAttribute.conf_frames_list)
                {
                    // A configurable frame is added for every listed entry, even when the named
                    // frame is unknown. In that case only its message id is set.
                    LinConfigurableFrame linConfigurableFrame = connector.AddNewLinConfigurableFrame();

                    // The lookup uses names registered by CreateIPduFrame and the SlaveResp alias
                    // from CreateDiagnosticFrame, so it succeeds only for frames created before
                    // this handler ran.
                    if (this.Context.FrameTriggerings.ContainsKey(configurableFrame.frame_name))
                    {
                        FrameTriggeringValue frameTriggering = this.Context.FrameTriggerings[configurableFrame.frame_name];
                        if (frameTriggering.Frame is LinFrameValue)
                        {
                            linConfigurableFrame.Frame = (LinFrameValue)frameTriggering.Frame;
                        }

                        // Runs for each configurable frame. If several of them carry the error
                        // signal, each match sets the response's frame triggering again, so the
                        // last one in the list remains.
                        SetLinErrorResponse(nodeAttribute, controller, frameTriggering);
                    }

                    CheckResult(linConfigurableFrame, linConfigurableFrame.TrySetMessageId(configurableFrame.message_id));
                }
            }
        }

        /// <summary>
        /// Links the controller's error response to frameTriggering when that frame's signal IPdus
        /// contain an ISignal whose system signal has the node's error_signal name. The response
        /// object is created on first need.
        /// </summary>
        private static void SetLinErrorResponse(NodeAttribute nodeAttribute, LinSlaveValue controller, FrameTriggeringValue frameTriggering)
        {
            if (!string.IsNullOrEmpty(nodeAttribute.error_signal))
            {
                if (controller.LinErrorResponse == null)
                {
                    CheckResult(controller, controller.TrySetLinErrorResponse(new LinErrorResponse(controller)));
                }

                // If creating the response failed, CheckResult has already warned, and there is
                // nothing to attach the frame to.
                if (controller.LinErrorResponse == null)
                {
                    return;
                }

                // Find signal.
                foreach (PduToFrameMappingValue pduMapping in frameTriggering.Frame.PduToFrameMappings)
                {
                    // Only SignalIPduValue PDUs are searched; other PDU kinds mapped into the
                    // frame are skipped.
                    SignalIPduValue signalIPdu = pduMapping.Pdu as SignalIPduValue;
                    if (signalIPdu != null)
                    {
                        foreach (var signalMapping in signalIPdu.SignalToPduMappings)
                        {
                            ISignalValue iSignal = signalMapping.Signal;
                            if (iSignal != null)
                            {
                                SystemSignalValue systemSignal = iSignal.SystemSignal as SystemSignalValue;
                                if (systemSignal != null
                                    && systemSignal.Name == nodeAttribute.error_signal)
                                {
                                    // Signal found. Therefore report error for this frame.
                                    LinFrameTriggeringValue linFrameTriggering = frameTriggering as LinFrameTriggeringValue;
                                    // The first matching signal on a LIN frame triggering ends the
                                    // search. A non-LIN triggering with a matching signal is
                                    // passed over, and the search continues.
                                    if (linFrameTriggering != null)
                                    {
                                        CheckResult(controller, controller.LinErrorResponse.TrySetFrameTriggering(linFrameTriggering));
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Signal data arrives as untyped ArrayLists. Cast throws if an initial value is not a
        /// boxed int or an rx node is not a string, and the signal then goes through the error
        /// path.
        /// </summary>
        private void OnSignalCallback(string signalName, int signalLength, ArrayList initialValues, string txNode, ArrayList rxNodes)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateSystemSignal(signalName, signalLength, initialValues.Cast<int>().ToList(), txNode, rxNodes.Cast<string>().ToList());
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Gives the signal a fresh data type named from DataTypePrefix plus the signal name,
        /// passed through the namespace identifier helper. Its base type is chosen from the bit
        /// length alone.
        /// </summary>
        private DataTypeValue CreateDataType(SystemSignalValue systemSignal)
        {
            // Create new data type rather than reset present one - data type may already be in use
            DataTypeValue systemSignalDataType = systemSignal.SetNewDataType();

            string dataTypeName =
                Namespace.CreateNewDefaultNameCIdentifier(
                    systemSignal,
                    string.Empty,
                    Properties.Resources.DataTypePrefix + systemSignal.Name);

            CheckResult(systemSignalDataType, systemSignalDataType.TrySetName(dataTypeName));

            // GetBaseType is called unsigned here; for example, a 12-bit signal gets UInt16 and a
            // 1-bit signal UInt8.
            systemSignalDataType.BaseType = GetBaseType(systemSignal.Length);
            return systemSignalDataType;
        }

        /// <summary>
        /// Creates one system signal per unique LDF name and records it with its tx and rx node
        /// names and initial values for the frame and representation handlers. A repeated name only
        /// warns, and the first definition stays.
        /// </summary>
        private void CreateSystemSignal(string signalName, int signalLength, List<int> initialValues, string txNode, List<string> rxNodes)
        {
            // LdfSignalInfoList and InitValues are filled together below, so checking one key
            // guards both dictionaries against duplicate-key exceptions.
            if (!this.Context.LdfSignalInfoList.ContainsKey(signalName))
            {
                // The signal goes into the system signal folder created by Import for this run.
                SystemSignalValue systemSignal = this.systemSignalFolder.AddNewSystemSignal();
                CheckResult(systemSignal, systemSignal.TrySetName(signalName));
                CheckResult(systemSignal, systemSignal.TrySetLength(signalLength));

                // Every system signal needs a data type.
                DataTypeValue systemSignalDataType = this.CreateDataType(systemSignal);
                // Range by bit length: 0 bits give 0..0, 1 bit gives 0..1, and n bits give
                // 0..2^n-1, so 10 bits give 0..1023. These are the first limits of the freshly
                // created data type.
                if (systemSignalDataType.BaseType != BaseTypeEnum.Boolean)
                {
                    // ... with suitable minimum and maximum values.
                    double minValue;
                    double maxValue;
                    if (systemSignal.Length == 0)
                    {
                        minValue = 0;
                        maxValue = 0;
                    }
                    else if (systemSignal.Length == 1)
                    {
                        minValue = 0;
                        maxValue = 1;
                    }
                    else
                    {
                        minValue = 0;
                        // A double holds these powers of two exactly; for example, 8 bits give 255
                        // and 16 bits give 65535.
                        maxValue = Math.Pow(2, systemSignal.Length) - 1;
                    }

                    CheckResult(systemSignalDataType, systemSignalDataType.TrySetMinValue(new Limit(minValue, true)));
                    CheckResult(systemSignalDataType, systemSignalDataType.TrySetMaxValue(new Limit(maxValue, true)));
                }

                // Initial values stay raw integers here. SetSignalEncoding converts them to
                // physical values once an encoding is known.
                this.Context.InitValues.Add(signalName, initialValues);
                this.Context.LdfSignalInfoList.Add(signalName, new LdfSignalInfo(systemSignal, txNode, rxNodes));
            }
            else
            {
                // This also catches a second definition from CreateDiagnosticFrame for a name
                // declared earlier; the first signal and its settings are kept.
                this.SubmitWarningMessage(new Messages.SignalNameNotUniqueWarningMessage(signalName));
            }
        }

        /// <summary>
        /// Diagnostic signals are treated as ordinary signals with one initial value, no tx node
        /// and no rx nodes. The diagnostic frame handling supplies sender and receivers later.
        /// </summary>
        private void OnDiagnosticSignalCallback(string signalName, int signalLength, int initValue)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                // The value is wrapped in a one-element ArrayList so that the regular signal
                // handler can cast it back to a list of int.
                this.OnSignalCallback(signalName, signalLength, new ArrayList(1) { initValue }, string.Empty, new ArrayList(0));
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Maps a label to a C-like identifier. Each character outside 0-9, a-z, A-Z and underscore
        /// becomes '_'. A first character that is not a letter gets a 'c' prefix, and the result is
        /// cut to 128 characters. Examples: "Off/On" becomes "Off_On", and "3 stages" becomes
        /// "c3_stages"; null or empty input yields an empty string.
        /// </summary>
        private static string GetCIdentifier(string value)
        {
            string signalEncodingLabel = string.Empty;

            if (!string.IsNullOrEmpty(value))
            {
                foreach (char c in value)
                {
                    // Only ASCII letters and digits pass, so accented letters and spaces are also
                    // replaced by '_'.
                    if (('0' <= c && c <= '9') ||
                        ('a' <= c && c <= 'z') ||
                        ('A' <= c && c <= 'Z') ||
                        '_' == c)
                    {
                        signalEncodingLabel += c;
                    }
                    else
                    {
                        signalEncodingLabel += '_';
                    }
                }

                // Index 0 exists because a non-empty input yields exactly one output character per
                // input character.
                char character = signalEncodingLabel[0];
                if (!((character >= 'a' && character <= 'z') || (character >= 'A' && character <= 'Z')))
                {
                    // A leading underscore counts as a non-letter too, so "_x" becomes "c_x".
                    signalEncodingLabel = 'c' + signalEncodingLabel;
                }

                // The prefix is added before truncation, so a 200-character input starting with a
                // digit ends as 'c' plus its first 127 mapped characters.
                if (signalEncodingLabel.Length > 128)
                {
                    signalEncodingLabel = signalEncodingLabel.Substring(0, 128);
                }
            }
            else
            {
                signalEncodingLabel = string.Empty;
            }

            return signalEncodingLabel;
        }

        /// <summary>
        /// Encoding definitions become template data types in Context.DataTypes. SetSignalEncoding
        /// later copies their scaling to each signal that uses them.
        /// </summary>
        private void OnSignalEncodingCallback(SignalEncoding signalEncoding)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateSignalEncoding(signalEncoding);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// An encoding with neither physical ranges nor logical values creates nothing, so a
        /// representation that refers to it later finds no template and is skipped.
        /// </summary>
        private void CreateSignalEncoding(SignalEncoding signalEncoding)
        {
            if (signalEncoding.physical_ranges.Count > 0 || signalEncoding.logicalValues.Count > 0)
            {
                // Templates are keyed by encoding name. A second encoding with the same name
                // warns, and the first template stays.
                if (!this.Context.DataTypes.ContainsKey(signalEncoding.signal_encoding_type_name))
                {
                    // The template starts as Double. Its final base type is recomputed below from
                    // the limits that the ranges and values produce.
                    DataTypeValue dataTypeValue = new DataTypeValue("DataType", BaseTypeEnum.Double, null);
                    CheckResult(dataTypeValue, dataTypeValue.TrySetName(Properties.Resources.DataTypePrefix + signalEncoding.signal_encoding_type_name));
                    this.Context.DataTypes.Add(signalEncoding.signal_encoding_type_name, dataTypeValue);

                    // Create scaling.
                    ScalingValue scaling = dataTypeValue.SetNewScaling();
                    // The scaling gets the bare encoding name, while the data type gets the
                    // DataTypePrefix form.
                    CheckResult(scaling, scaling.TrySetName(signalEncoding.signal_encoding_type_name));

                    // Physical ranges go first because they install a linear or rational
                    // conversion. The logical-value step then combines that conversion with its
                    // symbol table instead of replacing it.
                    this.CreateSignalEncodingPhysicalValue(signalEncoding, dataTypeValue);
                    this.CreateSignalEncodingLogicalValue(signalEncoding, dataTypeValue);

                    // The base type is derived from the template's physical limits, translated
                    // back to raw values through the scaling.
                    BaseTypeEnum baseType = GetBaseTypeFromDataTypeMinValueMaxValueAndScaling(dataTypeValue);
                    dataTypeValue.TrySetBaseType(baseType);
                }
                else
                {
                    // The warning is submitted once per distinct text, so repeated duplicates of
                    // the same encoding name are counted but not shown again.
                    this.SubmitWarningMessage(new MultipleEncodingTypesDefinedWarningMessage(signalEncoding.signal_encoding_type_name));
                }
            }
        }

        /// <summary>
        /// Upper bound of each base type's range as a double, used when no explicit maximum is set.
        /// String is given the byte range, and unlisted types yield NaN.
        /// </summary>
        private double GetBaseTypeMaximum(BaseTypeEnum baseType)
        {
            switch (baseType)
            {
                case BaseTypeEnum.Boolean:
                    return 1;
                case BaseTypeEnum.Single:
                    return float.MaxValue;
                case BaseTypeEnum.Double:
                    return double.MaxValue;
                case BaseTypeEnum.Int16:
                    return Int16.MaxValue;
                case BaseTypeEnum.Int32:
                    return Int32.MaxValue;
                case BaseTypeEnum.SByte:
                    return SByte.MaxValue;
                case BaseTypeEnum.UInt16:
                    return UInt16.MaxValue;
                case BaseTypeEnum.UInt32:
                    return UInt32.MaxValue;
                case BaseTypeEnum.UInt8:
                case BaseTypeEnum.String:
                    return byte.MaxValue;
            }

            return double.NaN;
        }

        /// <summary>
        /// Lower counterpart of GetBaseTypeMaximum. String is not listed here, so it yields NaN, as
        /// do all unlisted types.
        /// </summary>
        private double GetBaseTypeMinimum(BaseTypeEnum baseType)
        {
            switch (baseType)
            {
                case BaseTypeEnum.Boolean:
                    return 0;
                case BaseTypeEnum.Single:
                    return float.MinValue;
                case BaseTypeEnum.Double:
                    return double.MinValue;
                case BaseTypeEnum.Int16:
                    return Int16.MinValue;
                case BaseTypeEnum.Int32:
                    return Int32.MinValue;
                case BaseTypeEnum.SByte:
                    return SByte.MinValue;
                case BaseTypeEnum.UInt16:
                    return UInt16.MinValue;
                case BaseTypeEnum.UInt32:
                    return UInt32.MinValue;
                case BaseTypeEnum.UInt8:
                    return byte.MinValue;
            }

            return double.NaN;
        }

        /// <summary>
        /// Picks the smallest base type whose bit width holds the data type's limits as raw values.
        /// Limits come from MinValue/MaxValue, converted through the scaling when there is one, or
        /// else from the current base type's range. bitCountMin lets a caller force at least the
        /// signal's own length.
        /// </summary>
        private BaseTypeEnum GetBaseTypeFromDataTypeMinValueMaxValueAndScaling(DataTypeValue dataType, double bitCountMin = 0)
        {
            double bitCount = bitCountMin;
            bool signed = false;
            ScalingValue scaling = null;
            // Without a scaling, the limits are used as they are.
            if (dataType.CheckGetScaling())
            {
                scaling = dataType.Scaling;
            }

            double minValue = GetBaseTypeMinimum(dataType.BaseType);
            double maxValue = GetBaseTypeMaximum(dataType.BaseType);
            if (dataType.CheckGetMinValue() && dataType.MinValue != null)
            {
                minValue = dataType.MinValue.Value;
                if (scaling != null)
                {
                    ConversionHelper.TryConvertPhysicalIntoInternalValue(scaling, minValue, out minValue);
                }
            }

            if (dataType.CheckGetMaxValue() && dataType.MaxValue != null)
            {
                maxValue = dataType.MaxValue.Value;
                if (scaling != null)
                {
                    ConversionHelper.TryConvertPhysicalIntoInternalValue(scaling, maxValue, out maxValue);
                }
            }

            // The width is the largest of bitCountMin and the bit counts that Bitlength reports
            // for the two limits.
            bitCount = Math.Max(bitCount, MappingHelper.Bitlength(minValue));
            bitCount = Math.Max(bitCount, MappingHelper.Bitlength(maxValue));
            if (minValue < 0 || maxValue < 0)
            {
                signed = true;
            }
            
            // A negative limit adds one sign bit. If the wider limit needs 7 bits and the minimum
            // is negative, 8 bits result and GetBaseType returns SByte; 8 bits plus sign become
            // Int16.
            if (signed)
            {
                bitCount++;
            }

            // The width is truncated to int for GetBaseType; widths above 64 land in its last
            // branch.
            return GetBaseType((int)bitCount, signed);
        }

        /// <summary>
        /// Adds the encoding's logical values as symbols to the template's scaling and widens the
        /// template's limits to cover them.
        /// </summary>
        private void CreateSignalEncodingLogicalValue(SignalEncoding signalEncoding, DataTypeValue dataType)
        {
            if (signalEncoding.logicalValues.Count > 0)
            {
               ScalingValue scaling = dataType.Scaling;
                if (scaling != null)
                {
                    // Three cases. With no conversion yet, a purely symbolic one is created. An
                    // existing linear or rational conversion from the physical ranges is replaced
                    // by a combined one that copies its coefficients and adds the symbols. Any
                    // other conversion is left as it is, and only the limits are updated.
                    if (scaling.InternalToPhysConversion == null)
                    {
                        SymbolicConversion conversion = new SymbolicConversion(scaling);
                        this.AddSignalEncodingValues(signalEncoding, conversion);
                        CheckResult(scaling, scaling.TrySetInternalToPhysConversion(conversion));
                    }
                    else if (scaling.InternalToPhysConversion is LinearConversion)
                    {
                        LinearConversion linearConversion = scaling.InternalToPhysConversion as LinearConversion;
                        // The linear part keeps the same offset and Lsb, so raw values outside the
                        // symbol table convert as before.
                        LinearAndSymbolicConversion conversion = new LinearAndSymbolicConversion(scaling);
                        conversion.LinearScale.Offset = linearConversion.Offset;
                        conversion.LinearScale.Lsb = linearConversion.Lsb;
                        foreach (LogicalValue logicalValue in signalEncoding.logicalValues)
                        {
                            SymbolValuePair symbolValuePair = conversion.SymbolicScale.AddNewSymbolValuePair();
                            CheckResult(symbolValuePair, symbolValuePair.TrySetInternalPhysicalValue(logicalValue.signal_value));
                            CheckResult(symbolValuePair, symbolValuePair.TrySetLabel(GetCIdentifier(logicalValue.text_info)));
                        }

                        CheckResult(scaling, scaling.TrySetInternalToPhysConversion(conversion));
                    }
                    else if (scaling.InternalToPhysConversion is RationalConversion)
                    {
                        RationalConversion rationalConversion = scaling.InternalToPhysConversion as RationalConversion;
                        RationalAndSymbolicConversion conversion = new RationalAndSymbolicConversion(scaling);
                        // The six rational coefficients are copied only when both sides have
                        // exactly three. Otherwise, the combined conversion keeps the rational
                        // part it was created with.
                        if (rationalConversion.Numerator.Count() == 3 &&
                            rationalConversion.Denominator.Count() == 3)
                        {
                            conversion.RationalScale.SetRational(
                                rationalConversion.Numerator[0],
                                rationalConversion.Denominator[0],
                                rationalConversion.Numerator[1],
                                rationalConversion.Denominator[1],
                                rationalConversion.Numerator[2],
                                rationalConversion.Denominator[2]);
                        }

                        foreach (LogicalValue logicalValue in signalEncoding.logicalValues)
                        {
                            SymbolValuePair symbolValuePair = conversion.SymbolicScale.AddNewSymbolValuePair();
                            CheckResult(symbolValuePair, symbolValuePair.TrySetInternalPhysicalValue(logicalValue.signal_value));
                            CheckResult(symbolValuePair, symbolValuePair.TrySetLabel(GetCIdentifier(logicalValue.text_info)));
                        }

                        CheckResult(scaling, scaling.TrySetInternalToPhysConversion(conversion));
                    }

                    // Unset limits start at the opposite extreme, so the first converted value
                    // replaces them. Limits already set by the physical ranges are only widened,
                    // never narrowed.
                    double minValue = dataType.MinValue != null ? dataType.MinValue.Value : double.MaxValue;
                    double maxValue = dataType.MaxValue != null ? dataType.MaxValue.Value : double.MinValue;

                    // Calc min and max physical from logical 
                    double physicalValue;
                    // Each logical raw value is mapped through the conversion now installed, so
                    // the limits stay physical values.
                    foreach (LogicalValue logicalValue in signalEncoding.logicalValues)
                    {
                        ConversionHelper.TryConvertInternalIntoPhysicalValue(scaling, logicalValue.signal_value, out physicalValue);
                        minValue = Math.Min(minValue, physicalValue);
                        maxValue = Math.Max(maxValue, physicalValue);
                    }

                    CheckResult(dataType, dataType.TrySetMinValue(new Limit(minValue, true)));
                    CheckResult(dataType, dataType.TrySetMaxValue(new Limit(maxValue, true)));
                }
            }
        }

        /// <summary>
        /// Fills a new purely symbolic conversion with one symbol/value pair per logical value, the
        /// text turned into an identifier by GetCIdentifier.
        /// </summary>
        private void AddSignalEncodingValues(SignalEncoding signalEncoding, SymbolicConversion conversion)
        {
            foreach (LogicalValue logicalValue in signalEncoding.logicalValues)
            {
                SymbolValuePair symbolValuePair = conversion.AddNewSymbolValuePair();
                CheckResult(symbolValuePair, symbolValuePair.TrySetInternalPhysicalValue(logicalValue.signal_value));
                CheckResult(symbolValuePair, symbolValuePair.TrySetLabel(GetCIdentifier(logicalValue.text_info)));
            }
        }

        /// <summary>
        /// Installs the conversion from the first physical range and derives the template's
        /// physical limits from all ranges.
        /// </summary>
        private void CreateSignalEncodingPhysicalValue(SignalEncoding signalEncoding, DataTypeValue dataType)
        {
            if (signalEncoding.physical_ranges.Count > 0)
            {
                ScalingValue scaling = dataType.Scaling;
                if (scaling != null)
                {
                    if (scaling.InternalToPhysConversion == null)
                    {
                        // Only the first range's scale and offset shape the conversion; further
                        // ranges only trigger the warning below.
                        double scaleFactor = ((PhysicalRange)signalEncoding.physical_ranges[0]).scale;
                        double offset = ((PhysicalRange)signalEncoding.physical_ranges[0]).offset;
                        // A positive scale factor gives a linear conversion. Zero or a negative
                        // factor is reported and stored as a rational conversion instead.
                        if (scaleFactor > 0)
                        {
                            LinearConversion conversion = new LinearConversion(scaling);
                            conversion.Lsb = scaleFactor;
                            conversion.Offset = offset;
                            CheckResult(scaling, scaling.TrySetInternalToPhysConversion(conversion));
                        }
                        else
                        {
                            this.SubmitWarningMessage(new LinearConversionFactorInvalidWarningMessage(scaleFactor, signalEncoding.signal_encoding_type_name));

                            // As scaleFactor is not positive create a rational conversion instead of a linear conversion.
                            double numeratorCoefficient0 = offset;
                            // The numerator coefficients are offset, scale factor and 0; the
                            // denominator coefficients are 1, 0 and 0, in the argument order that
                            // SetRational takes.
                            double denominatorCoefficient0 = 1;
                            double numeratorCoefficient1 = scaleFactor;
                            double denominatorCoefficient1 = 0;
                            double numeratorCoefficient2 = 0;
                            double denominatorCoefficient2 = 0;

                            RationalConversion conversion = new RationalConversion(scaling);
                            conversion.SetRational(
                                numeratorCoefficient0,
                                denominatorCoefficient0,
                                numeratorCoefficient1,
                                denominatorCoefficient1,
                                numeratorCoefficient2,
                                denominatorCoefficient2);

                            CheckResult(scaling, scaling.TrySetInternalToPhysConversion(conversion));
                        }
                    }

                    // Several ranges cannot be told apart by one scaling, so they only widen the
                    // limits below and add a warning.
                    if (signalEncoding.physical_ranges.Count > 1)
                    {
                        this.SubmitWarningMessage(new ScalingDifferentiationNotPossibleWarningMessage(signalEncoding.signal_encoding_type_name));
                    }

                    // Create unit
                    foreach (PhysicalRange physicalRange in signalEncoding.physical_ranges)
                    {
                        // Set unit - is only important when physical range is used.
                        if (!string.IsNullOrEmpty(physicalRange.text_info) && scaling.Unit == null)
                        {
                            // Means currently the first textinfo will be used.
                            scaling.SetNewUnit(Namespace.CreateNewDefaultNameCIdentifier(scaling, string.Empty, physicalRange.text_info));
                        }
                    }

                    // Calc min and max physical.
                    double minValue = dataType.MinValue != null ? dataType.MinValue.Value : double.MaxValue;
                    // Same seeding as for logical values: unset limits start at the opposite
                    // extremes.
                    double maxValue = dataType.MaxValue != null ? dataType.MaxValue.Value : double.MinValue;

                    foreach (PhysicalRange physicalRange in signalEncoding.physical_ranges)
                    {
                        double physicalValueMin;
                        double physicalValueMax;
                        // Each range's raw bounds go through the installed conversion. With a
                        // decreasing conversion the converted minimum lies above the converted
                        // maximum, so the pair is swapped before widening.
                        ConversionHelper.TryConvertInternalIntoPhysicalValue(scaling, physicalRange.min_value, out physicalValueMin);
                        ConversionHelper.TryConvertInternalIntoPhysicalValue(scaling, physicalRange.max_value, out physicalValueMax);
                        if (physicalValueMin > physicalValueMax)
                        {
                            double temp = physicalValueMin;
                            physicalValueMin = physicalValueMax;
                            physicalValueMax = temp;
                        }

                        minValue = Math.Min(minValue, physicalValueMin);
                        maxValue = Math.Max(maxValue, physicalValueMax);
                    }

                    // The limits cover every range, even though only the first range defines the
                    // conversion.
                    CheckResult(dataType, dataType.TrySetMinValue(new Limit(minValue, true)));
                    CheckResult(dataType, dataType.TrySetMaxValue(new Limit(maxValue, true)));
                }
            }
        }

        /// <summary>
        /// A representation binds one encoding to a list of signal names. Both the encoding and the
        /// signals must have been created by earlier handlers.
        /// </summary>
        private void OnSignalRepresentationCallback(string signalEncodingName, ArrayList signalOrGroupNames)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.SetSignalEncoding(signalOrGroupNames.Cast<string>().ToList(), signalEncodingName);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// For each named signal, gives the signal's own data type a deep copy of the template's
        /// scaling, a base type and limits, and an initial value converted to physical. Unknown
        /// names warn; a missing template, system signal or data type skips the name silently.
        /// </summary>
        private void SetSignalEncoding(List<string> signalOrGroupNames, string signalEncodingName)
        {
            // Add the respective signal encoding.
            foreach (string signalOrGroupName in signalOrGroupNames)
            {
                if (this.Context.LdfSignalInfoList.ContainsKey(signalOrGroupName))
                {
                    LdfSignalInfo ldfSignalInfo = this.Context.LdfSignalInfoList[signalOrGroupName];
                    // The inner checks skip a name whose encoding has no template, for example
                    // because it had neither ranges nor logical values.
                    if (ldfSignalInfo.SystemSignal != null)
                    {
                        // In LDF double encoding is only used for physical signals.
                        if (this.Context.DataTypes.ContainsKey(signalEncodingName))
                        {
                            DataTypeValue dataType = this.Context.DataTypes[signalEncodingName];

                            // Copy data type as it may be used by other signals.
                            SystemSignalValue systemSignal = ldfSignalInfo.SystemSignal;
                            // The signal already has its own data type from CreateSystemSignal.
                            // Only its scaling, base type and limits are changed here.
                            if (systemSignal.DataType != null)
                            {
                                // Do not use SetNewDataType() as this deletes the current data type
                                // Instead create custom DataType for signal and link it
                                ScalingValue linkedScaling = (ScalingValue)dataType.Scaling.DeepCopy();
                                CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetScaling(linkedScaling));

                                // Evaluate DataType depending on result of Unit creation, rules defined in BSW Generator BDF
                                BaseTypeEnum baseType = GetBaseTypeFromDataTypeMinValueMaxValueAndScaling(dataType, systemSignal.Length);
                                // Passing the signal length as bitCountMin keeps the base type at
                                // least as wide as the signal. A 12-bit signal whose template
                                // limits fit in 8 bits still gets UInt16.
                                CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetBaseType(baseType));
                                
                                double minValue;
                                double maxValue;

                                // Eval and set min and max values.
                                if (dataType.MinValue != null)
                                {
                                        // Template limits are already physical, so they are used
                                        // directly.
                                        minValue = dataType.MinValue.Value;
                                }
                                else
                                {
                                    // Without a template limit, the extreme of the template's base
                                    // type is taken as a raw value and converted to physical with
                                    // the signal's copied scaling.
                                    minValue = GetBaseTypeMinimum(dataType.BaseType);

                                    // Since no min value is set, calc the physical value from the internal value
                                    ConversionHelper.TryConvertInternalIntoPhysicalValue(systemSignal.DataType.Scaling, minValue, out minValue);
                                }

                                if (dataType.MaxValue != null)
                                {
                                    maxValue = dataType.MaxValue.Value;
                                }
                                else
                                {
                                    maxValue = GetBaseTypeMaximum(dataType.BaseType);

                                    // Since no max value is set, calc the physical value from the internal value
                                    ConversionHelper.TryConvertInternalIntoPhysicalValue(systemSignal.DataType.Scaling, maxValue, out maxValue);
                                }

                                CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetMinValue(new Limit(minValue, true)));
                                CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetMaxValue(new Limit(maxValue, true)));
                                
                                // Evaluate figure out if signal is constant   
                                if (this.Context.InitValues.ContainsKey(signalOrGroupName))
                                {
                                    // 1 physical value per init value.
                                    List<double> physicalValues = new List<double>();

                                    // Each raw initial value is converted to physical. Without a
                                    // scaling, or when the conversion fails, the raw value is
                                    // kept.
                                    foreach (var value in this.Context.InitValues[signalOrGroupName])
                                    {
                                        double resultValue;
                                        if (systemSignal.DataType.Scaling != null)
                                        {
                                            if (!ConversionHelper.TryConvertInternalIntoPhysicalValue(systemSignal.DataType.Scaling, value, out resultValue))
                                            {
                                                resultValue = value;
                                            }
                                        }
                                        else
                                        {
                                            resultValue = value;
                                        }

                                        physicalValues.Add(resultValue);
                                    }

                                    // Several initial values make the data type an array of that
                                    // width and set no init constant. Exactly one becomes a
                                    // ConstantValue, and none leaves the signal without an init
                                    // value.
                                    if (physicalValues.Count > 1)
                                    {
                                        CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetArrayWidth(physicalValues.Count));
                                    }
                                    else if (physicalValues.Count == 1)
                                    {
                                        // This single value is both the init constant and the
                                        // value checked against the limits below.
                                        double resultValue = physicalValues[0];

                                        // Set init value.
                                        var resultInitValue = new torneTec.SystemDesk.Entities.SoftwareSystems.Variables.ConstantValue("ConstantValue", systemSignal);
                                        CheckResult(resultInitValue, resultInitValue.TrySetName(systemSignal.Name));
                                        CheckResult(resultInitValue, resultInitValue.TrySetConstant(resultValue));

                                        // The constant takes the signal's name and is attached as
                                        // the signal's initial value.
                                        CheckResult(systemSignal, systemSignal.TrySetInitValue(resultInitValue));

                                        // If the init value exceeds the data type it is changed.
                                        if (resultValue > maxValue)
                                        {
                                            // minValue and maxValue still hold the limits set
                                            // above, so the range widens only when the init value
                                            // lies outside it. For example, limits 0..100 with
                                            // init 150 set the maximum to 150.
                                            CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetMaxValue(new Limit(resultValue, true)));
                                        }

                                        if (resultValue < minValue)
                                        {
                                            CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetMinValue(new Limit(resultValue, true)));
                                        }

                                        // If the init value changed change it again. Should indicate that something might be wrong with the file.
                                        if (resultValue < minValue || resultValue > maxValue)
                                        {
                                            // Set base type accordingly. 
                                            var resultBaseType = GetBaseTypeFromDataTypeMinValueMaxValueAndScaling(systemSignal.DataType, systemSignal.Length);
                                            // The base type is recomputed from the widened limits,
                                            // still at least the signal length wide, so the
                                            // out-of-range init value fits.
                                            CheckResult(systemSignal.DataType, systemSignal.DataType.TrySetBaseType(resultBaseType));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The warning names both the unknown signal and the encoding that referenced
                    // it.
                    this.SubmitWarningMessage(new Messages.SignalReferenceInvalidWarningMessage(signalOrGroupName, signalEncodingName));
                }
            }
        }

        /// <summary>
        /// A signal group is created even when some member names are unknown.
        /// </summary>
        private void OnSignalGroupsCallback(string signalGroupName, int groupSize, ArrayList containedSignals)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateSystemSignalGroup(signalGroupName, containedSignals.Cast<string>().ToList());
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Unknown member names are skipped without a message, so a group can end up with fewer
        /// members or none. Members must be created before the group handler runs.
        /// </summary>
        private void CreateSystemSignalGroup(string signalGroupName, List<string> containedSignals)
        {
            // The group goes into the group folder of this run, named as in the file.
            SystemSignalGroupValue systemSignalGroup = this.systemSignalGroupFolder.AddNewSystemSignalGroup();
            CheckResult(systemSignalGroup, systemSignalGroup.TrySetName(signalGroupName));

            foreach (string signalName in containedSignals)
            {
                if (this.Context.LdfSignalInfoList.ContainsKey(signalName))
                {
                    systemSignalGroup.AddSystemSignal(this.Context.LdfSignalInfoList[signalName].SystemSignal);
                }
            }
        }

        /// <summary>
        /// Builds the full chain for one frame: signal IPdu, IPdu triggering, frame, PDU-to-frame
        /// mapping and frame triggering on the channel. Then, per signal, it adds an ISignal, a
        /// signal triggering and a mapping, plus ports on the tx and rx ECUs. senderNode and
        /// receiverNodes are null for LDF frames and are set by CreateDiagnosticFrame.
        /// </summary>
        private void CreateIPduFrame(string iPduFrameName, int id, string txNodeName, int iPduFrameLength, List<SignalEntry> signals, string senderNode, List<string> receiverNodes)
        {
            // Create new frame and update signals.
            this.importPlugin.DoProgressImport();

            // Checked again because a diagnostic frame creates several frames in a loop, and an
            // error in one of them invalidates the run for the rest.
            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            // Frames without a name or without a publishing node are skipped silently.
            if (string.IsNullOrEmpty(iPduFrameName))
            {
                return;
            }

            if (string.IsNullOrEmpty(txNodeName))
            {
                return;
            }

            // Create LIN frame triggering, LIN frame and LIN IPdu
            // Create LIN IPdu
            SignalIPduValue iPdu = this.signalIPduFolder.AddNewSignalIPdu();
            // The IPdu's name serves as the uniqueness test for the whole frame. If the name
            // cannot be set, the IPdu is removed again and nothing else is created for this frame.
            ElementCheckResult result = iPdu.TrySetName(iPduFrameName);
            if (!result)
            {
                this.SubmitWarningMessage(
                    new Messages.FrameNameNotUniqueWarningMessage(iPdu.Name), result);
                this.signalIPduFolder.RemoveSignalIPdu(iPdu);
                return;
            }

            // Create LIN IPdu triggering
            IPduTriggeringValue iPduTriggering = this.channel.AddNewIPduTriggering(iPdu);
            // IPdu triggering, frame and mapping all reuse the IPdu's name; only the frame
            // triggering gets the suffix "_Trig".
            CheckResult(iPduTriggering, iPduTriggering.TrySetName(iPdu.Name));

            // Create LIN frame
            FrameValue frame = this.frameFolder.AddNewFrame();
            CheckResult(frame, frame.TrySetName(iPdu.Name));

            // Create LIN PduToFrame map
            PduToFrameMappingValue pduMapping = frame.AddNewPduToFrameMapping(iPdu);
            CheckResult(pduMapping, pduMapping.TrySetName(iPdu.Name));

            // Create LIN Frame triggering
            LinFrameTriggeringValue frameTriggering = (LinFrameTriggeringValue)this.channel.AddNewFrameTriggering(frame);
            CheckResult(frameTriggering, frameTriggering.TrySetName(frame.Name + "_Trig"));

            // Add reference to Frame triggering
            if (!this.Context.FrameTriggerings.ContainsKey(frame.Name))
            {
                // The triggering is registered under the frame's name, which was set to the IPdu
                // name. Event-triggered, sporadic and configurable frames and schedule entries
                // find it by that name later.
                this.Context.FrameTriggerings.Add(iPdu.Name, frameTriggering);
            }

            // Update ID
            if (id < 0 || id > 61)
            {
                // IDs outside 0..61 only warn. The identifier is still set below, and CheckResult
                // reports it if the setter rejects it.
                this.SubmitWarningMessage(
                    new Messages.LinFrameIdOutOfRangeWarningMessage(iPdu.Name, id));
            }

            CheckResult(frameTriggering, frameTriggering.TrySetIdentifier(id));

            // Connect iPdu and signal triggering with signals and signal encodings.
            foreach (SignalEntry signal in signals)
            {
                // Signals of the frame must have been declared earlier; unknown names warn and are
                // skipped.
                if (this.Context.LdfSignalInfoList.ContainsKey(signal.signal_name))
                {
                    LdfSignalInfo ldfSignalInfo = this.Context.LdfSignalInfoList[signal.signal_name];

                    // Fails when the same system signal is already mapped into this IPdu, which is
                    // reported as a duplicate within the frame.
                    if (iPdu.CheckAddNewSignalToPduMapping(ldfSignalInfo.SystemSignal))
                    {
                        // Create new ISignal.
                        ISignalValue iSignalEntry = this.iSignalFolder.AddNewISignal(ldfSignalInfo.SystemSignal);
                        // A new ISignal is created for each frame mapping, so a system signal used
                        // in two frames gets two ISignals. A name that cannot be set as is leads
                        // to a uniqueness warning.
                        CheckResult(iSignalEntry, iSignalEntry.TrySetName(ldfSignalInfo.SystemSignal.Name));
                        if (iSignalEntry.Name != ldfSignalInfo.SystemSignal.Name)
                        {
                            this.SubmitWarningMessage(
                                new Messages.SignalNameMustBeUniqueWarningMessage(ldfSignalInfo.SystemSignal.Name));
                        }

                        // Create new ISignalTriggering
                        ISignalTriggeringValue iSignalTriggering = this.channel.AddNewISignalTriggering(iSignalEntry);
                        // The signal triggering on the channel takes the ISignal's actual name,
                        // which is the name used for the signal ports.
                        CheckResult(iSignalTriggering, iSignalTriggering.TrySetName(iSignalEntry.Name));

                        // Create ISignalToPduMapping
                        ISignalToIPduMappingValue iSignalToIPduMapping = iPdu.AddNewSignalToPduMapping(iSignalEntry);
                        // The mapping's name is compared with the ISignal's name so that a
                        // rejected name is reported as a uniqueness problem.
                        CheckResult(iSignalToIPduMapping, iSignalToIPduMapping.TrySetName(iSignalEntry.Name));
                        if (iSignalToIPduMapping.Name != iSignalEntry.Name)
                        {
                            this.SubmitWarningMessage(
                                new Messages.SignalNameMustBeUniqueWarningMessage(ldfSignalInfo.SystemSignal.Name));
                        }

                        // An offset the mapping rejects is reported and the start position
                        // cleared, so CalculateFrameByteLength ignores that signal.
                        if (!iSignalToIPduMapping.TrySetStartPosition(signal.signal_offset))
                        {
                            this.SubmitWarningMessage(
                                new Messages.SignalInstanceStartPositionNotSetWarningMessage(
                                    signal.signal_offset,
                                    ldfSignalInfo.SystemSignal.Name));
                            iSignalToIPduMapping.TrySetStartPosition(null);
                        }

                        // Do not use senderNode for anything but the first run, otherwise the param is redundant.
                        if (string.IsNullOrEmpty(senderNode))
                        {
                            // For LDF frames senderNode starts null, so the first signal's tx node
                            // is adopted and kept for the remaining signals. If that tx node is
                            // empty, the next signal's tx node is tried.
                            senderNode = ldfSignalInfo.TxNode;
                        }

                        // A sender that differs from the frame's publisher only warns. Outgoing
                        // ports are connected for the sender, not for txNodeName.
                        if (senderNode != txNodeName)
                        {
                            this.SubmitWarningMessage(
                                new Messages.TxNodeMismatchWarningMessage(
                                    iPdu.Name,
                                    txNodeName,
                                    ldfSignalInfo.SystemSignal.Name,
                                    senderNode));
                        }

                        // Use TX node (or sender node) to connect signal triggering with port.
                        this.ConnectTriggeringsWithPorts(
                                senderNode,
                                frameTriggering,
                                iPduTriggering,
                                iSignalTriggering,
                                CommunicationDirectionType.Outgoing);

                        // Use RX nodes of the individual signal or RX nodes assigned on frame level to connect signal triggering with ports.
                        if (ldfSignalInfo.RxNodes.Count > 0)
                        {
                            // Receivers declared on the signal take precedence. Frame-level
                            // receivers are used only when the signal has none, and with neither,
                            // no incoming ports are created.
                            foreach (string rxNode in ldfSignalInfo.RxNodes)
                            {
                                this.ConnectTriggeringsWithPorts(
                                        rxNode,
                                        frameTriggering,
                                        iPduTriggering,
                                        iSignalTriggering,
                                        CommunicationDirectionType.Incoming);
                            }
                        }
                        else
                        {
                            // receiverNodes is null for ordinary LDF frames, so their receivers
                            // come only from the signals.
                            if (receiverNodes != null)
                            {
                                foreach (string rxNode in receiverNodes)
                                {
                                    this.ConnectTriggeringsWithPorts(
                                            rxNode,
                                            frameTriggering,
                                            iPduTriggering,
                                            iSignalTriggering,
                                            CommunicationDirectionType.Incoming);
                                }
                            }
                        }
                    }
                    else
                    {
                        this.SubmitWarningMessage(new Messages.SignalNameInFrameMustBeUniqueWarningMessage(ldfSignalInfo.SystemSignal.Name, iPdu.Name));
                    }
                }
                else
                {
                    this.SubmitWarningMessage(new Messages.SignalReferenceInvalidWarningMessage(signal.signal_name, iPdu.Name));
                }
            }

            // LDF files exported from CANoe do not have a frame length so calculate frame length if needed.
            if (iPduFrameLength == -1)
            {
                // The warning is followed by deriving the length from the signal mappings made
                // above.
                this.SubmitWarningMessage(new FrameLengthNotSetWarningMessage(iPdu.Name), result);
                // Example: signals at start 0 with 8 bits and at start 8 with 4 bits end at bit
                // 12, which rounds up to 2 bytes.
                iPduFrameLength = CalculateFrameByteLength(iPdu.SignalToPduMappings);
            }

            // The frame length is set in bytes; a rejected length is an error and invalidates the
            // run.
            result = frame.TrySetFrameLength(iPduFrameLength);
            if (!result)
            {
                this.SubmitErrorMessage(new FrameLengthNotSetErrorMessage(iPduFrameLength, iPdu.Name));
            }

            // The IPdu length is in bits, so 8 bytes give 64.
            result = iPdu.TrySetLength(iPduFrameLength * 8);
            if (!result)
            {
                this.SubmitErrorMessage(new FrameLengthNotSetErrorMessage(iPduFrameLength * 8, iPdu.Name));
            }
        }

        /// <summary>
        /// Entry point for unconditional frames. senderNode and receiverNodes are passed as null,
        /// so senders come from the signals and receivers from each signal's rx list.
        /// </summary>
        private void OnIPduFrameCallback(string iPduFrameName, int id, string txNodeName, int iPduFrameLength, ArrayList signals)
        {
            // Create new frame and update signals.
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                // Signal elements must be SignalEntry objects; any other element makes Cast throw,
                // and the frame goes through the error path.
                CreateIPduFrame(iPduFrameName, id, txNodeName, iPduFrameLength, signals.Cast<SignalEntry>().ToList(), null, null);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Connects the frame triggering and the signal triggering with port depending on port direction.
        /// </summary>
        /// <param name="nodeName">The name of the node the connector can be found.</param>
        /// <param name="frameTriggering">The frame triggering to connect.</param>
        /// <param name="iPduTriggering">The IPdu triggering to connect.</param>
        /// <param name="iSignalTriggering">The ISignal triggering to connect.</param>
        /// <param name="portDirection">Whether the connection for the incoming or the outgoing port.</param>
        private void ConnectTriggeringsWithPorts(string nodeName, FrameTriggeringValue frameTriggering, IPduTriggeringValue iPduTriggering, ISignalTriggeringValue iSignalTriggering, CommunicationDirectionType portDirection)
        {
            // Get cluster name from frame triggering as the argument "nodeName" may not lead to the right connection.
            CommunicationClusterValue cluster = (CommunicationClusterValue)frameTriggering.Owner.Owner;
            // The connector name follows the pattern that CreateEcu uses: ConnectorPrefix, node
            // name, underscore and cluster name. The cluster is reached as the owner of the
            // triggering's owner.
            string searchConnectorName =
                Properties.Resources.ConnectorPrefix + nodeName + "_" + cluster.Name;

            // All ECUs of the hardware topology are searched by name, and the cluster part of the
            // connector name restricts matches to connectors on a cluster of this name. Unknown
            // node names connect nothing and give no message.
            foreach (EcuInstanceValue possibleMatch in this.Context.LdfResults.RootSystem.HardwareTopology.Ecus)
            {
                if (possibleMatch.Name == nodeName)
                {
                    // Found ecu.
                    foreach (LinCommunicationConnectorValue connector in possibleMatch.Connectors)
                    {
                        if (connector.Name == searchConnectorName)
                        {
                            // Found connector.
                            ConnectFrameTriggeringWithPort(frameTriggering, frameTriggering.Name, connector, portDirection);
                            // All three triggerings are connected in the same direction. Each
                            // helper derives its own port name from its triggering's name.
                            ConnectIPduTriggeringWithPort(iPduTriggering, iPduTriggering.Name, connector, portDirection);
                            ConnectISignalTriggeringWithPort(iSignalTriggering, iSignalTriggering.Name, connector, portDirection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Port names are the ECU name, an underscore, the direction prefix and the frame
        /// triggering's name, so all signals of one frame share one frame port per ECU and
        /// direction. An existing port gets the triggering added once; otherwise a new port is
        /// created with it.
        /// </summary>
        private static void ConnectFrameTriggeringWithPort(FrameTriggeringValue triggering, string portName, CommunicationConnectorValue connector, CommunicationDirectionType portDirection)
        {
            EcuInstanceValue ecu = connector.Owner as EcuInstanceValue;
            if (portDirection == CommunicationDirectionType.Incoming)
            {
                // Connect incoming.
                string incomingPortName =
                    ecu.Name + "_" + Properties.Resources.IncomingPortPrefix + portName;

                foreach (FramePortValue port in connector.IncomingFramePorts)
                {
                    if (port.Name == incomingPortName)
                    {
                        // Port has already been created by another signal, therefore trigger has to be connected.
                        if (port.FrameTriggerings.GetReferenceForTarget(triggering) == null)
                        {
                            port.AddFrameTriggering(triggering);
                        }

                        return;
                    }
                }

                FramePortValue incomingPort = connector.AddNewIncomingFramePort();
                CheckResult(incomingPort, incomingPort.TrySetName(incomingPortName));
                incomingPort.AddFrameTriggering(triggering);
            }
            else
            {
                // Connect outgoing.
                string outgoingPortName =
                    ecu.Name + "_" + Properties.Resources.OutgoingPortPrefix + portName;

                foreach (FramePortValue port in connector.OutgoingFramePorts)
                {
                    if (port.Name == outgoingPortName)
                    {
                        // Port has already been created by another signal, therefore trigger has to be connected.
                        if (port.FrameTriggerings.GetReferenceForTarget(triggering) == null)
                        {
                            port.AddFrameTriggering(triggering);
                        }

                        return;
                    }
                }

                FramePortValue outgoingPort = connector.AddNewOutgoingFramePort();
                outgoingPort.TrySetName(outgoingPortName);
                CheckResult(outgoingPort, outgoingPort.TryAddFrameTriggering(triggering));
            }
        }

        /// <summary>
        /// Same naming and reuse rules as the frame-port helper, applied to IPdu ports: one IPdu
        /// port per frame, ECU and direction.
        /// </summary>
        private static void ConnectIPduTriggeringWithPort(IPduTriggeringValue triggering, string portName, CommunicationConnectorValue connector, CommunicationDirectionType portDirection)
        {
            EcuInstanceValue ecu = connector.Owner as EcuInstanceValue;
            if (portDirection == CommunicationDirectionType.Incoming)
            {
                // Connect incoming.
                string incomingPortName =
                    ecu.Name + "_" + Properties.Resources.IncomingPortPrefix + portName;

                foreach (IPduPortValue port in connector.IncomingIPduPorts)
                {
                    if (port.Name == incomingPortName)
                    {
                        // Port has already been created by another signal, therefore trigger has to be connected.
                        if (port.IPduTriggerings.GetReferenceForTarget(triggering) == null)
                        {
                            port.AddIPduTriggering(triggering);
                        }

                        return;
                    }
                }

                IPduPortValue incomingPort = connector.AddNewIncomingIPduPort();
                CheckResult(incomingPort, incomingPort.TrySetName(incomingPortName));
                incomingPort.AddIPduTriggering(triggering);
            }
            else
            {
                // Connect outgoing.
                string outgoingPortName =
                    ecu.Name + "_" + Properties.Resources.OutgoingPortPrefix + portName;

                foreach (IPduPortValue port in connector.OutgoingIPduPorts)
                {
                    if (port.Name == outgoingPortName)
                    {
                        // Port has already been created by another signal, therefore trigger has to be connected.
                        if (port.IPduTriggerings.GetReferenceForTarget(triggering) == null)
                        {
                            port.AddIPduTriggering(triggering);
                        }

                        return;
                    }
                }

                IPduPortValue outgoingPort = connector.AddNewOutgoingIPduPort();
                outgoingPort.TrySetName(outgoingPortName);
                CheckResult(outgoingPort, outgoingPort.TryAddIPduTriggering(triggering));
            }
        }

        /// <summary>
        /// Same rules for signal ports. Because the port name contains the signal triggering's
        /// name, each signal gets its own port per ECU and direction.
        /// </summary>
        private static void ConnectISignalTriggeringWithPort(ISignalTriggeringValue triggering, string portName, CommunicationConnectorValue connector, CommunicationDirectionType portDirection)
        {
            EcuInstanceValue ecu = connector.Owner as EcuInstanceValue;
            if (portDirection == CommunicationDirectionType.Incoming)
            {
                // Connect incoming.
                string incomingPortName =
                    ecu.Name + "_" + Properties.Resources.IncomingPortPrefix + portName;

                foreach (SignalPortValue port in connector.IncomingSignalPorts)
                {
                    if (port.Name == incomingPortName)
                    {
                        // Port has already been created by another signal, therefore trigger has to be connected.
                        if (port.ISignalTriggerings.GetReferenceForTarget(triggering) == null)
                        {
                            port.AddISignalTriggering(triggering);
                        }

                        return;
                    }
                }

                SignalPortValue incomingPort = connector.AddNewIncomingSignalPort();
                CheckResult(incomingPort, incomingPort.TrySetName(incomingPortName));
                CheckResult(incomingPort, incomingPort.TryAddISignalTriggering(triggering));
            }
            else
            {
                // Connect outgoing.
                string outgoingPortName =
                    ecu.Name + "_" + Properties.Resources.OutgoingPortPrefix + portName;

                foreach (SignalPortValue port in connector.OutgoingSignalPorts)
                {
                    if (port.Name == outgoingPortName)
                    {
                        // Port has already been created by another signal, therefore trigger has to be connected.
                        if (port.ISignalTriggerings.GetReferenceForTarget(triggering) == null)
                        {
                            port.AddISignalTriggering(triggering);
                        }

                        return;
                    }
                }

                SignalPortValue outgoingPort = connector.AddNewOutgoingSignalPort();
                CheckResult(outgoingPort, outgoingPort.TrySetName(outgoingPortName));
                CheckResult(outgoingPort, outgoingPort.TryAddISignalTriggering(triggering));
            }
        }

        /// <summary>
        /// The handler passes frameId last to CreateEventTriggeredFrame, unlike its own parameter
        /// order.
        /// </summary>
        private void OnEventTriggeredFramesCallback(string frameName, string collisionScheduleTableName, int frameId, ArrayList containedFrames)
        {
            // Create event triggered frames
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateEventTriggeredFrame(frameName, collisionScheduleTableName, containedFrames.Cast<string>().ToList(), frameId);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Creates the event-triggered frame and remembers it under its collision schedule table
        /// name for CreateScheduleTable. It adds the already created frames it covers and gives it
        /// its own frame triggering with the LDF id.
        /// </summary>
        private void CreateEventTriggeredFrame(string frameName, string collisionScheduleTableName, List<string> containedFrames, int frameId)
        {
            LinEventTriggeredFrameValue eventTriggeredFrame = this.frameFolder.AddNewLinEventTriggeredFrame();
            CheckResult(eventTriggeredFrame, eventTriggeredFrame.TrySetName(frameName));

            // Several frames can share one collision table, hence a list per table name. The link
            // itself is made when a schedule table of that name is created, so this must run
            // before that.
            if (this.Context.LinFramesWithCollisionTable.ContainsKey(collisionScheduleTableName))
            {
                this.Context.LinFramesWithCollisionTable[collisionScheduleTableName].Add(eventTriggeredFrame);
            }
            else
            {
                this.Context.LinFramesWithCollisionTable.Add(collisionScheduleTableName, new List<LinEventTriggeredFrameValue> { eventTriggeredFrame });
            }

            // The length becomes the largest length of the contained frames found; for example,
            // lengths 2, 4 and 8 give 8. With none found it stays 0.
            int maxFrameLength = 0;
            foreach (string iPduFrame in containedFrames)
            {
                // Unknown contained frame names are skipped silently.
                if (this.Context.FrameTriggerings.ContainsKey(iPduFrame))
                {
                    FrameTriggeringValue frameTriggering = this.Context.FrameTriggerings[iPduFrame];
                    CheckResult(eventTriggeredFrame, eventTriggeredFrame.TryAddFrame(frameTriggering.Frame));

                    // Calc max length
                    maxFrameLength = Math.Max(maxFrameLength, frameTriggering.Frame.FrameLength);
                }
            }

            CheckResult(eventTriggeredFrame, eventTriggeredFrame.TrySetFrameLength(maxFrameLength));

            // The triggering is named after the frame without a suffix, unlike those from
            // CreateIPduFrame, and it is not added to Context.FrameTriggerings.
            LinFrameTriggeringValue frameTriggeringEvtTrgFrame = (LinFrameTriggeringValue)this.channel.AddNewFrameTriggering(eventTriggeredFrame);
            CheckResult(frameTriggeringEvtTrgFrame, frameTriggeringEvtTrgFrame.TrySetName(frameName));
            CheckResult(frameTriggeringEvtTrgFrame, frameTriggeringEvtTrgFrame.TrySetIdentifier(frameId));
        }

        private void OnSporadicFramesCallback(string frameName, ArrayList containedFrames)
        {
            // Create sporadic frames.
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateSporadicFrame(frameName, containedFrames.Cast<string>().ToList());
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        /// <summary>
        /// Like an event-triggered frame but without collision table or identifier: contained
        /// frames are added, the length is their maximum, and a triggering named after the frame is
        /// created on the channel.
        /// </summary>
        private void CreateSporadicFrame(string frameName, List<string> containedFrames)
        {
            LinSporadicFrameValue sporadicFrame = this.frameFolder.AddNewLinSporadicFrame();
            CheckResult(sporadicFrame, sporadicFrame.TrySetName(frameName));

            int maxFrameLength = 0;
            foreach (string containedFrame in containedFrames)
            {
                if (this.Context.FrameTriggerings.ContainsKey(containedFrame))
                {
                    FrameTriggeringValue frameTriggeringValue = this.Context.FrameTriggerings[containedFrame];
                    CheckResult(sporadicFrame, sporadicFrame.TryAddFrame(frameTriggeringValue.Frame));

                    // Calc max length
                    maxFrameLength = Math.Max(maxFrameLength, frameTriggeringValue.Frame.FrameLength);
                }
            }

            CheckResult(sporadicFrame, sporadicFrame.TrySetFrameLength(maxFrameLength));
            // No identifier is set on this triggering, and it is not registered by name.
            LinFrameTriggeringValue frameTriggeringSporFrame = (LinFrameTriggeringValue)this.channel.AddNewFrameTriggering(sporadicFrame);
            CheckResult(frameTriggeringSporFrame, frameTriggeringSporFrame.TrySetName(frameName));
        }

        /// <summary>
        /// Diagnostic frames are built by CreateDiagnosticFrame from the master and slave nodes
        /// known when this event arrives.
        /// </summary>
        private void OnDiagnosticFrameCallback(DiagFrame diagnosticFrame)
        {
            // Create Diagnostic frames.
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateDiagnosticFrame(diagnosticFrame);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        private void CreateDiagnosticFrame(DiagFrame diagnosticFrame)
        {
            string frameName = diagnosticFrame.frame_name;

            // get the sender node
            // frameName is "MasterReq" or "SlaveResp"
            // All frames that have been found are created:
            // - For MasterReq: all signals-> IPdu "MasterReq" and Rx on all slaves (frame-receiver information).
            // - For SlaveResp: Signals and frame-sender for slaves only, Rx for master.
            string masterNodeName = string.Empty;
            // masterNodeName stays empty when no master controller exists yet.
            if (this.Context.MasterController != null)
            {
                EcuInstanceValue masterEcu = this.Context.MasterController.Owner as EcuInstanceValue;
                if (masterEcu != null)
                {
                    masterNodeName = masterEcu.Name;
                }
            }

            List<string> slaveNodeNames = new List<string>();
            // Slave names are collected only when a master exists. Without a master, SlaveResp
            // creates no frames, and MasterReq has no receivers.
            if (this.Context.MasterController != null)
            {
                foreach (LinSlaveValue slave in this.Context.SlaveControllers.Values)
                {
                    EcuInstanceValue ecu = slave.Owner as EcuInstanceValue;
                    if (ecu != null)
                    {
                        slaveNodeNames.Add(ecu.Name);
                    }
                }
            }

            List<SignalEntry> allSignals = diagnosticFrame.signalEntries.Cast<SignalEntry>().ToList();

            // The frame name is compared with MASTERREQ and SLAVERESP regardless of case; any
            // other name creates nothing.
            if (frameName.ToUpper() == "MASTERREQ")
            {
                // Create signals for all frames.
                foreach (SignalEntry signal in allSignals)
                {
                    // Diagnostic signals get 8 bits and init value 0. If a signal of that name was
                    // already declared, CreateSystemSignal keeps the earlier one and warns.
                    this.CreateSystemSignal(signal.signal_name, 8, new List<int> { 0 }, masterNodeName, slaveNodeNames);
                }

                // Master write, slaves read.
                this.CreateIPduFrame(diagnosticFrame.frame_name, diagnosticFrame.frame_id, masterNodeName, 8, allSignals, masterNodeName, slaveNodeNames);
            }
            else if (frameName.ToUpper() == "SLAVERESP")
            {
                // For the response frames the master is the only receiver.
                List<string> receiverNodes = new List<string> { masterNodeName };

                // Make diagnostic frame separately for each slave.
                foreach (string slaveNodeName in slaveNodeNames)
                {
                    // Create signals for each slave node, named after it. otherwise Rx only on one slave with reused signals
                    List<SignalEntry> slaveSignals = new List<SignalEntry>();
                    foreach (SignalEntry signal in allSignals)
                    {
                        // Example: signal "D1" and slave "S2" give "D1_S2" at the same offset, so
                        // each slave's response frame has its own signals.
                        SignalEntry slaveSignal = new SignalEntry { signal_name = signal.signal_name + "_" + slaveNodeName, signal_offset = signal.signal_offset };
                        this.CreateSystemSignal(slaveSignal.signal_name, 8, new List<int> { 0 }, slaveNodeName, receiverNodes);
                        slaveSignals.Add(slaveSignal);
                    }

                    // Slaves write, master reads.
                    string slaveFrameName = diagnosticFrame.frame_name + "_" + slaveNodeName;
                    // Each slave's frame is named after the LDF frame plus underscore and slave
                    // name, for example "SlaveResp_S2". It reuses the LDF frame id and is
                    // published by that slave.
                    this.CreateIPduFrame(slaveFrameName, diagnosticFrame.frame_id, slaveNodeName, 8, slaveSignals, null, receiverNodes);

                    // Schedule tables name the frame as the file does: they use the first slave's.
                    if (!this.Context.FrameTriggerings.ContainsKey(diagnosticFrame.frame_name) && this.Context.FrameTriggerings.ContainsKey(slaveFrameName))
                    {
                        // Only the first slave whose frame was created gets the alias; later
                        // slaves are found only under their suffixed names.
                        this.Context.FrameTriggerings.Add(diagnosticFrame.frame_name, this.Context.FrameTriggerings[slaveFrameName]);
                    }
                }
            }
        }

        /// <summary>
        /// Schedule tables reference frames, slaves and collision tables by name, so those must
        /// have been created by earlier handlers.
        /// </summary>
        private void OnScheduleTableCallback(ScheduleTable scheduleTable)
        {
            this.importPlugin.DoProgressImport();

            if (!this.conversionValid) // before deleting last wrongly created elements...
            {
                return;
            }

            try
            {
                this.CreateScheduleTable(scheduleTable);
            }
            catch (Exception ex)
            {
                this.SubmitErrorMessage(new Messages.FileReadingErrorMessage(GetExceptionText(ex)));
                throw ex;
            }
        }

        private void CreateScheduleTable(ScheduleTable scheduleTable)
        {
            // Each LDF schedule table becomes a table on the channel.
            LinScheduleTableValue newTable = this.channel.AddNewScheduleTable();
            CheckResult(newTable, newTable.TrySetName(scheduleTable.schedule_table_name));

            // Event-triggered frames waiting for this table name get it as their collision
            // resolving schedule.
            if (this.Context.LinFramesWithCollisionTable.ContainsKey(scheduleTable.schedule_table_name))
            {
                foreach (LinEventTriggeredFrameValue evtTrigFrame in this.Context.LinFramesWithCollisionTable[scheduleTable.schedule_table_name])
                {
                    CheckResult(evtTrigFrame, evtTrigFrame.TrySetCollisionResolvingSchedule(newTable));
                }
            }

            // Create entries.
            int entryCounter = 0;
            // entryCounter numbers entries in the order they are added, starting at 0.
            foreach (torneTec.LdfParserBridge.ScheduleTableEntry entry in scheduleTable.schedule_table_entries)
            {
                ScheduleTableEntry newEntry = null;

                // used_command is compared with ECommand values cast to int, which run from 1 for
                // EFRAME to 11 for ESAVECONFIGURATION. An unknown command creates no entry and
                // does not advance the position counter.
                switch (entry.used_command)
                {
                    // A frame entry whose name is not registered is still added, just without a
                    // frame triggering.
                    case (int)ECommand.EFRAME:
                        {
                            ApplicationEntry applicationEntry = new ApplicationEntry(newTable);
                            if (this.Context.FrameTriggerings.ContainsKey(entry.frame_name))
                            {
                                applicationEntry.FrameTriggering = this.Context.FrameTriggerings[entry.frame_name];
                            }

                            newEntry = applicationEntry;
                            break;
                        }

                    // MasterReq and SlaveResp entries look up fixed names. SlaveResp resolves to
                    // the first slave's response frame through the alias from
                    // CreateDiagnosticFrame.
                    case (int)ECommand.EMASTERREQ:
                        {
                            ApplicationEntry applicationEntry = new ApplicationEntry(newTable);
                            if (this.Context.FrameTriggerings.ContainsKey("MasterReq"))
                            {
                                applicationEntry.FrameTriggering = this.Context.FrameTriggerings["MasterReq"];
                            }

                            newEntry = applicationEntry;
                            break;
                        }

                    case (int)ECommand.ESLAVERESP:
                        {
                            ApplicationEntry applicationEntry = new ApplicationEntry(newTable);
                            if (this.Context.FrameTriggerings.ContainsKey("SlaveResp"))
                            {
                                applicationEntry.FrameTriggering = this.Context.FrameTriggerings["SlaveResp"];
                            }

                            newEntry = applicationEntry;
                            break;
                        }

                    // GetLinSlaveController returns null for unknown nodes. The setter's result
                    // goes through CheckResult, so a rejected controller only warns, and the entry
                    // is still added.
                    case (int)ECommand.EASSIGNID:
                        {
                            AssignFrameId assignFrameId = new AssignFrameId(newTable);

                            // linFrameRef is not allowed to be null as per schema, RTTs abort with exception prior to export
                            CheckResult(assignFrameId, assignFrameId.TrySetAssignedController(this.GetLinSlaveController(entry.assignid_node_name)));

                            if (this.Context.FrameTriggerings.ContainsKey(entry.assignid_frame_name))
                            {
                                assignFrameId.AssignedFrameTriggering = this.Context.FrameTriggerings[entry.assignid_frame_name];
                            }

                            newEntry = assignFrameId;
                            break;
                        }

                    case (int)ECommand.EUNASSIGNID:
                        {
                            UnassignFrameId unassignFrameId = new UnassignFrameId(newTable);

                            // linFrameRef is not allowed to be null as per schema, RTTs abort with exception prior to export
                            CheckResult(unassignFrameId, unassignFrameId.TrySetAssignedController(this.GetLinSlaveController(entry.assignid_node_name)));

                            if (this.Context.FrameTriggerings.ContainsKey(entry.assignid_frame_name))
                            {
                                unassignFrameId.UnassignedFrameTriggering = this.Context.FrameTriggerings[entry.assignid_frame_name];
                            }

                            newEntry = unassignFrameId;
                            break;
                        }

                    case (int)ECommand.EASSIGNNAD:
                        {
                            AssignNad assignNad = new AssignNad(newTable);

                            // linFrameRef is not allowed to be null as per schema, RTTs abort with exception prior to export
                            CheckResult(assignNad, assignNad.TrySetAssignedController(this.GetLinSlaveController(entry.assignnad_node_name)));
                            // The new NAD is set through the checked setter, so a rejected value
                            // only warns.
                            CheckResult(assignNad, assignNad.TrySetNewNad(entry.assignnad_new_nad));
                            
                            newEntry = assignNad;
                            break;
                        }

                    case (int)ECommand.EFREEFORMAT:
                        {
                            // Every byte the parser supplies is added in order.
                            FreeFormat freeFormat = new FreeFormat(newTable);

                            // Insert all 8 free format bytes.
                            foreach (int freeFormatByte in entry.freeformatbytes)
                            {
                                CheckResult(freeFormat, freeFormat.TryAddByteValue(freeFormatByte));
                            }

                            newEntry = freeFormat;
                            break;
                        }

                    case (int)ECommand.EASSIGNIDRANGE:
                        {
                            AssignFrameIdRange assignFrameRange = new AssignFrameIdRange(newTable);

                            // linFrameRef is not allowed to be null as per schema, RTTs abort with exception prior to export
                            CheckResult(assignFrameRange, assignFrameRange.TrySetAssignedController(this.GetLinSlaveController(entry.assignidrange_node_name)));
                            // The start index is assigned directly, and the PIDs are added one by
                            // one through the checked setter.
                            assignFrameRange.StartIndex = entry.assignidrange_frame_index;

                            // Add Pids.
                            foreach (int pid in entry.assignidrange_pids)
                            {
                                CheckResult(assignFrameRange, assignFrameRange.TryAddFramePid(pid));
                            }

                            newEntry = assignFrameRange;
                            break;
                        }

                    case (int)ECommand.ECONDITIONALCHANGENAD:
                        {
                            ConditionalChangeNad conditionalChangeNad = new ConditionalChangeNad(newTable);

                            // linFrameRef is not allowed to be null so as per schema
                            // find a suitable LinSlaveValue, otherwise use the first one in the list or create a new one if the list is empty
                            var allSlaves = this.Context.SlaveControllers.Values;
                            // The controller is chosen by matching the configured NAD. A slave's
                            // NAD is only set by the node attribute handler, so attributes must
                            // arrive first for a match.
                            LinSlaveValue slave = allSlaves.Where(candidate => candidate.ConfiguredNad == entry.conditionalchangenad.nad).FirstOrDefault();
                            if (slave == null)
                            {
                                this.SubmitWarningMessage(
                                    new Messages.ConditionalChangeNadControllerNotFoundWarningMessage(newTable.Name));

                                // Without a match, the first slave in the dictionary is used after
                                // a warning; with no slaves, no controller is assigned.
                                if (this.Context.SlaveControllers.Values.Count > 0)
                                {
                                    CheckResult(conditionalChangeNad, conditionalChangeNad.TrySetAssignedController(this.Context.SlaveControllers.Values.FirstOrDefault()));
                                }
                            }
                            else
                            {
                                CheckResult(conditionalChangeNad, conditionalChangeNad.TrySetAssignedController(slave));
                            }

                            // Byte position, identifier, invert, mask and new NAD are copied
                            // unchanged from the parsed entry.
                            conditionalChangeNad.BytePosition = entry.conditionalchangenad.bytePosition;
                            conditionalChangeNad.Identifier = entry.conditionalchangenad.id;
                            conditionalChangeNad.Invert = entry.conditionalchangenad.inv;
                            conditionalChangeNad.Mask = entry.conditionalchangenad.mask;
                            conditionalChangeNad.NewNad = entry.conditionalchangenad.new_nad;
                            newEntry = conditionalChangeNad;
                            break;
                        }

                    case (int)ECommand.EDATADUMP:
                        {
                            DataDumpEntry dataDump = new DataDumpEntry(newTable);

                            // linFrameRef is not allowed to be null as per schema, RTTs abort with exception prior to export
                            CheckResult(dataDump, dataDump.TrySetAssignedController(this.GetLinSlaveController(entry.datadump.node_name)));
                            // The five data bytes are added in order from d1 to d5.
                            CheckResult(dataDump, dataDump.TryAddByteValue(entry.datadump.d1));
                            CheckResult(dataDump, dataDump.TryAddByteValue(entry.datadump.d2));
                            CheckResult(dataDump, dataDump.TryAddByteValue(entry.datadump.d3));
                            CheckResult(dataDump, dataDump.TryAddByteValue(entry.datadump.d4));
                            CheckResult(dataDump, dataDump.TryAddByteValue(entry.datadump.d5));
                            newEntry = dataDump;
                            break;
                        }

                    case (int)ECommand.ESAVECONFIGURATION:
                        {
                            SaveConfigurationEntry saveConfigurationEntry = new SaveConfigurationEntry(newTable);

                            // linFrameRef is not allowed to be null as per schema, RTTs abort with exception prior to export
                            CheckResult(saveConfigurationEntry, saveConfigurationEntry.TrySetAssignedController(this.GetLinSlaveController(entry.saveconfiguration_node_name)));
                            newEntry = saveConfigurationEntry;
                            break;
                        }
                }

                // Entries get consecutive positions and a delay divided by 1000; for example,
                // frame_time 10 gives 0.01.
                if (newEntry != null)
                {
                    newEntry.PositionInTable = entryCounter++;
                    newEntry.Delay = entry.frame_time / 1000d;
                    CheckResult(newTable, newTable.TryAddTableEntry(newEntry));
                }
            }
        }
        #endregion

        #region Private section

        /// <summary>
        /// Returns the slave controller registered under nodeName, or null when the node is unknown
        /// or is the master.
        /// </summary>
        private LinSlaveValue GetLinSlaveController(string nodeName)
        {
            if (this.Context.SlaveControllers.ContainsKey(nodeName))
            {
                return this.Context.SlaveControllers[nodeName];
            }

            return null;
        }

        /// <summary>
        /// Creates an ECU, a master or slave controller and a connector to this run's channel, and
        /// registers the controller and connector by ECU name in the context.
        /// </summary>
        private void CreateEcu(string ecuName, bool isMasterNode, double? timeBase = null, double? jitter = null)
        {
            EcuInstanceValue ecu = this.Context.LdfResults.RootSystem.HardwareTopology.AddNewEcuForImport();
            CheckResult(ecu, ecu.TrySetName(ecuName));

            LinCommunicationControllerValue controller;
            if (isMasterNode)
            {
                controller = ecu.AddNewCommunicationController<LinMasterValue>();
                // A later master event overwrites MasterController. The timing values come from
                // the nullable arguments, which only the master handler passes.
                this.Context.MasterController = controller as LinMasterValue;
                CheckResult(controller, this.Context.MasterController.TrySetTimeBase(timeBase));
                CheckResult(controller, this.Context.MasterController.TrySetTimeBaseJitter(jitter));
            }
            else
            {
                controller = ecu.AddNewCommunicationController<LinSlaveValue>();
                // A repeated slave name still creates another ECU and controller, but the
                // dictionaries keep the first one.
                if (!this.Context.SlaveControllers.ContainsKey(ecuName))
                {
                    this.Context.SlaveControllers.Add(ecuName, controller as LinSlaveValue);
                }
            }

            // Controller and connector names end with the cluster name. For node S1 on cluster
            // Body_LIN, the connector is ConnectorPrefix followed by "S1_Body_LIN", and
            // ConnectTriggeringsWithPorts rebuilds exactly that name.
            CheckResult(controller, controller.TrySetName(Properties.Resources.ControllerPrefix + ecuName + "_" + this.cluster.Name));

            // Create connector
            LinCommunicationConnectorValue connector = ecu.AddNewConnector<LinCommunicationConnectorValue>();
            CheckResult(connector, connector.TrySetName(Properties.Resources.ConnectorPrefix + ecuName + "_" + this.cluster.Name));
            CheckResult(connector, connector.TrySetCommunicationController(controller));
            CheckResult(connector, connector.TrySetChannel(this.channel));

            if (!this.Context.Connectors.ContainsKey(ecuName))
            {
                this.Context.Connectors.Add(ecuName, connector);
            }
        }

        /// <summary>
        /// Calculates the frame length from the end positions of the mapped signals.
        /// </summary>
        /// <param name="signalToPduMappings">Signal to pdu mappings.</param>
        /// <returns>The length of the frame in bytes.</returns>
        private static int CalculateFrameByteLength(IEntityList<ISignalToIPduMappingValue> signalToPduMappings)
        {
            // The bit length is the furthest end position, start plus system signal length, over
            // all mappings that have a start position. A signal whose system signal is not a
            // SystemSignalValue counts only its start.
            int bitLength = 0;

            foreach (ISignalToIPduMappingValue mapping in signalToPduMappings)
            {
                if (!mapping.StartPosition.HasValue)
                {
                    continue;
                }

                int startPosition = mapping.StartPosition.Value;

                int totalBitLengthOfContainedSignals = 0;
                // Without a SystemSignalValue, the contained length stays 0, and only the start
                // position counts.
                if (mapping.Signal.SystemSignal is SystemSignalValue)
                {
                    totalBitLengthOfContainedSignals = ((SystemSignalValue)mapping.Signal.SystemSignal).Length;
                }

                bitLength = Math.Max(bitLength, startPosition + totalBitLengthOfContainedSignals);
            }

            // Rounds up to whole bytes: 12 bits become 16, 16 stay 16, and 0 stays 0, which gives
            // 0 bytes.
            if (bitLength % 8 > 0)
            {
                bitLength = (1 + (bitLength / 8)) * 8;
            }

            return bitLength / 8;
        }

        /// <summary>
        /// Maps a bit width to a base type. Up to 8 bits gives UInt8 or SByte, up to 16 gives
        /// UInt16 or Int16, up to 32 gives UInt32 or Int32, up to 64 gives Double whatever the
        /// sign, and anything wider gives UInt8. Zero and negative widths fall into the first
        /// branch.
        /// </summary>
        private static BaseTypeEnum GetBaseType(int signalLength, bool signed = false)
        {
            if (signalLength <= 8)
            {
                if (!signed)
                {
                    return BaseTypeEnum.UInt8;
                }
                else
                {
                    return BaseTypeEnum.SByte;
                }
            }
            else if (signalLength <= 16)
            {
                if (!signed)
                {
                    return BaseTypeEnum.UInt16;
                }
                else
                {
                    return BaseTypeEnum.Int16;
                }
            }
            else if (signalLength <= 32)
            {
                if (!signed)
                {
                    return BaseTypeEnum.UInt32;
                }
                else
                {
                    return BaseTypeEnum.Int32;
                }
            }
            else if (signalLength <= 64)
            {
                return BaseTypeEnum.Double;
            }
            else
            {
                return BaseTypeEnum.UInt8;
            }
        }

        /// <summary>
        /// Submits the specified message to the message browser.
        /// </summary>
        /// <param name="message">The <see cref="RawMessage"/> to submit.</param>
        private void SubmitMessage(RawMessage message)
        {
            // Messages are de-duplicated by their rendered text. The first occurrence is forwarded
            // to the plugin and counted; repeats only raise the count.
            string msgText = MessageForwarder.GetMessageText(message);
            if (!this.errorMessagesCount.ContainsKey(msgText))
            {
                // Add as first time
                this.errorMessagesCount.Add(msgText, 1);
                this.importPlugin.SubmitMessage(message);
            }
            else
            {
                // Increment
                this.errorMessagesCount[msgText]++;
            }
        }

        /// <summary>
        /// Reports a failed setter as a FileReadingWarningMessage with the element's quoted name,
        /// if it has one, and its type. It bypasses the de-duplication in SubmitMessage and does
        /// not change the validity flag.
        /// </summary>
        private static void CheckResult(BaseElement element, ElementCheckResult result)
        {
            if (!result)
            {
                string foundName;

                INamedEntity namedEntity = element as INamedEntity;
                if (namedEntity != null)
                {
                    foundName = "'" + namedEntity.Name + "'";
                }
                else
                {
                    foundName = string.Empty;
                }

                new FileReadingWarningMessage(foundName, element.ElementType, result.MessageText).Submit();
            }
        }

        /// <summary>
        /// Any error ends the conversion: the message is submitted, the context is cleared, and the
        /// flag makes later handlers and Import give up.
        /// </summary>
        private void SubmitErrorMessage(RawMessage message)
        {
            this.SubmitMessage(message);

            this.Context.Clear();

            this.conversionValid = false;
        }

        /// <summary>
        /// When result reports a failure, its message is attached as a child so that the warning
        /// carries the setter's reason.
        /// </summary>
        private void SubmitWarningMessage(RawMessage message, ElementCheckResult result)
        {
            if (!result)
            {
                message.AddChild(result.Message);
            }

            this.SubmitWarningMessage(message);
        }

        /// <summary>
        /// Warnings use the same text-based de-duplication as errors but leave the run valid.
        /// </summary>
        private void SubmitWarningMessage(RawMessage message)
        {
            this.SubmitMessage(message);
        }
        #endregion
    }
}
