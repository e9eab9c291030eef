/*
 * Holds, for one configuration build, the Rec09 number assigned to each signal, channel, event
 * channel, condition, trigger and group. The maps are keyed by model object, and disposing an
 * instance clears them.
 */
using System;
using System.Collections.Generic;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Conditions;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
  /// <summary>
  /// This class provides an overview of signal, conditions, and trigger during configuration
  /// creation. This includes the ids of the different components.
  /// </summary>
  public class Rec09Overview : IDisposable
  {
    public Dictionary<ISignal, int> Signals { get; }
    public Dictionary<Channel, int> Channels { get; }
    public Dictionary<EvChannel, int> EvChannels { get; }
    public Dictionary<Condition, int> Conditions { get; }
    public Dictionary<ITrigger, int> Triggers { get; }
    public Dictionary<IGroup, int> Groups { get; }

    public Rec09Overview()
    {
      Signals = new Dictionary<ISignal, int>();
      Channels = new Dictionary<Channel, int>();
      EvChannels = new Dictionary<EvChannel, int>();
      Conditions = new Dictionary<Condition, int>();
      Triggers = new Dictionary<ITrigger, int>();
      Groups = new Dictionary<IGroup, int>();
    }

    /// <summary>
    /// Clears the entries but keeps the dictionary instances, so the properties never become null.
    /// </summary>
    public void Dispose()
    {
      Signals?.Clear();
      Channels?.Clear();
      EvChannels?.Clear();
      Conditions?.Clear();
      Triggers?.Clear();
      Groups?.Clear();
    }
  }
}
