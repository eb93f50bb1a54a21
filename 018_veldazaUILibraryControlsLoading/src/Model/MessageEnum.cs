namespace veldaza.UILibrary.Model
{
    /// <summary>
    /// Kind of a CustomerMssageBox: which buttons it shows.
    /// </summary>
    public enum MessageEnum
    {
        /// <summary>One OK button.</summary>
        Information,
        /// <summary>Yes and No; Result tells which was pressed.</summary>
        YesNo,
        /// <summary>One OK button.</summary>
        Error
    }
}
