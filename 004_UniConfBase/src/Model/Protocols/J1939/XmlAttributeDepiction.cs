using System;

namespace NS.J1939
{
    /// <summary>
    /// Names the XML attribute that depicts a property of a J1939 model class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class XmlAttributeDepiction : Attribute
    {
        /// <summary>
        /// Name of the XML element holding the attribute
        /// </summary>
        public string ElementName { get; set; }

        /// <summary>
        /// Name of the attribute
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Whether the attribute must be present
        /// </summary>
        public bool IsNecessary { get; set; }
    }
}
