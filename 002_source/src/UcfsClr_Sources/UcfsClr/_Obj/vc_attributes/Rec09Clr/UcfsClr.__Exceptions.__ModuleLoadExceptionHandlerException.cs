/*
 * Exception types and a shutdown helper used while loading a module.
 * ModuleLoadExceptionHandlerException carries a nested exception beside the usual inner one, keeps
 * it through serialization under the name NestedException and prints both in ToString.
 * ModuleUninitializer is one static stack of EventHandler callbacks guarded by one static lock.
 * Its constructor subscribes to DomainUnload and ProcessExit, and the callback runs every stored
 * handler under the same lock that AddHandler takes. OpenMPWithMultipleAppdomainsException is a
 * plain serializable exception.
 */
namespace vc.cppcli
{
  [global::System.Serializable()]
  internal class ModuleLoadExceptionHandlerException : global::vc.cppcli.ModuleLoadException
  {
    /// <summary>
    /// Placeholders: {0} is the runtime exception type, {1} the message, {2} the inner (primary)
    /// exception text and {3} the nested exception text, each section framed by fixed marker lines.
    /// </summary>
    private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---" +
    "\n\n--- Start of nested exception ---" +
    "\n{3}\n--- End of nested exception ---\n";
    private global::System.Exception nestedException;
    protected ModuleLoadExceptionHandlerException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
      string name;
      global::System.Type type;
      type = typeof(global::System.Exception);
      name = "NestedException";
      // Reads back the value GetObjectData stores under NestedException, so a deserialized
      // exception keeps its nested exception. GetValue throws SerializationException when the
      // entry is absent.
      this.NestedException = ((global::System.Exception)(info.GetValue(name, type)));
      // GC.KeepAlive keeps this object reachable until this point.
      global::System.GC.KeepAlive(((object)(this)));
    }
    public ModuleLoadExceptionHandlerException(string message, global::System.Exception innerException, global::System.Exception nestedException) : base(message, innerException)
    {
      this.NestedException = nestedException;
    }
    public global::System.Exception NestedException
    {
      get
      {
        return this.nestedException;
      }
      set
      {
        this.nestedException = value;
      }
    }
    public override string ToString()
    {
      object[] args;
      string nestedText;
      string innerText;
      string messageText;
      global::System.Type exceptionType;
      // Missing inner, nested or message values become empty strings, so their sections print as
      // empty lines between the markers. With message "load failed" and no nested exception, the
      // text contains "vc.cppcli.ModuleLoadExceptionHandlerException: load failed" followed by an
      // empty nested section.
      if ((this.InnerException != null))
        innerText = this.InnerException.ToString();
      else
        innerText = string.Empty;
      if ((this.NestedException != null))
        nestedText = this.NestedException.ToString();
      else
        nestedText = string.Empty;
      args = new object[4];
      exceptionType = this.GetType();
      args[0] = exceptionType;
      if ((this.Message != null))
        messageText = this.Message;
      else
        messageText = string.Empty;
      args[1] = messageText;
      args[2] = innerText;
      args[3] = nestedText;
      {
        string result;
        result = string.Format(ModuleLoadExceptionHandlerException.formatString, args);
        global::System.GC.KeepAlive(((object)(this)));
        return result;
      }
    }
    [global::System.Security.SecurityCriticalAttribute()]
    public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
    {
      string name;
      base.GetObjectData(info, context);
      name = "NestedException";
      // A null nested exception is stored as null with declared type Exception, and the
      // serialization constructor reads it back as null.
      info.AddValue(name, ((object)(this.NestedException)), typeof(global::System.Exception));
      global::System.GC.KeepAlive(((object)(this)));
    }
  }
}
namespace vc.cppcli
{
  /// <summary>
  /// Derives from the non-generic Stack, so handlers are kept as objects and cast back to
  /// EventHandler when run.
  /// </summary>
  internal class ModuleUninitializer : global::System.Collections.Stack
  {
    private static object @lock;
    internal static global::vc.cppcli.ModuleUninitializer _ModuleUninitializer;
    [global::System.Security.SecuritySafeCriticalAttribute()]
    internal void AddHandler(global::System.EventHandler handler)
    {
      bool lockTaken;
      lockTaken = false;
      // Monitor.Enter sets lockTaken only once the lock is held, so the finally releases it only
      // when it was actually taken. PrepareDelegate prepares the handler to run inside a
      // constrained execution region at shutdown.
      global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        global::System.Threading.Monitor.Enter(global::vc.cppcli.ModuleUninitializer.@lock, ref lockTaken);
        global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
        this.Push(handler);
      }
      finally
      {
        if (lockTaken)
          global::System.Threading.Monitor.Exit(global::vc.cppcli.ModuleUninitializer.@lock);
      }
    }
    [global::System.Security.SecurityCriticalAttribute()]
    static ModuleUninitializer()
    {
      // The lock object is created before the singleton, whose constructor subscribes to the
      // unload events.
      global::vc.cppcli.ModuleUninitializer.@lock = new object();
      global::vc.cppcli.ModuleUninitializer._ModuleUninitializer = new global::vc.cppcli.ModuleUninitializer();
    }
    [global::System.Security.SecuritySafeCriticalAttribute()]
    private ModuleUninitializer()
    {
      global::System.EventHandler unloadHandler;
      global::System.AppDomain currentDomain;
      unloadHandler = new global::System.EventHandler(this.SingletonDomainUnload);
      global::System.AppDomain.CurrentDomain.DomainUnload += unloadHandler;
      currentDomain = global::System.AppDomain.CurrentDomain;
      currentDomain.ProcessExit += unloadHandler;
    }
    [global::System.Runtime.ConstrainedExecution.PrePrepareMethodAttribute()]
    [global::System.Security.SecurityCriticalAttribute()]
    private void SingletonDomainUnload(object source, global::System.EventArgs arguments)
    {
      global::System.Collections.IEnumerator enumerator;
      bool lockTaken;
      lockTaken = false;
      global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
        global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        global::System.Threading.Monitor.Enter(global::vc.cppcli.ModuleUninitializer.@lock, ref lockTaken);
        enumerator = this.GetEnumerator();
        try
        {
          // Stack enumeration starts at the top, so handlers run in reverse order of adding: if A
          // is added and then B, B runs first. A throwing handler stops the loop, and the finally
          // blocks still dispose the enumerator and release the lock before the exception
          // propagates.
          while (enumerator.MoveNext())
          {
            ((global::System.EventHandler)(enumerator.Current))(source, arguments);
          }
        }
        finally
        {
          global::System.IDisposable d;
          // A non-generic IEnumerator need not be IDisposable, so it is disposed only when it is.
          d = enumerator as global::System.IDisposable;
          if (d != null)
            d.Dispose();
        }
      }
      finally
      {
        if (lockTaken)
          global::System.Threading.Monitor.Exit(global::vc.cppcli.ModuleUninitializer.@lock);
      }
    }
  }
}
namespace vc.cppcli
{
  /// <summary>
  /// Only the parameterless and serialization constructors exist, so this type sets no custom
  /// message.
  /// </summary>
  [global::System.Serializable()]
  internal class OpenMPWithMultipleAppdomainsException : global::System.Exception
  {
    protected OpenMPWithMultipleAppdomainsException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    public OpenMPWithMultipleAppdomainsException()
    {
    }
  }
}
