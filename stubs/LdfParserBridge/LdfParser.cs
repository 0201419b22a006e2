// Stand-in: a small working replacement of the native LDF parser bridge (torneTec.LdfParserBridge); it is not the vendor's parser.
namespace torneTec.LdfParserBridge
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    #region Model

    /// <summary>The content of a whole LDF file, in the form the callbacks carry it.</summary>
    internal sealed class LdfModel
    {
        internal readonly List<(string Name, int Size, ArrayList InitValues, string Publisher, ArrayList Subscribers)> Signals =
            new List<(string, int, ArrayList, string, ArrayList)>();
        internal readonly List<(string Name, int Size, ArrayList InitValues, string Publisher, ArrayList Subscribers)> DiagnosticSignals =
            new List<(string, int, ArrayList, string, ArrayList)>();
        internal readonly List<(string Name, int Id, string Publisher, int Length, ArrayList Signals)> Frames =
            new List<(string, int, string, int, ArrayList)>();
        internal readonly List<(string Name, ArrayList Frames)> SporadicFrames = new List<(string, ArrayList)>();
        internal readonly List<(string Name, string CollisionTable, int Id, ArrayList Frames)> EventTriggeredFrames =
            new List<(string, string, int, ArrayList)>();
        internal readonly List<DiagFrame> DiagnosticFrames = new List<DiagFrame>();
        internal readonly List<NodeAttribute> NodeAttributes = new List<NodeAttribute>();
        internal readonly List<(string Node, int Nad)> DiagnosticAddresses = new List<(string, int)>();
        internal readonly List<SignalEncoding> Encodings = new List<SignalEncoding>();
        internal readonly List<(string Encoding, ArrayList Signals)> Representations = new List<(string, ArrayList)>();
        internal readonly List<(string Name, int Size, ArrayList Signals)> SignalGroups = new List<(string, int, ArrayList)>();
        internal readonly List<ScheduleTable> ScheduleTables = new List<ScheduleTable>();
        internal string ProtocolVersion;
        internal double? Speed;
        internal string SpeedUnit;
        internal string ChannelName;
        internal string MasterName;
        internal double MasterTimeBase;
        internal double MasterJitter;
        internal ArrayList Slaves;
    }

    /// <summary>A syntax error at a line of the file.</summary>
    internal sealed class LdfSyntaxException : Exception
    {
        internal LdfSyntaxException(int line, string message)
            : base(message)
        {
            this.Line = line;
        }

        internal int Line { get; }
    }

    #endregion

    #region Tokenizer

    /// <summary>The kinds of tokens of an LDF file.</summary>
    internal enum LdfTokenKind
    {
        Identifier,
        Number,
        String,
        Punctuation,
        End,
        Invalid
    }

    /// <summary>One token with its line; an Invalid token carries the error text.</summary>
    internal sealed class LdfToken
    {
        internal readonly LdfTokenKind Kind;
        internal readonly string Text;
        internal readonly double Number;
        internal readonly int Line;

        internal LdfToken(LdfTokenKind kind, string text, double number, int line)
        {
            this.Kind = kind;
            this.Text = text;
            this.Number = number;
            this.Line = line;
        }

        /// <summary>The token as an error message names it.</summary>
        internal string Describe()
        {
            return this.Kind == LdfTokenKind.End ? "end of file" : this.Kind == LdfTokenKind.String ? "\"" + this.Text + "\"" : "'" + this.Text + "'";
        }
    }

    /// <summary>Splits LDF text into identifiers, numbers (decimal, hex, floating point), strings and punctuation;
    /// skips white space and comments. An invalid token ends the list as an Invalid token.</summary>
    internal static class LdfTokenizer
    {
        private static readonly Regex TokenPattern = new Regex(
            @"\G(?:(?<skip>\s+|//[^\n]*|/\*.*?\*/)|""(?<string>[^""]*)""|(?<identifier>[A-Za-z_]\w*)"
            + @"|(?<number>[-+]?(?:0[xX][0-9A-Fa-f]+|(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?))|(?<punctuation>[{};:,=%]))",
            RegexOptions.Singleline | RegexOptions.CultureInvariant);

        internal static List<LdfToken> Tokenize(string text)
        {
            List<LdfToken> tokens = new List<LdfToken>();
            int line = 1;
            int i = 0;
            while (i < text.Length)
            {
                Match match = TokenPattern.Match(text, i);
                double number = 0;
                if (!match.Success || (match.Groups["number"].Success && !TryParseNumber(match.Value, out number)))
                {
                    tokens.Add(new LdfToken(LdfTokenKind.Invalid, DescribeInvalid(text, i, match), 0, line));
                    return tokens;
                }

                LdfTokenKind kind = match.Groups["string"].Success ? LdfTokenKind.String
                    : match.Groups["identifier"].Success ? LdfTokenKind.Identifier
                    : match.Groups["number"].Success ? LdfTokenKind.Number : LdfTokenKind.Punctuation;
                if (!match.Groups["skip"].Success)
                {
                    tokens.Add(new LdfToken(kind, kind == LdfTokenKind.String ? match.Groups["string"].Value : match.Value, number, line));
                }

                line += match.Value.Split('\n').Length - 1;
                i += match.Length;
            }

            tokens.Add(new LdfToken(LdfTokenKind.End, string.Empty, 0, line));
            return tokens;
        }

        private static bool TryParseNumber(string text, out double value)
        {
            string digits = text.TrimStart('-', '+');
            if (!digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }

            long hex;
            bool valid = long.TryParse(digits.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex);
            value = text[0] == '-' ? -hex : hex;
            return valid;
        }

        private static string DescribeInvalid(string text, int i, Match match)
        {
            if (match.Success)
            {
                return "expected a number but found '" + match.Value + "'";
            }

            if (text[i] == '"' || string.CompareOrdinal(text, i, "/*", 0, 2) == 0)
            {
                return "expected '" + (text[i] == '"' ? "\"" : "*/") + "' but found end of file";
            }

            return "expected a name, a number, a string or one of {};:,=% but found '" + text[i] + "'";
        }
    }

    #endregion

    #region Parser

    /// <summary>A recursive-descent parser for the LIN 2.x LDF grammar (LIN 2.0/2.1, with LIN 1.3 Diagnostic_addresses).</summary>
    internal sealed class LdfParser
    {
        private readonly List<LdfToken> tokens;
        private readonly LdfModel model = new LdfModel();
        private int position;

        /// <summary>Tokenizes the text.</summary>
        internal LdfParser(string text)
        {
            this.tokens = LdfTokenizer.Tokenize(text);
        }

        /// <summary>The next token; reaching an invalid token is a syntax error.</summary>
        private LdfToken Current
        {
            get
            {
                LdfToken token = this.tokens[this.position];
                if (token.Kind == LdfTokenKind.Invalid)
                {
                    throw new LdfSyntaxException(token.Line, token.Text);
                }

                return token;
            }
        }

        /// <summary>Parses the whole file; throws <see cref="LdfSyntaxException"/> on the first syntax error.</summary>
        internal LdfModel Parse()
        {
            Dictionary<string, Action> sections = new Dictionary<string, Action>
            {
                { "Nodes", this.ParseNodes },
                { "Signals", () => this.model.Signals.Add(this.ParseSignal(false)) },
                { "Diagnostic_signals", () => this.model.DiagnosticSignals.Add(this.ParseSignal(true)) },
                { "Frames", this.ParseFrame },
                { "Sporadic_frames", () => this.model.SporadicFrames.Add(this.ParseNamedList("a sporadic frame name", "a frame name")) },
                { "Event_triggered_frames", this.ParseEventTriggeredFrame },
                { "Diagnostic_frames", this.ParseDiagnosticFrame },
                { "Node_attributes", this.ParseNodeAttribute },
                { "Diagnostic_addresses", this.ParseDiagnosticAddress },
                { "Signal_encoding_types", this.ParseEncoding },
                { "Signal_representation", () => this.model.Representations.Add(this.ParseNamedList("an encoding name", "a signal name")) },
                { "Signal_groups", this.ParseSignalGroup },
                { "Schedule_tables", this.ParseScheduleTable },
            };
            while (this.Current.Kind != LdfTokenKind.End)
            {
                Action parseItem;
                string name = this.ExpectIdentifier("a statement or a section name");
                if (sections.TryGetValue(name, out parseItem))
                {
                    this.ParseBlock(parseItem);
                    continue;
                }

                switch (name)
                {
                    case "LIN_description_file":
                        break;
                    case "LIN_protocol_version":
                        this.Expect("=");
                        this.model.ProtocolVersion = this.ExpectVersion();
                        break;
                    case "LIN_speed":
                        this.Expect("=");
                        this.model.Speed = this.ExpectNumber("a speed");
                        this.model.SpeedUnit = this.ExpectIdentifier("a speed unit");
                        break;
                    case "Channel_name":
                        this.Expect("=");
                        this.model.ChannelName = this.ExpectString("a channel name");
                        break;
                    default:
                        this.SkipStatement(); // LIN_language_version, Dynamic_frames, composite and the like
                        continue;
                }

                this.Expect(";");
            }

            this.ResolveAssignNad();
            return this.model;
        }

        #region Sections

        private void ParseNodes()
        {
            if (this.ExpectWord("'Master' or 'Slaves'", "Master", "Slaves") == "Slaves")
            {
                this.Expect(":");
                this.model.Slaves = this.ExpectNames("a node name");
                this.Expect(";");
                return;
            }

            this.Expect(":");
            this.model.MasterName = this.ExpectIdentifier("a node name");
            this.Expect(",");
            this.model.MasterTimeBase = this.ExpectNumber("a time base");
            this.ExpectWord("'ms'", "ms");
            this.Expect(",");
            this.model.MasterJitter = this.ExpectNumber("a jitter");
            this.ExpectWord("'ms'", "ms");
            if (this.Accept(","))
            {
                this.SkipStatement(); // LIN 2.2: bit length and tolerance
                return;
            }

            this.Expect(";");
        }

        private (string, int, ArrayList, string, ArrayList) ParseSignal(bool diagnostic)
        {
            string name = this.ExpectIdentifier("a signal name");
            this.Expect(":");
            int size = this.ExpectInteger("a signal size");
            this.Expect(",");
            ArrayList initValues;
            if (this.Accept("{"))
            {
                initValues = this.ExpectIntegers("an init value", -1);
                this.Expect("}");
            }
            else
            {
                initValues = new ArrayList { this.ExpectInteger("an init value") };
            }

            string publisher = string.Empty;
            ArrayList subscribers = new ArrayList();
            if (!diagnostic)
            {
                this.Expect(",");
                publisher = this.ExpectIdentifier("a publisher node");
                subscribers = this.Accept(",") ? this.ExpectNames("a subscriber node") : subscribers;
            }

            this.Expect(";");
            return (name, size, initValues, publisher, subscribers);
        }

        private void ParseFrame()
        {
            string name = this.ExpectIdentifier("a frame name");
            this.Expect(":");
            int id = this.ExpectInteger("a frame id");
            this.Expect(",");
            string publisher = this.ExpectIdentifier("a publisher node");
            int length = this.Accept(",") ? this.ExpectInteger("a frame length") : -1;
            this.model.Frames.Add((name, id, publisher, length, this.ParseSignalEntries()));
        }

        private void ParseEventTriggeredFrame()
        {
            string name = this.ExpectIdentifier("an event triggered frame name");
            this.Expect(":");
            string collisionTable = string.Empty;
            if (this.Current.Kind == LdfTokenKind.Identifier)
            {
                collisionTable = this.ExpectIdentifier("a schedule table name"); // LIN 2.1 form
                this.Expect(",");
            }

            int id = this.ExpectInteger("a frame id");
            this.Expect(",");
            this.model.EventTriggeredFrames.Add((name, collisionTable, id, this.ExpectNames("a frame name")));
            this.Expect(";");
        }

        private void ParseDiagnosticFrame()
        {
            DiagFrame frame = new DiagFrame { frame_name = this.ExpectIdentifier("a diagnostic frame name") };
            this.Expect(":");
            frame.frame_id = this.ExpectInteger("a frame id");
            frame.signalEntries = this.ParseSignalEntries();
            this.model.DiagnosticFrames.Add(frame);
        }

        private void ParseNodeAttribute()
        {
            NodeAttribute node = new NodeAttribute { node_name = this.ExpectIdentifier("a node name") };
            this.ParseBlock(() =>
            {
                switch (this.ExpectIdentifier("a node attribute"))
                {
                    case "LIN_protocol":
                        this.Expect("=");
                        node.version = this.ExpectVersion();
                        break;
                    case "configured_NAD":
                        this.Expect("=");
                        node.configured_NAD = this.ExpectInteger("a NAD");
                        break;
                    case "initial_NAD":
                        this.Expect("=");
                        node.initial_NAD = this.ExpectInteger("a NAD");
                        node.initial_NAD_used = 1;
                        break;
                    case "product_id":
                        this.Expect("=");
                        node.product_id.supplier_id = this.ExpectInteger("a supplier id");
                        this.Expect(",");
                        node.product_id.function_id = this.ExpectInteger("a function id");
                        node.product_id.variant = this.Accept(",") ? this.ExpectInteger("a variant") : 0;
                        node.product_id_used = 1;
                        break;
                    case "response_error":
                        this.Expect("=");
                        node.error_signal = this.ExpectIdentifier("a signal name");
                        break;
                    case "configurable_frames":
                        this.ParseBlock(() =>
                        {
                            ConfigurableFrame frame = new ConfigurableFrame { frame_name = this.ExpectIdentifier("a frame name") };
                            frame.message_id = this.Accept("=") ? this.ExpectInteger("a message id") : 0;
                            this.Expect(";");
                            node.conf_frames_list.Add(frame);
                        });
                        return;
                    default:
                        this.SkipStatement();
                        return;
                }

                this.Expect(";");
            });
            this.model.NodeAttributes.Add(node);
        }

        private void ParseDiagnosticAddress()
        {
            string node = this.ExpectIdentifier("a node name");
            this.Expect(":");
            this.model.DiagnosticAddresses.Add((node, this.ExpectInteger("a NAD")));
            this.Expect(";");
        }

        private void ParseEncoding()
        {
            SignalEncoding encoding = new SignalEncoding { signal_encoding_type_name = this.ExpectIdentifier("an encoding name") };
            this.ParseBlock(() =>
            {
                string kind = this.ExpectWord("'logical_value', 'physical_value', 'bcd_value' or 'ascii_value'", "logical_value", "physical_value", "bcd_value", "ascii_value");
                if (kind == "logical_value")
                {
                    this.Expect(",");
                    LogicalValue value = new LogicalValue { signal_value = this.ExpectInteger("a signal value") };
                    value.text_info = this.Accept(",") ? this.ExpectString("a text") : string.Empty;
                    encoding.logicalValues.Add(value);
                }
                else if (kind == "physical_value")
                {
                    this.Expect(",");
                    PhysicalRange range = new PhysicalRange { min_value = this.ExpectInteger("a minimum value") };
                    this.Expect(",");
                    range.max_value = this.ExpectInteger("a maximum value");
                    this.Expect(",");
                    range.scale = this.ExpectNumber("a scale");
                    this.Expect(",");
                    range.offset = this.ExpectNumber("an offset");
                    range.text_info = this.Accept(",") ? this.ExpectString("a text") : string.Empty;
                    encoding.physical_ranges.Add(range);
                }

                this.Expect(";");
            });
            this.model.Encodings.Add(encoding);
        }

        private void ParseSignalGroup()
        {
            string name = this.ExpectIdentifier("a signal group name");
            this.Expect(":");
            int size = this.ExpectInteger("a group size");
            ArrayList signals = new ArrayList();
            foreach (SignalEntry entry in this.ParseSignalEntries())
            {
                signals.Add(entry.signal_name);
            }

            this.model.SignalGroups.Add((name, size, signals));
        }

        private void ParseScheduleTable()
        {
            ScheduleTable table = new ScheduleTable { schedule_table_name = this.ExpectIdentifier("a schedule table name") };
            this.ParseBlock(() => table.schedule_table_entries.Add(this.ParseScheduleEntry()));
            this.model.ScheduleTables.Add(table);
        }

        private ScheduleTableEntry ParseScheduleEntry()
        {
            // used_command numbering: see ScheduleTableEntry.used_command (the converter's ECommand).
            ScheduleTableEntry entry = new ScheduleTableEntry();
            LdfToken commandToken = this.Current;
            string command = this.ExpectIdentifier("a frame name or a schedule command");
            if (!this.Accept("{"))
            {
                entry.used_command = command == "MasterReq" ? 2 : command == "SlaveResp" ? 3 : 1;
                entry.frame_name = command;
            }
            else
            {
                switch (command)
                {
                    case "AssignFrameId":
                    case "UnassignFrameId":
                        entry.used_command = command == "AssignFrameId" ? 4 : 5;
                        entry.assignid_node_name = this.ExpectIdentifier("a node name");
                        this.Expect(",");
                        entry.assignid_frame_name = this.ExpectIdentifier("a frame name");
                        break;
                    case "AssignNAD":
                        entry.used_command = 6;
                        entry.assignnad_node_name = this.ExpectIdentifier("a node name");
                        break;
                    case "FreeFormat":
                        entry.used_command = 7;
                        entry.freeformatbytes = this.ExpectIntegers("a data byte", 8);
                        break;
                    case "AssignFrameIdRange":
                        entry.used_command = 8;
                        entry.assignidrange_node_name = this.ExpectIdentifier("a node name");
                        this.Expect(",");
                        entry.assignidrange_frame_index = this.ExpectInteger("a frame index");
                        entry.assignidrange_pids = this.Accept(",") ? this.ExpectIntegers("a PID", 4) : new ArrayList();
                        break;
                    case "ConditionalChangeNAD":
                        entry.used_command = 9;
                        ArrayList values = this.ExpectIntegers("a value", 6);
                        ScheduleTableEntry.LdfConditionalChangeNad change = entry.conditionalchangenad;
                        change.nad = (int)values[0];
                        change.id = (int)values[1];
                        change.bytePosition = (int)values[2];
                        change.mask = (int)values[3];
                        change.inv = (int)values[4];
                        change.new_nad = (int)values[5];
                        break;
                    case "DataDump":
                        entry.used_command = 10;
                        entry.datadump.node_name = this.ExpectIdentifier("a node name");
                        this.Expect(",");
                        ArrayList data = this.ExpectIntegers("a data byte", 5);
                        entry.datadump.d1 = (int)data[0];
                        entry.datadump.d2 = (int)data[1];
                        entry.datadump.d3 = (int)data[2];
                        entry.datadump.d4 = (int)data[3];
                        entry.datadump.d5 = (int)data[4];
                        break;
                    case "SaveConfiguration":
                        entry.used_command = 11;
                        entry.saveconfiguration_node_name = this.ExpectIdentifier("a node name");
                        break;
                    default:
                        throw this.Error("a schedule command", commandToken);
                }

                this.Expect("}");
            }

            this.ExpectWord("'delay'", "delay");
            entry.frame_time = this.ExpectNumber("a delay");
            this.ExpectWord("'ms'", "ms");
            this.Expect(";");
            return entry;
        }

        /// <summary>Sets each AssignNAD's new NAD to the configured NAD of its node (0 when it has none).</summary>
        private void ResolveAssignNad()
        {
            Dictionary<string, int> nads = new Dictionary<string, int>();
            this.model.NodeAttributes.ForEach(node => nads[node.node_name] = node.configured_NAD);
            foreach (ScheduleTable table in this.model.ScheduleTables)
            {
                foreach (ScheduleTableEntry entry in table.schedule_table_entries)
                {
                    if (entry.used_command == 6)
                    {
                        nads.TryGetValue(entry.assignnad_node_name, out entry.assignnad_new_nad);
                    }
                }
            }
        }

        #endregion

        #region Common rules

        private void ParseBlock(Action parseItem)
        {
            this.Expect("{");
            while (!this.Accept("}"))
            {
                parseItem();
            }
        }

        private ArrayList ParseSignalEntries()
        {
            ArrayList entries = new ArrayList();
            this.ParseBlock(() =>
            {
                SignalEntry entry = new SignalEntry { signal_name = this.ExpectIdentifier("a signal name") };
                this.Expect(",");
                entry.signal_offset = this.ExpectInteger("a signal offset");
                this.Expect(";");
                entries.Add(entry);
            });
            return entries;
        }

        private (string, ArrayList) ParseNamedList(string nameWhat, string itemWhat)
        {
            string name = this.ExpectIdentifier(nameWhat);
            this.Expect(":");
            ArrayList items = this.ExpectNames(itemWhat);
            this.Expect(";");
            return (name, items);
        }

        /// <summary>Reads and skips a statement up to its ';' or a block up to its balanced '}'.</summary>
        private void SkipStatement()
        {
            int depth = 0;
            while (true)
            {
                LdfToken token = this.Current;
                if (token.Kind == LdfTokenKind.End)
                {
                    throw this.Error(depth > 0 ? "'}'" : "';'");
                }

                this.position++;
                if (token.Kind != LdfTokenKind.Punctuation)
                {
                    continue;
                }

                depth += token.Text == "{" ? 1 : token.Text == "}" ? -1 : 0;
                if (depth < 0)
                {
                    throw this.Error("';'", token);
                }

                if (depth == 0 && (token.Text == ";" || token.Text == "}"))
                {
                    return;
                }
            }
        }

        #endregion

        #region Tokens

        private bool Accept(string punctuation)
        {
            if (this.Current.Kind == LdfTokenKind.Punctuation && this.Current.Text == punctuation)
            {
                this.position++;
                return true;
            }

            return false;
        }

        private void Expect(string punctuation)
        {
            if (!this.Accept(punctuation))
            {
                // A missing separator belongs to the line of the token before it.
                int line = this.tokens[Math.Max(this.position - 1, 0)].Line;
                throw new LdfSyntaxException(line, "expected '" + punctuation + "' but found " + this.Current.Describe());
            }
        }

        private LdfToken Expect(LdfTokenKind kind, string what)
        {
            if (this.Current.Kind != kind)
            {
                throw this.Error(what);
            }

            return this.tokens[this.position++];
        }

        private string ExpectIdentifier(string what)
        {
            return this.Expect(LdfTokenKind.Identifier, what).Text;
        }

        private string ExpectWord(string what, params string[] words)
        {
            if (this.Current.Kind != LdfTokenKind.Identifier || Array.IndexOf(words, this.Current.Text) < 0)
            {
                throw this.Error(what);
            }

            return this.tokens[this.position++].Text;
        }

        private string ExpectString(string what)
        {
            return this.Expect(LdfTokenKind.String, what).Text;
        }

        private string ExpectVersion()
        {
            return this.Expect(this.Current.Kind == LdfTokenKind.Number ? LdfTokenKind.Number : LdfTokenKind.String, "a version string").Text;
        }

        private double ExpectNumber(string what)
        {
            return this.Expect(LdfTokenKind.Number, what).Number;
        }

        private int ExpectInteger(string what)
        {
            LdfToken token = this.Current;
            double value = this.ExpectNumber(what);
            if (value != Math.Floor(value) || value < int.MinValue || value > uint.MaxValue)
            {
                throw this.Error(what + " (an integer)", token);
            }

            return unchecked((int)(long)value);
        }

        /// <summary>Reads comma-separated integers as boxed Int32: exactly <paramref name="count"/>, or one or more when it is -1.</summary>
        private ArrayList ExpectIntegers(string what, int count)
        {
            ArrayList values = new ArrayList { this.ExpectInteger(what) };
            while (count < 0 ? this.Accept(",") : values.Count < count)
            {
                if (count >= 0)
                {
                    this.Expect(",");
                }

                values.Add(this.ExpectInteger(what));
            }

            return values;
        }

        private ArrayList ExpectNames(string what)
        {
            ArrayList names = new ArrayList { this.ExpectIdentifier(what) };
            while (this.Accept(","))
            {
                names.Add(this.ExpectIdentifier(what));
            }

            return names;
        }

        private LdfSyntaxException Error(string expected, LdfToken found = null)
        {
            found = found ?? this.Current;
            return new LdfSyntaxException(found.Line, "expected " + expected + " but found " + found.Describe());
        }

        #endregion
    }

    #endregion
}
