using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse.Training
{
    /// <summary>An exercise posted into a course's folder: its settings, its questions and the task file's address.</summary>
    public class AddCubeExerciseInputModel
    {
        public CubeExerciseInfo CubeExerciseModel { get; set; }
        public List<CubeQuestionModel> QuestionModels { get; set; }
        public int CoursePackageDirId { get; set; }
        public int TaskMapID { get; set; }
        public string Url { get; set; }
    }
}
