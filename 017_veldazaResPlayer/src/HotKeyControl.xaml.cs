/*
 * Player states, plus the callback signature used to report a status change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

public enum PlayStatus
{
    Play,
    Pause,
    Stop,
    Error,
    Init
}

public delegate void PlayStatusChangedHander(PlayStatus value);
