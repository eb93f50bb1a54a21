/*
 * Flat question records linked only by id. DtQuestionImages and DtOption point at DtQuestion.ID
 * through QuestionID, and DtOptionImages points at DtOption.ID through OptionID. A full question
 * with its options and images is rebuilt by matching these keys.
 */
using Newtonsoft.Json;
using ssk.Model;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    public class DtQuestion
    {
        public int ID { get; set; }
        public string QuesTitle { get; set; }
        public string Analysis { get; set; }
        public string QuesType { get; set; }
        /// <summary>
        /// The type, right and error flags and the right answer are all held as text, not as typed
        /// values.
        /// </summary>
        public string IsRight { get; set; }
        public string IsError { get; set; }
        public string RightAnswerStr { get; set; }
    }
    public class DtQuestionImages
    {
        public int QuestionID { get; set; }
        public string ImageUrl { get; set; }
    }
    public class DtOption
    {
        public int ID { get; set; }
        public int QuestionID { get; set; }
        public string OptionTitle { get; set; }
        public string UserAnswer { get; set; }
    }
    public class DtOptionImages
    {
        public int OptionID { get; set; }
        public string ImageUrl { get; set; }
    }
}
