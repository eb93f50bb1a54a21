/*
 * One result page of question-bank items, with the count held separately from Items.
 */
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.QuestionBank
{
    public class QuestionBankReceiveModel
    {
        public int TotalCount { get; set; }
        public IList<QuestionBankModel> Items { get; set; }
    }
}
