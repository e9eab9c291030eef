using System;

namespace NS.J1939
{
    /// <summary>
    /// Names the XML element that depicts a J1939 model class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class XmlClassDepiction : Attribute
    {
        /// <summary>
        /// Name of the XML element
        /// </summary>
        public string ElementName { get; set; }
    }
}
