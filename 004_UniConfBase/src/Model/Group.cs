using System;
using Newtonsoft.Json;

namespace DE.Velmerix.UniConf.Base.Model
{
        /// <summary>
    /// Interface for measurement group
    /// </summary>
    public interface IGroup: ITriggerable
    {
        /// <summary>
        /// Max Buffer Size 
        /// </summary>
        uint BufferMaxSize { get; set; }
        /// <summary>
        /// Min Buffer Size
        /// </summary>
        uint BufferMinSize { get; set; }
        /// <summary>
        /// Type of buffer (Cyclic / Normal)
        /// </summary>
        BufferType BufferType { get; set; }
        /// <summary>
        /// Unique Id of group
        /// </summary>
        uint Identifier { get; set; }

        /// <summary>
        /// Position of Pretrigger 
        /// </summary>
        uint PretriggerSize { get; set; }
        /// <summary>
        /// Position of Pretrigger 
        /// </summary>
        uint PretriggerTime { get; set; }
        /// <summary>
        /// Max Buffer size relativ (in % of each channel)
        /// </summary>
        bool RelativeMaxSize { get; set; }
        /// <summary>
        /// Min Buffer size relativ (in % of each channel)
        /// </summary>
        bool RelativeMinSize { get; set; }
        /// <summary>
        /// Pretrigger in % of buffer
        /// </summary>
        bool RelativePreTriggerSize { get; set; }
        /// <summary>
        /// Transfer flag
        /// </summary>
        bool Transfer { get; set; }
    }
}
