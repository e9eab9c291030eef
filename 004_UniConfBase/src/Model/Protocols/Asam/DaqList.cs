/*
 * Models one DAQ list as an ordered set of Odts and packs Measurement elements into them.
 * AddElement places one element at a time. RearrangeElements empties the Odts and refills them,
 * grouped by address extension and ordered by size and 4-byte alignment. Both paths first try
 * SearchSuitableOdtEntryFor to reuse existing entries that already cover an element, and both
 * write bytes through AddElementToOdt, which keeps UsedBytes, LostBytes and the list's
 * AddressExtension current. The owning DaqProcessor supplies the address-extension mode, the
 * granularity and the maximum entry size; subclasses supply Odt sizes and the PossibleToAddEntry
 * rule.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public abstract class DaqList
	{
		/// <summary>
		/// Element sizes in bytes that InsertElements sorts into separate queues; any other
		/// ElementSize is not placed by it.
		/// </summary>
		internal const int OneByte = 1;
		internal const int TwoByte = 2;
		internal const int FourByte = 4;
		internal const int EightByte = 8;

		/// <summary>
		/// Starts at 1 and stays above 0, because the Prescaler setter rejects zero.
		/// </summary>
		private uint prescaler;
		/// <summary>
		/// Upper bound on the number of Odts, checked by PossibleToAddNewOdt.
		/// </summary>
		private byte size;
		private DaqProcessor daq;

		/// <summary>
		/// When true, InsertElements ignores the 4-byte alignment preference and picks elements by
		/// size and room only.
		/// </summary>
		protected bool _noFwOpts;
		protected bool desired;
		/// <summary>
		/// In packed mode AddElementToOdt returns 0 instead of splitting an element that does not
		/// fit whole into the Odt or into one entry.
		/// </summary>
		protected bool fillPackedMode;
		/// <summary>
		/// Multiplier applied to each placed byte when checking room and when updating UsedBytes
		/// and LostBytes; reset to 1 whenever Desired changes.
		/// </summary>
		protected uint fillPmElCount;

		protected DaqList()
		{
			Desired = false;
			MultipleOdtEntryUsage = false;
			prescaler = 1;
			Odts = new List<Odt>();
			AddressExtension = null;
			_noFwOpts = false;
		}

		protected DaqList(DaqProcessor daq) : this()
		{
			this.daq = daq;
		}

		#region properties

		public Raster ActiveRaster { get; set; }

		public bool AlternatingTransfer { get; set; }

		public virtual bool Desired
		{
			get => desired;
			internal set
			{
			    // Only a real change resets packed mode, so repeated AddElement calls keep the
			    // current fillPackedMode and fillPmElCount.
			    if (value == desired) return;

				desired = value;

				fillPackedMode = false;
				fillPmElCount = 1;
			}
		}

		public bool MultipleOdtEntryUsage { get; internal set; }

		/// <summary>
		/// Recomputed on every read by summing Elements.Count over all Odts.
		/// </summary>
		public int ElementCount
		{
			get
			{
				var varsCount = 0;

				foreach (var odt in Odts)
				{
					varsCount += odt.Elements.Count;
				}

				return varsCount;
			}
		}

		/// <summary>
		/// Builds a new flat list on each read, Odt by Odt, so adding to it does not change the
		/// Odts; RearrangeElements casts the result to List&lt;Measurement&gt;.
		/// </summary>
		public IList<Measurement> Elements
		{
			get
			{
				var varsList = new List<Measurement>();

				foreach (var odt in this.Odts)
				{
					foreach (var entry in odt.Elements)
					{
						varsList.Add(entry);
					}
				}

				return varsList;
			}
		}

		public IList<OdtEntry> Entries
		{
			get
			{
				var entryList = new List<OdtEntry>();

				foreach (var odt in Odts)
				{
					foreach (var entry in odt.Entries)
					{
						entryList.Add(entry);
					}
				}

				return entryList;
			}
		}

		public byte? FirstPid { get; set; }

		public uint LostBytes { get; set; }

		public string Name { get; set; }

		public virtual uint Number { get; set; }

		public IList<Odt> Odts { get; internal set; }

		public int OdtsUsed
		{
			get
			{
				int usedOdtsCount = 0;
				foreach (Odt odt in Odts)
				{
					// An Odt counts when it holds data, or when it is Odt number 0 with size 0.
					if ((odt.Used != 0) || (odt.Number == 0 && odt.Size == 0))
					{
						usedOdtsCount ++;
					}
				}

				return usedOdtsCount;
			}
		}

		public byte MaxOdtEntries { get; set; }

		public uint Prescaler
		{
			get => prescaler;
			set
			{
				// Zero is rejected with ArgumentException and the previous value is kept.
				if (value == 0)
				{
					var method = System.Reflection.MethodBase.GetCurrentMethod();
					throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
				}
				prescaler = value;
			}
		}

		public byte Size
		{
			get => size;
			set => size = value;
		}

		public DaqList Source { get; internal set; }

		public DaqListTransport Transport { get; set; }

		public bool Used
		{
			// True once AddElementToOdt has placed at least one byte; FreeOdts sets UsedBytes back
			// to 0.
			get { return UsedBytes != 0; }
		}

		public virtual uint UsedBytes { get; internal set; }

		public bool UserDefined { get; set; }

		// nullable substitute option OdtEntry.AE - AddressExtendionType.Odt
		public byte? AddressExtension { get; set; }

		public virtual DaqProcessor Daq
		{
			get { return daq; }
			set { daq = value; }
		}

		#endregion properties

		#region methods


		public abstract DaqList Copy();

		/// <summary>
		/// Fügt dem DaqList ein Element/Variable hinzu. Die Methode versucht, hierfür
		/// freie Odts oder ODT-Entries zu finden. Hierbei wird in jeder Variable nach
		/// einem passenden Odt-Entry gesucht:
		/// 1. Variable bereits in einem Odt-Entry vorhanden
		/// 2. Variable auf Regionsgrenze eines Odt-Entries
		/// 3. Variable und Odt-Entry überlappen sich teilweise
		/// 4. kein passendes Odt-Entry gefunden
		/// Falls ein (Teil-)Treffer gefunden wird, wird untersucht, ob der entsprechende
		/// Odt für die Variable genutzt werden kann. Ist dies nicht möglich, schlägt der
		/// Variablen-Upload fehl. Im Fall 4. wird untersucht, ob für die Variable noch ein
		/// freier Odt zur Datennutzung zur Verfügung steht. Steht noch mindestens ein Odt
		/// frei bereit, wird versucht, die Variable passend in diesen einzutragen. Ist das
		/// nicht möglich, schlägt der Variablen-Upload fehl.
		/// </summary>
		/// <param name="element">Element, das zur daqList hinzugefügt werden soll.</param>
		/// <returns>
		/// Gibt true zurück, falls das Element erfolgreich auf den Grenzen (von PID, Odt und Entry) 
		/// zu dieser daqList hinzugefügt werden konnte. Falls das Element nicht zugefügt werden konnte, 
		/// wird false zurückgegeben.
		/// </returns>
		public bool AddElement(Measurement element)
		{
			if (element == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod());
			}

			// Setting Desired resets packed mode only if the list was not desired before.
			Desired = true;

			uint elementSize = element.ElementSize;
			uint elementAddress = element.Address;
			byte elementAddressExtension = (byte) element.AddressExtension;

			// A non-null result means no new bytes are needed: an empty list means the element
			// already sits in an entry, so nothing is added and true is returned; otherwise the
			// element is attached to each entry of the matching run.
			IList<OdtEntry> entryList = SearchSuitableOdtEntryFor(element);

			if (entryList != null)
			{
				foreach (var entry in entryList)
				{
					entry.Variables.Add(element);
					MultipleOdtEntryUsage = true;
				}

				return true;
			}

			// odtNumber is never reset between passes, so each remaining piece of a split element
			// goes into an Odt after the one just used.
			int odtNumber = 0;
			int odtsCount = Odts.Count;

			do
			{
				Odt entry2 = null;

				while (entry2 == null)
				{
					while (odtNumber < odtsCount)
					{
						Odt odt = Odts[odtNumber++];
						if (!PossibleToAddEntry(odt, elementAddress, elementSize, elementAddressExtension)) continue;

						// An Odt with too little room is skipped unless it is the last one, in
						// which case the search falls through to creating a new Odt. Example: a
						// 4-byte element with fillPmElCount 1 and Remaining 2 on a middle Odt
						// moves on to the next Odt.
						if (odt.Remaining < (elementSize * fillPmElCount))
						{
							if (odtNumber < odtsCount)
							{
								continue;
							}

							odt = null;
						}

						entry2 = odt;
						break;
					}

					if (entry2 != null) break;

					// Once Size Odts exist the element cannot be placed and false is returned;
					// pieces placed by earlier passes stay in their Odts.
					if (!PossibleToAddNewOdt()) return false;

					// odtNumber equals Odts.Count here, so the new Odt takes the next number and
					// is the only candidate on the next inner pass.
					Odt newOdt = new Odt((byte)odtNumber, GetOdtSize(odtNumber), CalculateMaxOdtEntries());
					Odts.Add(newOdt);
					odtsCount++;
				}

				// AddElementToOdt may place fewer bytes than asked; the rest is carried into the
				// next pass with the address moved on. Example: 6 bytes with 4 placed leaves 2
				// bytes at address + 4.
				uint transfered = AddElementToOdt(entry2, element, elementAddress, elementSize);

				elementSize -= transfered;
				elementAddress += transfered;
			}
			// repeat while not all bytes could be added yet
			while (elementSize != 0);

			return true;
		}

		/// <summary>
		/// Copies scalar settings only; Odts, Name, Transport, Daq and Source are not touched.
		/// </summary>
		internal static void Copy(DaqList source, DaqList target)
		{
			target.AlternatingTransfer = source.AlternatingTransfer;
			target.FirstPid = source.FirstPid;
			target.MaxOdtEntries = source.MaxOdtEntries;
			target.Size = source.Size;
			target.Number = source.Number;
			target.Prescaler = source.Prescaler;
		}

		public virtual void Clear()
		{
			// FreeOdts runs before the list is emptied so each Odt is cleared and the byte
			// counters and AddressExtension are reset.
			FreeOdts();
			Desired = false;
			Odts.Clear();
		}

		[Obsolete("Bitte die Methode 'CalculateMaxOdtEntries' verwenden.")]
		public virtual byte GetMaxOdtEntries()
		{
			return CalculateMaxOdtEntries();
		}

		public virtual byte CalculateMaxOdtEntries()
		{
			return MaxOdtEntries;
		}

		/// <summary>
		/// Size caps the Odt count, so with Size 0 no Odt can ever be added.
		/// </summary>
		public virtual bool PossibleToAddNewOdt()
		{
			return Odts.Count < Size;
		}
		
		public abstract uint GetOdtSize(int index);

		/// <summary>
		/// Returns null when every element was placed again, or the elements still waiting once
		/// InsertElements fails on a group. The sort by address extension lets each InsertElements
		/// call take one extension group. The Odt objects are kept but emptied.
		/// </summary>
		public virtual List<Measurement> RearrangeElements()
		{
			List<Measurement> elements = (List<Measurement>) Elements;
			InsertionSort(elements, new AddrExtSort());

			FreeOdts();
			do
			{
				// true means the group was placed; the loop goes on while elements remain.
				if (InsertElements(ref elements)) continue;
				
				return elements;
			} while (elements.Count > 0);

			return null;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}_{1}", GetHashCode(), Number);
		}
		
		/// <summary>
		/// Shared by Clear and RearrangeElements so both restart from zero counters and no
		/// list-level address extension.
		/// </summary>
		internal void FreeOdts()
		{
			foreach (Odt odt in Odts)
			{
				odt.Clear();
			}

			MultipleOdtEntryUsage = false;
			UsedBytes = 0;
			LostBytes = 0;
			AddressExtension = null;
		}

		
		/// <summary>
		/// Performs an insertion sort on a list.
		/// </summary>
		/// <typeparam name="T">The type of the list.</typeparam>
		/// <param name="list">The list.</param>
		/// <param name="comparer">The comparer.</param>
		internal static void InsertionSort<T>(IList<T> list, IComparer<T> comparer)
		{
			// Stable, because only strictly greater neighbours are swapped, so equal keys keep
			// their order; the j == 0 check stops the walk at the front.
			for (int i = 1; i < list.Count; i++)
			{
				int j = i;
				while (comparer.Compare(list[j - 1], list[j]) > 0)
				{
					T temp = list[j];
					list[j] = list[j - 1];
					list[j - 1] = temp;
					j--;

					if (j == 0)
					{
						break;
					}
				}
			}
		}

		internal class AddrExtSort : IComparer<Measurement>
		{
			public int Compare(Measurement x, Measurement y)
			{
				// Ascending by AddressExtension; equal values compare as 0, so InsertionSort keeps
				// their earlier order.
				if (x.AddressExtension < y.AddressExtension) return -1;
				if (x.AddressExtension == y.AddressExtension) return 0;
				
				return 1;
			}
		}

		/// <summary>
		/// Takes from the front of daqElements the run that shares the first element's address
		/// extension, or every element when the processor's AddressExtension is 0. It places that
		/// run and appends any elements it could not place to the end of the list. Returns true
		/// when all taken elements were placed, including when the list is empty.
		/// </summary>
		internal bool InsertElements(ref List<Measurement> daqElements)
		{
			if (daqElements.Count == 0)
			{
				return true;
			}

			Queue<Measurement> eightByte = new Queue<Measurement>();
			Queue<Measurement> fourByte = new Queue<Measurement>();
			Queue<Measurement> twoByte = new Queue<Measurement>();
			Queue<Measurement> oneByte = new Queue<Measurement>();

			int elementsIn = 0;
			int odtNumber = 0;
			uint elementAe = daqElements[0].AddressExtension;

			// Bytes left until the next 4-byte boundary, kept within 1..4; 4 means the next byte
			// is aligned.
			int daqGranRemainder = 4; // assume dword address alignment
			
			do
			{
				Measurement eprm = daqElements[0];

				// Stops at the first element with another extension; because the list is sorted,
				// the rest belong to later groups.
				if (Daq.AddressExtension != 0 && eprm.AddressExtension != elementAe)
				{
					break;
				}

				daqElements.RemoveAt(0);

				elementsIn++;

				switch (eprm.ElementSize)
				{
					case OneByte:
						oneByte.Enqueue(eprm);
						break;

					case TwoByte:
						twoByte.Enqueue(eprm);
						break;

					case FourByte:
						fourByte.Enqueue(eprm);
						break;

					case EightByte:
						eightByte.Enqueue(eprm);
						break;

					// Sizes other than 1, 2, 4 or 8 are removed from the list without being
					// queued, so they are neither placed nor returned.
					default:
						elementsIn--;
						break;
				}
			} while (daqElements.Count > 0);

			if (elementsIn == 0)
			{
				return true;
			}

			// DAQ-address-granularity
			// first element is DWORD aligned,
			// so scanning from 4 to 0 needed (or use opt function)
			bool odtFound = false;
			// Finds the first Odt that may take this group, moving daqGranRemainder past the room
			// of each skipped Odt. Example: remainder 4 and a skipped Odt with room 7 give 4 - 7 =
			// -3, wrapped to 1.
			do
			{
				Odt odt = Odts[odtNumber];
				// insert element has correct ae?
				uint roomInByte = odt.UsableSizeAG(daq.AddressGranularity);
				// An Odt without an extension qualifies unless it is Odt 0 with no usable room; an
				// Odt with an extension qualifies when the processor's mode is 0 or the extensions
				// match.
				if
				(
					odt.AddressExtension == null && (odtNumber != 0 || roomInByte != 0) ||
					odt.AddressExtension != null &&
					(Daq.AddressExtension == 0 || odt.AddressExtension.Value == elementAe)
				)
				{
					odtFound = true;
					break;
				}

				odtNumber++;
				daqGranRemainder -= (int) roomInByte;
				while (daqGranRemainder <= 0)
				{
					daqGranRemainder += 4;
				}
			} while (odtNumber < Odts.Count);

			if (!odtFound)
			{
				// Appended in size order 8, 4, 2, 1, after any elements of later groups still in
				// the list.
				daqElements.AddRange(eightByte);
				daqElements.AddRange(fourByte);
				daqElements.AddRange(twoByte);
				daqElements.AddRange(oneByte);

				return false;
			}

			Measurement element = null;
			do
			{
				Odt odt = Odts[odtNumber];
				// Choice order: first a size that fits whole and keeps alignment (8 or 4 need
				// remainder 4, 2 needs at least 2, 1 always fits); then 4, 2 or 1 fitting whole
				// regardless of alignment; then a 2- or 4-byte element that only partly fits and
				// spills over. Example: remainder 4 with queues 4, 2, 1 picks 4 (remainder wraps
				// to 4), then 2 (remainder 2), then 1 (remainder 1).
				uint roomInOdt = odt.UsableRemainingBytesAG(daq.AddressGranularity);

				// prefer elements which keep the address alignment
				if (eightByte.Count > 0 && roomInOdt >= EightByte && (_noFwOpts || daqGranRemainder >= FourByte) &&
					PossibleToAddElement(odt, eightByte.Peek()))
				{
					element = eightByte.Dequeue();
				}
				else if (fourByte.Count > 0 && roomInOdt >= FourByte && (_noFwOpts || daqGranRemainder >= FourByte) &&
					PossibleToAddElement(odt, fourByte.Peek()))
				{
					element = fourByte.Dequeue();
				}
				else if (twoByte.Count > 0 && roomInOdt >= TwoByte && (_noFwOpts || daqGranRemainder >= TwoByte) &&
					PossibleToAddElement(odt, twoByte.Peek()))
				{
					element = twoByte.Dequeue();
				}
				else if (oneByte.Count > 0 && roomInOdt >= OneByte && (_noFwOpts || daqGranRemainder >= OneByte) &&
					PossibleToAddElement(odt, oneByte.Peek()))
				{
					element = oneByte.Dequeue();
				}
				else if (fourByte.Count > 0 && roomInOdt >= FourByte && PossibleToAddElement(odt, fourByte.Peek()))
				{
					element = fourByte.Dequeue();
				}
				else if (twoByte.Count > 0 && roomInOdt >= TwoByte && PossibleToAddElement(odt, twoByte.Peek()))
				{
					element = twoByte.Dequeue();
				}
				else if (oneByte.Count > 0 && roomInOdt >= OneByte && PossibleToAddElement(odt, oneByte.Peek()))
				{
					element = oneByte.Dequeue();
				}
				else if (twoByte.Count > 0 && roomInOdt >= OneByte && PossibleToAddElement(odt, twoByte.Peek()))
				{
					element = twoByte.Dequeue();
				}
				else if (fourByte.Count > 0 && roomInOdt >= OneByte && PossibleToAddElement(odt, fourByte.Peek()))
				{
					element = fourByte.Dequeue();
				}
				else
				{
					// Nothing fits, so the leftover room is counted as padding and the next Odt is
					// taken; with no room at all the loop ends.
					if (roomInOdt < OneByte)
					{
						break;
					}

					daqGranRemainder -= (int) roomInOdt;
					roomInOdt = 0;
				}

				if (element != null)
				{
					// Shared entries take no new bytes, so neither the alignment counter nor the
					// Odt index moves; continue goes straight to the elementsIn check.
					IList<OdtEntry> entryList = SearchSuitableOdtEntryFor(element);
					if (entryList != null)
					{
						foreach (var entry in entryList)
						{
							entry.Variables.Add(element);
							MultipleOdtEntryUsage = true;
						}

						elementsIn--;
						element = null;
						continue;
					}

					uint address = element.Address;
					uint length = element.ElementSize;
					// Spills the element over the following Odts. If they run out, the queued
					// elements go back to daqElements and false is returned; this element, already
					// dequeued, is not put back.
					while (true)
					{
						uint transfered = AddElementToOdt(odt, element, address, length);
						length -= transfered;
						if (length == 0)
						{
							break;
						}

						address += transfered;
						odtNumber++;
						if (odtNumber >= Odts.Count)
						{
							daqElements.AddRange(eightByte);
							daqElements.AddRange(fourByte);
							daqElements.AddRange(twoByte);
							daqElements.AddRange(oneByte);

							return false;
						}

						odt = Odts[odtNumber];
					}

					// Alignment advances by the full element size even when the element was split.
					daqGranRemainder -= element.ElementSize;
					elementsIn--;
					element = null;
					roomInOdt = odt.UsableRemainingBytesAG(daq.AddressGranularity);
				}

				while (daqGranRemainder <= 0)
				{
					daqGranRemainder += 4;
				}

				if (roomInOdt == 0)
				{
					odtNumber++;
				}

				if (odtNumber >= Odts.Count)
				{
					break;
				}
			} while (elementsIn > 0);

			if (elementsIn > 0)
			{
				daqElements.AddRange(eightByte);
				daqElements.AddRange(fourByte);
				daqElements.AddRange(twoByte);
				daqElements.AddRange(oneByte);
			}

			return elementsIn == 0;
		}
		
		/// <summary>
		/// Returns how many element bytes went into target, which may be fewer than length when
		/// room runs out; callers place the rest in another Odt.
		/// </summary>
		internal uint AddElementToOdt(Odt target, Measurement element, uint address, uint length)
		{
			uint roomInOdt;
			
			// add Size to Waste if new Odt
			uint transfered = 0;

			uint elementLength = length;

			// A fresh Odt is first charged in full to LostBytes, then each placed byte times
			// fillPmElCount moves from LostBytes to UsedBytes. LostBytes thus ends as the unused
			// room of Odts that carry data. Example: Odt size 7 and 4 bytes placed with
			// fillPmElCount 1 give LostBytes 3 and UsedBytes 4.
			if (target.Used == 0)
			{
				LostBytes += target.Size;
			}

			// Writes one entry per pass, each capped by the usable room and by
			// Daq.MaxOdtEntrySize; in packed mode hitting either cap returns 0. Example: 8 bytes,
			// room 8, maximum entry 4 give two 4-byte entries and return 8 if the Odt accepts
			// both.
			do
			{
				uint length2 = elementLength;
				roomInOdt = target.UsableRemainingBytesAG(daq.AddressGranularity);

				if ((length2 * fillPmElCount) > roomInOdt)
				{
					if (fillPackedMode)
					{
						return 0;
					}
					length2 = roomInOdt;
				}
				if (length2 > Daq.MaxOdtEntrySize)
				{
					if (fillPackedMode)
					{
						return 0;
					}
					length2 = Daq.MaxOdtEntrySize;
				}

				length2 = target.AddElement(element, address, length2);

				// UsedBytes is still 0 only for the list's first bytes, so in Daq
				// address-extension mode the list takes the extension of its first placed element.
				if ((length2 != 0) && (UsedBytes == 0) && (Daq.AddressExtension == AddressExtensionType.Daq))
				{
					AddressExtension = (byte) element.AddressExtension;
				}

				elementLength -= length2;
				transfered += length2;

				roomInOdt -= length2;
				UsedBytes += (length2 * fillPmElCount);
				LostBytes -= (length2 * fillPmElCount);

				if (elementLength == 0)
				{
					break;
				}

				address += length2;
			} while (roomInOdt > 0);

			return transfered;
		}
		
		/// <summary>
		/// Takes over a value only where source differs from its own Source, so values unchanged
		/// since source was derived leave this list as it is; a source without Source copies them
		/// all. CAN fields are handled only when both lists use DaqListCanSettings.
		/// </summary>
		internal virtual void Transfer(DaqList source)
		{
			if (source.Transport is DaqListCanSettings destSettings)
			{
				if (Transport is DaqListCanSettings targetSettings)
				{
					DaqList sourceSource = source.Source;
					DaqListCanSettings sourceSettings = destSettings.Source as DaqListCanSettings;

					if (sourceSource == null || sourceSource.FirstPid != source.FirstPid)
					{
						FirstPid = source.FirstPid;
					}

					if (sourceSource == null || sourceSource.Name != source.Name)
					{
						Name = source.Name;
					}

					if (sourceSource == null || source.Source.Number != source.Number)
					{
						Number = source.Number;
					}

					if (sourceSettings == null || sourceSettings.CanId != destSettings.CanId)
					{
						targetSettings.CanId = destSettings.CanId;
					}

					if (sourceSettings == null || sourceSettings.DefaultCanId != destSettings.DefaultCanId)
					{
						targetSettings.DefaultCanId = destSettings.DefaultCanId;
					}
				}
			}

			if (source.ActiveRaster != null)
			{
				// Matched by Number among this list's Daq.Rasters; with no match ActiveRaster
				// keeps its value.
				foreach (Raster r in Daq.Rasters)
				{
					if (r.Number != source.ActiveRaster.Number) continue;
					
					ActiveRaster = r;
					break;
				}
			}

			// Prescaler is copied unconditionally.
			Prescaler = source.Prescaler;
		}

		private bool PossibleToAddElement(Odt target, Measurement elm)
		{
			// Passes Size, the byte count derived from SignalType, not ElementSize.
			return PossibleToAddEntry(target, elm.Address, elm.Size, (byte) elm.AddressExtension);
		}

		/// <summary>
		/// Looks for consecutive entries that start at the element's address and extension and add
		/// up exactly to ElementSize. Returns that run, an empty list when the element is already a
		/// variable of some entry, or null when no exact cover exists. Example: an 8-byte element
		/// at 0x100 with entries 0x100/4 and 0x104/4 returns both.
		/// </summary>
		private IList<OdtEntry> SearchSuitableOdtEntryFor(Measurement element)
		{
			uint elementSize = element.ElementSize;
			uint elementAddress = element.Address;
			IList<OdtEntry> entryList = new List<OdtEntry>();
			
			foreach (Odt odt in Odts)
			{
				foreach (OdtEntry entry in odt.Entries)
				{
					if (entry.Variables.Contains(element))
					{
						entryList.Clear();
						return entryList;
					}
					bool boundryFound = entry.Address == elementAddress;
					boundryFound &= entry.AddressExtension == element.AddressExtension;
					if
					(
						entryList.Count != 0 && !boundryFound
					)
					{
						// A run broken by a non-matching entry starts over from the element's own
						// address and size.
						elementSize = element.ElementSize;
						elementAddress = element.Address;
						entryList.Clear();
					}
					else if (boundryFound)
					{
						entryList.Add(entry);
						if (entry.Size == elementSize)
						{
							// variable and element are of same size and position
							return entryList;
						}
						// An entry larger than what remains cannot cover the element exactly, so
						// the run is dropped.
						if (entry.Size > elementSize)
						{
							// variable is smaller than element
							elementSize = element.ElementSize;
							elementAddress = element.Address;
							entryList.Clear();
						}
						else
						{
							// variable is bigger than element
							elementAddress += entry.Size;
							elementSize -= entry.Size;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Subclass rule deciding whether the given address, length and extension may go into odt;
		/// both placement paths check it before writing.
		/// </summary>
		public abstract bool PossibleToAddEntry(Odt odt, uint address, uint length, byte addrExt);

		#endregion methods
	}
}
