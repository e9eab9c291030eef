using System;
using System.IO;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Storage.Events;
using ErrorEventArgs = DE.Velmerix.UniConf.Base.Storage.Events.ErrorEventArgs;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation {
  /// <summary>The abstract base class for an IStorage implementation.</summary>
  public abstract class AbstractStorage : IStorage {
    bool aborted;
    string comment;
    string name;
    byte stepCurrent;
    string stepDescription;
    byte steps;
    Uri uri;
    VelmerixVersion version;

    /// <summary>Initializes a new instance of the <see cref="AbstractStorage" /> class.</summary>
    protected AbstractStorage() {
      // Both start empty, and their setters reject null, so Comment and Name never return null.
      comment = String.Empty;
      name = String.Empty;
    }

    /// <summary>Error occurred event.</summary>
    public virtual event EventHandler<ErrorEventArgs> ErrorEvent;

    /// <summary>Progress event raised to inform on operation progress.</summary>
    public virtual event EventHandler<ProgressEventArgs> ProgressEvent;

    /// <summary>Gets or sets the comment.</summary>
    /// <value>The comment.</value>
    public virtual string Comment {
      get { return comment; }

      set {
        if (value == null) {
          // The parameter name reported is the accessor's own name, "set_Comment".
          throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
        }

        comment = value;
      }
    }

    /// <summary>Gets or sets the location of the resource (file) associated with this instance.</summary>
    /// <value>The location relative to the executing assembly.</value>
    public virtual Uri Location {
      get { return uri; }

      protected internal set { uri = value; }
    }

    /// <summary>Gets the stream containing the resource which may or may not be associated with a location.</summary>
    /// <value>null if the object is loaded from a URI, the stream otherwise.</value>
    public Stream StreamLocation {
      get;
      protected set;
    }

    /// <summary>Gets or sets the name of the logical object the instance represents (e.g. Company.Department.Project).</summary>
    /// <value>The name.</value>
    public virtual string Name {
      get { return name; }

      set {
        if (value == null) {
          throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
        }

        name = value;
      }
    }

    /// <summary>Gets or sets the version.</summary>
    /// <value>The version.</value>
    public virtual VelmerixVersion Version {
      get {
        if (version != null) {
          return version;
        }

        // The version field starts as null, so reading Version before it is set throws instead of
        // returning null.
        throw new InvalidOperationException(Resources.InvalidOperationExceptionLoad);
      }

      set {
        if (value == null) {
          throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
        }

        version = value;
      }
    }

    /// <summary>Gets whether an operation was aborted by user interaction.</summary>
    /// <value>Indicates user abortion of progress operations.</value>
    protected virtual bool Aborted {
      get { return aborted; }

      set { aborted = value; }
    }

    /// <summary>Gets or sets the current operation step.</summary>
    /// <value>The current step of the overall process.</value>
    protected virtual byte StepCurrent {
      get { return stepCurrent; }

      // Values above Steps are clamped to Steps (Steps 5, value 7 gives 5). Changing Steps later
      // does not re-clamp, so set Steps before StepCurrent. With Steps at 0, every value becomes
      // 0.
      set { stepCurrent = value < steps ? value : steps; }
    }

    /// <summary>Gets or sets the current operation step description.</summary>
    /// <value>The current step description.</value>
    protected virtual string StepDescription {
      get { return stepDescription; }

      // Null is stored as an empty string. Before the first assignment the field is still null,
      // and the getter returns that null.
      set { stepDescription = value ?? String.Empty; }
    }

    /// <summary>Gets or sets the number of steps the operation consists of.</summary>
    /// <value>The number of steps.</value>
    protected virtual byte Steps {
      get { return steps; }

      set { steps = value; }
    }

    /// <summary>Determines whether this instance can handle a file path argument.</summary>
    /// <param name="stream">The stream.</param>
    /// <param name="fileName">The name of the data source.</param>
    /// <returns>
    ///   <c>true</c> if this instance can handle the file path argument; otherwise, <c>false</c>.
    /// </returns>
    public virtual bool CanHandle(Stream stream, string fileName) {
      // The base class never claims stream support; a stream-capable storage overrides this.
      return false;
    }

    /// <summary>Determines whether this instance can handle a file path argument.</summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>
    ///   <c>true</c> if this instance can handle the file path argument; otherwise, <c>false</c>.
    /// </returns>
    public abstract bool CanHandle(string filePath);

    /// <summary>Raises the progress event.</summary>
    /// <param name="e">The <see cref="ProgressEventArgs" /> instance containing the event data.</param>
    protected virtual void OnProgressEvent(ProgressEventArgs e) {
      // A null argument is dropped silently and no handlers run.
      if (e == null) {
        return;
      }

      // The null-conditional call reads the delegate once, so an unsubscribe between the check and
      // the call cannot cause a NullReferenceException.
      ProgressEvent?.Invoke(this, e);
    }

    /// <summary>Raises the error event.</summary>
    /// <param name="e">The <see cref="ErrorEventArgs" /> instance containing the event data.</param>
    protected virtual void OnErrorEvent(ErrorEventArgs e) {
      if (e == null) {
        return;
      }

      ErrorEvent?.Invoke(this, e);
    }
  }
}
