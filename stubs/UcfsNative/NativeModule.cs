// Stands in for the native module of the UCFS library: the table of UCFS factories by format name and the
// provider names of each format. The stand-in's factories are built in, so LoadFactories loads no libraries.
using System;
using System.Collections.Generic;
using de.velmerix.lib.UCFS;

public static class NativeModule
{
    /// <summary>InterfaceName of the TCfg (transport configuration) provider.</summary>
    public const string TCfgInterfaceName = "ITCfgContentProvider";

    /// <summary>InterfaceName of the TCfgGeneric (key/value transport configuration) provider.</summary>
    public const string TCfgGenericInterfaceName = "ITCfgGenericContentProvider";

    private static readonly object Lock = new object();
    private static Dictionary<string, IUCFSFactory> factories;

    public static IUCFSFactory GetFactory(string name)
    {
        IUCFSFactory factory;
        lock (Lock)
        {
            Load();
            return (name != null && factories.TryGetValue(name, out factory)) ? factory : null;
        }
    }

    /// <summary>Makes the built-in factories available (the real module loads the libraries matching pattern in path).</summary>
    public static void LoadFactories(string path, string pattern)
    {
        lock (Lock)
        {
            Load();
        }
    }

    public static void Release()
    {
        lock (Lock)
        {
            factories = null;
        }
    }

    private static void Load()
    {
        if (factories != null)
        {
            return;
        }
        factories = new Dictionary<string, IUCFSFactory>();
        factories.Add("V0000", new IUCFSFactory("V0000", new Dictionary<string, Func<IUCFSContentProvider>>
        {
            { "MeasurementConfig", () => new de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider() },
            { "TransportConfig", () => new IUCFSContentProvider(TCfgInterfaceName) },
            { "TransportConfigEx", () => new IUCFSContentProvider(TCfgGenericInterfaceName) },
        }));
        factories.Add("V0SSL", new IUCFSFactory("V0SSL", new Dictionary<string, Func<IUCFSContentProvider>>
        {
            { "TransportConfig", () => new IUCFSContentProvider(TCfgGenericInterfaceName) },
        }));
    }
}
