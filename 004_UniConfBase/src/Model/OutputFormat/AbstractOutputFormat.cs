using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Storage;
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.OutputFormat
{
    /// <summary>
    /// Represents the parent class of every type of output format. Contains the basic attributes
    /// that are shared between different output formats.
    /// </summary>
    public abstract class AbstractOutputFormat : IOutputFormat
    {

        private string filePattern;
        private bool logEvents;
        private bool extendedLogEvents;
        private TimeZoneInfo timeZone;
        private Collection<ISegmentation> segmentations;
        private IDataStorage target;

        /// <summary>
        /// GroupNamePattern, SecondaryProcessing and Target are not set here and start null;
        /// LogEvents and ExtendedLogEvents start false.
        /// </summary>
        protected AbstractOutputFormat()
        {
            filePattern = string.Empty;
            segmentations = new Collection<ISegmentation>();
            timeZone = TimeZoneInfo.Local;
            Comment = string.Empty;
            FileCommentPattern = string.Empty;
        }

        public string Comment { get; set; }

        public string FileCommentPattern { get; set; }

        /// <summary>
        /// Never null: the setter rejects null, so use an empty string for "no pattern".
        /// </summary>
        public string FilePattern
        {
            get
            {
                return filePattern;
            }
            set
            {
                if (value == null)
                {
                   // In a setter the current method's name is set_FilePattern, so that is the
                   // parameter name reported.
                   throw new System.ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                            }
                filePattern = value;
            }
        }

        public string GroupNamePattern { get; set; }

        public ISecondaryProcessing SecondaryProcessing { get; set; }

        /// <summary>
        /// The collection itself is returned. Items added to it directly skip the duplicate check
        /// and zero-id handling of AddSegmentation.
        /// </summary>
        public Collection<ISegmentation> Segmentations
        {
            get
            {
                return segmentations;
            }
        }

        public IDataStorage Target
        {
            get
            {
                return target;
            }
            set
            {
                target = value;
            }
        }

        public Boolean LogEvents
        {
            get
            {
                return logEvents;
            }
            set
            {
                logEvents = value;
            }
        }

        public Boolean ExtendedLogEvents
        {
            get
            {
                return extendedLogEvents;
            }
            set
            {
                extendedLogEvents = value;
            }
        }

        /// <summary>
        /// Never null: assigning null falls back to the local time zone.
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            get {
                return timeZone;
            }
            set
            {
                if (value == null)
                {
                    timeZone = TimeZoneInfo.Local;
                }
                else
                {
                    timeZone = value;
                }
            }
        }

        /// <summary>
        /// Adds an <see cref="ISegmentation"/> instance to the current output format.
        /// </summary>
        /// <param name="segmentation">
        /// The segmentation to be added.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <para>Thrown when a segmentation with the same identifier is already added
        /// to the output format.</para>
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <para>Thrown when the argument <c>segmentation</c> is <c>null</c>.</para>
        /// </exception>
        public void AddSegmentation(ISegmentation segmentation)
        {
            // Rejects a second segmentation with the same Id, including re-adding the same
            // instance. The argument is changed before it is stored.
            if (segmentation == null)
            {
                throw new System.ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            // The ids already in use are gathered in the same pass as the duplicate check.
            System.Collections.Generic.List<uint> list = new System.Collections.Generic.List<uint>();
            foreach (ISegmentation segmentationObject in segmentations)
            {
                if (segmentationObject.Id == segmentation.Id)
                {
                    System.Reflection.ParameterInfo[] parameters = System.Reflection.MethodBase.GetCurrentMethod().GetParameters();
                    throw new System.ArgumentException(Resources.ArgumentExceptionAdd, parameters[0].Name);
                }
                list.Add(segmentationObject.Id);
            }
            // An Id of 0 means "not yet assigned". Such a segmentation gets a free id chosen from
            // the ids gathered above.
            if (segmentation.Id == 0u)
            {
                segmentation.Id = DE.Velmerix.UniConf.Base.Basics.IdManager.GetAvailableId(list);
            }
            segmentations.Add(segmentation);
        }

        /// <summary>
        /// Removes an <see cref="ISegmentation"/> instance from the current output format.
        /// </summary>
        /// <param name="segmentation">
        /// The segmentation to be removed.
        /// </param>
        /// <returns>
        /// <c>true</c> if the segmentation is removed; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>Thrown when the argument <c>segmentation</c> is <c>null</c>.</para>
        /// </exception>
        public bool RemoveSegmentation(ISegmentation segmentation)
        {
            // Removal uses the collection's default equality. Returns false when the segmentation
            // is not present.
            if (segmentation == null)
            {
                throw new System.ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            return segmentations.Remove(segmentation);
        }

        public abstract string DataType { get; }
    }
}
