/*
 * Builds the contents of one MODULE node: the name and long identifier from its first two tokens,
 * then one parse per sub node, dispatched on the node type. Compu methods, compu tables,
 * functions, IF_DATA blocks and measurements go into dictionaries keyed by name. The first entry
 * with a given name is kept, and each later one sets HasError and reports an A2LError to the
 * parser. Most blocks that parsed with errors are kept unless the parser's DiscardErrorousBlocks
 * option is set. Parse must run before the dictionary properties are read, since InitializeFields
 * creates them, and Dispose disposes the measurements, functions and groups it collected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Represents a MODULE element.
    /// </summary>
    public class Module : AbstractElement, IDisposable
    {
        private string longId;
        private string name;
        private A2ML metaLanguage;
        private ModCommon modCommon;
        /// <summary>
        /// Keyed by the first token of each IF_DATA node, so at most one block per interface name
        /// is kept.
        /// </summary>
        private Dictionary<string, IfData> ifData;
        private Dictionary<string, Measurement> measurements;
        private Dictionary<string, CompuMethod> compuMethods;
        /// <summary>
        /// Shared by CompuTab, CompuVTab and CompuVTabRange entries, so a name must be unique
        /// across all three kinds.
        /// </summary>
        private Dictionary<string, ICompuTab> compuTabs;
        private Dictionary<string, Function> functions;

        #region Constructor
        /// <summary>
        /// Creates a new instance of the Module class.
        /// </summary>
        /// <remarks>This constructor is internal, instances are
        /// only created by this assembly.</remarks>
        internal Module()
        {
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets a list with the Compu Methods, the list maps the name to the method.
        /// </summary>
        public Dictionary<string, CompuMethod> CompuMethods
        {
            // Returns the dictionary itself, not a copy, so changes made by a caller show up in
            // this module; like the other dictionary properties, the value is null until Parse has
            // run.
            get
            {
                return compuMethods;
            }
        }


        /// <summary>
        /// Gets a list with the Compu Tabs, the list maps the name to the tab.
        /// </summary>
        public Dictionary<string, ICompuTab> CompuTabs
        {
            get
            {
                return compuTabs;
            }
        }


        /// <summary>
        /// Gets the functions of this module.
        /// </summary>
        public Dictionary<string, Function> Functions
        {
            get
            {
                return functions;
            }
        }


        /// <summary>
        /// Gets the global if data entries.
        /// </summary>
        public Dictionary<string, IfData> IFData
        {
            get
            {
                return ifData;
            }
        }


        /// <summary>
        /// Gets the long identifier.
        /// </summary>
        public string LongId
        {
            get
            {
                return longId;
            }
        }


        /// <summary>
        /// Gets the measurements contained in this module.
        /// </summary>
        public Dictionary<string, Measurement> Measurements
        {
            get
            {
                return measurements;
            }
        }



        /// <summary>
        /// Gets the meta language.
        /// </summary>
        public A2ML MetaLanguage
        {
            get
            {
                return metaLanguage;
            }
        }


        /// <summary>
        /// Gets the MOD_COMMON element.
        /// </summary>
        public ModCommon ModCommon
        {
            get
            {
                return modCommon;
            }
        }


        /// <summary>
        /// Gets the MOD_PAR element.
        /// </summary>
        public ModPar ModPar
        {
            // Set during Parse from the MOD_PAR sub node; stays null when there is none, or when
            // it had errors and DiscardErrorousBlocks is set.
            get;
            protected set;
        }


        /// <summary>
        /// Gets the name of this module.
        /// </summary>
        public string Name
        {
            get {
                return name;
            }
        }

        /// <summary>
        /// Gets the list of groups.
        /// </summary>
        public IList<Group> Groups
        {
            // Created empty by InitializeFields, so it is null before Parse and an empty list for
            // a module without GROUP nodes.
            get;
            private set;
        }
        #endregion //Properties

        #region Implementation
        internal virtual void Parse(A2LNode node)
        {
            // Replaces every dictionary and the group list with new empty ones, so a second Parse
            // call drops the named entries gathered by the first instead of merging with them.
            InitializeFields();
            // The node must carry at least two tokens, since these indexers have no count check in
            // front of them.
            name = node.Token[0].Value;
            longId = node.Token[1].Value;
            foreach (var sub in node.Elements)
            {
                if(sub.Type == A2L.ModCommon)
                {
                    var modCom = new ModCommon();
                    modCom.Parse(sub);
                    // An errored MOD_COMMON is still kept unless DiscardErrorousBlocks is set; a
                    // later accepted MOD_COMMON replaces an earlier one.
                    if(!modCom.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        modCommon = modCom;
                    }
                }
                else if (sub.Type == A2L.ModPar)
                {
                    var modPar = new ModPar();
                    modPar.Parse(sub);
                    if (!modPar.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        // Assigned as the loop reaches it, so only COMPU_METHOD nodes that come
                        // after MOD_PAR in element order receive its system constants.
                        ModPar = modPar;
                    }
                }
                else if (sub.Type == A2L.If_Data)
                {
                    // The first token names the interface and selects a constructor from
                    // IfDataFactory; when the factory returns null for that name, the block is
                    // skipped with no error.
                    var ctor = IfDataFactory.Instance.GetIfDataConstructor(sub.Token[0].Value);
                    if (ctor != null)
                    {
                        var id = ctor.Invoke(null) as IfData;
                        if(id != null)
                        {
                            id.Parse(sub);
                            // IF_DATA blocks with errors are dropped whatever
                            // DiscardErrorousBlocks says.
                            if (!id.HasError)
                            {
                                // A second block for the same interface is dropped: the first one
                                // stays, the module is marked as having an error, and the error
                                // points at the second node's first token.
                                if (ifData.ContainsKey(sub.Token[0].Value))
                                {
                                    HasError = true;
                                    var str = string.Format(CultureInfo.CurrentUICulture, 
                                        Resources.ErrorDuplicateName2, A2L.If_Data, sub.Token[0].Value);
                                    var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                                    A2LParser.Instance.AddError(err);
                                }
                                else
                                {
                                    ifData.Add(sub.Token[0].Value, id);
                                }
                            }
                        }
                    }
                }
                else if (sub.Type == A2L.Measurement)
                {
                    var meas = new Measurement();
                    meas.Parse(sub);
                    // Measurement.Parse sets Skip for VIRTUAL measurements and reports that error
                    // itself, so those are always dropped here regardless of
                    // DiscardErrorousBlocks.
                    if (!meas.Skip && (!meas.HasError || !A2LParser.Instance.DiscardErrorousBlocks))
                    {
                        // Duplicates are detected by Name only; the first measurement stays, and
                        // the reported location is the first token of the later node.
                        if (measurements.ContainsKey(meas.Name))
                        {
                            HasError = true;
                            var str = string.Format(CultureInfo.CurrentUICulture,
                                Resources.ErrorDuplicateName2, A2L.Measurement, meas.Name);
                            var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                            A2LParser.Instance.AddError(err);
                        }
                        else
                        {
                            measurements.Add(meas.Name, meas);
                        }
                    }
                }
                else if (sub.Type == A2L.CompuMethod)
                {
                    var compu = new CompuMethod();
                    // CompuMethod.Parse receives the current MOD_PAR's system constants. It
                    // receives null when no MOD_PAR has been accepted yet or when that MOD_PAR had
                    // no SYSTEM_CONSTANT entries.
                    if(ModPar != null)
                    {
                        compu.Parse(sub, ModPar.SystemConstants);
                    }
                    else
                    {
                        compu.Parse(sub, null);
                    }
                    if (!compu.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        if (compuMethods.ContainsKey(compu.Name))
                        {
                            HasError = true;
                            var str = string.Format(CultureInfo.CurrentUICulture,
                                Resources.ErrorDuplicateName2, A2L.CompuMethod, compu.Name);
                            var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                            A2LParser.Instance.AddError(err);
                        }
                        else
                        {
                            compuMethods.Add(compu.Name, compu);
                        }
                    }
                }
                else if(sub.Type == A2L.CompuTab)
                {
                    var compu = new CompuTab();
                    compu.Parse(sub);
                    if (!compu.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        if (compuTabs.ContainsKey(compu.Name))
                        {
                            HasError = true;
                            var str = string.Format(CultureInfo.CurrentUICulture,
                                Resources.ErrorDuplicateName2, A2L.CompuTab, compu.Name);
                            var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                            A2LParser.Instance.AddError(err);
                        }
                        else
                        {
                            compuTabs.Add(compu.Name, compu);
                        }
                    }
                }
                else if (sub.Type == A2L.CompuVTab)
                {
                    var compu = new CompuVTab();
                    compu.Parse(sub);
                    if (!compu.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        // CompuTab, CompuVTab and CompuVTabRange all check and add to compuTabs,
                        // so e.g. a verbal table reusing a numeric table's name is reported here
                        // as a duplicate.
                        if (compuTabs.ContainsKey(compu.Name))
                        {
                            HasError = true;
                            var str = string.Format(CultureInfo.CurrentUICulture,
                                Resources.ErrorDuplicateName2, A2L.CompuVTab, compu.Name);
                            var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                            A2LParser.Instance.AddError(err);
                        }
                        else
                        {
                            compuTabs.Add(compu.Name, compu);
                        }
                    }
                }
                else if (sub.Type == A2L.CompuVTabRange)
                {
                    var compu = new CompuVTabRange();
                    compu.Parse(sub);
                    if (!compu.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        // Same duplicate rule as the other two table kinds; only the type named in
                        // the message differs.
                        if (compuTabs.ContainsKey(compu.Name))
                        {
                            HasError = true;
                            var str = string.Format(CultureInfo.CurrentUICulture,
                                Resources.ErrorDuplicateName2, A2L.CompuVTabRange, compu.Name);
                            var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                            A2LParser.Instance.AddError(err);
                        }
                        else
                        {
                            compuTabs.Add(compu.Name, compu);
                        }
                        
                    }
                }
                else if (sub.Type == A2L.Function)
                {
                    var func = new Function();
                    func.Parse(sub);
                    // Function blocks are added even when their own parse set HasError; only a
                    // repeated name keeps one out.
                    if (functions.ContainsKey(func.Name))
                    {
                        HasError = true;
                        var str = string.Format(CultureInfo.CurrentUICulture,
                            Resources.ErrorDuplicateName2, A2L.Function, func.Name);
                        var err = new A2LError(sub.Token[0].Line, sub.Token[0].File, str);
                        A2LParser.Instance.AddError(err);
                    }
                    else
                    {
                        functions.Add(func.Name, func);
                    }
                }
                else if(sub.Type == A2L.A2ML)
                {
                    var meta = new A2ML();
                    meta.Parse(sub);
                    // Only one A2ML is held; a later A2ML node replaces an earlier one, with no
                    // error check.
                    metaLanguage = meta;
                }
                else if(sub.Type == A2L.Group)
                {
                    var grp = new Group();
                    grp.Parse(sub);
                    // Groups are kept in node order with no name check and no error check, so
                    // groups with equal names are all kept.
                    Groups.Add(grp);
                }
            }
        }

        /// <summary>
        /// Called at the start of Parse; name and longId start as empty strings before the tokens
        /// overwrite them.
        /// </summary>
        private void InitializeFields()
        {
            compuMethods = new Dictionary<string, CompuMethod>();
            compuTabs = new Dictionary<string, ICompuTab>();
            functions = new Dictionary<string, Function>();
            ifData = new Dictionary<string, IfData>();
            longId = string.Empty;
            measurements = new Dictionary<string, Measurement>();
            name = string.Empty;
            Groups = new List<Group>();
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// disposedValue makes repeated calls do nothing, and only the disposing path touches the
        /// collections.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    if (compuMethods != null)
                    {
                        // Functions, measurements and groups are disposed before their collections
                        // are cleared; compu methods, compu tables and IF_DATA entries are only
                        // removed from their dictionaries.
                        compuMethods.Clear();
                    }
                    if (compuTabs != null)
                    {
                        compuTabs.Clear();
                    }
                    if (ifData != null)
                    {
                        ifData.Clear();
                    }
                    if (functions != null)
                    {
                        foreach (var keyVal in functions)
                        {
                            keyVal.Value.Dispose();
                        }
                        functions.Clear();
                    }
                    if (measurements != null)
                    {
                        foreach (var keyVal in measurements)
                        {
                            keyVal.Value.Dispose();
                        }
                        measurements.Clear();
                    }
                    if (Groups != null)
                    {
                        foreach(var grp in Groups)
                        {
                            grp.Dispose();
                        }
                        Groups.Clear();
                    }
                }

                // Set even when disposing is false, so a later Dispose(true) call will not clear
                // the collections.
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion //Implementation
    } // end of class Module
} // end of namespace DE.Velmerix.Parser.A2L.Data
