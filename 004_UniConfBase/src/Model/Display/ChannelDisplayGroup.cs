using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Display
{

    /// <summary>
    /// Represents a group of channels displayed together.
    /// </summary>
    public class ChannelDisplayGroup : DisplayGroup
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of <see cref="ChannelDisplayGroup"/>.
        /// </summary>
        public ChannelDisplayGroup()
        {
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets a list of channels.
        /// </summary>
        public List<ISignal> Channels
        {
            // The live list is returned, so adding to it directly bypasses AddChannel and leaves
            // the channel's UsedBy without this group.
            get { return channels; }
        }

        #endregion Properties

        #region Methods (2)

        /// <summary>
        /// Adds a channel to this display group.
        /// </summary>
        /// <param name="ch">The channel</param>
        public void AddChannel(Channel ch)
        {
            // Null and already listed channels are ignored, so a channel appears here once and
            // AddChannel adds this group to its UsedBy at most once.
            if (ch is null || channels.Contains(ch)) return;
            ch.UsedBy.Add(this);
            channels.Add(ch);
        }
        /// <summary>
        /// Removes a channel from this display group.
        /// </summary>
        /// <param name="ch">The channel</param>
        public void RemoveChannel(Channel ch)
        {
            // A channel not in this group returns early, so its UsedBy is left untouched.
            if (ch is null || !channels.Contains(ch)) return;
            channels.Remove(ch);
            ch.UsedBy.Remove(this);
        }

        #endregion Methods

        #region Fields (1)

        private readonly List<ISignal> channels = new List<ISignal>();

        #endregion Fields
    }
}
