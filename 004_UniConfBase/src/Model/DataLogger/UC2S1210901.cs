/*
 * Models a VelmerixLogger variant with one high-speed and one low-speed CAN slot that checks both
 * the interfaces and the groups of a recording configuration. The Configuration setter first runs
 * CheckInterfaces, which accepts only entries whose type is exactly Can and places them through
 * CheckCan. It then runs CheckGroups, which allows at most two channel groups and two message
 * groups. Either failure throws the exception built by ExceptionRaiser.Argument; only a null value
 * or one passing both checks reaches the base setter.
 */
namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    using System.Collections.ObjectModel;
    using System.Reflection;

    using DE.Velmerix.UniConf.Base.Basics.Exceptions;
    using DE.Velmerix.UniConf.Base.Interfaces;

    public class UC2S1210901 : VelmerixLogger
    {
        /// <summary>
        /// Limits for the two checks: two CAN slots, two channel groups and two message groups.
        /// </summary>
        private const uint canMaxNumber = 2;
        private const uint MaxChannelGroups = 2;
        private const uint MaxMessageGroups = 2;

        private Can can1 = null;
        private Can can2 = null;

        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1210901
        public UC2S1210901() : base()
        {
            this.F_ART = "ART1210901";
            this.F_TP = (byte)eTimestamp.TStampFull;
            this.F_LT = (byte)eMessageHeader.Long;
            this.F_CG = 8;
            this.F_NC = 1020;
            this.F_MG = 8;
            this.F_DI = 0;
            this.F_DO = 0;
            this.F_MD = 0;
            this.F_GP = 0;
            this.F_GPHZ = 0;
        }

        public Can Can1 { get { return can1; } }
        public Can Can2 { get { return can2; } }

        public override RecordingConfiguration Configuration
        {
            set
            {
                // A null value skips both checks.
                if (value != null)
                {
                    Collection<LoggerInterface> interfaceSet = value.Interfaces;
                    if (!this.CheckInterfaces(interfaceSet))
                    {
                        throw ExceptionRaiser.Argument(MethodInfo.GetCurrentMethod());
                    }

                    bool check = CheckGroups(value.Groups);
                    if (!check)
                    {
                        throw ExceptionRaiser.Argument(MethodInfo.GetCurrentMethod());
                    }
                }
                base.Configuration = value;
            }
        }

        /// <summary>
        /// Number 1 requires a high-speed CAN in slot 0 and number 2 a low-speed CAN in slot 1.
        /// Number 0 fills the matching slot only while it is empty, and anything else fails.
        /// </summary>
        private static bool CheckCan(Can can, Can[] canSet, uint number)
        {
            bool result = false;
            switch (number)
            {
                case 0:
                    {
                        if (can.CanType == CanTypeEnumeration.HighSpeed)
                        {
                            if (canSet[0] == null)
                            {
                                number = 1;
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else if (can.CanType == CanTypeEnumeration.LowSpeed)
                        {
                            if (canSet[1] == null)
                            {
                                number = 2;
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        break;
                    }
                case 1: // HS
                    {
                        result = (can.CanType == CanTypeEnumeration.HighSpeed);
                        break;
                    }
                case 2: // LS
                    {
                        result = (can.CanType == CanTypeEnumeration.LowSpeed);
                        break;
                    }
                default:
                    {
                        result = false;
                        break;
                    }
            }
            if (result == true)
            {
                canSet[number - 1] = can;
            }
            return result;
        }

        /// <summary>
        /// Counts groups by type and fails on any group that is neither a ChannelGroup nor a
        /// MessageGroup. Example: two channel groups and three message groups give mGroups 3, which
        /// exceeds 2, so the result is false. An empty collection passes.
        /// </summary>
        private static bool CheckGroups(Collection<IGroup> groups)
        {
            int mGroups = 0;
            int cGroups = 0;
            foreach (IGroup grp in groups)
            {
                if (grp is ChannelGroup)
                {
                    ++cGroups;
                }
                else if (grp is MessageGroup)
                {
                    ++mGroups;
                }
                else
                {
                    // Item neither Channel nor Message group
                    return false;
                }
            }
            if (mGroups > MaxMessageGroups)
                return false;
            if (cGroups > MaxChannelGroups)
                return false;
            return true;
        }

        /// <summary>
        /// No activity check is made, so inactive CANs are validated and placed too. The fields are
        /// written only after the whole list passes.
        /// </summary>
        private bool CheckInterfaces(Collection<LoggerInterface> ifaces)
        {
            Can[] canSet = new Can[canMaxNumber];
            ClearAssociations();

            foreach (LoggerInterface interfaceDefinition in ifaces)
            {
                // Requires the exact type Can, so a subclass or any other interface type fails,
                // and a null HWInterface throws from GetType.
                if (typeof(Can) == interfaceDefinition.HWInterface.GetType())
                {
                    if (!CheckCan((Can)interfaceDefinition.HWInterface, canSet, interfaceDefinition.InterfaceNumber))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            can1 = canSet[0];
            can2 = canSet[1];
            return true;
        }
    }
}
