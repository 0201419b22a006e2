// Stand-in for the host program (torneTec.SystemDesk): LIN schedule tables and their entries, plain enough
// to let the LDF import plug-in run.
namespace torneTec.SystemDesk.Entities.Communication
{
    using System.Collections.Generic;
    using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;

    /// <summary>
    /// A LIN schedule table with its entries.
    /// </summary>
    public class LinScheduleTableValue : NamedElementBase
    {
        private readonly EntityList<ScheduleTableEntry> tableEntries;

        /// <summary>
        /// Initializes a new schedule table.
        /// </summary>
        public LinScheduleTableValue()
        {
            this.tableEntries = new EntityList<ScheduleTableEntry>(this);
        }

        /// <summary>Gets the entries in the order they were added.</summary>
        public IEntityList<ScheduleTableEntry> TableEntries
        {
            get { return this.tableEntries; }
        }

        /// <summary>Adds an entry.</summary>
        /// <param name="entry">The entry.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddTableEntry(ScheduleTableEntry entry)
        {
            this.tableEntries.Add(entry);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// An entry of a schedule table: its position and the delay after it.
    /// </summary>
    public abstract class ScheduleTableEntry : BaseElement
    {
        /// <summary>
        /// Initializes an entry owned by <paramref name="table"/>.
        /// </summary>
        /// <param name="table">The table.</param>
        protected ScheduleTableEntry(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets or sets the position in the table.</summary>
        public int PositionInTable { get; set; }

        /// <summary>Gets or sets the delay in seconds.</summary>
        public double Delay { get; set; }
    }

    /// <summary>
    /// An entry that sends a frame.
    /// </summary>
    public class ApplicationEntry : ScheduleTableEntry
    {
        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public ApplicationEntry(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets or sets the sent frame's triggering.</summary>
        public FrameTriggeringValue FrameTriggering { get; set; }
    }

    /// <summary>
    /// An AssignFrameId command.
    /// </summary>
    public class AssignFrameId : ScheduleTableEntry
    {
        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public AssignFrameId(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Gets or sets the assigned frame's triggering.</summary>
        public FrameTriggeringValue AssignedFrameTriggering { get; set; }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// An UnassignFrameId command.
    /// </summary>
    public class UnassignFrameId : ScheduleTableEntry
    {
        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public UnassignFrameId(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Gets or sets the unassigned frame's triggering.</summary>
        public FrameTriggeringValue UnassignedFrameTriggering { get; set; }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// An AssignNAD command.
    /// </summary>
    public class AssignNad : ScheduleTableEntry
    {
        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public AssignNad(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Gets the new NAD.</summary>
        public int NewNad { get; private set; }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }

        /// <summary>Sets the new NAD.</summary>
        /// <param name="nad">The NAD.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetNewNad(int nad)
        {
            this.NewNad = nad;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A FreeFormat command: eight data bytes.
    /// </summary>
    public class FreeFormat : ScheduleTableEntry
    {
        private readonly List<int> byteValues = new List<int>();

        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public FreeFormat(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the data bytes.</summary>
        public IList<int> ByteValues
        {
            get { return this.byteValues; }
        }

        /// <summary>Adds the next data byte.</summary>
        /// <param name="value">The byte.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddByteValue(int value)
        {
            this.byteValues.Add(value);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// An AssignFrameIdRange command.
    /// </summary>
    public class AssignFrameIdRange : ScheduleTableEntry
    {
        private readonly List<int> framePids = new List<int>();

        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public AssignFrameIdRange(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Gets or sets the index of the first frame.</summary>
        public int StartIndex { get; set; }

        /// <summary>Gets the protected identifiers.</summary>
        public IList<int> FramePids
        {
            get { return this.framePids; }
        }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }

        /// <summary>Adds the next protected identifier.</summary>
        /// <param name="pid">The PID.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddFramePid(int pid)
        {
            this.framePids.Add(pid);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A ConditionalChangeNAD command.
    /// </summary>
    public class ConditionalChangeNad : ScheduleTableEntry
    {
        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public ConditionalChangeNad(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Gets or sets the byte position.</summary>
        public int BytePosition { get; set; }

        /// <summary>Gets or sets the identifier.</summary>
        public int Identifier { get; set; }

        /// <summary>Gets or sets the invert value.</summary>
        public int Invert { get; set; }

        /// <summary>Gets or sets the mask.</summary>
        public int Mask { get; set; }

        /// <summary>Gets or sets the new NAD.</summary>
        public int NewNad { get; set; }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A DataDump command: five data bytes for a slave.
    /// </summary>
    public class DataDumpEntry : ScheduleTableEntry
    {
        private readonly List<int> byteValues = new List<int>();

        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public DataDumpEntry(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Gets the data bytes.</summary>
        public IList<int> ByteValues
        {
            get { return this.byteValues; }
        }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }

        /// <summary>Adds the next data byte.</summary>
        /// <param name="value">The byte.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TryAddByteValue(int value)
        {
            this.byteValues.Add(value);
            return ElementCheckResult.Success;
        }
    }

    /// <summary>
    /// A SaveConfiguration command.
    /// </summary>
    public class SaveConfigurationEntry : ScheduleTableEntry
    {
        /// <summary>Initializes an entry of <paramref name="table"/>.</summary>
        /// <param name="table">The table.</param>
        public SaveConfigurationEntry(LinScheduleTableValue table)
            : base(table)
        {
        }

        /// <summary>Gets the addressed slave.</summary>
        public LinSlaveValue AssignedController { get; private set; }

        /// <summary>Sets the addressed slave.</summary>
        /// <param name="controller">The slave.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetAssignedController(LinSlaveValue controller)
        {
            this.AssignedController = controller;
            return ElementCheckResult.Success;
        }
    }
}
