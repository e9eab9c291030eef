/*
 * Turns configuration model objects into Rec09 logger records: filters, J1939 transport-protocol
 * and address-claim records, conditions, trouble codes, and signals with their attribute records.
 * CreateCondition branches on the kind of condition, and a filter condition sends each of its
 * filters through the CreateFilter overloads, which pick a record type from the filter's class and
 * then set the assignment type and number. A status filter returns null and leaves its records in
 * the shared tmpFilter list, so the two-argument overloads empty that list themselves. Condition
 * numbers are handed out on first request from conditionNos, so the order of calls decides the
 * numbering. Finished records collect in shared members such as filter, transportRecords,
 * uniCanCA, dtcRecords, attributes and channels.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;

using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Asam;
using DE.Velmerix.UniConf.Base.Model.Protocols.J1939;
using DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage;

#endregion

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
	public partial class Rec09Creator: IMeasureCreator,  IConfigCreator, IDisposable
	{
        /// <summary>
        /// Pre-increments the shared timeStamp counter, so each stamped record gets a strictly
        /// larger time; with the counter at 4 the record gets 5 and the counter stays at 5.
        /// </summary>
        private void SetTimestamp( IRec09Record record )
        {
            IUcfsTimeStamp ts = provider.CreateTimeStamp();
			ts.Time = (++timeStamp);
            record.TimeStamp = ts;
        }


        /// <summary>
        /// A null record is skipped silently, so callers may pass the result of a create method
        /// that found nothing to build.
        /// </summary>
        private void WriteRecord(IRec09Record record)
        {
            if (record == null)
                return;
            record.WriteTo(stream);
        }

		/// <summary>
		/// Handles only active outputs on DigitalIO hardware while digitalNo is below 32; below API
		/// level 7 the trigger number is the interface number plus 27, so interface 2 uses trigger
		/// 29.
		/// </summary>
		private void CreateOutput(LoggerOutput output)
		{
			if ( (output.Output.HWInterface is DigitalIO) && (digitalNo < 32) && output.Active )
			{
				if( apiLevel < 7 )
				{
				   CreateTrigger(output.Input, (int)output.Output.InterfaceNumber + 27);
				}
				else
				{
					// -1 means no trigger could be found; in that case no digital output record is
					// kept.
					int triggerNo = -1;
					if ( output.Input != null )
					{
						// Reuses the trigger already built for the same input, so two outputs
						// driven by one input share one trigger number.
						if ( this.trigger.ContainsKey( output.Input ) )
							triggerNo = trigger[ output.Input ].Number;
						else
						{
							IRec09TriggerRecord createTrigger = CreateTrigger( output.Input, -1 );
							if ( createTrigger != null )
								triggerNo = createTrigger.Number;
						}
					}
					else
					{
						// An output with no input still gets an interface record, bound to
						// ProtocolNoTriggerSetting.
						triggerNo = ProtocolNoTriggerSetting;
					}

					if ( triggerNo != -1 )
					{
						IRec09DigOutIfRecord digoutif = CreateInterface( output ) as IRec09DigOutIfRecord;
						if ( digoutif != null )
						{
							digoutif.TriggerNumber = triggerNo;
							KeepRecord( digoutif );
						}
					}
				}
			}
		}

		/// <summary>
		/// Assignment type 6 binds the filter to a condition; the group overload uses 8.
		/// </summary>
		private IRec09FilterRecord CreateFilter(IFilter filter, Condition condition)
		{
			IRec09FilterRecord rec = CreateFilter( filter );
		    if (rec != null)
		    {
                rec.AssignementNumber = GetConditionNo(condition);
                rec.AssignementType = 6;
		        
		    }
		    else
		    {
		        // A null result can mean a status filter left several records in tmpFilter; they
		        // are tagged and added to filter here, and tmpFilter is cleared so a later call
		        // does not add them again.
		        if( tmpFilter != null )
		        {
                    foreach (IRec09FilterRecord r in tmpFilter)
                    {
                        r.AssignementType = 6;
                        r.AssignementNumber = GetConditionNo(condition);
                        this.filter.Add(r);
                    }
		            tmpFilter = null;
		        }
		    }
		    return rec;
		}

	    /// <summary>
	    /// Assigns the running conditionNo the first time an id is seen; with the counter at 3 a
	    /// new id gets 3 and the counter moves to 4, and later calls for that id keep returning 3.
	    /// </summary>
	    private int GetConditionNo(Condition condition)
	    {
		    if( !conditionNos.ContainsKey(condition.Id) )
		    {
		        conditionNos.Add(condition.Id, conditionNo++);
		    }
		    return conditionNos[condition.Id];
	    }

		/// <summary>
		/// Same as the condition overload, but assignment type 8 binds the records to a group
		/// number.
		/// </summary>
		private IRec09FilterRecord CreateFilter(IFilter filter, IGroup group)
		{
			IRec09FilterRecord rec = CreateFilter( filter );
			if ( rec != null )
			{
				rec.AssignementNumber = GetGroupNo( group );
				rec.AssignementType = 8;
			}
			else
			{
				if ( tmpFilter != null )
				{
					foreach ( IRec09FilterRecord r in tmpFilter )
					{
						r.AssignementType = 8;
						r.AssignementNumber = GetGroupNo( group );
						this.filter.Add( r );
					}
					tmpFilter = null;
				}
			}
			return rec;
		}

		/// <summary>
		/// Filter types not handled by any branch give null and no data source.
		/// </summary>
		private IRec09FilterRecord CreateFilter(IFilter filter)
		{
			IRec09FilterRecord rec = null;

			bool setInterface = false;

			if(filter is MaskValueFilter)
			{
				rec = CreateFilter( ( MaskValueFilter )filter );
			}
            else if(filter is RangeFilter)
			{
				rec = CreateFilter( ( RangeFilter )filter );
			}
			else if(filter is SysMsgFilter)
			{
				rec = CreateFilter( ( SysMsgFilter )filter );
				// A system message filter with no interface, like every status filter, gets data
				// source 0; all other records take the interface number, so those filters need an
				// interface.
				setInterface = ( ( SysMsgFilter )filter ).Interface == null;
			}
			else if(filter is StatusFilter)
			{
				rec = CreateFilter( ( StatusFilter )filter );
				setInterface = true;
			}
			else if(filter is PGFilter )
			{
				rec = CreateFilter( ( PGFilter )filter );
			}
			
			if( rec != null )
			{
				if ( setInterface )
					rec.DataSource = 0;
				else
					rec.DataSource = (int)filter.Interface.InterfaceNumber;
			}

			return rec;
		}

		/// <summary>
		/// An address-claim record for the filter's interface is registered only when a filter
		/// record was actually built.
		/// </summary>
		private IRec09FilterRecord CreateFilter(PGFilter filter)
		{
			IRec09FilterRecord record;
			if (filter is PGSourceFilter)
			{
				record = CreateFilter((PGSourceFilter)filter);
			}
			else if (filter is PGRangeFilter)
			{
				record = CreateFilter((PGRangeFilter)filter);
			}
			else record = null;

			if (record != null)
				AddCARecord(filter);

			return record;
		}

		/// <summary>
		/// An ID range is chosen when the specific fields form a leading run in the order PGN,
		/// destination, source (none, PGN, PGN and destination, or all three); any gap, such as a
		/// source without a PGN, needs a mask/value record.
		/// </summary>
		private IRec09FilterRecord CreateFilter(PGRangeFilter filter)
		{
			IRec09FilterRecord record;
			IRec09J1939MaskValueRecord maskValue = null;
			IRec09J1939IdRangeRecord idRange = null;

			if ( (filter.SpecificSource && (!filter.SpecificDestination || !filter.SpecificPgn)) ||
				 (filter.SpecificDestination && !filter.SpecificPgn) )
			{
				maskValue = CreateMaskValueFilter(filter);
				record = maskValue;
			}
			else
			{
				idRange = CreateIdRangeFilter(filter);
				record = idRange;
			}

			if (filter.TransportProtocol)
			{
				IRec09J1939TPRangeRecord transport = provider.CreateJ1939TPRangeRecord();
				if (maskValue != null)
				{
					transport.SetMaskValue((int) maskValue.Mask.Id, (int) maskValue.Value.Id);
				}
				else if (idRange != null)
				{
					// Takes the PGN from bits 8-25, the source from bits 0-7 and the destination
					// from bits 8-15 of the extended CAN id; for 0x18FEF100 this gives PGN 0xFEF1,
					// source 0x00 and destination 0xF1.
					UInt32 firstPgn = (idRange.FirstCanId.Id & 0x3ffff00) >> 8;
					UInt32 lastPgn = (idRange.LastCanId.Id & 0x3ffff00) >> 8;
					UInt32 firstSa = idRange.FirstCanId.Id & 0xff;
					UInt32 lastSa = idRange.LastCanId.Id & 0xff;
					UInt32 firstDa = (idRange.FirstCanId.Id & 0xff00) >> 8;
					UInt32 lastDa = (idRange.LastCanId.Id & 0xff00) >> 8;

					transport.SetPG((int)firstPgn, (int)lastPgn);
					transport.SetSA((int)firstSa, (int)lastSa);
					if (firstDa == 0 && lastDa == 0)
						transport.SetDA((int)firstPgn & 0xff, (int)lastDa & 0xff);
					else
						transport.SetDA((int)firstDa, (int)lastDa);
				}

				// The transport record is added to the shared list on its own, separate from the
				// returned filter record.
				transport.Source = (int) filter.Interface.InterfaceNumber;
				transportRecords.Add(transport);
			}

			return record;
		}

		/// <summary>
		/// CAN FD counts only when the hardware is a Can interface with FdMode true; any other
		/// hardware gives false.
		/// </summary>
		private void AddCARecord(PGFilter filter)
		{
		    UInt32 interfaceNumber = filter.Interface.InterfaceNumber;
            bool canFd = ((filter.Interface.HWInterface as DE.Velmerix.UniConf.Base.Interfaces.Can)?.FdMode == true);
            
            AddCARecord(interfaceNumber, canFd);
        }


	    /// <summary>
	    /// Keeps one address-claim record per interface number, so the FD flag from the first call
	    /// for an interface is the one kept.
	    /// </summary>
	    private void AddCARecord(UInt32 interfaceNumber, bool canFd)
	    {
	        if (!uniCanCA.ContainsKey(interfaceNumber))
	        {
	            uniCanCA.Add(interfaceNumber, CreateUniCanJ1939CARecord(interfaceNumber, canFd));
	        }
	    }

		/// <summary>
		/// Gibt es auf diesem CAN-Kanal eine DBC, die einen TP enthält
		/// und sendet diese ID TP?
		/// Wenn ja: Schreibe Informationen als Filter in die Datei
		/// </summary>
		private void CreateJ1939ProtInfo(Parameter signal)
		{
			// A null signal, for example one that is not a Parameter, produces nothing.
			if(signal == null)
			{
				return;
			}
			ParameterGroup group = null;
			// The signal must belong to exactly one series and that series must be a
			// ParameterGroup, or an ArgumentException is thrown.
			if (signal.Series != null && signal.Series.Count == 1)
			{
				group = signal.Series[0] as ParameterGroup;
			}
			if (group == null)
			{
				throw new ArgumentException();
			}

            uint msgId = group.MessageId;

			if (signal.MeasureDevice == null)
			{
				throw new ArgumentException();
            }

            int sourceIf = GetSourceInterface(signal.MeasureDevice.Source);
            var canIf = signal.MeasureDevice.Source as IDbcInterface;
            bool canFd = canIf?.IsCanFd ?? false;

            // The address-claim record is registered even when the group fits in one frame and no
            // transport record follows.
            AddCARecord((uint)sourceIf, canFd);

            IRec09J1939TPRangeRecord record = provider.CreateJ1939TPRangeRecord();

            // Groups longer than one frame's payload, 8 bytes on classic CAN or 60 on CAN FD, are
            // sent by transport protocol, so only they get a range record.
            int maxCanPayload = !canFd ? 8 : 60;

            if (group.Length > (ulong)maxCanPayload)
			{
				//UniCAN-23
				int pgn = (((int) msgId & 0x3ffff00) >> 8);
				// A PF byte of 0xF0 or above marks a PDU2 group, which carries no destination in
				// its id, so the global address 0xff is used; PGN 0xFEF1 is PDU2.
				bool isPDU2Msg = ((pgn & 0xF000) == 0xF000);

				
				int sa = (int)msgId & 0xff;
				int da;

			    if (isPDU2Msg)
			        da = 0xff;
			    else
                    da = ((int)msgId & 0xff00) >> 8;


                //PGN

                record.SetPG(pgn, pgn);

                //SA 
                if (sa != UniCan2ProCAAddress)
                    record.SetSA(sa, sa);
                else
                    record.SetSA(0, 0xff);

                //DA
                if (!isPDU2Msg)
                {
                    // When an address equals the logger's own address-claim address, the full
                    // range 0 to 0xff is written instead of that one address; the source address
                    // follows the same rule.
                    if (da != UniCan2ProCAAddress)
                        record.SetDA(da, da);
                    else
                        record.SetDA(0, 0xff);
                }


				// The record is tied to the interface that carries the signal's measure device.
				record.Source = sourceIf;
				transportRecords.Add(record);
			}
		}

       	/// <summary>
       	/// Builds the address-claim record for the logger's own address; the name depends on
       	/// whether dataLogger is a UniCan3Logger.
       	/// </summary>
       	private IRec09J1939CARecord CreateUniCanJ1939CARecord(uint can, bool canFd)
		{
			IRec09J1939CARecord ca = provider.CreateJ1939CARecord();

			ca.Address = UniCan2ProCAAddress;
			ca.Name = dataLogger is UniCan3Logger ? UniCan3Name : UniCan2ProName;

			ca.SaeName = UniCan2ProSaeName;
			ca.Source = (int)can;
			ca.UniCan = true;
		    ca.J1939CanFd = canFd;

			return ca;
		}


        /// <summary>
        /// The first id holds the lower bounds of the specific fields and zeros elsewhere, and the
        /// last id holds the upper bounds or full field masks, so unspecified fields match any
        /// value.
        /// </summary>
        private IRec09J1939IdRangeRecord CreateIdRangeFilter(PGRangeFilter filter)
		{
			IRec09J1939IdRangeRecord idrange = provider.CreateJ1939IdRangeRecord();
			IRec09CanId canId = provider.CreateCanId();
			canId.Id |= ExtendedCode; //set extended bit

			IRec09CanId canIdLast = provider.CreateCanId();
			canIdLast.Id |= ExtendedCode; //set extended bit

			//bit 0-7: Quell-Adresse
			//bit 8-15: PDU
			//bit 16-17: reserved / data page
			//bit 18-25: PDF-Format
			//Bit 26-28: Message priority
			//Bit 29: Extended identifier
			//Bit 30: Reserved (must be 0)
			//Bit 31: Remote tranmission

			if (filter.SpecificPgn)
			{
				//Top part of PDU is in pgn...
				canId.Id |= (uint)filter.Pgn << 8;
				// The PGN goes to bits 8-25, so its low byte shares bits 8-15 with the destination
				// that may be ORed in below.
				canIdLast.Id |= (uint)filter.PgnLast << 8;
			}
			else
			{
				// Without a specific PGN the last id is filled with the whole PGN mask, so every
				// PGN falls inside the range.
				canIdLast.Id |= J1939PgnMask;
			}
			if (filter.SpecificDestination)
			{
				//Lower part of PDU is in address part of CAN Id
				canId.Id |= (uint)filter.Destination << 8;
				canIdLast.Id |= (uint)filter.DestinationLast << 8;
			}
			else
			{
				canIdLast.Id |= J1939DestinationMask;
			}
			if (filter.SpecificSource)
			{
				canId.Id |= (uint) filter.Source;
				canIdLast.Id |= (uint) filter.SourceLast;
			}
			else
			{
				canIdLast.Id |= J1939SourceMask;
			}
			idrange.FirstCanId = canId;
			idrange.LastCanId = canIdLast;
			return idrange;
		}

		/// <summary>
		/// Mask bits are set only for specific fields, and the value carries the wanted bits of
		/// those fields, so fields without a specific value match anything.
		/// </summary>
		private IRec09J1939MaskValueRecord CreateMaskValueFilter(PGRangeFilter filter)
		{
			IRec09J1939MaskValueRecord maskvalue = provider.CreateJ1939MaskValueRecord();
			IRec09CanId value = provider.CreateCanId();
			value.Id |= ExtendedCode; //set extended bit

			IRec09CanId mask = provider.CreateCanId();
			mask.Id |= ExtendedCode; //set extended bit

			//bit 0-7: Quell-Adresse
			//bit 8-15: PDU
			//bit 16-17: reserved / data page
			//bit 18-25: PDF-Format
			//Bit 26-28: Message priority
			//Bit 29: Extended identifier
			//Bit 30: Reserved (must be 0)
			//Bit 31: Remote tranmission

			if (filter.SpecificPgn)
			{
				//Top part of PDU is in pgn...
				mask.Id |= J1939PgnMask;
				// The shifted PGN is clipped to bits 8-25 so it cannot spill into the priority or
				// flag bits.
				value.Id |= (uint)(0x3ffff00 & filter.Pgn << 8);
			}
		    if (filter.SpecificDestination)
		    {
                //Lower part of PDU is in address part of CAN Id
                mask.Id |= J1939DestinationMask;
		        value.Id |= (uint)(0xff00 & filter.Destination << 8);
		    }
		    else if (filter.SpecificPgn && filter.Pgn < 0xf000)
		    {
		        //J1939-21 5.1.2.1: PDU format # 1 contributes to the adresss part
                mask.Id &= ~J1939DestinationMask;
		    }
            // The source address fills bits 0-7; without a specific source these bits stay out of
            // the mask.
            if (filter.SpecificSource)
			{
				mask.Id |= J1939SourceMask;
				value.Id |= (uint) (0xff & filter.Source);
			}
			maskvalue.Mask = mask;
			maskvalue.Value = value;
			return maskvalue;
		}

		/// <summary>
		/// Matches on the source address only; a filter without a specific source leaves mask and
		/// value at zero, which matches every id.
		/// </summary>
		private IRec09FilterRecord CreateFilter(PGSourceFilter filter)
		{
			IRec09J1939MaskValueRecord maskvalue = provider.CreateJ1939MaskValueRecord();
			IRec09CanId value = provider.CreateCanId();
			IRec09CanId mask = provider.CreateCanId();

			if (filter.SpecificSource)
			{
				value.Id = (uint)filter.Source;
				mask.Id = J1939SourceMask;
			}
			else
			{
				maskvalue.Value.Id = 0;
				maskvalue.Mask.Id = 0;
			}

			maskvalue.Value = value;
			maskvalue.Mask = mask;
			// The transport record uses the same mask and value as the filter record.
			if (filter.TransportProtocol)
			{
				IRec09J1939TPRangeRecord transport = provider.CreateJ1939TPRangeRecord();
				transport.SetMaskValue((int)mask.Id, (int)value.Id);
				transport.Source = (int)filter.Interface.InterfaceNumber;
				transportRecords.Add(transport);
			}
			return maskvalue;
		}

		/// <summary>
		/// Builds one single-id range in a new tmpFilter for each selected error type and returns
		/// null, so the caller must take the records from tmpFilter.
		/// </summary>
		private IRec09FilterRecord CreateFilter(StatusFilter filter)
		{
			int channelCount = 0;

			// The zero-based interface index is shifted left by 5, giving each interface its own
			// block of codes; interface 2 adds 0x20 to ErrorFrame.
			UInt32 baseId = ErrorFrame | ((filter.Interface.InterfaceNumber - 1) << 5);

			tmpFilter = new List<IRec09FilterRecord>();
			if (filter.AckError)
			{
				CreateSystemRange(baseId, 6); //CAN Error Acknowledge Error
				channelCount++;
			}
			if (filter.Bit0Error)
			{
				CreateSystemRange(baseId, ErrorBit0); //CAN Error Bit 0 error
				channelCount++;
			}
			if (filter.Bit1Error)
			{
				CreateSystemRange(baseId, 8); //CAN Error Bit 1 error
				channelCount++;
			}
			if (filter.BusOff)
			{
				CreateSystemRange(baseId, ErrorBusOff); //CAN Error Bus Off
				channelCount++;
			}
			if (filter.BusWarning)
			{
				CreateSystemRange(baseId, 0x10); //CAN Error Bus Warning
				channelCount++;
			}
			if (filter.CrcError)
			{
				CreateSystemRange(baseId, ErrorCrc); //CAN Error CRC error
				channelCount++;
			}
			if (filter.FormError)
			{
				CreateSystemRange(baseId, 4); //CAN Error Form error
				channelCount++;
			}
			if (filter.StuffErrror)
			{
				CreateSystemRange(baseId, 2); //CAN Error Stuff error
				channelCount++;
			}
			return null;
		}

		/// <summary>
		/// First and last id are the same, so the range matches exactly one error id.
		/// </summary>
		private void CreateSystemRange(UInt32 baseId, UInt32 errorCode)
		{
			UInt32 newId = baseId | errorCode;
			IRec09IdRangeRecord idRange = provider.CreateIdRangeRecord();
			SetIdRange(idRange, newId, newId);
			tmpFilter.Add(idRange);
		}

		/// <summary>
		/// The mask and value are copied unchanged into two separate CAN id objects.
		/// </summary>
		private IRec09FilterRecord CreateFilter(MaskValueFilter filter)
		{
			IRec09MaskValueRecord record = provider.CreateMaskValueRecord();
			IRec09CanId id = provider.CreateCanId();
			id.Id = filter.Mask;
			record.Mask = id;
			id = provider.CreateCanId();
			id.Id = filter.Value;
			record.Value = id;
			return record;
		}

		/// <summary>
		/// Min and max are copied unchanged as the first and last id of the range.
		/// </summary>
		private IRec09FilterRecord CreateFilter(RangeFilter filter)
		{
			IRec09IdRangeRecord record = provider.CreateIdRangeRecord();
			IRec09CanId id = provider.CreateCanId();
			id.Id = filter.Min;
			record.FirstCanId = id;
			id = provider.CreateCanId();
			id.Id = filter.Max;
			record.LastCanId = id;
			return record;
		}

		/// <summary>
		/// The low 5 bits of the message type go to bits 24-28, with bits 29 and 30 set; the low 24
		/// bits come from min and max, so type 3 with min 0x10 gives 0x63000010.
		/// </summary>
		private IRec09FilterRecord CreateFilter(SysMsgFilter filter)
		{
			IRec09IdRangeRecord record = provider.CreateIdRangeRecord();
			UInt32 baseValue = ((filter.SysMsgType & 0x1f) << 24) | 0x60000000;

			IRec09CanId id = provider.CreateCanId();
			id.Id = (filter.Min & 0xffffff) | baseValue;
			record.FirstCanId = id;
			id = provider.CreateCanId();
			id.Id = (filter.Max & 0xffffff) | baseValue;
			record.LastCanId = id;

			return record;
		}

       	/// <summary>
       	/// Returns the record already held in conditions for this id instead of building a second
       	/// one.
       	/// </summary>
       	private IRec09Record CreateCondition(Condition condition)
		{
			if ( conditions.ContainsKey(condition.Id) )
				return conditions[condition.Id];

			IRec09ConditionRecord rec = provider.CreateConditionRecord();
			IRec09TimeInterval interval;
			// Holds the lag time, FollowUpTime times 1000, and defaults to 1.
			long leadTime = 1;

			if (condition is AbstractSignalCondition)
			{
                AbstractSignalCondition signalCondition = (condition as AbstractSignalCondition);
                rec.SourceType = GetConditionType( signalCondition );
				if (signalCondition.Signal != null)
				{
					ISignal signal = signalCondition.Signal;
					if (signal is EvChannel)
					{
						// Conditions on an EvChannel signal are also collected in
						// fixupEvtChannelCond.
						fixupEvtChannelCond.Add(rec);
					}
                    rec.SourceNumber = GetSignalNo(signal, currentDaq);
				}
				interval = provider.CreateTimeInterval();
                interval.Interval = signalCondition.LeadTime * 1000L;
                rec.LeadTime = interval;
				// Unlike the filter and cycle branches, a follow-up time of 0 gives 0 here, not 1.
				leadTime = signalCondition.FollowUpTime * 1000;
				FillCondition(rec, signalCondition);
			}
            else if (condition is FilterCondition)
            {
                FilterCondition filterCondition = (condition as FilterCondition);
                if (filterCondition is DiagnosisCondition)
				{
					DiagnosisCondition dc = filterCondition as DiagnosisCondition;
					// With all trouble codes selected, the condition is negated and gets only the
					// fixed DTC from AddNullDtc.
					rec.SourceType = 5; //J1939 TC
 					
                    if (dc.AllTroubleCodes)
						//2013-01-08: SWR202-90: Negative -> Alle TCs?
						// Es dürfen auch keine DTCs zugeordnet werden
					{
						rec.Negative = true; 
						AddNullDtc(dc);
					}
					else
					{
						rec.Negative = dc.Negative;
						List<int> currentTcs = new List<int>();
						foreach (DiagnosticTroubleCode t in dc.TroubleCodes)
                        {
                            IRec09DtcRecord dtcrec = CreateDtc(t, dc);
                            if (dtcrec != null)
                            {
                                // Two trouble codes with the same SPN in one condition raise an
                                // InvalidOperation exception.
                                if (currentTcs.Contains(dtcrec.Spn))
                                {
                                    throw ExceptionRaiser.InvalidOperation(
                                        string.Format(CultureInfo.InvariantCulture, ResLoggerConfig.ErrorSpnConflict,
                                            dtcrec.Spn)
                                    );
                                }

                                dtcRecords.Add(dtcrec);
                                currentTcs.Add(dtcrec.Spn);
                                // A single trouble code with an occurrence counter is enough to
                                // switch on occurrence counting for the condition.
                                if (t.OccurrenceCounter > 0)
                                {
                                    rec.OccurrenceCount = true;
                                }
                            }
                        }

						// An empty trouble code list still gets one fixed DTC record.
						if (dc.TroubleCodes.Count == 0)
							AddNullDtc(dc);
					}
				}
				else
				{
					rec.SourceType = 3;//CAN Fehler
				}
				rec.SourceNumber = 0;

				// Status filters add their own records to filter inside CreateFilter and return
				// null, so only other filter records are added here.
				foreach (IFilter fil in filterCondition.Filter)
				{
					IRec09FilterRecord lfilter = CreateFilter(fil, condition);
					if (lfilter != null)
						this.filter.Add(lfilter);
				}
				if (filterCondition.FollowUpTime == 0)
					leadTime = 1L;
				else
					leadTime = filterCondition.FollowUpTime * 1000;

			}
			else if(condition is CycleCondition)
			{
				CycleCondition cc = condition as CycleCondition;
				rec.SourceType = 4; // Synchronisiert mit Kanal
				foreach (Channel channel in cc.Channels)
				{
					IRec09ChannelRecord chRec = CreateChannel(channel, cc);
					if (chRec != null)
					{
						if (!channels.ContainsKey(chRec.Number))
							channels.Add(chRec.Number, chRec);
					}
				}
				if (cc.FollowUpTime == 0)
					leadTime = 1L;
				else
					leadTime = cc.FollowUpTime * 1000;
			}

			// CreateDtc may already have called GetConditionNo, which returns the same number for
			// the same id, so DTC records and condition agree.
			rec.Number = GetConditionNo(condition);
			rec.InitialState = condition.InitialValue;
			interval = provider.CreateTimeInterval();
			// The maximum follow-up time is written as UInt32.MaxValue rather than scaled by 1000.
			if ( condition.FollowUpTime == UInt32.MaxValue )
			{
				interval.Interval = UInt32.MaxValue;
			}
			else
				interval.Interval = leadTime;
			rec.LagTime = interval;
			rec.AutoClear = condition.AutoClear;
			rec.Name = condition.Name;
			// Inverted logic toggles whatever negation FillCondition set, so it flips the value
			// rather than forcing it on.
			if (condition.LogicInverted)
				rec.Negation = !rec.Negation;
			return rec;
		}

		private void AddNullDtc(DiagnosisCondition dc)
		{
			IRec09DtcRecord dtc = CreateNullTroubleCode(dc);
			if (dtc != null)
				dtcRecords.Add(dtc);
		}

        /// <summary>
        /// Writes a DTC record with the fixed SPN 0x7ffffff and the condition's number.
        /// </summary>
        private IRec09DtcRecord CreateNullTroubleCode(DiagnosisCondition dc)
		{
			IRec09DtcRecord dtcRecord = provider.CreateDtcRecord();
			dtcRecord.Condition = GetConditionNo(dc);
			dtcRecord.Spn = 0x7ffffff;
			return dtcRecord;
		}

        private IRec09DtcRecord CreateDtc(DiagnosticTroubleCode dtc, DiagnosisCondition diagnosis)
		{
		    IRec09DtcRecord dtcRecord = provider.CreateDtcRecord();
            dtcRecord.Condition = GetConditionNo(diagnosis);
			dtcRecord.FmiMask = (int)dtc.Fmi;
			dtcRecord.Spn = dtc.Spn;
			dtcRecord.SpnFormat = 0;
			
            // A counter of 0 is written as 0xff; any other counter is written as it is.
            if (dtc.OccurrenceCounter == 0)
			//UniCAN 1.05.06
			//UniCOM 2.11.05
			{
				dtcRecord.OccurrenceCount = 0xff;
			}
			else
			{
				dtcRecord.OccurrenceCount = (int)dtc.OccurrenceCounter;
			}
            return dtcRecord;
		}

        /// <summary>
        /// Signals already built are returned from the signals cache; only a new number also gets
        /// attribute records and a J1939 transport check.
        /// </summary>
        private IRec09SignalRecord CreateSignal(CarrierSignal signal)
		{
			IRec09SignalRecord sigrec;
			int sigNo = GetSignalNo(signal, currentDaq);
			if ( signals.ContainsKey(sigNo) )
			{
				sigrec = signals[sigNo];
			}
			else
			{
				sigrec = CreateNewSignal(signal, sigNo);
				CreateMetaSignal(signal, sigNo);
				CreateJ1939ProtInfo( signal as Parameter );
			}
			
			return sigrec;
		}

		/// <summary>
		/// Source type is 1 for CAN signals, 2 for measurements and 0 otherwise; the message name
		/// comes only from the first series, and the sender name needs a measure device.
		/// </summary>
		private void CreateMetaSignal(CarrierSignal signal, int no)
		{
			provider.CreateStringAttributeRecord();
			attributes.Add( CreateString(MetaSigSrcDescription, IRec09ReferenceType.Signal , no , signal.SourceDescriptor) );
            attributes.Add( CreateString(MetaDescription, IRec09ReferenceType.Signal , no , signal.Comment) );
			int type = 0;
			if (signal is CanSignal)
			{
				type = 1;
			}
			else if (signal is Measurement)
			{
				type = 2;
			}
            attributes.Add(CreateInt(MetaSigSrcType, IRec09ReferenceType.Signal, no, type));

            attributes.Add( CreateString(MetaSigSrcSenderName, IRec09ReferenceType.Signal , no , signal.MeasureDevice.Name) );
            if (signal.Series != null && signal.Series.Count >= 1 )
			{
				attributes.Add( CreateString(MetaSigSrcMessageName, IRec09ReferenceType.Signal , no , signal.Series[0].Name) );
			}
		}

		/// <summary>
		/// The signal number is stored as an unsigned reference together with the attribute name
		/// and value.
		/// </summary>
		private IRec09AttributeRecord CreateInt(string name, IRec09ReferenceType type, int no, int value)
		{
			IRec09IntAttributeRecord attr = provider.CreateIntAttributeRecord();
			attr.ReferenceType = type;
			attr.Name = name;
			attr.Reference = (uint) no;
			attr.Value = value;
			return attr;
		}

		/// <summary>
		/// Works like CreateInt but builds a string attribute record.
		/// </summary>
		private IRec09AttributeRecord CreateString(string name, IRec09ReferenceType type, int no, string value)
		{
			IRec09StringAttributeRecord attr = provider.CreateStringAttributeRecord();
			attr.ReferenceType = type;
			attr.Name = name;
			attr.Reference = (uint) no;
			attr.Value = value;
			return attr;
		}
	}
}
