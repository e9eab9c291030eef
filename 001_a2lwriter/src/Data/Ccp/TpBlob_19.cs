/*
 * Reads a TP blob node holding CCP settings for CAN. The first six tokens give CCP version, blob
 * version, CRM and DTM identifiers, station address and byte order; a keyword scan picks up the
 * remaining options; and A2L.CanParam children are parsed into a CanParam object. Each value is
 * converted by the Token.TryParse call for that field's type, and a failure sets HasError without
 * stopping the parse. Only the optional command list is recreated on each Parse. Every other field
 * keeps its value from the constructor or an earlier Parse unless a token overwrites it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.Ccp {

	/// <summary>
	/// Specifies additional mandatory parameters for CCP communication via CAN bus.
	/// </summary>
	public class TPBlob : AbstractElement
	{
		AddressExtension addressExtension;
		ulong	baudRate;
		uint	blobVersion;
		byte	btlCycles;
		ByteOrder byteOrder;
		bool	bytesOnly;
		CanParam	canParam;
		uint	ccpVersion;
		Consistency	consistency;
		ulong	crmId;
		DaqMode	daqMode;
		ulong	dtmId;
		Collection<byte> optionalCommands;
		bool	resumeSupported;
		byte	samplePoint;
		byte	sampleRate;
		byte	sjw;
		uint	stationAddress;
		bool	storeSupported;
		SyncEdge	syncEdge;

		/// <summary>
		/// These defaults apply when the blob omits the values. ByteOrder stays None when there are
		/// fewer than six tokens, and DaqMode starts as Burst rather than Alternating, the enum's
		/// first member.
		/// </summary>
		internal TPBlob() { 
			byteOrder = ByteOrder.None;
			daqMode = DaqMode.Burst;
		}
		
		public AddressExtension AddressExtension { get { return addressExtension; } }
		public ulong BaudRate { get { return baudRate; } }
		public uint BlobVersion { get { return blobVersion; } }
		public byte BtlCycles { get { return btlCycles; } }
		public ByteOrder ByteOrder { get { return byteOrder; } }
		public bool BytesOnly { get { return bytesOnly; } }
		public CanParam CanParam { get { return canParam; } }
		public uint CcpVersion { get { return ccpVersion; } }
		public Consistency Consistency { get { return consistency; } }
		public ulong CrmId { get { return crmId; } }
		public DaqMode DaqMode { get { return daqMode; } }
		public ulong DtmId { get { return dtmId; } }
		/// <summary>
		/// Each read wraps the list in a new ReadOnlyCollection, a live view that callers cannot
		/// add to. Before Parse the list is null, and the wrapper's constructor throws
		/// ArgumentNullException.
		/// </summary>
		public ReadOnlyCollection<byte> OptionalCommands { get { return new ReadOnlyCollection<byte>( optionalCommands ); } }
		public bool ResumeSupported { get { return resumeSupported; } }
		public byte SamplePoint { get { return samplePoint; } }
		public byte SampleRate { get { return sampleRate; } }
		public byte Sjw { get { return sjw; } }
		public uint StationAddress { get { return stationAddress; } }
		public bool StoreSupported { get { return storeSupported; } }
		public SyncEdge SyncEdge { get { return syncEdge; } }

		internal virtual void Parse( A2LNode blob ) {
			// With fewer than six tokens, the positional fields are skipped without setting
			// HasError.
			if ( blob.Token.Count >= 6) {
				// CCPVersion
				if ( !blob.Token[0].TryParse( out ccpVersion ) ) HasError = true;
					
				// BlobVersion
				if ( !blob.Token[1].TryParse( out blobVersion ) ) HasError = true;
					
				// CrmId
				if ( !blob.Token[2].TryParse( out crmId ) ) HasError = true;

				// DtmId
				if ( !blob.Token[3].TryParse( out dtmId ) ) HasError = true;

				// StationAddress
				if ( !blob.Token[4].TryParse( out stationAddress ) ) HasError = true;

				// ByteOrder
				if ( !blob.Token[5].TryParse( out byteOrder ) ) HasError = true;
			}
			
			optionalCommands = new Collection<byte>();
			List<Token>.Enumerator tokens = blob.Token.GetEnumerator();
			// The keyword scan covers all tokens, including the first six. A keyword that ends the
			// list has no value and is ignored, and a repeated keyword overwrites the earlier
			// value.
			while (tokens.MoveNext()) {
				// BaudRate
				if( tokens.Current.Value == A2L.Baudrate ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out baudRate ) ) HasError = true;
					}
				}

				// SamplePoint
				else if( tokens.Current.Value == A2L.SamplePoint ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out samplePoint ) ) HasError = true;
					}
				}

				// SampleRate
				else if( tokens.Current.Value == A2L.SampleRate ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out sampleRate ) ) HasError = true;
					}
				}

				// BtlCycles
				else if( tokens.Current.Value == A2L.BtlCycles ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out btlCycles ) ) HasError = true;
					}
				}

				// Sjw
				else if( tokens.Current.Value == A2L.Sjw ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out sjw ) ) HasError = true;
					}
				}

				// SyncEdge
				else if( tokens.Current.Value == A2L.SyncEdge ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out syncEdge ) ) HasError = true;
					}
				}

				// DaqMode
				else if( tokens.Current.Value == A2L.DaqMode ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out daqMode ) ) HasError = true;
					}
				}

				// BytesOnly
				else if( tokens.Current.Value == A2L.BytesOnly ) {
					// Flag keywords only ever set their field to true, so a flag seen in one Parse
					// stays set for later Parse calls.
					bytesOnly = true;
				}

				// ResumeSupported
				else if( tokens.Current.Value == A2L.ResumeSupported ) {
					resumeSupported = true;
				}

				// StoreSupported
				else if( tokens.Current.Value == A2L.StoreSupported ) {
					storeSupported = true;
				}

				// Consistency
				else if( tokens.Current.Value == A2L.Consistency ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out consistency ) ) HasError = true;
					}
				}

				// AddressExtension
				else if( tokens.Current.Value == A2L.AddressExtension ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out addressExtension ) ) HasError = true;
					}
				}

				// List<OptionalCommands>
				else if ( tokens.Current.Value == A2L.OptionalCommand ) {
					// Each A2L.OptionalCommand keyword adds one byte, so three such keywords yield
					// three entries in order, duplicates included.
					if( tokens.MoveNext() ) {
						byte optCommand;
						if( tokens.Current.TryParse( out optCommand ) ) {
							optionalCommands.Add( optCommand );
						}
						else {
							HasError = true;
						}
					}
				}
			}

			// The loop has no break, so with several CAN parameter children the last accepted one
			// wins. A rejected child leaves the earlier CanParam in place, and with no such child
			// CanParam stays null.
			foreach (A2LNode child in blob.Elements) {
				if( child.Type == A2L.CanParam ) {
					CanParam other = new CanParam();
					other.Parse( child );
					if( !other.HasError || !A2LParser.Instance.DiscardErrorousBlocks )
						canParam = other;
				}
			}
		}
	}
}
