namespace DE.Velmerix.UniConf.Base.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// A project summary can contain sets of configurations from projects to combine the ducumentation as a whole. <para />
    /// </summary>
    public class ProjectSummary
    {
        private string fileName;
        private string name;
        private Collection<RecordingConfiguration> recordingConfigurations;
        private Collection<Project> projects;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectSummary" /> class.
        /// </summary>
        public ProjectSummary()
        {
            // Both strings start empty rather than null, and the setters reject null, so Name and
            // FileName never return null.
            this.fileName = string.Empty;
            this.name = string.Empty;
            this.recordingConfigurations = new Collection<RecordingConfiguration>();
            this.projects = new Collection<Project>();
        }

        #region Properties
        /// <summary>
        /// Gets a list of recording configurations. <para />
        /// </summary>
        /// <value>List of recording configurations</value>
        public Collection<RecordingConfiguration> Configurations
        {
            // The live collection is returned, not a copy; items added through it skip the
            // duplicate checks and get no Summary back-reference.
            get { return this.recordingConfigurations; }
        }

        /// <summary>
        /// Gets a list of projects. <para />
        /// </summary>
        /// <value>List of projects</value>
        public Collection<Project> Projects
        {
            get { return this.projects; }
        }

        /// <summary>
        /// Gets or sets the name of a project. <para />
        /// </summary>
        public string Name
        {
            get { return this.name; }

            set
            {
                // Only null is rejected; an empty name is accepted.
                if (value != null)
                {
                    this.name = value; return;
                }

                // Inside a setter GetCurrentMethod().Name is the accessor name "set_Name", so that
                // is what the exception reports as the parameter name.
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
            }
        }

        /// <summary>
        /// Gets or sets the file name. <para />
        /// Must not set to null.
        /// </summary>
        /// <value>File name</value>
        /// <exception cref="ArgumentNullException">Value is null. </exception>
        /// <exception cref="ArgumentException">Value is likely not suitable or plausible.</exception>
        public string FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                // Null has to be rejected before escaping, because Uri.EscapeUriString throws on
                // null.
                if (value == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                // Escaping first lets names with spaces or other unescaped characters pass.
                // Relative forms are accepted, so a bare name such as "summary.xml" is valid.
                if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(value), UriKind.RelativeOrAbsolute))
                {
                    var method = MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
                }

                this.fileName = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether any file in the summary needs protection. 
        /// This happens if any data logger requires a PIN or at least one Device Root cert is in use.
        /// </summary>
        /// <value><c>true</c> if any file is protected; otherwise, <c>false</c>.</value>
        public bool RequiresProtection
        {
            get
            {
                // Any() short-circuits, so configurations are checked only when no project needs
                // protection. An empty summary yields false.
                return Projects.Any(p => p.RequiresProtection) || Configurations.Any(c => c.RequiresProtection);
            }
        }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Adds new recording config to summary.
        /// </summary>
        /// <param name="configuration">Recording configuration, which shall be added.</param>
        /// <exception cref="ArgumentNullException"> Value is null.</exception>
        /// <exception cref="ArgumentException">Summary already contains same configuration. </exception>
        public void AddConfiguration(RecordingConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Adding the same instance twice is rejected before the file-name scan.
            if (this.recordingConfigurations.Contains(configuration))
            {
                var argument = MethodBase.GetCurrentMethod().GetParameters()[0];
                throw new ArgumentException(Resources.ArgumentExceptionAdd, argument.Name);
            }

            foreach (var investigatedConfig in this.recordingConfigurations)
            {
                // string.Equals is ordinal and case-sensitive here, so "A.xml" and "a.xml" count
                // as different files.
                if (configuration.FileName.Equals(investigatedConfig.FileName) || string.IsNullOrEmpty(configuration.FileName))
                {
                    var argument = MethodBase.GetCurrentMethod().GetParameters()[0];
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, argument.Name);
                }
            }

            this.recordingConfigurations.Add(configuration);
            // The back-reference is set only after every check passed, so a rejected configuration
            // keeps its previous Summary.
            configuration.Summary = this;
        }

        /// <summary>
        /// Adds a new project to the summary. <para />
        /// </summary>
        /// <param name="project">Project which shall be added.</param>
        /// <exception cref="ArgumentNullException"> Is the value null .</exception>
        /// <exception cref="ArgumentException">Summary already contains same project.</exception>
        public void AddProject(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            if (this.projects.Contains(project))
            {
                var argument = MethodBase.GetCurrentMethod().GetParameters()[0];
                throw new ArgumentException(Resources.ArgumentExceptionAdd, argument.Name);
            }

            foreach (var investigatedProj in this.projects)
            {
                // Same rules as for configurations. Projects and configurations are checked
                // separately, so a project may share a file name with a configuration.
                if (project.FileName.Equals(investigatedProj.FileName) || string.IsNullOrEmpty(project.FileName))
                {
                    var argument = MethodBase.GetCurrentMethod().GetParameters()[0];
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, argument.Name);
                }
            }

            this.projects.Add(project);
            // Set only after a successful add, so a rejected project keeps its previous Summary.
            project.Summary = this;
        }

        /// <summary>
        /// Removes the recording config from summary. <para />
        /// </summary>
        /// <param name="configuration">Recording config, which shall be removed.</param>
        /// <returns><c>True</c>, when config could be removed; <c>false</c>, when summary contains no such config.</returns>
        /// <exception cref="ArgumentNullException">Argument value is null.</exception>
        public bool RemoveConfiguation(RecordingConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            configuration.Summary = null;

            return this.recordingConfigurations.Remove(configuration);
        }

        /// <summary>
        /// Removes the project from summary. <para />
        /// </summary>
        /// <param name="project">Project, which shall be removed.</param>
        /// <returns><c>True</c>, when project could be removed; <c>false</c> when summary contains no such project.</returns>
        /// <exception cref="ArgumentNullException">Argument value is null.</exception>
        public bool RemoveProject(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            project.Summary = null;

            return this.projects.Remove(project);
        }

        #endregion
    }
}
