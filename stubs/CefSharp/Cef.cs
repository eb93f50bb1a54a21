// Stands in for CefSharp (the Chromium browser host, not served here): a plain host that renders
// nothing. Cef keeps whether the host is initialised.
namespace CefSharp
{
    public class CefSettings
    {
        public string CachePath { get; set; }
        public string Locale { get; set; }
        public string LogFile { get; set; }
        public string AcceptLanguageList { get; set; }
    }

    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettings settings)
        {
            if (IsInitialized)
                return false;
            return IsInitialized = true;
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }
}
