using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class ResCcp
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan=new ResourceManager("DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp.ResCcp", typeof(ResCcp).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture=value;
            }
        }

        internal static string InvalidOperationFromA2L => ResourceManager.GetString("InvalidOperationFromA2L", resourceCulture);

        internal ResCcp()
        {
        }
    }
}
