using System;
using System.Xml;
using System.Globalization;
using DE.Velmerix.UniConf.Base.Basics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation {
  /// <summary>Defines the basic functionality for serializing/deserializing 'VelmerixStorageStructure' related configuration data.</summary>
  public abstract class AbstractXmlSerialize {
    /// <summary>Roundtrip format string for floating point values serialization.</summary>
    private const string FormatRoundTrip = "r";

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#",
      Justification = "optimization for usage")]
    internal static void AddAttribute(XmlNode node, string name, uint value) {
      // The invariant culture keeps the text free of culture-specific formatting, so the readers
      // can parse it back.
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, string value) {
      // The node must belong to a document, because an XmlDocument itself has a null
      // OwnerDocument.
      XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);

      attribute.Value = value;

      // Appending an attribute whose name already exists on the node replaces the old one, so
      // writing the same name twice keeps only the last value.
      node.Attributes.Append(attribute);
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#",
      Justification = "optimization for usage")]
    internal static void AddAttribute(XmlNode node, string name, bool value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node (R2)</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#",
    Justification = "optimization for usage")]
    internal static void AddAttribute(XmlNode node, string name, double value) {
      // The "r" format keeps enough digits for the double GetAttribute overload, which parses with
      // the invariant culture, to reproduce the same value.
      AddAttribute(node, name, value.ToString(FormatRoundTrip, CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#",
      Justification = "optimization for usage")]
    internal static void AddAttribute(XmlNode node, string name, VelmerixVersion value) {
      // VersionString is read directly, so value must not be null.
      AddAttribute(node, name, value.VersionString);
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#",
      Justification = "optimization for usage")]
    internal static void AddAttribute(XmlNode node, string name, long value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    [SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "2#",
      Justification = "optimization for usage")]
    internal static void AddAttribute(XmlNode node, string name, ulong value) {
      AddAttribute(node, name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>Adds an attribute as node to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddAttribute(XmlNode node, string name, byte[] value) {
      // Unlike AddArrayNode, no line breaks are inserted, so the value stays on one attribute
      // line. A null array throws ArgumentNullException.
      AddAttribute(node, name, Convert.ToBase64String(value));
    }

    /// <summary>Adds a byte field as node to a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="name">The name.</param>
    /// <param name="value">The value.</param>
    internal static void AddArrayNode(XmlNode node, string name, byte[] value) {
      XmlNode valueNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, name, null);
      // Line breaks are inserted every 76 characters. Convert.FromBase64String skips whitespace,
      // so GetArrayNode reads the text back unchanged.
      valueNode.InnerText = Convert.ToBase64String(value, Base64FormattingOptions.InsertLineBreaks);
      node.AppendChild(valueNode);
    }

    /// <summary>Gets the attribute as byte field from a node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The name.</param>
    /// <returns>The value.</returns>
    internal static byte[] GetArrayAttribute(XmlNode node, string attribute) {
      return Convert.FromBase64String(GetAttribute(node, attribute));
    }

    /// <summary>Gets the byte field as node from a sub-node.</summary>
    /// <param name="node">The node.</param>
    /// <param name="nodeName">The name.</param>
    /// <returns>The value.</returns>
    internal static byte[] GetArrayNode(XmlNode node, string nodeName) {
      // Stays null when no child element has exactly this name (ordinal, case-sensitive). Only the
      // first match is decoded.
      byte[] ret = null;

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
      // A missing attribute gives an empty string, not null. The numeric and boolean readers
      // therefore fall back to their defaults, and GetArrayAttribute decodes it to an empty array.
      return GetAttribute(node, attribute, String.Empty);
    }

    /// <summary>Gets an attribute as string.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The attribute value, <paramref name="defaultValue" /> if no such attribute eists within the node.</returns>
    internal static string GetAttribute(XmlNode node, string attribute, string defaultValue) {
      string value;

      XmlNode itemNode = node.Attributes.GetNamedItem(attribute);
      if (itemNode != null) {
        value = itemNode.Value;
      } else {
        value = defaultValue;
      }

      return value;
    }

    /// <summary>Gets an attribute as boolean.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The parsed value of successful, <paramref name="defaultValue" /> otherwise.</returns>
    internal static bool GetAttribute(XmlNode node, string attribute, bool defaultValue) {
      bool value;

      // Missing and unparsable attributes both end here, so neither can be told apart from the
      // default. Boolean.TryParse ignores case, so "True" written by AddAttribute reads back.
      if (!Boolean.TryParse(GetAttribute(node, attribute), out value)) {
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

      // This overload and the uint one parse with the current culture, unlike the long, ulong and
      // double overloads, which use the invariant culture.
      if (!Int32.TryParse(GetAttribute(node, attribute), out value)) {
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

      if (!UInt32.TryParse(GetAttribute(node, attribute), out value)) {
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

      string stringValue = GetAttribute(node, attribute);
      if (!Double.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) {
        // Some runtimes format Double.MaxValue and MinValue by default as rounded text that lies
        // beyond the double range, and TryParse rejects it. This maps exactly that invariant text
        // back to the limit values. stringValue is never null because a missing attribute yields
        // an empty string.
        if (stringValue.Equals(Double.MaxValue.ToString(CultureInfo.InvariantCulture))) {
          value = Double.MaxValue;
        } else if (stringValue.Equals(Double.MinValue.ToString(CultureInfo.InvariantCulture))) {
          value = Double.MinValue;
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

      // NumberStyles.Integer allows surrounding whitespace and a leading sign. In the ulong
      // overload a negative text fails and gives the default.
      if (!Int64.TryParse(GetAttribute(node, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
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

      if (!UInt64.TryParse(GetAttribute(node, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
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
      return TimeZoneInfo.FromSerializedString(GetAttribute(node, attribute));
    }

    /// <summary>Gets an attribute as float.</summary>
    /// <param name="node">The node.</param>
    /// <param name="attribute">The attribute.</param>
    /// <returns>The parsed value if successful, 0.0 otherwise.</returns>
    internal static double GetFloatingAttribute(XmlNode node, string attribute) {
      return GetAttribute(node, attribute, 0.0);
    }
  }
}
