/*
 * Wraps a signal for sending with a send rate (100 by default) and a multiplexed flag. It keeps
 * the wrapped signal's UsedBy collection in step: the constructor and the Signal setter register
 * this wrapper there, and the setter also unregisters it from the previous signal.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    public class SendSignal
    {
        #region Attributes

        private bool multiplexed;

        private uint rate;

        private ISignal signal;

        #endregion Attributes

        #region Constructors

        public SendSignal()
        {
            // Set default values
            this.rate = 100;
        }

        public SendSignal(ISignal signal)
            : this()
        {
            this.signal = signal;
            signal?.UsedBy.Add(this);
        }

        #endregion Constructors

        public bool Multiplexed
        {
            get => this.multiplexed;
            set => this.multiplexed = value;
        }

        /// <summary>
        /// <inheritdoc cref="Interfaces.INamedObject"/>
        /// </summary>
        public string Name { get; set; }

        public uint Rate
        {
            get => this.rate;
            set => this.rate = value;
        }

        public ISignal Signal
        {
            get => this.signal;
            set
            {
                // Returning early on the same signal avoids removing this wrapper from UsedBy and
                // adding it back.
                if (this.signal == value)
                {
                    return;
                }

                this.signal?.UsedBy.Remove(this);

                this.signal = value;

                this.signal?.UsedBy.Add(this);
            }
        }
    }
}
