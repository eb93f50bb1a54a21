using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    /// <summary>An exercise read from an editor task file, with its questions, before it is posted.</summary>
    public class CubeExerciseModel
    {
        public string Name { get; set; }
        public string Mission { get; set; }
        public string MissionDesc { get; set; }
        public string Taget { get; set; }
        public int TaskType { get; set; }
        public int TimeLimit { get; set; }
        public bool IsAllowRedo { get; set; }
        public int TimeToViewAnswer { get; set; }
        public bool IsValidate { get; set; }
        public List<CubeQuestionModel> Questions { get; set; }
    }
}
