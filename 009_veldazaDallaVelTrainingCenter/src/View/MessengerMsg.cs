namespace veldaza.DallaVel.TrainingCenter.View
{
    /// <summary>
    /// Messenger tokens, and the "MagicControl" numbers sent under them, shared by the views.
    /// </summary>
    public static class MessengerMsg
    {
        public const string MagicControl = "MagicControl";
        public const string UpdateCourse = "UpdateCourse";
        public const string ChoiceExamCollection = "ChoiceExamCollection";
        public const string ChoiceTestCollection = "ChoiceTestCollection";

        /// <summary>Shows the main window's shadow behind a dialog.</summary>
        public const int ShowShadowMessage = 91;
        public const int HideShadowMessage = 92;
    }
}
