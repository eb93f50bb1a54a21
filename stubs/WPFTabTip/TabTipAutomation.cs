// Stands in for WPFTabTip (not served here): a plain on-screen keyboard hook. The element types
// bound to it open the Windows touch keyboard (TabTip.exe) when they get the keyboard focus, if
// that program is there and hardware keyboards are ignored.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace WPFTabTip
{
    public enum HardwareKeyboardIgnoreOptions
    {
        DoNotIgnore,
        IgnoreAll
    }

    public static class TabTipAutomation
    {
        private static readonly string TabTipPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");

        public static HardwareKeyboardIgnoreOptions IgnoreHardwareKeyboard { get; set; }

        public static void BindTo<T>() where T : UIElement
        {
            EventManager.RegisterClassHandler(typeof(T), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler((sender, e) =>
            {
                if (IgnoreHardwareKeyboard == HardwareKeyboardIgnoreOptions.IgnoreAll && File.Exists(TabTipPath))
                    Process.Start(TabTipPath);
            }));
        }
    }
}
