/*
 * Represents an Ethernet frame whose Name is derived from its endpoints rather than stored. Any
 * add, remove, replace or clear on either endpoint list raises CollectionChanged, which marks the
 * cached name stale. The Name getter then rebuilds the name lazily on the next read. Changing an
 * endpoint's fields in place does not mark the name stale. Until either list changes for the first
 * time, Name returns null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Autosar
{
	public class EthernetFrame : AbstractSeries, IArFrame
	{
		readonly ObservableCollection<EthEndpoint> origEndpts;
		readonly ObservableCollection<EthEndpoint> targEndpts;
		IList<Pdu> containedPdus;
		string name;
		/// <summary>
		/// Stale flag; it is set by any change to either endpoint list and cleared when the Name
		/// getter rebuilds the name.
		/// </summary>
		bool nameChanged;

		public EthernetFrame()
		{
			origEndpts = new ObservableCollection<EthEndpoint>();
			targEndpts = new ObservableCollection<EthEndpoint>();
			origEndpts.CollectionChanged += CollectionChanged;
			targEndpts.CollectionChanged += CollectionChanged;
		}

		void CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			nameChanged = true;
		}

		public IMeasureDevice OwningDevice { get; set; }

		public IList<EthEndpoint> OrigEndpts
		{
			get { return origEndpts; }
		}

		public IList<EthEndpoint> TargEndpts
		{
			get { return targEndpts; }
		}

		public IList<Pdu> ContainedPdus
		{
			get { return containedPdus ?? (containedPdus = new List<Pdu>()); }
		}

		public override string Name
		{
			get
			{
				if (nameChanged) {
					nameChanged = false;
					// The origin side shows only the first endpoint's IpAddr, while the target
					// side uses the full EthEndpoint.ToString. With no origin endpoints and one
					// target with a null address, port 80 and Tcp, the name becomes "(--)/:80
					// TCP".
					var origDesc = (origEndpts.Count >= 1) ? origEndpts[0].IpAddr : "(--)";
					var targDesc = (targEndpts.Count >= 1) ? targEndpts[0].ToString() : "(--)";
					name = $"{origDesc}/{targDesc}";
				}
				return name;
			}
			// Assigned names are discarded, because the name is always derived from the endpoint
			// lists.
			set { }
		}
	}
}
