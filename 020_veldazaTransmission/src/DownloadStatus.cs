namespace veldaza.Transmission
{
    /// <summary>
    /// State of a download. A new download waits; Start asks a paused one back into the queue; Stop
    /// pauses it (a running one ends its transfer); Stopping is the end of a download that failed,
    /// which its callers treat as final like Complete. Wait is what a caller that starts the download
    /// itself sets first.
    /// </summary>
    public enum DownloadStatus
    {
        Waiting,
        Wait,
        Start,
        Downloading,
        Stop,
        Stopping,
        Complete
    }
}
