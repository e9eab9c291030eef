using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation {
  /// <summary>The abstract base class for storages backed by an XML document.</summary>
  public abstract class AbstractXmlStorage : AbstractStorage {
    /// <summary>Round trip format string for conversion to string of floating point data type.</summary>
    private const string FormatRoundTrip = "r";

    /// <summary>
    /// Determines whether newly generated files shall be created runtime (prevent un-usable data structures).
    /// </summary>
    bool fileCreation;

    /// <summary>The Xml base document.</summary>
    XmlDocument xml;

    /// <summary>
    /// Gets or sets the Xml base document that represents the internal data structure.
    /// </summary>
    /// <value>The Xml document.</value>
    internal XmlDocument Xml {
      // Null until CanHandle or a caller sets it; Write uses the backing field directly, so a
      // document must exist before writing.
      get { return xml; }

      set { xml = value; }
    }

    /// <summary>Initializes a new instance of the <see cref="AbstractXmlStorage" /> class.</summary>
    protected AbstractXmlStorage()
      : this (true) {
    }

    /// <summary>Initializes a new instance of the <see cref="AbstractXmlStorage" /> class.</summary>
    /// <param name="fileCreation">Determines whether newly generated files shall be created runtime (prevent un-usable data structures).</param>
    protected AbstractXmlStorage(bool fileCreation) {
      // Only consulted when CanHandle(string, ...) finds no file at the path; false then rejects
      // the path outright.
      this.fileCreation = fileCreation;
    }

    #region static methods

    /// <summary>Gets an attribute as byte field from a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The name.</param>
    /// <returns>The value.</returns>
    internal static byte[] GetArrayAttribute(XmlNode node, string attribute) {
      // Unlike the typed getters there is no fallback here: text that is not valid Base64 throws
      // FormatException.
      return Convert.FromBase64String(GetAttribute(node, attribute));
    }

    /// <summary>Gets the byte field as node from a sub-node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="nodeName">The name.</param>
    /// <returns>The value.</returns>
    internal static byte[] GetArrayNode(XmlNode node, string nodeName) {
      byte[] ret = null;

      // Only the first child with this exact, case-sensitive name is decoded; null is returned
      // when none matches.
      foreach (XmlNode n in node.ChildNodes) {
        if (String.Compare(n.Name, nodeName, StringComparison.Ordinal) == 0) {
          ret = Convert.FromBase64String(n.InnerText);

          break;
        }
      }

      return ret;
    }

    /// <summary>Gets an attribute as string.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The attribute value, an empty string if no such attribute exists within the node.</returns>
    internal static string GetAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, string.Empty);
    }

    /// <summary>Gets an attribute as string.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The attribute value, <paramref name="defaultValue" /> if no such attribute eists within the node.</returns>
    internal static string GetAttribute(XmlNode node, string attribute, string defaultValue) {
      // A null node, or a node without an attribute collection, yields the default instead of
      // throwing.
      XmlNode itemNode = node?.Attributes?.GetNamedItem(attribute);

      return itemNode == null ? defaultValue : itemNode.Value;
    }

    /// <summary>Gets an attribute as boolean.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value of successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static bool GetAttribute(XmlNode node, string attribute, bool defaultValue) {
      bool value;

      // A missing attribute, an empty value or text other than true/false (any letter case) all
      // give defaultValue.
      if (!bool.TryParse(GetAttribute(node, attribute), out value)) {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>Gets an attribute as integer.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value if successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static int GetAttribute(XmlNode node, string attribute, int defaultValue) {
      int value;

      if (!int.TryParse(GetAttribute(node, attribute), out value)) {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>Gets an attribute as unsigned integer.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value if successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static uint GetAttribute(XmlNode node, string attribute, uint defaultValue) {
      uint value;

      if (!uint.TryParse(GetAttribute(node, attribute), out value)) {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>Gets an attribute as double.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value if successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static double GetAttribute(XmlNode node, string attribute, double defaultValue) {
      double value;

      // Never null here, because the one-argument overload substitutes an empty string for a
      // missing attribute.
      var stringValue = GetAttribute(node, attribute);
      var numberStyles = NumberStyles.Float;
      var inva = CultureInfo.InvariantCulture;

      // Invariant culture keeps '.' as the decimal separator, matching AddAttribute(double),
      // whatever the current culture.
      if (!double.TryParse(stringValue, numberStyles, inva, out value)) {
        // The default text of double.MaxValue/MinValue is rounded to 15 digits and can lie outside
        // the double range, so TryParse may reject it; matching that exact text recovers the limit
        // instead of the default.
        if (stringValue.Equals(double.MaxValue.ToString(inva))) {
          value = double.MaxValue;
        } else if (stringValue.Equals(double.MinValue.ToString(inva))) {
          value = double.MinValue;
        } else {
          value = defaultValue;
        }
      }

      return value;
    }

    /// <summary>Gets an attribute as long.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value if successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static long GetAttribute(XmlNode node, string attribute, long defaultValue) {
      long value;

      // Parsed with the invariant culture to match the text written by AddAttribute(long).
      if (!long.TryParse(GetAttribute(node, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>Gets an attribute as unsigned long.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value if successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static ulong GetAttribute(XmlNode node, string attribute, ulong defaultValue) {
      ulong value;

      if (!ulong.TryParse(GetAttribute(node, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>Gets an attribute as boolean.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, <c>false</c> otherwise.</returns>
    internal static bool GetBooleanAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, false);
    }

    /// <summary>Gets an attribute as signed integer.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, 0 otherwise.</returns>
    internal static int GetSignedAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, 0);
    }

    /// <summary>Gets an attribute as unsigned integer.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, 0 otherwise.</returns>
    internal static uint GetUnsignedAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, 0u);
    }

    /// <summary>Gets an attribute as TimeZoneInfo.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The time zone information.</returns>
    internal static TimeZoneInfo GetTimeZoneAttribute(XmlNode node, string attribute) {
      // No default here: text that is not in the TimeZoneInfo serialized format throws.
      return TimeZoneInfo.FromSerializedString(GetAttribute(node, attribute));
    }

    /// <summary>Gets an attribute as float.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, 0.0 otherwise.</returns>
    internal static double GetFloatingAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, 0.0);
    }

    /// <summary>Gets an attribute as version descriptor node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful.</returns>
    internal static VelmerixVersion GetVersionAttribute(XmlNode node, string attribute) {
      var result = new VelmerixVersion();

      var tmpVersion = GetAttribute(node, attribute);
      // A missing or empty attribute leaves the default-constructed version untouched.
      if (!string.IsNullOrEmpty(tmpVersion)) {
        result.VersionString = tmpVersion;
      }

      return result;
    }

    /// <summary>Gets an attribute as long.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, 0 otherwise.</returns>
    internal static long GetLongAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, 0L);
    }

    /// <summary>Gets an attribute as unsigned long.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, 0 otherwise.</returns>
    internal static ulong GetULongAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, 0UL);
    }

    /// <summary>Gets a path as attribute as an Uri.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed URI value if successful, null otherwise.</returns>
    /// <remarks>The resulting Uri is converted to an absolute Uri relative to the current location file (path of this file).</remarks>
    internal Uri GetPathAttribute(XmlNode node, string attribute) {
      var value = GetAttribute(node, attribute);
      Uri result = null;

      if (!string.IsNullOrEmpty(value)) {
        // Relative values are resolved against Location first, so Location must already be set
        // (CanHandle does this on success).
        value = GetAbsolutePath(value);

        try {
          result = new Uri(value, UriKind.RelativeOrAbsolute);
        } catch (ArgumentException) {
          result = null;
        }
      }

      return result;
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, uint value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, string value) {
      // The node must belong to a document; an XmlDocument itself has no OwnerDocument. Appending
      // a name that already exists replaces the old attribute.
      XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);

      attribute.Value = value;

      node.Attributes.Append(attribute);
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, bool value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node (R2)</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, double value) {
      // "r" plus invariant culture lets GetAttribute(double) read back exactly the same value,
      // e.g. 0.1 is written as "0.1", not as a rounded or comma form.
      AddAttribute(
        node,
        name,
        value.ToString(FormatRoundTrip, CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, VelmerixVersion value) {
      AddAttribute(node, name, value.VersionString);
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, long value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, ulong value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute as node to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, byte[] value) {
      // Written on one line; AddArrayNode instead inserts line breaks, which is fine for element
      // text but would bloat an attribute.
      AddAttribute(node, name, Convert.ToBase64String(value));
    }

    /// <summary>Created a sub node.</summary>
    /// <param name="node">The main node.</param>
    /// <param name="subName">Nmae of the sub node.</param>
    /// <returns>Sub-node</returns>
    internal static XmlNode CreateSubNode(XmlNode node, string subName) {
      // Fails for an XmlDocument passed as node, because its OwnerDocument is null.
      var newNode = node.OwnerDocument.CreateElement(subName);
      node.AppendChild(newNode);

      return newNode;
    }

    /// <summary>Gets a sub-node by its name from a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="subName">The name of the sub node.</param>
    /// <returns>Sub-node of <c>null</c> if it was not found.</returns>
    internal static XmlNode GetSubNode(XmlNode node, string subName) {
      // Exact, case-sensitive match; with duplicate names only the first is returned.
      return node.ChildNodes.Cast<XmlNode>().FirstOrDefault(s => s.Name == subName);
    }

    /// <summary>Adds a byte field as node to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddArrayNode(XmlNode node, string name, byte[] value) {
      XmlNode valueNode;

      valueNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, name, null);
      // Line breaks keep long blobs readable in the file; FromBase64String in GetArrayNode ignores
      // the whitespace when reading back.
      valueNode.InnerText = Convert.ToBase64String(value, Base64FormattingOptions.InsertLineBreaks);
      node.AppendChild(valueNode);
    }
    #endregion

    /// <summary>Calculates a source path based on a target path.</summary>
    /// <param name="basePath">The source path.</param>
    /// <param name="relativePath">The relative path from source to target.</param>
    /// <returns>The calculated path.</returns>
    protected static string CalculateSourcePath(string basePath, string relativePath) {
      // basePath must be an absolute URI. The result keeps its scheme, host and port and replaces
      // the file name with relativePath.
      Uri baseUri = new Uri(basePath);
      string basePathAbsolute = Path.GetDirectoryName(baseUri.AbsolutePath);

      return (new Uri(baseUri.GetComponents(
                  UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.KeepDelimiter,
                  UriFormat.UriEscaped)
              + Path.Combine(basePathAbsolute, relativePath))).ToString();
    }

    /// <summary>Checks the file creation.</summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>TRUE on success and file creation rights, FALSE otherwise</returns>
    protected static bool CheckFileCreation(string filePath) {
      try {
        // The handle is closed before deleting; an open handle would block the delete. Net effect
        // is a probe that leaves no file behind.
        File.Create(filePath).Close();

        File.Delete(filePath);

        return true;
      } catch (UnauthorizedAccessException) {
        return false;
      } catch (ArgumentException) {
        return false;
      } catch (IOException) {
        return false;
      } catch (NotSupportedException) {
        return false;
      }
    }

    /// <summary>
    /// Determines whether this instance can handle a file path argument. Internally, the data structure will be written to if 
    /// file handling operations are successful.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <param name="rootName">Name of the root.</param>
    /// <param name="version">The version.</param>
    /// <returns>
    ///   <c>true</c> if this instance can handle the file path argument; otherwise, <c>false</c>.
    /// </returns>
    protected bool CanHandle(string filePath, string rootName, string version) {
      bool result = false;

      if (filePath == null) {
        // Parameter 0 is filePath.
        throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
      }

      Uri tmpPath;
      // Checked on the escaped form so that spaces and similar characters in ordinary local paths
      // do not fail the test.
      if (!Uri.IsWellFormedUriString(Uri.EscapeUriString(filePath), UriKind.RelativeOrAbsolute)) {
        var parameterInfo = MethodBase.GetCurrentMethod().GetParameters();
        throw new ArgumentException(Resources.ArgumentExceptionValue, parameterInfo[0].Name);
      }

      // Paths that are not absolute URIs are resolved against the process's current directory, so
      // the result depends on where the program runs.
      if (!Uri.TryCreate(filePath, UriKind.Absolute, out tmpPath)) {
        tmpPath = new Uri(
              Uri.UriSchemeFile + Uri.SchemeDelimiter
              + Directory.GetCurrentDirectory() + Path.AltDirectorySeparatorChar + filePath);
      }

      // The document is created lazily and reused; each Load replaces its previous content.
      if (Xml == null) {
        Xml = new XmlDocument();
      }

      try {
        Xml.Load(tmpPath.LocalPath);

        XmlNode rootNode = Xml.DocumentElement;

        if (rootNode == null) {
          result = false;
        } else {
          // Version is assigned before the root-name check, so a rejected file still overwrites
          // Version.
          Version = GetVersionAttribute(rootNode, "fileVersion");

          VelmerixVersion expectedVersion = new VelmerixVersion {
            VersionString2Dig = version
          };
          result = rootNode.Name == rootName;
          // Older or equal majors are accepted, newer ones rejected: with expected major 2, files
          // of major 1 or 2 pass, major 3 fails.
          result &= Version.Major <= expectedVersion.Major;
        }
      } catch (FileNotFoundException) {
        // A missing file is accepted only when creation is enabled and a trial create/delete
        // succeeds. A missing directory raises DirectoryNotFoundException, which lands in the
        // IOException branch and rejects the path.
        result = fileCreation && CheckFileCreation(tmpPath.LocalPath);

        if (result) {
          // A new file takes the expected version, since there is no file content to read one
          // from.
          Version = new VelmerixVersion(version);
        }
      } catch (XmlException) {
        result = false;
      } catch (ArgumentException) {
        result = false;
      } catch (IOException) {
        result = false;
      } catch (UnauthorizedAccessException) {
        result = false;
      } catch (System.Security.SecurityException) {
        result = false;
      } catch (NotSupportedException) {
        result = false;
      }

      // Location is only changed on success, so a failed probe leaves the previous target intact;
      // clearing StreamLocation makes Write target the file path.
      if (result) {
        Location = tmpPath;
        StreamLocation = null;
      }

      return result;
    }

    protected bool CanHandle(Stream stream, string fileName, string rootName, string version) {
      bool result = false;

      if (stream == null) {
        throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
      }

      if (Xml == null) {
        Xml = new XmlDocument();
      }

      try {
        // A read-only stream is loaded and validated like a file. A writable stream is taken as a
        // fresh output target without being read.
        if (!stream.CanWrite) {
          Xml.Load(stream);

          XmlNode rootNode = Xml.DocumentElement;

          if (rootNode == null) {
            result = false;
          } else {
            Version = GetVersionAttribute(rootNode, "fileVersion");

            VelmerixVersion expectedVersion = new VelmerixVersion {
              VersionString2Dig = version
            };
            result = rootNode.Name == rootName;
            result &= Version.Major <= expectedVersion.Major;
          }
        } else {
          result = true;
          Version = new VelmerixVersion(version);
        }
      } catch (XmlException) {
        result = false;
      } catch (ArgumentException) {
        result = false;
      } catch (IOException) {
        result = false;
      } catch (UnauthorizedAccessException) {
        result = false;
      } catch (System.Security.SecurityException) {
        result = false;
      } catch (NotSupportedException) {
        result = false;
      }

      if (result) {
        StreamLocation = stream;
        Location = new Uri(new Uri("file:///"), fileName);
      }

      return result;
    }

    /// <summary>Gets the absolute path relative to the execution directory.</summary>
    /// <param name="target">The target path to convert to an absolute (relative path).</param>
    /// <returns>The target path converted to an absolute path.</returns>
    protected string GetAbsolutePath(string target) {
      // Unescaped first so that encoded text such as "%20" is parsed as the character it stands
      // for.
      target = Uri.UnescapeDataString(target);

      Uri targetAsUri = new Uri(target, UriKind.RelativeOrAbsolute);
      if (targetAsUri.IsAbsoluteUri) {
        return targetAsUri.ToString();
      }

      // Throws when Location is null, i.e. before a successful CanHandle.
      return new Uri(Location, targetAsUri).ToString();
    }

    /// <summary>Gets a relative path from current location to target path.</summary>
    /// <param name="target">The target path.</param>
    /// <returns>
    /// Returns a relative path from current directory/file to the target path.
    /// </returns>
    /// <remarks>
    /// In case the resource is a stream the original input will be returned.
    /// </remarks>
    protected string GetRelativePath(string target) {
      string result;
      // For stream storages Location is built from the file name alone, so making paths relative
      // to it would be meaningless.
      if (StreamLocation != null) {
        result = target;
      } else {
        var targetAsUri = new Uri(target, UriKind.RelativeOrAbsolute);
        result = targetAsUri.IsAbsoluteUri
          ? Location.MakeRelativeUri(targetAsUri).ToString()
          : targetAsUri.ToString();
      }

      return result;
    }

    /// <summary>Writes the current data structure to the file (the file path has already been calculated).</summary>
    protected virtual void Write() {
      // CloseOutput also closes StreamLocation when the writer closes, so a stream target can only
      // be written once.
      XmlWriterSettings writerSettings = new XmlWriterSettings {
        CloseOutput = true,
        ConformanceLevel = ConformanceLevel.Document,
        Indent = true
      };

      XmlWriter writer = StreamLocation != null
        ? XmlWriter.Create(StreamLocation, writerSettings)
        : XmlWriter.Create(Location.LocalPath, writerSettings);

      xml.WriteTo(writer);

      // Closing flushes the writer; without it the file or stream may stay incomplete.
      writer.Close();
    }
  }
}
