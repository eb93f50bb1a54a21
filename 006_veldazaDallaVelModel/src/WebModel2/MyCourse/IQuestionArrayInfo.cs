using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2.MyCourse
{
    /// <summary>A group of a work page's questions.</summary>
    public interface IQuestionArrayInfo
    {
        IList<IQuestionInfo> QuestionModels { get; }
    }
}
