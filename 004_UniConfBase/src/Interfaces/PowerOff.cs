/*
 * Plain power-off settings record: flags, naming fields and a trigger. All are auto-properties
 * with no validation, and the strings and the trigger start as null.
 */
using System;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class PowerOff : IPowerOff, ITriggerable
    	{
        #region constructor
        public PowerOff()
		{
		}
        #endregion

		#region poperties

        public uint Flags { get; set; }
        public string Comment { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public ITrigger Trigger { get; set; }

		#endregion
	}
}
