namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// The program's message boxes: mainShadow shades the main window while one is open.
    /// </summary>
    public static class JMessageBox
    {
        /// <summary>A message with an OK button.</summary>
        public static void Show(bool mainShadow, string message)
        {
            new InfoMessageBox(mainShadow, message).ShowDialog();
        }

        /// <summary>A question; true when answered with fButton (default "确定").</summary>
        public static bool ShowDialog(bool mainShadow, string fButton, string message, string caption)
        {
            return new InfoDialog(mainShadow, fButton, message, caption).ShowDialog() == true;
        }

        /// <summary>A warning before an action that can't be undone; true when answered with fButton.</summary>
        public static bool WarningDialog(bool mainShadow, string fButton, string message, string caption = null)
        {
            return new WarningDialog(mainShadow, fButton, message, caption).ShowDialog() == true;
        }
    }
}
