using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Adorners
{
    /// <summary>
    /// Strongly typed access to the localized messages
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class FlowResources
    {
        private static ResourceManager resourceManager;
        private static CultureInfo resourceCulture;

        internal FlowResources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager(EmbeddedResources.GetString(1591), typeof(FlowResources).Assembly);
                }
                return resourceManager;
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
                resourceCulture = value;
            }
        }

        internal static string AdjustDestinationPointError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1600), resourceCulture);
            }
        }

        internal static string AdjustOriginPointError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1655), resourceCulture);
            }
        }

        internal static string Author
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1700), resourceCulture);
            }
        }

        internal static string CaptionOwnership
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1713), resourceCulture);
            }
        }

        internal static string ChangePointsError
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1746), resourceCulture);
            }
        }

        internal static string Evaluation
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1781), resourceCulture);
            }
        }

        internal static string OutOfArea
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1802), resourceCulture);
            }
        }

        internal static string Web
        {
            get
            {
                return ResourceManager.GetString(EmbeddedResources.GetString(1821), resourceCulture);
            }
        }
    }
}
