/*
 * Base for output streams that OutputStreamFactory matches by CanHandle and
 * OutputVersion.VersionInt. OutputType starts at None and can be set; the version object is
 * created once and only exposed for reading, so any change has to be made on that object.
 */
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    public abstract class AbstractOutputStream : IOutputStream {
        private LoggerOutputType outputType;
        private VelmerixVersion version;

        protected AbstractOutputStream() {
            outputType = LoggerOutputType.None;
            version = new VelmerixVersion();
        }

        public LoggerOutputType OutputType {
            get { return outputType; }
            set { outputType = value; }
        }

        public VelmerixVersion OutputVersion {
            get { return version; }
        }

        public abstract uint Write(byte[] values);
        public abstract bool CanHandle(string output);
    }
}
