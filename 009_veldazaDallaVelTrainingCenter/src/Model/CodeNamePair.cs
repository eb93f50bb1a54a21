namespace veldaza.DallaVel.TrainingCenter.Model
{
    /// <summary>
    /// An entry of a list shown by name and acted on by code (a "MagicControl" number, a course id).
    /// </summary>
    public class CodeNamePair
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
