using System.Configuration;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace veldaza.Tests
{
    static class ModuleInit
    {
        /// <summary>
        /// Under Mono, the first System.Web.HttpUtility call starts System.Web's configuration,
        /// which replaces ConfigurationManager's config system with one that reads web.config,
        /// so appSettings from veldaza.Tests.dll.config vanish. Windows does not do this.
        /// Make that switch happen now, then put the application's config system back.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepAppSettings()
        {
            FieldInfo field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object appConfig = field?.GetValue(null);
            System.Web.HttpUtility.UrlEncode(" ");
            if (appConfig != null)
                field.SetValue(null, appConfig);
        }
    }
}
