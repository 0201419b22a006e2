// Stand-in: a small working replacement of the native LDF parser bridge (torneTec.LdfParserBridge); it is not the vendor's parser.
namespace torneTec.LdfParserBridge
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Security;

    /// <summary>
    /// Entry point of the parser bridge: parses an LDF file and hands its content to the subscribers of the static callbacks.
    /// </summary>
    public static class LdfBridge
    {
        #region Return codes

        // The file was parsed and all callbacks were raised.
        private const int Success = 0;

        // The file could not be read; no callback was raised.
        private const int FileNotReadable = 1;

        // The file has a syntax error; only LDF_Callback_error was raised.
        private const int SyntaxError = 2;

        #endregion

        #region Callbacks

        /// <summary>Raised once on a syntax error: (line, text saying what was expected and what was found).</summary>
        public static event Action<int, string> LDF_Callback_error;

        /// <summary>Raised with the value of <c>LIN_protocol_version</c>.</summary>
        public static event Action<string> LDF_Callback_prot_version;

        /// <summary>Raised with the value and the unit of <c>LIN_speed</c>.</summary>
        public static event Action<double, string> LDF_Callback_speed;

        /// <summary>Raised with the value of <c>Channel_name</c>.</summary>
        public static event Action<string> LDF_Callback_channel_name;

        /// <summary>Raised with the master node: (name, time base in ms, jitter in ms).</summary>
        public static event Action<string, double, double> LDF_Callback_node_master;

        /// <summary>Raised with the slave node names (strings).</summary>
        public static event Action<ArrayList> LDF_Callback_node_slaves;

        /// <summary>Raised once per node of <c>Node_attributes</c>.</summary>
        public static event Action<NodeAttribute> LDF_Callback_node_attribute;

        /// <summary>Raised once per entry of <c>Diagnostic_addresses</c>: (node, NAD).</summary>
        public static event Action<string, int> LDF_Callback_node_diag_addr_entries;

        /// <summary>Raised once per frame: (name, id, publisher, length in bytes or -1, signals as <see cref="SignalEntry"/>).</summary>
        public static event Action<string, int, string, int, ArrayList> LDF_Callback_frame_entries;

        /// <summary>Raised once per event-triggered frame: (name, collision resolving schedule table or "", id, frame names).</summary>
        public static event Action<string, string, int, ArrayList> LDF_Callback_evt_trig_frm_entries;

        /// <summary>Raised once per sporadic frame: (name, frame names).</summary>
        public static event Action<string, ArrayList> LDF_Callback_sporadic_frames_entries;

        /// <summary>Raised once per diagnostic frame.</summary>
        public static event Action<DiagFrame> LDF_Callback_diag_frame;

        /// <summary>Raised once per signal: (name, size in bits, init values as boxed Int32, publisher, subscriber names).</summary>
        public static event Action<string, int, ArrayList, string, ArrayList> LDF_Callback_signal_entries;

        /// <summary>Raised once per signal encoding type.</summary>
        public static event Action<SignalEncoding> LDF_Callback_signal_encoding_lists;

        /// <summary>Raised once per diagnostic signal: (name, size in bits, init value).</summary>
        public static event Action<string, int, int> LDF_Callback_diagnostic_signal;

        /// <summary>Raised once per signal group: (name, group size, signal names).</summary>
        public static event Action<string, int, ArrayList> LDF_Callback_signal_group_lists;

        /// <summary>Raised once per signal representation: (encoding name, signal names).</summary>
        public static event Action<string, ArrayList> LDF_Callback_signal_representation_entries;

        /// <summary>Raised once per schedule table.</summary>
        public static event Action<ScheduleTable> LDF_Callback_schedule_table_lists;

        #endregion

        #region Parsing

        /// <summary>
        /// Parses an LDF file and raises the callbacks synchronously, in a fixed order whatever the order of the file.
        /// </summary>
        /// <param name="ldfFilePath">The path of the LDF file.</param>
        /// <returns>0 on success, 1 when the file cannot be read (nothing raised), 2 on a syntax error (only the error callback raised).</returns>
        public static int LDF_LDFParse(string ldfFilePath)
        {
            string text;
            try
            {
                text = File.ReadAllText(ldfFilePath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException
                || ex is NotSupportedException || ex is SecurityException)
            {
                return FileNotReadable;
            }

            LdfModel model;
            try
            {
                model = new LdfParser(text).Parse();
            }
            catch (LdfSyntaxException ex)
            {
                LDF_Callback_error?.Invoke(ex.Line, ex.Message);
                return SyntaxError;
            }

            RaiseCallbacks(model);
            return Success;
        }

        private static void RaiseCallbacks(LdfModel model)
        {
            if (model.ProtocolVersion != null)
            {
                LDF_Callback_prot_version?.Invoke(model.ProtocolVersion);
            }

            if (model.Speed.HasValue)
            {
                LDF_Callback_speed?.Invoke(model.Speed.Value, model.SpeedUnit);
            }

            if (model.ChannelName != null)
            {
                LDF_Callback_channel_name?.Invoke(model.ChannelName);
            }

            if (model.MasterName != null)
            {
                LDF_Callback_node_master?.Invoke(model.MasterName, model.MasterTimeBase, model.MasterJitter);
            }

            if (model.Slaves != null)
            {
                LDF_Callback_node_slaves?.Invoke(model.Slaves);
            }

            model.Signals.ForEach(s => LDF_Callback_signal_entries?.Invoke(s.Name, s.Size, s.InitValues, s.Publisher, s.Subscribers));
            model.DiagnosticSignals.ForEach(s => LDF_Callback_diagnostic_signal?.Invoke(s.Name, s.Size, (int)s.InitValues[0]));
            model.Frames.ForEach(f => LDF_Callback_frame_entries?.Invoke(f.Name, f.Id, f.Publisher, f.Length, f.Signals));
            model.SporadicFrames.ForEach(f => LDF_Callback_sporadic_frames_entries?.Invoke(f.Name, f.Frames));
            model.EventTriggeredFrames.ForEach(f => LDF_Callback_evt_trig_frm_entries?.Invoke(f.Name, f.CollisionTable, f.Id, f.Frames));
            model.DiagnosticFrames.ForEach(f => LDF_Callback_diag_frame?.Invoke(f));
            model.NodeAttributes.ForEach(n => LDF_Callback_node_attribute?.Invoke(n));
            model.DiagnosticAddresses.ForEach(a => LDF_Callback_node_diag_addr_entries?.Invoke(a.Node, a.Nad));
            model.Encodings.ForEach(e => LDF_Callback_signal_encoding_lists?.Invoke(e));
            model.Representations.ForEach(r => LDF_Callback_signal_representation_entries?.Invoke(r.Encoding, r.Signals));
            model.SignalGroups.ForEach(g => LDF_Callback_signal_group_lists?.Invoke(g.Name, g.Size, g.Signals));
            model.ScheduleTables.ForEach(t => LDF_Callback_schedule_table_lists?.Invoke(t));
        }

        #endregion
    }

    #region Data classes

    /// <summary>The attributes of one node of <c>Node_attributes</c>.</summary>
    public class NodeAttribute
    {
        /// <summary>The node name.</summary>
        public string node_name = string.Empty;

        /// <summary>The <c>LIN_protocol</c> version.</summary>
        public string version = string.Empty;

        /// <summary>The <c>configured_NAD</c>.</summary>
        public int configured_NAD;

        /// <summary>1 when <c>product_id</c> is given, else 0.</summary>
        public int product_id_used;

        /// <summary>The <c>product_id</c>.</summary>
        public LdfProductId product_id = new LdfProductId();

        /// <summary>1 when <c>initial_NAD</c> is given, else 0.</summary>
        public int initial_NAD_used;

        /// <summary>The <c>initial_NAD</c>.</summary>
        public int initial_NAD;

        /// <summary>The <c>configurable_frames</c>, as <see cref="ConfigurableFrame"/>.</summary>
        public ArrayList conf_frames_list = new ArrayList();

        /// <summary>The <c>response_error</c> signal name, empty when none.</summary>
        public string error_signal = string.Empty;

        /// <summary>The product id of a node.</summary>
        public class LdfProductId
        {
            /// <summary>The supplier id, the function id and the variant (0 when not given).</summary>
            public int supplier_id, function_id, variant;
        }
    }

    /// <summary>One entry of <c>configurable_frames</c>.</summary>
    public class ConfigurableFrame
    {
        /// <summary>The frame name.</summary>
        public string frame_name = string.Empty;

        /// <summary>The message id of <c>frame = id;</c>, else 0.</summary>
        public int message_id;
    }

    /// <summary>One signal encoding type.</summary>
    public class SignalEncoding
    {
        /// <summary>The encoding name.</summary>
        public string signal_encoding_type_name = string.Empty;

        /// <summary>The physical values, as <see cref="PhysicalRange"/>.</summary>
        public ArrayList physical_ranges = new ArrayList();

        /// <summary>The logical values, as <see cref="LogicalValue"/>.</summary>
        public ArrayList logicalValues = new ArrayList();
    }

    /// <summary>One <c>physical_value</c> of an encoding.</summary>
    public class PhysicalRange
    {
        /// <summary>The minimum and maximum raw values.</summary>
        public int min_value, max_value;

        /// <summary>The scale and the offset: physical = scale * raw + offset.</summary>
        public double scale, offset;

        /// <summary>The unit text, empty when none.</summary>
        public string text_info = string.Empty;
    }

    /// <summary>One <c>logical_value</c> of an encoding.</summary>
    public class LogicalValue
    {
        /// <summary>The raw value.</summary>
        public int signal_value;

        /// <summary>The text, empty when none.</summary>
        public string text_info = string.Empty;
    }

    /// <summary>A signal placed in a frame.</summary>
    public class SignalEntry
    {
        /// <summary>The signal name.</summary>
        public string signal_name = string.Empty;

        /// <summary>The bit offset in the frame.</summary>
        public int signal_offset;
    }

    /// <summary>One frame of <c>Diagnostic_frames</c>.</summary>
    public class DiagFrame
    {
        /// <summary>The frame name as written (MasterReq or SlaveResp).</summary>
        public string frame_name = string.Empty;

        /// <summary>The frame id.</summary>
        public int frame_id;

        /// <summary>The signals, as <see cref="SignalEntry"/>.</summary>
        public ArrayList signalEntries = new ArrayList();
    }

    /// <summary>One schedule table.</summary>
    public class ScheduleTable
    {
        /// <summary>The table name.</summary>
        public string schedule_table_name = string.Empty;

        /// <summary>The entries, as <see cref="ScheduleTableEntry"/>.</summary>
        public ArrayList schedule_table_entries = new ArrayList();
    }

    /// <summary>One entry of a schedule table.</summary>
    public class ScheduleTableEntry
    {
        /// <summary>1 Frame, 2 MasterReq, 3 SlaveResp, 4 AssignFrameId, 5 UnassignFrameId, 6 AssignNAD, 7 FreeFormat,
        /// 8 AssignFrameIdRange, 9 ConditionalChangeNAD, 10 DataDump, 11 SaveConfiguration.</summary>
        public int used_command;

        /// <summary>The delay in ms.</summary>
        public double frame_time;

        /// <summary>The frame name (Frame, MasterReq, SlaveResp).</summary>
        public string frame_name = string.Empty;

        /// <summary>The node and the frame of AssignFrameId and UnassignFrameId.</summary>
        public string assignid_node_name = string.Empty, assignid_frame_name = string.Empty;

        /// <summary>The node of AssignNAD.</summary>
        public string assignnad_node_name = string.Empty;

        /// <summary>The configured NAD of the AssignNAD node, 0 when it has none.</summary>
        public int assignnad_new_nad;

        /// <summary>The bytes of FreeFormat, as boxed Int32.</summary>
        public ArrayList freeformatbytes = new ArrayList();

        /// <summary>The node of AssignFrameIdRange.</summary>
        public string assignidrange_node_name = string.Empty;

        /// <summary>The start index of AssignFrameIdRange.</summary>
        public int assignidrange_frame_index;

        /// <summary>The PIDs of AssignFrameIdRange, as boxed Int32 (empty when not given).</summary>
        public ArrayList assignidrange_pids = new ArrayList();

        /// <summary>The values of ConditionalChangeNAD.</summary>
        public LdfConditionalChangeNad conditionalchangenad = new LdfConditionalChangeNad();

        /// <summary>The values of DataDump.</summary>
        public LdfDataDump datadump = new LdfDataDump();

        /// <summary>The node of SaveConfiguration.</summary>
        public string saveconfiguration_node_name = string.Empty;

        /// <summary>The values of a ConditionalChangeNAD command.</summary>
        public class LdfConditionalChangeNad
        {
            /// <summary>The NAD, the identifier, the byte position, the mask, the invert value and the new NAD, in LDF order.</summary>
            public int nad, id, bytePosition, mask, inv, new_nad;
        }

        /// <summary>The values of a DataDump command.</summary>
        public class LdfDataDump
        {
            /// <summary>The node name.</summary>
            public string node_name = string.Empty;

            /// <summary>The five data bytes.</summary>
            public int d1, d2, d3, d4, d5;
        }
    }

    #endregion
}
