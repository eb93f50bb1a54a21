/*
 * Data holder for a group assessment, with title, scores, status, course id and its
 * ExerciseItemModel list, filled from page data in preview or read from the terminal pool.
 */
using System.Collections.Generic;
using veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage;

namespace veldaza.CloudCude.Evaluate.Model
{
    public class GroupExerciseRecords
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public double TotalScore { get; set; }

        public IList<ExerciseItemModel> CubeTrainingList { get; set; }

        public int CubeCourseId { get; set; }

        public int Status { get; set; }

        public double UserScore { get; set; }

    }
}
