namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// A class represent a can message that is send.
    /// </summary>
    public class CanSendMessage : CanMessage
    {
        /// <summary>
        /// Dlc starts at -1, which is outside the CAN code range of 0 to 15, rather than at 0.
        /// </summary>
        public CanSendMessage()
        {
            this.SendSignals = new List<SendSignal>();
            this.Dlc = -1;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the message is to be sent as remote frame.
        /// </summary>
        /// <value><c>true</c> if the message is to be sent as remote frame; otherwise, <c>false</c>.</value>
        public bool RemoteFrame { get; set; }

        /// <summary>
        /// Packs RemoteFrame, IsCanFd and BitrateSwitch into one number. RemoteFrame is tested
        /// first, so a remote frame reads as 1 even when IsCanFd is also set.
        /// </summary>
        public int FrameType
        {
            get
            {
                if (RemoteFrame)
                    return 1;
                if (IsCanFd)
                {
                    // The bit rate switch only counts within CAN FD. With IsCanFd false it is
                    // ignored and the result is 0.
                    if (BitrateSwitch)
                        return 3;
                    else
                        return 2;
                }
                else
                    return 0;
            }
            set
            {
                // 0 = CAN 2.0
                // 1 = RTR
                // 2 = CAN-FD
                // 3 = CAN-FD with Bit Rate Switch
                if (value < 0 || value > 3)
                    value = 0;

                // Out-of-range input has already become 0, so 7 gives a plain CAN 2.0 frame. All
                // three flags are rewritten, so 1 clears any FD and switch flags that were set
                // before.
                RemoteFrame = value == 1;
                IsCanFd = value > 1;
                BitrateSwitch = value == 3;
            }
        }

        /// <summary>
        /// Gets or sets the DLC (data length code).
        /// </summary>
        /// <value>The data length code.</value>
        public int Dlc { get; set; }

        /// <summary>
        /// Gets or sets the send delay.
        /// </summary>
        /// <value>The send delay.</value>
        /// <remarks>Must not exceed 65525ms (0xFFF5).</remarks>
        public uint SendDelay { get; set; }

        /// <summary>
        /// Gets the send signals.
        /// </summary>
        /// <value>The send signals.</value>
        public IList<SendSignal> SendSignals { get; internal set; }

        /// <summary>
        /// Gets or sets the rate.
        /// </summary>
        /// <value>The rate.</value>
        /// <remarks>Must not exceed 65525ms.</remarks>
        internal uint Rate { get; set; }

        /// <summary>
        /// Adds the signal.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <exception cref="ArgumentNullException"><para>
        /// Parameter <c>signal</c> must not be null.</para></exception>
        /// <exception cref="ArgumentException"><para>The specified send signal has
        /// already been added.</para></exception>
        public void AddSignal(SendSignal signal)
        {
            // Null is rejected before the scan, so this method never adds null to the list.
            if (signal == null)
            {
                throw new
                    ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Linear scan using ==, which compares references unless SendSignal defines its own
            // operator. Adding n signals one by one therefore costs O(n²) in total.
            foreach (SendSignal signals in this.SendSignals)
            {
                if (signals == signal)
                {
                    var parameterInfos = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                    throw new
                        ArgumentException(Resources.ArgumentExceptionAdd, parameterInfos[0].Name);
                }
            }

            this.SendSignals.Add(signal);
        }

        /// <summary>
        /// Removes the specified signal from this instance.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <returns>Result of <see cref="IList{T}.Remove"/>.</returns>
        /// <exception cref="ArgumentNullException"><para>
        /// Parameter <c>signal</c> must not be null.</para></exception>
        public bool RemoveSignal(SendSignal signal)
        {
            if (signal == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Returns false, rather than throwing, when the signal is not in the list.
            return this.SendSignals.Remove(signal);
        }
    }
}
