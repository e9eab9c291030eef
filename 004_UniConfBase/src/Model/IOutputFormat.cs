using System;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Storage;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Interface for a output format wich provides all necessary methods and properties for a new output / data format
    /// </summary>
    public interface IOutputFormat
    {
        /// <summary>
        /// Commentary
        /// </summary>
        string Comment { get; set; }
        /// <summary>
        /// Dataformat as string
        /// </summary>
        string DataType { get; }
        /// <summary>
        /// Pattern for file comments
        /// </summary>
        string FileCommentPattern { get; set; }
        /// <summary>
        /// Pattern for Files
        /// </summary>
        string FilePattern { get; set; }
        /// <summary>
        /// Pattern for group names
        /// </summary>
        string GroupNamePattern { get; set; }
        /// <summary>
        /// List of segmentations
        /// </summary>
        Collection<ISegmentation> Segmentations { get; }
        /// <summary>
        /// Storage where the data are stored
        /// </summary>
        IDataStorage Target { get; set; }
        /// <summary>
        /// Log events inside Data portal
        /// </summary>
        bool LogEvents { get; set; }
        /// <summary>
        /// Log events inside Data portal extended
        /// </summary>
        bool ExtendedLogEvents { get; set; }
        /// <summary>
        /// Times zone for log filename creation
        /// </summary>
        TimeZoneInfo TimeZone { get; set; }
        /// <summary>
        /// append a segmentation at the end
        /// </summary>
        /// <param name="segmentation">Segmentation to be added</param>
        void AddSegmentation(ISegmentation segmentation);
        /// <summary>
        /// Remove a segmentation from the list of segmentations
        /// </summary>
        /// <param name="segmentation">Segmentation</param>
        /// <returns>Whether the given segmentation was found in list (nd got removed) or not</returns>
        bool RemoveSegmentation(ISegmentation segmentation);

        /// <summary>
        /// Holds the command line, working directory, wait time and visibility for a secondary
        /// step. Unlike Segmentations there are no add or remove methods; the object is replaced as
        /// a whole through the setter.
        /// </summary>
        ISecondaryProcessing SecondaryProcessing { get; set; }
    }
}
