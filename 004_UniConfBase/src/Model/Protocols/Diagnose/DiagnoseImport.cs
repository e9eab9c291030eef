using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using DE.Velmerix.UniConf.Model.Diagnose.Parser;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Reads diagnose definitions (XML files of the DiagnoseDefinition schema).
    /// </summary>
    public static class DiagnoseImport
    {
        /// <summary>Name of the OBD2 definition template embedded in this assembly.</summary>
        private const string TemplateResource = "DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2DiagnoseDefinitionTemplate.xml";

        /// <summary>
        /// Reads the diagnose definition of a file.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The definition, or null if the file cannot be read as one.</returns>
        public static DiagnoseDef ReadDiagnoseDefinition(string path)
        {
            // Any failure to open or deserialize, such as a missing file or XML that doesn't fit
            // the schema, is logged and becomes null, so callers only test for null.
            try
            {
                using (Stream stream = File.OpenRead(path))
                {
                    return Read(stream);
                }
            }
            catch (Exception e)
            {
                LLog.Warn(string.Format("Diagnose definition '{0}' not readable.", path), e);
                return null;
            }
        }

        /// <summary>
        /// Reads the OBD2 definition template that ships with this assembly.
        /// </summary>
        /// <returns>The template, or null if it cannot be read.</returns>
        public static DiagnoseDef ReadDiagnoseDefinitionTemplate()
        {
            try
            {
                using (Stream stream = typeof(DiagnoseImport).Assembly.GetManifestResourceStream(TemplateResource))
                {
                    // GetManifestResourceStream yields null when no resource has this name, for
                    // example after the template or its namespace is renamed.
                    return stream == null ? null : Read(stream);
                }
            }
            catch (Exception e)
            {
                LLog.Warn("OBD2 diagnose definition template not readable.", e);
                return null;
            }
        }

        private static DiagnoseDef Read(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof(DiagnoseDef));
            // The reader doesn't close the stream; the caller's using block does.
            using (XmlReader reader = XmlReader.Create(stream))
            {
                return (DiagnoseDef)ser.Deserialize(reader);
            }
        }
    }
}
