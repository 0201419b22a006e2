// Stand-in for the host program (torneTec.SystemDesk): the system and its hardware topology, plain enough
// to let the LDF import plug-in run.
namespace torneTec.SystemDesk.Entities.Systems
{
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;
    using torneTec.SystemDesk.Entities.Projects;
    using torneTec.SystemDesk.Entities.Topology;

    /// <summary>
    /// A system with its hardware topology and network communication.
    /// </summary>
    public class SystemValue : NamedElementBase
    {
        /// <summary>
        /// Initializes a new system with an empty topology and communication.
        /// </summary>
        /// <param name="name">The system name.</param>
        /// <param name="folder">The project folder (may be null).</param>
        public SystemValue(string name, Folder folder)
        {
            this.TrySetName(name);
            this.HardwareTopology = new TopologyValue(this);
            this.NetworkCommunication = new CommunicationValue(this);
        }

        /// <summary>
        /// Gets the network communication.
        /// </summary>
        public CommunicationValue NetworkCommunication { get; private set; }

        /// <summary>
        /// Gets the hardware topology.
        /// </summary>
        public TopologyValue HardwareTopology { get; private set; }

        /// <summary>
        /// Sets the network communication.
        /// </summary>
        /// <param name="value">The communication.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetNetworkCommunication(CommunicationValue value)
        {
            this.NetworkCommunication = value;
            return ElementCheckResult.Success;
        }

        /// <summary>
        /// Sets the hardware topology.
        /// </summary>
        /// <param name="value">The topology.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetHardwareTopology(TopologyValue value)
        {
            this.HardwareTopology = value;
            return ElementCheckResult.Success;
        }
    }
}

namespace torneTec.SystemDesk.Entities.Topology
{
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.EntityFoundation.Collections;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;
    using torneTec.SystemDesk.Entities.Systems;

    /// <summary>
    /// The hardware topology: clusters and ECUs.
    /// </summary>
    public class TopologyValue : NamedElementBase
    {
        private readonly EntityList<CommunicationClusterValue> clusters;

        private readonly EntityList<EcuInstanceValue> ecus;

        /// <summary>
        /// Initializes a new topology of <paramref name="owner"/>.
        /// </summary>
        /// <param name="owner">The system.</param>
        public TopologyValue(SystemValue owner)
            : base(owner)
        {
            this.clusters = new EntityList<CommunicationClusterValue>(this);
            this.ecus = new EntityList<EcuInstanceValue>(this);
        }

        /// <summary>
        /// Gets the clusters.
        /// </summary>
        public IEntityList<CommunicationClusterValue> Clusters
        {
            get { return this.clusters; }
        }

        /// <summary>
        /// Gets the ECUs.
        /// </summary>
        public IEntityList<EcuInstanceValue> Ecus
        {
            get { return this.ecus; }
        }

        /// <summary>
        /// Adds a new cluster.
        /// </summary>
        /// <typeparam name="T">The cluster type.</typeparam>
        /// <returns>The cluster.</returns>
        public T AddNewCluster<T>()
            where T : CommunicationClusterValue, new()
        {
            return (T)this.clusters.Add(new T());
        }

        /// <summary>
        /// Adds a new ECU for an import.
        /// </summary>
        /// <returns>The ECU.</returns>
        public EcuInstanceValue AddNewEcuForImport()
        {
            return this.ecus.Add(new EcuInstanceValue());
        }

        /// <summary>
        /// Moves a cluster here, replacing a same-named one.
        /// </summary>
        /// <param name="cluster">The cluster.</param>
        internal void Take(CommunicationClusterValue cluster)
        {
            this.clusters.Replace(cluster);
        }

        /// <summary>
        /// Moves an ECU here, replacing a same-named one.
        /// </summary>
        /// <param name="ecu">The ECU.</param>
        internal void Take(EcuInstanceValue ecu)
        {
            this.ecus.Replace(ecu);
        }
    }

    /// <summary>
    /// An ECU with its communication controllers and connectors.
    /// </summary>
    public class EcuInstanceValue : NamedElementBase
    {
        private readonly EntityList<BaseElement> controllers;

        private readonly EntityList<CommunicationConnectorValue> connectors;

        /// <summary>
        /// Initializes a new ECU.
        /// </summary>
        public EcuInstanceValue()
        {
            this.controllers = new EntityList<BaseElement>(this);
            this.connectors = new EntityList<CommunicationConnectorValue>(this);
        }

        /// <summary>
        /// Gets the diagnostic address.
        /// </summary>
        public int? DiagnosticAddress { get; private set; }

        /// <summary>
        /// Gets the communication controllers.
        /// </summary>
        public IEntityList<BaseElement> CommunicationControllers
        {
            get { return this.controllers; }
        }

        /// <summary>
        /// Gets the connectors.
        /// </summary>
        public IEntityList<CommunicationConnectorValue> Connectors
        {
            get { return this.connectors; }
        }

        /// <summary>
        /// Sets the diagnostic address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>The check result.</returns>
        public ElementCheckResult TrySetDiagnosticAddress(int address)
        {
            this.DiagnosticAddress = address;
            return ElementCheckResult.Success;
        }

        /// <summary>
        /// Adds a new communication controller.
        /// </summary>
        /// <typeparam name="T">The controller type.</typeparam>
        /// <returns>The controller.</returns>
        public T AddNewCommunicationController<T>()
            where T : LinCommunicationControllerValue, new()
        {
            return (T)this.controllers.Add(new T());
        }

        /// <summary>
        /// Adds a new connector.
        /// </summary>
        /// <typeparam name="T">The connector type.</typeparam>
        /// <returns>The connector.</returns>
        public T AddNewConnector<T>()
            where T : CommunicationConnectorValue, new()
        {
            return (T)this.connectors.Add(new T());
        }
    }
}
