namespace veldaza.DallaVel.WPF.View.Dialogs
{
    /// <summary>Which of YunMessageBox's two layouts shows: success or failure.</summary>
    public enum YunMessageBoxImageType
    {
        Right,
        Error
    }
}
