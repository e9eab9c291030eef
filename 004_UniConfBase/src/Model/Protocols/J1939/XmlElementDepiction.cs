using System;

namespace NS.J1939
{
    /// <summary>
    /// Names the XML element that depicts a property of a J1939 model class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class XmlElementDepiction : Attribute
    {
        /// <summary>
        /// Name of the XML element
        /// </summary>
        public string ElementName { get; set; }

        /// <summary>
        /// Name of the field the element stands for
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Whether the element must be present
        /// </summary>
        public bool IsNecessary { get; set; }
    }
}
