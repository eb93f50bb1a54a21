/*
 * Wraps an IQuestionArrayInfo for display. The constructor copies each same-named public property
 * from the source onto this object by reflection. It then wraps each question in a
 * QuestionInfoViewModel and assigns display numbers.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using log4net;
using Newtonsoft.Json;
using ssk.Model;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace veldaza.DallaVel.WPF.Model.CoursePackage.WorkPage
{
    public class QuestionArrayInfoViewModel : abstractBaseInfo
    {
        public string WorkPageTitle { get; set; }
        public string GroupTitle { get; set; }
        public decimal Score { get; set; }
        
        private IList<QuestionInfoViewModel> _questionModels = new List<QuestionInfoViewModel>();
        public IList<QuestionInfoViewModel> QuestionViewModels
        {
            get { return _questionModels; }
            set 
            {
                _questionModels = value;
                NotifyPropertyChanged("QuestionViewModels"); 
            }
        }
        public QuestionArrayInfoViewModel(IQuestionArrayInfo info)
        {
            // Properties of info's runtime type that have no same-named property here are skipped.
            // A matching property receives the source value as it is.
            foreach (var pi in info.GetType().GetProperties())
            {
                var selpi = GetType().GetProperty(pi.Name);
                if (selpi != null)
                    selpi.SetValue(this, pi.GetValue(info, null), null);
            }
            // Numbering skips the news and translate patterns. For example, the pattern sequence
            // choice, news, choice gets "1", no number, and "2".
            int num = 1;
            foreach (var itemQAI in info.QuestionModels)
            {
                var cqvm = new QuestionInfoViewModel(itemQAI);
                if (itemQAI.Pattern != veldaza.DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.news && 
                    itemQAI.Pattern != veldaza.DallaVel.Model.WebModel2.MyCourse.CubeQuestionPatternEnum.translate)
                {
                    cqvm.Numb = num.ToString();
                    num = num + 1;
                }
                _questionModels.Add(cqvm);
            }
        }
    }
}
