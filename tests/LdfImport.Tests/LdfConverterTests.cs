/*
 * Checks what converting Body.ldf builds: the LIN cluster with its single channel, one ECU with a
 * master or slave controller and a connector per node, signals with data types, frames with PDUs,
 * triggerings and ports, special frames, node attributes, encodings, groups and schedule tables.
 * xUnit constructs the class again for every test, so each test reads freshly imported results.
 * The derived names follow fixed patterns such as "<frame>_Trig", "Ctrl_<ecu>_<cluster>" and
 * "<ecu>_Out_<triggering>". The ECUs are read in the order CEM, LSM, RSM, so CEM is always at
 * index 0.
 */
namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Tests
{
    using System.Linq;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.SoftwareSystems.Datatype;
    using torneTec.SystemDesk.Entities.Topology;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal;
    using Xunit;

    /// <summary>
    /// Converting an LDF file: Data/Body.ldf holds every section the plug-in reads.
    /// </summary>
    [Collection("Plugin")]
    public class LdfConverterTests
    {
        /// <summary>
        /// The results of the import done in the constructor; they are never null, or every test
        /// fails.
        /// </summary>
        private readonly LdfIntermediateResults results;

        public LdfConverterTests(PluginFixture fixture)
        {
            this.results = fixture.Import("Body.ldf");
        }

        /// <summary>
        /// Single throws unless the cluster has exactly one physical channel, so every test that
        /// uses this property also checks that.
        /// </summary>
        private LinPhysicalChannelValue Channel
        {
            get { return this.Cluster.PhysicalChannels.Single(); }
        }

        private LinClusterValue Cluster
        {
            // The cast checks that the only cluster built is a LIN cluster.
            get { return (LinClusterValue)this.results.RootSystem.HardwareTopology.Clusters.Single(); }
        }

        [Fact]
        public void MakesTheClusterAndANodeForEachEcu()
        {
            Assert.Equal("Body", this.Cluster.Name);
            // The bus speed is kept in bit/s, together with the protocol name and version.
            Assert.Equal(19200, this.Cluster.Speed);
            Assert.Equal("LIN", this.Cluster.ProtocolName);
            Assert.Equal("2.1", this.Cluster.ProtocolVersion);
            Assert.Equal("BodyLin", this.Channel.Name);
            Assert.Equal("Body", this.results.ImportedName);

            EcuInstanceValue[] ecus = this.results.RootSystem.HardwareTopology.Ecus.ToArray();
            Assert.Equal(new[] { "CEM", "LSM", "RSM" }, ecus.Select(ecu => ecu.Name));
            // The first ECU, CEM, gets a master controller, and the third gets a slave controller.
            LinMasterValue master = (LinMasterValue)ecus[0].CommunicationControllers.Single();
            Assert.Equal("Ctrl_CEM_Body", master.Name);
            // Precision 9 compares the doubles to nine decimal places. The time base is 5 ms and
            // the jitter 0.1 ms, both in seconds.
            Assert.Equal(0.005, master.TimeBase.Value, 9);
            Assert.Equal(0.0001, master.TimeBaseJitter.Value, 9);
            Assert.IsType<LinSlaveValue>(ecus[2].CommunicationControllers.Single());
            LinCommunicationConnectorValue connector = (LinCommunicationConnectorValue)ecus[1].Connectors.Single();
            Assert.Equal("Conn_LSM_Body", connector.Name);
            // The connector links to the same controller object and channel instance, not to
            // copies.
            Assert.Same(ecus[1].CommunicationControllers.Single(), connector.CommunicationController);
            Assert.Same(this.Channel, connector.Channel);
        }

        [Fact]
        public void MakesSignalsWithDataTypesAndInitValues()
        {
            SystemSignalValue[] signals = PluginFixture.Folder(this.results, "SystemSignals").SystemSignals.ToArray();
            // Besides the application signals, the diagnostic signals appear, including one copy
            // of SlaveRespB0 per slave, suffixed with the slave's name.
            Assert.Equal(new[] { "LampCmd", "Temp", "Serial", "LsmError", "MasterReqB0", "SlaveRespB0", "SlaveRespB0_LSM", "SlaveRespB0_RSM" }, signals.Select(signal => signal.Name));

            SystemSignalValue serial = signals[2];
            Assert.Equal(16, serial.Length);
            Assert.Equal("DT_Serial", serial.DataType.Name);
            // A 16-bit signal gets a data type named "DT_<signal>" with base type UInt16. Its
            // maximum is 2^16 - 1 = 65535.
            Assert.Equal(BaseTypeEnum.UInt16, serial.DataType.BaseType);
            Assert.Equal(65535, serial.DataType.MaxValue.Value);

            // The init value carries the signal's name and is stored as a physical value after the
            // encoding has been applied.
            Assert.Equal("Temp", signals[1].InitValue.Name);
            Assert.Equal(0, signals[1].InitValue.Value); // 0x50 * 0.5 - 40
        }

        [Fact]
        public void MakesFramesWithTheirIPdusTriggeringsMappingsAndPorts()
        {
            Assert.Equal(new[] { "CemFrm", "LsmFrm", "RsmFrm", "MasterReq", "SlaveResp_LSM", "SlaveResp_RSM" }, PluginFixture.Folder(this.results, "SignalIPdus").SignalIPdus.Select(pdu => pdu.Name));

            LinFrameTriggeringValue lsmFrame = this.Channel.FrameTriggerings.OfType<LinFrameTriggeringValue>().Single(triggering => triggering.Name == "LsmFrm_Trig");
            // The LSM frame is sent with identifier 0x11. It is 2 bytes long, so its single PDU is
            // 2 × 8 = 16 bits.
            Assert.Equal(0x11, lsmFrame.Identifier);
            Assert.Equal(2, lsmFrame.Frame.FrameLength);
            SignalIPduValue iPdu = (SignalIPduValue)lsmFrame.Frame.PduToFrameMappings.Single().Pdu;
            Assert.Equal(16, iPdu.Length);
            // Start positions are bit offsets: Temp fills bits 0 to 7, and LsmError starts at bit
            // 8.
            Assert.Equal(new[] { "Temp:0", "LsmError:8" }, iPdu.SignalToPduMappings.Select(mapping => mapping.Signal.Name + ":" + mapping.StartPosition));

            EcuInstanceValue[] ecus = this.results.RootSystem.HardwareTopology.Ecus.ToArray();
            CommunicationConnectorValue sender = ecus[1].Connectors.Single();
            // The sending ECU, LSM, gets an outgoing frame port that refers to the very same
            // triggering, plus an outgoing port for each of its signals.
            Assert.Same(lsmFrame, sender.OutgoingFramePorts.Single(port => port.Name == "LSM_Out_LsmFrm_Trig").FrameTriggerings.Single());
            Assert.Contains(sender.OutgoingSignalPorts, port => port.Name == "LSM_Out_Temp");
            CommunicationConnectorValue receiver = ecus[0].Connectors.Single();
            Assert.Contains(receiver.IncomingFramePorts, port => port.Name == "CEM_In_LsmFrm_Trig");
            // The receiving ECU, CEM, gets ports on three levels: frame triggering, PDU and
            // signal.
            Assert.Contains(receiver.IncomingIPduPorts, port => port.Name == "CEM_In_LsmFrm");
            Assert.Contains(receiver.IncomingSignalPorts, port => port.Name == "CEM_In_LsmError");
        }

        [Fact]
        public void MakesEventTriggeredSporadicAndDiagnosticFrames()
        {
            FrameValue[] frames = PluginFixture.Folder(this.results, "Frames").Frames.ToArray();
            LinEventTriggeredFrameValue eventTriggered = frames.OfType<LinEventTriggeredFrameValue>().Single();
            Assert.Equal("EvtFrm", eventTriggered.Name);
            // The event-triggered frame lists the frames it can carry, and uses the Collision
            // table to resolve collisions.
            Assert.Equal(new[] { "LsmFrm", "RsmFrm" }, eventTriggered.Frames.Select(frame => frame.Name));
            Assert.Equal("Collision", eventTriggered.CollisionResolvingSchedule.Name);
            // The event-triggered frame has its own triggering, with identifier 58.
            Assert.Equal(58, this.Channel.FrameTriggerings.OfType<LinFrameTriggeringValue>().Single(triggering => triggering.Frame == eventTriggered).Identifier);

            LinSporadicFrameValue sporadic = frames.OfType<LinSporadicFrameValue>().Single();
            Assert.Equal("CemFrm", sporadic.Frames.Single().Name);
            // The sporadic frame carries one frame, CemFrm, and has a length of 1.
            Assert.Equal(1, sporadic.FrameLength);

            LinFrameTriggeringValue masterRequest = this.Channel.FrameTriggerings.OfType<LinFrameTriggeringValue>().Single(triggering => triggering.Name == "MasterReq_Trig");
            // The master request uses the LIN diagnostic identifier 0x3C and the full 8 bytes.
            Assert.Equal(0x3c, masterRequest.Identifier);
            Assert.Equal(8, masterRequest.Frame.FrameLength);
            // RSM, as a slave, receives the master request.
            Assert.Contains(this.results.RootSystem.HardwareTopology.Ecus.ToArray()[2].Connectors.Single().IncomingFramePorts, port => port.Name == "RSM_In_MasterReq_Trig");
            // Both slave response triggerings share the diagnostic identifier 0x3D. They differ
            // only by the sending slave.
            Assert.Equal(new int?[] { 0x3d, 0x3d }, this.Channel.FrameTriggerings.OfType<LinFrameTriggeringValue>().Where(triggering => triggering.Name.StartsWith("SlaveResp")).Select(triggering => triggering.Identifier));

            // Each slave sends its own response frame with its own signals.
            foreach (EcuInstanceValue slave in this.results.RootSystem.HardwareTopology.Ecus.Skip(1))
            {
                CommunicationConnectorValue connector = slave.Connectors.Single();
                // Names are built from the slave's name twice: once for the port owner, and once
                // for the per-slave response frame or signal.
                Assert.Contains(connector.OutgoingFramePorts, port => port.Name == slave.Name + "_Out_SlaveResp_" + slave.Name + "_Trig");
                Assert.Contains(connector.OutgoingSignalPorts, port => port.Name == slave.Name + "_Out_SlaveRespB0_" + slave.Name);
            }
        }

        [Fact]
        public void SetsTheNodeAttributes()
        {
            EcuInstanceValue[] ecus = this.results.RootSystem.HardwareTopology.Ecus.ToArray();
            LinSlaveValue lsm = (LinSlaveValue)ecus[1].CommunicationControllers.Single();
            LinCommunicationConnectorValue lsmConnector = (LinCommunicationConnectorValue)ecus[1].Connectors.Single();
            Assert.Equal("2.1", lsm.ProtocolVersion);
            // The configured NAD is kept on the controller, while the initial NAD, 0x21, is kept
            // on the connector.
            Assert.Equal(0x20, lsm.ConfiguredNad);
            // These properties are nullable, so they are compared as int? values.
            Assert.Equal(new int?[] { 0x1E, 1, 2 }, new[] { lsm.SupplierId, lsm.FunctionId, lsm.VariantId });
            Assert.Equal(0x21, lsmConnector.InitialNad);
            // LSM gets the diagnostic address 1.
            Assert.Equal(1, ecus[1].DiagnosticAddress);
            // The configurable frames keep the order given for the node, not the order of the
            // frame list.
            Assert.Equal(new[] { "LsmFrm", "CemFrm" }, lsmConnector.LinConfigurableFrames.Select(frame => frame.Frame.Name));
            // The error response refers to a signal's frame triggering, here LsmFrm_Trig.
            Assert.Equal("LsmFrm_Trig", lsm.LinErrorResponse.FrameTriggering.Name);

            LinCommunicationConnectorValue rsmConnector = (LinCommunicationConnectorValue)ecus[2].Connectors.Single();
            // RSM sets no initial NAD, so it stays null.
            Assert.Null(rsmConnector.InitialNad);
            // RSM's only configurable frame carries a message ID of 0x1001.
            Assert.Equal(0x1001, rsmConnector.LinConfigurableFrames.Single().MessageId);
        }

        [Fact]
        public void AppliesEncodingsAndGroupsSignals()
        {
            SystemSignalValue temp = PluginFixture.Folder(this.results, "SystemSignals").SystemSignals.Single(signal => signal.Name == "Temp");
            ScalingValue scaling = temp.DataType.Scaling;
            Assert.Equal("TempEnc", scaling.Name);
            // Temp combines a linear scale with one symbolic value. Its physical value is raw ×
            // 0.5 - 40.
            LinearAndSymbolicConversion conversion = (LinearAndSymbolicConversion)scaling.InternalToPhysConversion;
            Assert.Equal(0.5, conversion.LinearScale.Lsb);
            Assert.Equal(-40, conversion.LinearScale.Offset);
            Assert.Equal("invalid", conversion.SymbolicScale.SymbolValuePairs.Single().Label);
            Assert.Equal("degC", ((UnitValue)scaling.Unit).Name);
            // The limits follow from the 8-bit range: raw 0 gives 0 × 0.5 - 40 = -40, and raw 255
            // gives 255 × 0.5 - 40 = 87.5.
            Assert.Equal(-40, temp.DataType.MinValue.Value);
            Assert.Equal(87.5, temp.DataType.MaxValue.Value);
            Assert.Equal(BaseTypeEnum.UInt8, temp.DataType.BaseType);

            SystemSignalGroupValue group = PluginFixture.Folder(this.results, "SystemSignalGroups").SystemSignalGroups.Single();
            Assert.Equal("Lamps", group.Name);
            // The group keeps its member signals in the order LampCmd, Temp.
            Assert.Equal(new[] { "LampCmd", "Temp" }, group.SystemSignals.Select(signal => signal.Name));
        }

        [Fact]
        public void MakesScheduleTablesWithEveryEntryKind()
        {
            LinScheduleTableValue[] tables = this.Channel.ScheduleTables.ToArray();
            Assert.Equal(new[] { "Normal", "Collision", "Diag" }, tables.Select(table => table.Name));
            // The second entry, at index 1, has PositionInTable 1, so positions count from zero.
            ApplicationEntry second = (ApplicationEntry)tables[0].TableEntries.ToArray()[1];
            Assert.Equal(1, second.PositionInTable);
            // The delay is in seconds, here 15 ms.
            Assert.Equal(0.015, second.Delay, 9);
            Assert.Equal("LsmFrm_Trig", second.FrameTriggering.Name);

            ScheduleTableEntry[] diag = tables[2].TableEntries.ToArray();
            // The diagnostic table holds one entry of each command kind, in file order. Indexes 0
            // to 9 below refer to this order.
            Assert.Equal(
                new[] { typeof(ApplicationEntry), typeof(ApplicationEntry), typeof(AssignNad), typeof(ConditionalChangeNad), typeof(DataDumpEntry), typeof(SaveConfigurationEntry), typeof(AssignFrameIdRange), typeof(FreeFormat), typeof(AssignFrameId), typeof(UnassignFrameId) },
                diag.Select(entry => entry.GetType()));
            Assert.Equal("SlaveResp_LSM_Trig", ((ApplicationEntry)diag[1]).FrameTriggering.Name);
            Assert.Equal(0x20, ((AssignNad)diag[2]).NewNad);
            ConditionalChangeNad change = (ConditionalChangeNad)diag[3];
            Assert.Equal(0x22, change.AssignedController.ConfiguredNad);
            // The conditional change applies to the controller whose configured NAD is 0x22. These
            // are its fields in order: identifier, byte position, mask, invert and new NAD.
            Assert.Equal(new[] { 1, 3, 1, 0xff, 0x23 }, new[] { change.Identifier, change.BytePosition, change.Mask, change.Invert, change.NewNad });
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, ((DataDumpEntry)diag[4]).ByteValues);
            // A free-format entry keeps all 8 data bytes, while a data dump keeps 5.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, ((FreeFormat)diag[7]).ByteValues);
            Assert.Equal("RsmFrm_Trig", ((UnassignFrameId)diag[9]).UnassignedFrameTriggering.Name);
        }
    }
}
