namespace DE.Velmerix.UniConf.Base
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager => resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("DE.Velmerix.UniConf.Base.Resources", typeof(Resources).Assembly));

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ArgumentException => ResourceManager.GetString("ArgumentException", resourceCulture);

        internal static string ArgumentExceptionAdd => ResourceManager.GetString("ArgumentExceptionAdd", resourceCulture);

        internal static string ArgumentExceptionProxy => ResourceManager.GetString("ArgumentExceptionProxy", resourceCulture);

        internal static string ArgumentExceptionType => ResourceManager.GetString("ArgumentExceptionType", resourceCulture);

        internal static string ArgumentExceptionValue => ResourceManager.GetString("ArgumentExceptionValue", resourceCulture);

        internal static string ArgumentNullException => ResourceManager.GetString("ArgumentNullException", resourceCulture);

        internal static string ArrayIndexArgument => ResourceManager.GetString("ArrayIndexArgument", resourceCulture);

        internal static string ArrayIndexInvalid => ResourceManager.GetString("ArrayIndexInvalid", resourceCulture);

        internal static string Backslash => ResourceManager.GetString("Backslash", resourceCulture);

        internal static string BackslashEscape => ResourceManager.GetString("BackslashEscape", resourceCulture);

        internal static string BadProtocolLayerType => ResourceManager.GetString("BadProtocolLayerType", resourceCulture);

        internal static string Description => ResourceManager.GetString("Description", resourceCulture);

        internal static string DescriptionOutOfRange => ResourceManager.GetString("DescriptionOutOfRange", resourceCulture);

        internal static string ExceptionChannelDeviceSet => ResourceManager.GetString("ExceptionChannelDeviceSet", resourceCulture);

        internal static string InvalidFileName => ResourceManager.GetString("InvalidFileName", resourceCulture);

        internal static string InvalidOperationException => ResourceManager.GetString("InvalidOperationException", resourceCulture);

        internal static string InvalidOperationExceptionCanHandle => ResourceManager.GetString("InvalidOperationExceptionCanHandle", resourceCulture);

        internal static string InvalidOperationExceptionCard => ResourceManager.GetString("InvalidOperationExceptionCard", resourceCulture);

        internal static string InvalidOperationExceptionCcpCommand => ResourceManager.GetString("InvalidOperationExceptionCcpCommand", resourceCulture);

        internal static string InvalidOperationExceptionConfiguration => ResourceManager.GetString("InvalidOperationExceptionConfiguration", resourceCulture);

        internal static string InvalidOperationExceptionConverter => ResourceManager.GetString("InvalidOperationExceptionConverter", resourceCulture);

        internal static string InvalidOperationExceptionDay => ResourceManager.GetString("InvalidOperationExceptionDay", resourceCulture);

        internal static string InvalidOperationExceptionDevice => ResourceManager.GetString("InvalidOperationExceptionDevice", resourceCulture);

        internal static string InvalidOperationExceptionDurationEnd => ResourceManager.GetString("InvalidOperationExceptionDurationEnd", resourceCulture);

        internal static string InvalidOperationExceptionDurationPeriod => ResourceManager.GetString("InvalidOperationExceptionDurationPeriod", resourceCulture);

        internal static string InvalidOperationExceptionDurationStartUp => ResourceManager.GetString("InvalidOperationExceptionDurationStartUp", resourceCulture);

        internal static string InvalidOperationExceptionErrorValue => ResourceManager.GetString("InvalidOperationExceptionErrorValue", resourceCulture);

        internal static string InvalidOperationExceptionFastRetryTime => ResourceManager.GetString("InvalidOperationExceptionFastRetryTime", resourceCulture);

        internal static string InvalidOperationExceptionFilterCondition => ResourceManager.GetString("InvalidOperationExceptionFilterCondition", resourceCulture);

        internal static string InvalidOperationExceptionFilterGroup => ResourceManager.GetString("InvalidOperationExceptionFilterGroup", resourceCulture);

        internal static string InvalidOperationExceptionInterface => ResourceManager.GetString("InvalidOperationExceptionInterface", resourceCulture);

        internal static string InvalidOperationExceptionLoad => ResourceManager.GetString("InvalidOperationExceptionLoad", resourceCulture);

        internal static string InvalidOperationExceptionLocation => ResourceManager.GetString("InvalidOperationExceptionLocation", resourceCulture);

        internal static string InvalidOperationExceptionProject => ResourceManager.GetString("InvalidOperationExceptionProject", resourceCulture);

        internal static string InvalidOperationExceptionSeries => ResourceManager.GetString("InvalidOperationExceptionSeries", resourceCulture);

        internal static string InvalidOperationExceptionSetSignal => ResourceManager.GetString("InvalidOperationExceptionSetSignal", resourceCulture);

        internal static string InvalidOperationExceptionSignal => ResourceManager.GetString("InvalidOperationExceptionSignal", resourceCulture);

        internal static string InvalidOperationExceptionSignalSource => ResourceManager.GetString("InvalidOperationExceptionSignalSource", resourceCulture);

        internal static string InvalidOperationExceptionSlowRetryTime => ResourceManager.GetString("InvalidOperationExceptionSlowRetryTime", resourceCulture);

        internal static string InvalidOperationExceptionTrigger => ResourceManager.GetString("InvalidOperationExceptionTrigger", resourceCulture);

        internal static string InvalidOperationExceptionType => ResourceManager.GetString("InvalidOperationExceptionType", resourceCulture);

        internal static string InvalidOperationExceptionTypeSet => ResourceManager.GetString("InvalidOperationExceptionTypeSet", resourceCulture);

        internal static string ModuleName => ResourceManager.GetString("ModuleName", resourceCulture);

        internal static string ModuleNameOutOfRange => ResourceManager.GetString("ModuleNameOutOfRange", resourceCulture);

        internal static string NameSingleShot => ResourceManager.GetString("NameSingleShot", resourceCulture);

        internal static string NotSupportedExceptionFtp => ResourceManager.GetString("NotSupportedExceptionFtp", resourceCulture);

        internal static string Revision => ResourceManager.GetString("Revision", resourceCulture);

        internal static string RevisionOutOfRange => ResourceManager.GetString("RevisionOutOfRange", resourceCulture);

        internal static string UriFileScheme => ResourceManager.GetString("UriFileScheme", resourceCulture);

        internal static string UserAbort => ResourceManager.GetString("UserAbort", resourceCulture);

        internal static string Version => ResourceManager.GetString("Version", resourceCulture);

        internal static string VersionOutOfRange => ResourceManager.GetString("VersionOutOfRange", resourceCulture);
    }
}
