// Stand-in for the host program (torneTec.SystemDesk): its communication model (folders, LIN cluster and
// channel, frames, IPdus, signals, triggerings, controllers, connectors, ports and schedule tables), plain
// enough to let the LDF import plug-in run. It stores what it is handed; the only rules it checks are the
// ones the plug-in relies on.
namespace torneTec.SystemDesk.Entities.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;
    using torneTec.SystemDesk.Entities.SoftwareSystems.Datatype;
    using torneTec.SystemDesk.Entities.SoftwareSystems.Variables;
    using torneTec.SystemDesk.Entities.Systems;

    #region Helpers

    /// <summary>
    /// The direction of a port.
    /// </summary>
    public enum CommunicationDirectionType
    {
        /// <summary>Received.</summary>
        Incoming,

        /// <summary>Sent.</summary>
        Outgoing
    }

    /// <summary>
    /// Signal mapping helpers.
    /// </summary>
    public static class MappingHelper
    {
        /// <summary>
        /// Gets the number of bits that hold the integer part of |value| (1 for 0 and 1).
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The number of bits.</returns>
        public static int Bitlength(double value)
        {
            int bits = 1;
            for (double rest = Math.Floor(Math.Abs(value)); rest >= 2; rest = Math.Floor(rest / 2))
            {
                bits++;
            }

            return bits;
        }
    }

    #endregion Helpers

    #region Folders

    /// <summary>
    /// A communication folder with its child folders, frames, IPdus and signals.
    /// </summary>
    public class CommunicationFolderValue : NamedElementBase
    {
        private readonly EntityList<CommunicationFolderValue> containingFolders;

        private readonly EntityList<FrameValue> frames;

        private readonly EntityList<SignalIPduValue> signalIPdus;

        private readonly EntityList<ISignalValue> iSignals;

        private readonly EntityList<SystemSignalValue> systemSignals;

        private readonly EntityList<SystemSignalGroupValue> systemSignalGroups;

        /// <summary>
        /// Initializes a new folder.
        /// </summary>
        public CommunicationFolderValue()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new folder owned by <paramref name="owner"/>.
        /// </summary>
        /// <param name="owner">The owner.</param>
        protected CommunicationFolderValue(BaseElement owner)
            : base(owner)
        {
            this.containingFolders = new EntityList<CommunicationFolderValue>(this);
            this.frames = new EntityList<FrameValue>(this);
            this.signalIPdus = new EntityList<SignalIPduValue>(this);
            this.iSignals = new EntityList<ISignalValue>(this);
            this.systemSignals = new EntityList<SystemSignalValue>(this);
            this.systemSignalGroups = new EntityList<SystemSignalGroupValue>(this);
        }

        /// <summary>Gets the name of the import that made the folder.</summary>
        public string ImportedName { get; private set; }

        /// <summary>Gets the child folders.</summary>
        public IEntityList<CommunicationFolderValue> ContainingFolders
        {
            get { return this.containingFolders; }
        }

        /// <summary>Gets the frames.</summary>
        public IEntityList<FrameValue> Frames
        {
            get { return this.frames; }
        }

        /// <summary>Gets the signal IPdus.</summary>
        public IEntityList<SignalIPduValue> SignalIPdus
        {
            get { return this.signalIPdus; }
        }

        /// <summary>Gets the ISignals.</summary>
        public IEntityList<ISignalValue> ISignals
        {
            get { return this.iSignals; }
        }

        /// <summary>Gets the system signals.</summary>
        public IEntityList<SystemSignalValue> SystemSignals
        {
            get { return this.systemSignals; }
        }

        /// <summary>Gets the system signal groups.</summary>
        public IEntityList<SystemSignalGroupValue> SystemSignalGroups
        {
            get { return this.systemSignalGroups; }
        }

        /// <summary>
        /// Marks the folder with the name of the import that made it.
        /// </summary>
        /// <param name="importedName">The import name.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetImportedName(string importedName)
        {
            this.ImportedName = importedName;
            return ElementCheckResult.Success;
        }

        /// <summary>Adds a new child folder.</summary>
        /// <returns>The folder.</returns>
        public CommunicationFolderValue AddNewCommunicationFolder()
        {
            return this.containingFolders.Add(new CommunicationFolderValue());
        }

        /// <summary>Adds a new signal IPdu.</summary>
        /// <returns>The IPdu.</returns>
        public SignalIPduValue AddNewSignalIPdu()
        {
            return this.signalIPdus.Add(new SignalIPduValue());
        }

        /// <summary>Removes a signal IPdu of this folder.</summary>
        /// <param name="iPdu">The IPdu.</param>
        public void RemoveSignalIPdu(SignalIPduValue iPdu)
        {
            this.signalIPdus.Remove(iPdu);
        }

        /// <summary>Adds a new ISignal of a system signal.</summary>
        /// <param name="systemSignal">The system signal.</param>
        /// <returns>The ISignal.</returns>
        public ISignalValue AddNewISignal(SystemSignalValue systemSignal)
        {
            return this.iSignals.Add(new ISignalValue { SystemSignal = systemSignal });
        }

        /// <summary>Adds a new system signal.</summary>
        /// <returns>The system signal.</returns>
        public SystemSignalValue AddNewSystemSignal()
        {
            return this.systemSignals.Add(new SystemSignalValue());
        }

        /// <summary>Adds a new system signal group.</summary>
        /// <returns>The group.</returns>
        public SystemSignalGroupValue AddNewSystemSignalGroup()
        {
            return this.systemSignalGroups.Add(new SystemSignalGroupValue());
        }

        /// <summary>Adds a new LIN frame.</summary>
        /// <returns>The frame.</returns>
        public FrameValue AddNewFrame()
        {
            return this.frames.Add(new LinFrameValue());
        }

        /// <summary>Adds a new LIN event-triggered frame.</summary>
        /// <returns>The frame.</returns>
        public LinEventTriggeredFrameValue AddNewLinEventTriggeredFrame()
        {
            return (LinEventTriggeredFrameValue)this.frames.Add(new LinEventTriggeredFrameValue());
        }

        /// <summary>Adds a new LIN sporadic frame.</summary>
        /// <returns>The frame.</returns>
        public LinSporadicFrameValue AddNewLinSporadicFrame()
        {
            return (LinSporadicFrameValue)this.frames.Add(new LinSporadicFrameValue());
        }

        /// <summary>
        /// Moves a folder here as a child, replacing a same-named one.
        /// </summary>
        /// <param name="folder">The folder.</param>
        internal void Take(CommunicationFolderValue folder)
        {
            this.containingFolders.Replace(folder);
        }
    }

    /// <summary>
    /// The root folder of a system's network communication.
    /// </summary>
    public class CommunicationValue : CommunicationFolderValue
    {
        /// <summary>
        /// Initializes the communication of <paramref name="owner"/>.
        /// </summary>
        /// <param name="owner">The system.</param>
        public CommunicationValue(SystemValue owner)
            : base(owner)
        {
        }
    }

    #endregion Folders

    #region Cluster and channel

    /// <summary>
    /// A communication cluster.
    /// </summary>
    public abstract class CommunicationClusterValue : NamedElementBase
    {
    }

    /// <summary>
    /// A LIN cluster with its physical channels.
    /// </summary>
    public class LinClusterValue : CommunicationClusterValue
    {
        private readonly EntityList<LinPhysicalChannelValue> physicalChannels;

        /// <summary>
        /// Initializes a new LIN cluster.
        /// </summary>
        public LinClusterValue()
        {
            this.physicalChannels = new EntityList<LinPhysicalChannelValue>(this);
        }

        /// <summary>Gets the protocol name.</summary>
        public string ProtocolName { get; private set; }

        /// <summary>Gets the protocol version.</summary>
        public string ProtocolVersion { get; private set; }

        /// <summary>Gets the speed in bit/s.</summary>
        public int Speed { get; private set; }

        /// <summary>Gets the maximal frame length in bytes.</summary>
        public int MaxFrameLength { get; private set; }

        /// <summary>Gets the physical channels.</summary>
        public IEntityList<LinPhysicalChannelValue> PhysicalChannels
        {
            get { return this.physicalChannels; }
        }

        /// <summary>Sets the speed.</summary>
        /// <param name="bitsPerSecond">The speed in bit/s.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetSpeed(int bitsPerSecond)
        {
            this.Speed = bitsPerSecond;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the maximal frame length.</summary>
        /// <param name="bytes">The length in bytes.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetMaxFrameLength(int bytes)
        {
            this.MaxFrameLength = bytes;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the protocol name.</summary>
        /// <param name="name">The name.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetProtocolName(string name)
        {
            this.ProtocolName = name;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the protocol version.</summary>
        /// <param name="version">The version.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetProtocolVersion(string version)
        {
            this.ProtocolVersion = version;
            return ElementCheckResult.Success;
        }

        /// <summary>Adds a new physical channel.</summary>
        /// <returns>The channel.</returns>
        public BaseElement AddNewPhysicalChannel()
        {
            return this.physicalChannels.Add(new LinPhysicalChannelValue());
        }
    }

    /// <summary>
    /// A LIN physical channel with its triggerings and schedule tables.
    /// </summary>
    public class LinPhysicalChannelValue : NamedElementBase
    {
        private readonly EntityList<FrameTriggeringValue> frameTriggerings;

        private readonly EntityList<IPduTriggeringValue> iPduTriggerings;

        private readonly EntityList<ISignalTriggeringValue> iSignalTriggerings;

        private readonly EntityList<LinScheduleTableValue> scheduleTables;

        /// <summary>
        /// Initializes a new channel.
        /// </summary>
        public LinPhysicalChannelValue()
        {
            this.frameTriggerings = new EntityList<FrameTriggeringValue>(this);
            this.iPduTriggerings = new EntityList<IPduTriggeringValue>(this);
            this.iSignalTriggerings = new EntityList<ISignalTriggeringValue>(this);
            this.scheduleTables = new EntityList<LinScheduleTableValue>(this);
        }

        /// <summary>Gets the frame triggerings.</summary>
        public IEntityList<FrameTriggeringValue> FrameTriggerings
        {
            get { return this.frameTriggerings; }
        }

        /// <summary>Gets the IPdu triggerings.</summary>
        public IEntityList<IPduTriggeringValue> IPduTriggerings
        {
            get { return this.iPduTriggerings; }
        }

        /// <summary>Gets the ISignal triggerings.</summary>
        public IEntityList<ISignalTriggeringValue> ISignalTriggerings
        {
            get { return this.iSignalTriggerings; }
        }

        /// <summary>Gets the schedule tables.</summary>
        public IEntityList<LinScheduleTableValue> ScheduleTables
        {
            get { return this.scheduleTables; }
        }

        /// <summary>Adds a new LIN frame triggering of a frame.</summary>
        /// <param name="frame">The frame.</param>
        /// <returns>The triggering.</returns>
        public FrameTriggeringValue AddNewFrameTriggering(FrameValue frame)
        {
            return this.frameTriggerings.Add(new LinFrameTriggeringValue { Frame = frame });
        }

        /// <summary>Adds a new IPdu triggering of an IPdu.</summary>
        /// <param name="iPdu">The IPdu.</param>
        /// <returns>The triggering.</returns>
        public IPduTriggeringValue AddNewIPduTriggering(SignalIPduValue iPdu)
        {
            return this.iPduTriggerings.Add(new IPduTriggeringValue { IPdu = iPdu });
        }

        /// <summary>Adds a new ISignal triggering of an ISignal.</summary>
        /// <param name="iSignal">The ISignal.</param>
        /// <returns>The triggering.</returns>
        public ISignalTriggeringValue AddNewISignalTriggering(ISignalValue iSignal)
        {
            return this.iSignalTriggerings.Add(new ISignalTriggeringValue { ISignal = iSignal });
        }

        /// <summary>Adds a new schedule table.</summary>
        /// <returns>The table.</returns>
        public LinScheduleTableValue AddNewScheduleTable()
        {
            return this.scheduleTables.Add(new LinScheduleTableValue());
        }
    }

    #endregion Cluster and channel

    #region Frames, IPdus and signals

    /// <summary>
    /// A frame with its PDU mappings.
    /// </summary>
    public class FrameValue : NamedElementBase
    {
        private readonly EntityList<PduToFrameMappingValue> pduToFrameMappings;

        /// <summary>
        /// Initializes a new frame.
        /// </summary>
        public FrameValue()
        {
            this.pduToFrameMappings = new EntityList<PduToFrameMappingValue>(this);
        }

        /// <summary>Gets the frame length in bytes.</summary>
        public int FrameLength { get; private set; }

        /// <summary>Gets the PDU mappings.</summary>
        public IEntityList<PduToFrameMappingValue> PduToFrameMappings
        {
            get { return this.pduToFrameMappings; }
        }

        /// <summary>Sets the frame length; fails outside 1..8 bytes.</summary>
        /// <param name="bytes">The length in bytes.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetFrameLength(int bytes)
        {
            if (bytes < 1 || bytes > 8)
            {
                return ElementCheckResult.Failure("The frame length " + bytes + " is not within 1..8 bytes.");
            }

            this.FrameLength = bytes;
            return ElementCheckResult.Success;
        }

        /// <summary>Adds a new mapping of a PDU into the frame.</summary>
        /// <param name="pdu">The PDU.</param>
        /// <returns>The mapping.</returns>
        public PduToFrameMappingValue AddNewPduToFrameMapping(SignalIPduValue pdu)
        {
            return this.pduToFrameMappings.Add(new PduToFrameMappingValue { Pdu = pdu });
        }
    }

    /// <summary>
    /// A LIN unconditional frame.
    /// </summary>
    public class LinFrameValue : FrameValue
    {
    }

    /// <summary>
    /// A LIN event-triggered frame.
    /// </summary>
    public class LinEventTriggeredFrameValue : FrameValue
    {
        private readonly EntityList<FrameValue> frames = new EntityList<FrameValue>(null);

        /// <summary>Gets the frames the event-triggered frame carries.</summary>
        public IReferenceList<FrameValue> Frames
        {
            get { return this.frames; }
        }

        /// <summary>Gets the schedule table that resolves collisions.</summary>
        public LinScheduleTableValue CollisionResolvingSchedule { get; private set; }

        /// <summary>Adds a carried frame.</summary>
        /// <param name="frame">The frame.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddFrame(FrameValue frame)
        {
            this.frames.Add(frame);
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the collision resolving schedule table.</summary>
        /// <param name="table">The table.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetCollisionResolvingSchedule(LinScheduleTableValue table)
        {
            this.CollisionResolvingSchedule = table;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A LIN sporadic frame.
    /// </summary>
    public class LinSporadicFrameValue : FrameValue
    {
        private readonly EntityList<FrameValue> frames = new EntityList<FrameValue>(null);

        /// <summary>Gets the frames the sporadic frame carries.</summary>
        public IReferenceList<FrameValue> Frames
        {
            get { return this.frames; }
        }

        /// <summary>Adds a carried frame.</summary>
        /// <param name="frame">The frame.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddFrame(FrameValue frame)
        {
            this.frames.Add(frame);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// The mapping of a PDU into a frame.
    /// </summary>
    public class PduToFrameMappingValue : NamedElementBase
    {
        /// <summary>Gets the mapped PDU.</summary>
        public BaseElement Pdu { get; internal set; }
    }

    /// <summary>
    /// A signal IPdu with its signal mappings.
    /// </summary>
    public class SignalIPduValue : NamedElementBase
    {
        private readonly EntityList<ISignalToIPduMappingValue> signalToPduMappings;

        /// <summary>
        /// Initializes a new IPdu.
        /// </summary>
        public SignalIPduValue()
        {
            this.signalToPduMappings = new EntityList<ISignalToIPduMappingValue>(this);
        }

        /// <summary>Gets the length in bits.</summary>
        public int Length { get; private set; }

        /// <summary>Gets the signal mappings.</summary>
        public IEntityList<ISignalToIPduMappingValue> SignalToPduMappings
        {
            get { return this.signalToPduMappings; }
        }

        /// <summary>Checks that no ISignal of <paramref name="signal"/> is mapped yet.</summary>
        /// <param name="signal">The system signal.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult CheckAddNewSignalToPduMapping(SystemSignalValue signal)
        {
            if (this.signalToPduMappings.Any(mapping => mapping.Signal.SystemSignal == signal))
            {
                return ElementCheckResult.Failure("The signal '" + signal.Name + "' is already mapped into '" + this.Name + "'.");
            }

            return ElementCheckResult.Success;
        }

        /// <summary>Adds a new mapping of an ISignal.</summary>
        /// <param name="iSignal">The ISignal.</param>
        /// <returns>The mapping.</returns>
        public ISignalToIPduMappingValue AddNewSignalToPduMapping(ISignalValue iSignal)
        {
            return this.signalToPduMappings.Add(new ISignalToIPduMappingValue { Signal = iSignal });
        }

        /// <summary>Sets the length; fails outside 0..64 bits.</summary>
        /// <param name="bits">The length in bits.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetLength(int bits)
        {
            if (bits < 0 || bits > 64)
            {
                return ElementCheckResult.Failure("The IPdu length " + bits + " is not within 0..64 bits.");
            }

            this.Length = bits;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// An ISignal: the instance of a system signal in IPdus.
    /// </summary>
    public class ISignalValue : NamedElementBase
    {
        /// <summary>Gets the system signal.</summary>
        public BaseElement SystemSignal { get; internal set; }
    }

    /// <summary>
    /// The mapping of an ISignal into an IPdu at a bit position.
    /// </summary>
    public class ISignalToIPduMappingValue : NamedElementBase
    {
        /// <summary>Gets the start bit position (null when unset).</summary>
        public int? StartPosition { get; private set; }

        /// <summary>Gets the mapped ISignal.</summary>
        public ISignalValue Signal { get; internal set; }

        /// <summary>Sets the start position; fails when the signal does not fit into 64 bits. Null clears it.</summary>
        /// <param name="bitPosition">The bit position, or null.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetStartPosition(int? bitPosition)
        {
            SystemSignalValue systemSignal = this.Signal.SystemSignal as SystemSignalValue;
            int length = systemSignal == null ? 0 : systemSignal.Length;
            if (bitPosition < 0 || bitPosition + length > 64)
            {
                return ElementCheckResult.Failure("The signal does not fit at bit " + bitPosition + ".");
            }

            this.StartPosition = bitPosition;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A system signal with its length, data type and init value.
    /// </summary>
    public class SystemSignalValue : NamedElementBase
    {
        /// <summary>Gets the length in bits.</summary>
        public int Length { get; private set; }

        /// <summary>Gets the data type.</summary>
        public DataTypeValue DataType { get; private set; }

        /// <summary>Gets the init value.</summary>
        public ConstantValue InitValue { get; private set; }

        /// <summary>Sets the length.</summary>
        /// <param name="bits">The length in bits.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetLength(int bits)
        {
            this.Length = bits;
            return ElementCheckResult.Success;
        }

        /// <summary>Creates a new data type for the signal, replacing the current one.</summary>
        /// <returns>The data type.</returns>
        public DataTypeValue SetNewDataType()
        {
            if (this.DataType != null)
            {
                this.DataType.Owner = null;
            }

            this.DataType = new DataTypeValue("DataType", BaseTypeEnum.UInt8, this);
            return this.DataType;
        }

        /// <summary>Sets the init value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetInitValue(ConstantValue value)
        {
            this.InitValue = value;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A group of system signals.
    /// </summary>
    public class SystemSignalGroupValue : NamedElementBase
    {
        private readonly EntityList<SystemSignalValue> systemSignals = new EntityList<SystemSignalValue>(null);

        /// <summary>Gets the grouped signals.</summary>
        public IReferenceList<SystemSignalValue> SystemSignals
        {
            get { return this.systemSignals; }
        }

        /// <summary>Adds a signal to the group.</summary>
        /// <param name="signal">The signal.</param>
        public void AddSystemSignal(SystemSignalValue signal)
        {
            this.systemSignals.Add(signal);
        }
    }

    #endregion Frames, IPdus and signals

    #region Triggerings

    /// <summary>
    /// The triggering of a frame on a channel.
    /// </summary>
    public class FrameTriggeringValue : NamedElementBase
    {
        /// <summary>Gets the triggered frame.</summary>
        public FrameValue Frame { get; internal set; }
    }

    /// <summary>
    /// The triggering of a frame on a LIN channel, with its identifier.
    /// </summary>
    public class LinFrameTriggeringValue : FrameTriggeringValue
    {
        /// <summary>Gets the LIN frame identifier.</summary>
        public int? Identifier { get; private set; }

        /// <summary>Sets the identifier; fails outside 0..63.</summary>
        /// <param name="id">The identifier.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetIdentifier(int id)
        {
            if (id < 0 || id > 63)
            {
                return ElementCheckResult.Failure("The LIN identifier " + id + " is not within 0..63.");
            }

            this.Identifier = id;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// The triggering of an IPdu on a channel.
    /// </summary>
    public class IPduTriggeringValue : NamedElementBase
    {
        /// <summary>Gets the triggered IPdu.</summary>
        public SignalIPduValue IPdu { get; internal set; }
    }

    /// <summary>
    /// The triggering of an ISignal on a channel.
    /// </summary>
    public class ISignalTriggeringValue : NamedElementBase
    {
        /// <summary>Gets the triggered ISignal.</summary>
        public ISignalValue ISignal { get; internal set; }
    }

    #endregion Triggerings

    #region Controllers, connectors and ports

    /// <summary>
    /// A LIN communication controller.
    /// </summary>
    public class LinCommunicationControllerValue : NamedElementBase
    {
    }

    /// <summary>
    /// A LIN master controller.
    /// </summary>
    public class LinMasterValue : LinCommunicationControllerValue
    {
        /// <summary>Gets the time base in seconds.</summary>
        public double? TimeBase { get; private set; }

        /// <summary>Gets the time base jitter in seconds.</summary>
        public double? TimeBaseJitter { get; private set; }

        /// <summary>Sets the time base.</summary>
        /// <param name="seconds">The time base in seconds.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetTimeBase(double? seconds)
        {
            this.TimeBase = seconds;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the time base jitter.</summary>
        /// <param name="seconds">The jitter in seconds.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetTimeBaseJitter(double? seconds)
        {
            this.TimeBaseJitter = seconds;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A LIN slave controller with its node attributes.
    /// </summary>
    public class LinSlaveValue : LinCommunicationControllerValue
    {
        /// <summary>Gets the configured NAD.</summary>
        public int ConfiguredNad { get; private set; }

        /// <summary>Gets the LIN protocol version of the node.</summary>
        public string ProtocolVersion { get; private set; }

        /// <summary>Gets the supplier id.</summary>
        public int? SupplierId { get; private set; }

        /// <summary>Gets the function id.</summary>
        public int? FunctionId { get; private set; }

        /// <summary>Gets the variant id.</summary>
        public int? VariantId { get; private set; }

        /// <summary>Gets the error response.</summary>
        public LinErrorResponse LinErrorResponse { get; private set; }

        /// <summary>Sets the protocol version.</summary>
        /// <param name="version">The version.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetProtocolVersion(string version)
        {
            this.ProtocolVersion = version;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the configured NAD.</summary>
        /// <param name="nad">The NAD.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetConfiguredNad(int nad)
        {
            this.ConfiguredNad = nad;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the supplier id.</summary>
        /// <param name="id">The id.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetSupplierId(int id)
        {
            this.SupplierId = id;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the function id.</summary>
        /// <param name="id">The id.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetFunctionId(int id)
        {
            this.FunctionId = id;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the variant id.</summary>
        /// <param name="variant">The variant.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetVariantId(int variant)
        {
            this.VariantId = variant;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the error response.</summary>
        /// <param name="response">The response.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetLinErrorResponse(LinErrorResponse response)
        {
            this.LinErrorResponse = response;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// The response_error of a LIN slave: the frame that carries its error signal.
    /// </summary>
    public class LinErrorResponse
    {
        /// <summary>
        /// Initializes the error response of <paramref name="owner"/>.
        /// </summary>
        /// <param name="owner">The slave.</param>
        public LinErrorResponse(LinSlaveValue owner)
        {
        }

        /// <summary>Gets the frame triggering that carries the error signal.</summary>
        public LinFrameTriggeringValue FrameTriggering { get; private set; }

        /// <summary>Sets the frame triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetFrameTriggering(LinFrameTriggeringValue triggering)
        {
            this.FrameTriggering = triggering;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A communication connector of an ECU with its frame, IPdu and signal ports.
    /// </summary>
    public class CommunicationConnectorValue : NamedElementBase
    {
        private readonly EntityList<FramePortValue> incomingFramePorts;

        private readonly EntityList<FramePortValue> outgoingFramePorts;

        private readonly EntityList<IPduPortValue> incomingIPduPorts;

        private readonly EntityList<IPduPortValue> outgoingIPduPorts;

        private readonly EntityList<SignalPortValue> incomingSignalPorts;

        private readonly EntityList<SignalPortValue> outgoingSignalPorts;

        /// <summary>
        /// Initializes a new connector.
        /// </summary>
        public CommunicationConnectorValue()
        {
            this.incomingFramePorts = new EntityList<FramePortValue>(this);
            this.outgoingFramePorts = new EntityList<FramePortValue>(this);
            this.incomingIPduPorts = new EntityList<IPduPortValue>(this);
            this.outgoingIPduPorts = new EntityList<IPduPortValue>(this);
            this.incomingSignalPorts = new EntityList<SignalPortValue>(this);
            this.outgoingSignalPorts = new EntityList<SignalPortValue>(this);
        }

        /// <summary>Gets the incoming frame ports.</summary>
        public IEntityList<FramePortValue> IncomingFramePorts
        {
            get { return this.incomingFramePorts; }
        }

        /// <summary>Gets the outgoing frame ports.</summary>
        public IEntityList<FramePortValue> OutgoingFramePorts
        {
            get { return this.outgoingFramePorts; }
        }

        /// <summary>Gets the incoming IPdu ports.</summary>
        public IEntityList<IPduPortValue> IncomingIPduPorts
        {
            get { return this.incomingIPduPorts; }
        }

        /// <summary>Gets the outgoing IPdu ports.</summary>
        public IEntityList<IPduPortValue> OutgoingIPduPorts
        {
            get { return this.outgoingIPduPorts; }
        }

        /// <summary>Gets the incoming signal ports.</summary>
        public IEntityList<SignalPortValue> IncomingSignalPorts
        {
            get { return this.incomingSignalPorts; }
        }

        /// <summary>Gets the outgoing signal ports.</summary>
        public IEntityList<SignalPortValue> OutgoingSignalPorts
        {
            get { return this.outgoingSignalPorts; }
        }

        /// <summary>Adds a new incoming frame port.</summary>
        /// <returns>The port.</returns>
        public FramePortValue AddNewIncomingFramePort()
        {
            return this.incomingFramePorts.Add(new FramePortValue());
        }

        /// <summary>Adds a new outgoing frame port.</summary>
        /// <returns>The port.</returns>
        public FramePortValue AddNewOutgoingFramePort()
        {
            return this.outgoingFramePorts.Add(new FramePortValue());
        }

        /// <summary>Adds a new incoming IPdu port.</summary>
        /// <returns>The port.</returns>
        public IPduPortValue AddNewIncomingIPduPort()
        {
            return this.incomingIPduPorts.Add(new IPduPortValue());
        }

        /// <summary>Adds a new outgoing IPdu port.</summary>
        /// <returns>The port.</returns>
        public IPduPortValue AddNewOutgoingIPduPort()
        {
            return this.outgoingIPduPorts.Add(new IPduPortValue());
        }

        /// <summary>Adds a new incoming signal port.</summary>
        /// <returns>The port.</returns>
        public SignalPortValue AddNewIncomingSignalPort()
        {
            return this.incomingSignalPorts.Add(new SignalPortValue());
        }

        /// <summary>Adds a new outgoing signal port.</summary>
        /// <returns>The port.</returns>
        public SignalPortValue AddNewOutgoingSignalPort()
        {
            return this.outgoingSignalPorts.Add(new SignalPortValue());
        }
    }

    /// <summary>
    /// A LIN connector: joins an ECU's controller to a LIN channel.
    /// </summary>
    public class LinCommunicationConnectorValue : CommunicationConnectorValue
    {
        private readonly EntityList<LinConfigurableFrame> linConfigurableFrames;

        /// <summary>
        /// Initializes a new LIN connector.
        /// </summary>
        public LinCommunicationConnectorValue()
        {
            this.linConfigurableFrames = new EntityList<LinConfigurableFrame>(this);
        }

        /// <summary>Gets the initial NAD.</summary>
        public int? InitialNad { get; private set; }

        /// <summary>Gets the controller.</summary>
        public LinCommunicationControllerValue CommunicationController { get; private set; }

        /// <summary>Gets the channel.</summary>
        public LinPhysicalChannelValue Channel { get; private set; }

        /// <summary>Gets the configurable frames.</summary>
        public IEntityList<LinConfigurableFrame> LinConfigurableFrames
        {
            get { return this.linConfigurableFrames; }
        }

        /// <summary>Sets the initial NAD.</summary>
        /// <param name="nad">The NAD.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetInitialNad(int nad)
        {
            this.InitialNad = nad;
            return ElementCheckResult.Success;
        }

        /// <summary>Adds a new configurable frame.</summary>
        /// <returns>The configurable frame.</returns>
        public LinConfigurableFrame AddNewLinConfigurableFrame()
        {
            return this.linConfigurableFrames.Add(new LinConfigurableFrame());
        }

        /// <summary>Sets the controller.</summary>
        /// <param name="controller">The controller.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetCommunicationController(LinCommunicationControllerValue controller)
        {
            this.CommunicationController = controller;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the channel.</summary>
        /// <param name="channel">The channel.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetChannel(LinPhysicalChannelValue channel)
        {
            this.Channel = channel;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A frame of a LIN node that can be configured, with its message id.
    /// </summary>
    public class LinConfigurableFrame : NamedElementBase
    {
        /// <summary>Gets or sets the frame.</summary>
        public LinFrameValue Frame { get; set; }

        /// <summary>Gets the message id.</summary>
        public int MessageId { get; private set; }

        /// <summary>Sets the message id.</summary>
        /// <param name="id">The id.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetMessageId(int id)
        {
            this.MessageId = id;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A port for frame triggerings.
    /// </summary>
    public class FramePortValue : NamedElementBase
    {
        private readonly EntityList<FrameTriggeringValue> frameTriggerings = new EntityList<FrameTriggeringValue>(null);

        /// <summary>Gets the frame triggerings.</summary>
        public IReferenceList<FrameTriggeringValue> FrameTriggerings
        {
            get { return this.frameTriggerings; }
        }

        /// <summary>Adds a frame triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        public void AddFrameTriggering(FrameTriggeringValue triggering)
        {
            this.frameTriggerings.Add(triggering);
        }

        /// <summary>Adds a frame triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddFrameTriggering(FrameTriggeringValue triggering)
        {
            this.AddFrameTriggering(triggering);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A port for IPdu triggerings.
    /// </summary>
    public class IPduPortValue : NamedElementBase
    {
        private readonly EntityList<IPduTriggeringValue> iPduTriggerings = new EntityList<IPduTriggeringValue>(null);

        /// <summary>Gets the IPdu triggerings.</summary>
        public IReferenceList<IPduTriggeringValue> IPduTriggerings
        {
            get { return this.iPduTriggerings; }
        }

        /// <summary>Adds an IPdu triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        public void AddIPduTriggering(IPduTriggeringValue triggering)
        {
            this.iPduTriggerings.Add(triggering);
        }

        /// <summary>Adds an IPdu triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddIPduTriggering(IPduTriggeringValue triggering)
        {
            this.AddIPduTriggering(triggering);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A port for ISignal triggerings.
    /// </summary>
    public class SignalPortValue : NamedElementBase
    {
        private readonly EntityList<ISignalTriggeringValue> iSignalTriggerings = new EntityList<ISignalTriggeringValue>(null);

        /// <summary>Gets the ISignal triggerings.</summary>
        public IReferenceList<ISignalTriggeringValue> ISignalTriggerings
        {
            get { return this.iSignalTriggerings; }
        }

        /// <summary>Adds an ISignal triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        public void AddISignalTriggering(ISignalTriggeringValue triggering)
        {
            this.iSignalTriggerings.Add(triggering);
        }

        /// <summary>Adds an ISignal triggering.</summary>
        /// <param name="triggering">The triggering.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddISignalTriggering(ISignalTriggeringValue triggering)
        {
            this.AddISignalTriggering(triggering);
            return ElementCheckResult.Success;
        }
    }

    #endregion Controllers, connectors and ports
}
