/*
 * Builds the PROJECT level of a parsed A2L tree. The constructor reads the project name and long
 * identifier from the root node's first two tokens. It parses every MODULE sub node into a Module
 * and reads the HEADER node for its comment, version and project number. Modules are gathered in a
 * private list, which the Modules property wraps once in a read-only view and then releases.
 * Dispose disposes the modules only while that list is still held.
 */
using System;
using System.Collections.ObjectModel;


namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Represents a PROJECT element.
    /// </summary>
    public class Project : IDisposable
    {
        private string headerComment;
        private string longId;
        private string name;
        private string projectNo;
        private string version;
        private ReadOnlyCollection<Module> modules;
        private Collection<Module> list;

        #region Constructor

        /// <summary>
        /// The root must have at least two tokens; elements other than MODULE and HEADER are
        /// ignored.
        /// </summary>
        internal Project(A2LNode root)
        {
            InitializeMembers();
            name = root.Token[0].Value;
            longId = root.Token[1].Value;
            foreach(var ele in root.Elements)
            {
                if(ele.Type == A2L.Module)
                {
                    var mod = new Module();
                    mod.Parse(ele);
                    // Each module is added whatever its HasError is; no name check is made between
                    // modules.
                    list.Add(mod);
                }
                else if(ele.Type == A2L.Header)
                {
                    // With several HEADER nodes, each later one overwrites the fields it sets.
                    ReadHeader(ele);
                }
            }
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets the header comment.
        /// </summary>
        public string HeaderComment
        {
            get
            {
                return headerComment;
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
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }


        /// <summary>
        /// Gets the project no.
        /// </summary>
        public string ProjectNo
        {
            get
            {
                return projectNo;
            }
        }


        /// <summary>
        /// Gets a list with the modules contained in this configuration.
        /// </summary>
        public ReadOnlyCollection<Module> Modules
        {
            get {
                // The read-only view wraps list itself rather than a copy; after the first call
                // list is null and every later call returns the same view.
                if(modules == null)
                {
                    modules = new ReadOnlyCollection<Module>(list);
                    list = null; // free memory
                }
                return modules;
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }          
        }
        #endregion //Properties

        #region Implementation

        private void ReadHeader(A2LNode node)
        {
            var enu = node.Token.GetEnumerator();
            // Token 0 is the comment, but the scan below also starts at token 0, so the version
            // and project number keywords are matched anywhere in the header's tokens.
            if(node.Token.Count >= 1)
            {
                headerComment = node.Token[0].Value;
            }
            while (enu.MoveNext())
            {
                if(A2L.Version == enu.Current.Value)
                {
                    if(enu.MoveNext())
                    {
                        version = enu.Current.Value;
                    }
                    continue;
                }
                // Reads the token after the project number keyword; with no token left, projectNo
                // keeps its earlier value.
                if (enu.Current.Value == A2L.ProjectNo && enu.MoveNext())
                {
                    projectNo = enu.Current.Value;
                }
            }
        }

        private void InitializeMembers()
        {
            list = new Collection<Module>();
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects).
                    if(list != null)
                    {
                        // list is non-null only until Modules is first read, so this loop reaches
                        // the modules only when that property was never called.
                        foreach(var module in list)
                        {
                            module.Dispose();
                        }
                        list.Clear();
                    }
                }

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
    } // end of class Project
} // end of namespace DE.Velmerix.Parser.A2L.Data
