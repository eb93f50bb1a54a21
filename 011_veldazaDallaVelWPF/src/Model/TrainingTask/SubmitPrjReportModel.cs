using System;
using System.Collections.Generic;

namespace veldaza.DallaVel.WPF.Model.TrainingTask
{
    /// <summary>
    /// 报告查看与评分--名义子对象--提交或者保存报告实体
    /// </summary>
    public class GroupEvaluateInput
    {
        /// <summary>
        /// 项目训练Id
        /// </summary>
        public int PTTaskId { get; set; }

        /// <summary>
        /// 项目训练-工位Id
        /// </summary>
        public int PTTaskGroupId { get; set; }

        /// <summary>
        /// 分组评价
        /// </summary>
        public string PTComment { get; set; }

        /// <summary>
        /// 分组评分
        /// </summary>
        public decimal PTScore { get; set; }
    }

    /// <summary>
    /// 报告查看与评分--名义子对象--试题对象
    /// </summary>
    public class PTReportModel
    {
        /// <summary>
        /// 项目训练报告试卷表ID
        /// </summary>            
        public int Id { get; set; }
        /// <summary>
        /// 试卷名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 总分 = 教师评分+个人报告评分
        /// </summary>
        public decimal TotalScore { get; set; }
        /// <summary>
        /// 个人报告评分
        /// </summary>
        public decimal UserScore { get; set; }
        /// <summary>
        /// 试卷下的试题集合
        /// </summary>
        public IList<PTReportQuestionModel> Questions { get; set; }
        /// <summary>
        /// 是否提交或保存 true：提交
        /// </summary>
        public bool IsSubmit { get; set; }
    }

    /// <summary>
    /// 报告查看与评分--名义子对象--试卷试题对象
    /// </summary>
    public class PTReportQuestionModel
    {
        /// <summary>
        /// ID
        /// </summary>            
        public int Id { get; set; }
        /// <summary>
        /// 试题类型。数字编程不以考试为名的任务需要改造此类型
        /// </summary>
        public CubeQuestionPatternEnum Pattern { get; set; }
        /// <summary>
        /// 试题类型。数字编程不以考试为名的任务需要改造此类型
        /// </summary>
        public string PatternStr
        {
            // Maps the question type to its display label. It is recomputed on every read and
            // raises no notification, so bindings see a new Pattern only when the whole item is
            // rebound.
            get
            {
                // Types not listed fall through to the default and keep this empty string, never
                // null, so the label shows blank.
                string res = "";
                switch (Pattern)
                {
                    case CubeQuestionPatternEnum.Single:
                        res = "单选题";
                        break;
                    case CubeQuestionPatternEnum.Multi:
                        res = "多选题";
                        break;
                    case CubeQuestionPatternEnum.Judge:
                        res = "判断题";
                        break;
                    case CubeQuestionPatternEnum.Blank:
                        res = "填空题";
                        break;
                    case CubeQuestionPatternEnum.Text:
                        res = "文本题";
                        break;
                    case CubeQuestionPatternEnum.Image:
                        res = "图片题";
                        break;
                    case CubeQuestionPatternEnum.Reply:
                        res = "简答题";
                        break;
                    case CubeQuestionPatternEnum.Table:
                        res = "矩阵题";
                        break;
                    case CubeQuestionPatternEnum.Step:
                        res = "步骤题";
                        break;
                    default:
                        break;
                }
                return res;
            }
        }
        /// <summary>
        /// 试题题目
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// 试题分值
        /// </summary>
        public decimal Score { get; set; }
        /// <summary>
        /// 试题内容图片集合(多张图片,分隔)
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 试题内容图片集合
        /// </summary>
        public List<string> QuestionImages
        {
            get
            {
                // A new list is built on every read. Items added to the returned list are lost on
                // the next read, and each binding evaluation allocates again. Changing Url is the
                // only way to change the images.
                _questionImages = new List<string>();
                // A null Url gives an empty list, never null.
                if (Url != null)
                {
                    // Url holds several addresses separated by commas. For example, "a.png,,b.png,
                    // " yields two entries, a.png and b.png.
                    var images = Url.Split(new char[] { ',' });
                    foreach (var item in images)
                    {
                        // Empty and whitespace-only pieces from doubled or trailing commas are
                        // dropped. Other pieces are kept untrimmed, so "a.png, b.png" keeps the
                        // leading space in " b.png". Duplicates also stay.
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            _questionImages.Add(item);
                        }
                    }
                }
                return _questionImages;
            }
        }
        /// <summary>
        /// 判断题答案
        /// </summary>
        public bool? JudgeAnswer { get; set; }
        /// <summary>
        /// 文字题行数
        /// </summary>
        public int MaxRow { get; set; }
        /// <summary>
        /// 文字题列数
        /// </summary>
        public int MaxCol { get; set; }
        /// <summary>
        /// 试题解析
        /// </summary>
        public string Analysis { get; set; }
        /// <summary>
        /// 单选题选项集合
        /// </summary>
        public List<CubeQuestionOptionModel> Options { get; set; } = new List<CubeQuestionOptionModel>();
        /// <summary>
        /// 填空题和矩阵题选项集合
        /// </summary>
        public List<CubeQuestionBlankOptionModel> BlankOption { get; set; } = new List<CubeQuestionBlankOptionModel>();
        /// <summary>
        /// 学生报告情况-学生答题分值
        /// </summary>
        public decimal UserScore { get; set; }
        /// <summary>
        /// 学生报告情况-学生是否答题正确
        /// </summary>
        public bool UserIsRight { get; set; }
        /// <summary>
        /// 学生报告情况-学生报告答题内容
        /// </summary>
        public string UserAnswer { get; set; }
        /// <summary>
        /// 学生报告情况-学生报告判断题答案
        /// </summary>
        public bool? UserJudgeAnswer { get; set; }
        /// <summary>
        /// 参考答案
        /// </summary>
        public string RightAnswerStr { get; set; }
        /// <summary>
        /// 填空是否为局部填空。true表示局部，false表示全部填空
        /// </summary>
        public bool? IsNorder { get; set; }
        /// <summary>
        ///  局部填空--类型枚举。只作用于IsNorder==true的情况下，原来的答案验证失效，根据BlkGradeType来执行规则验证
        /// </summary>
        public BlkGradeTypeEnum BlkGradeType { get; set; }
        /// <summary>
        ///  局部填空--验证计算的临时属性
        /// </summary>
        public List<BlankOptionModel> LineBlankList { get; set; } = new List<BlankOptionModel>();
        /// <summary>
        ///  局部填空--验证计算的临时属性--对/错(判)
        ///  表示判断项目全对才可以得分
        /// </summary>
        public bool UserJudgeRight { get; set; }
        /// <summary>
        ///  局部填空--验证计算的临时属性--对/错(判)
        ///  表示判断项目只要有错就不应该得分
        /// </summary>
        public bool UserJudgeError { get; set; }
        /// <summary>
        /// 字体大小
        /// </summary>
        public int FontSize { get; set; } = 16;
        /// <summary>
        /// 字体粗细
        /// </summary>
        public string FontWeight { get; set; } = "Normal";

        /// <summary>
        ///  试题类型为矩阵题时用到矩阵表格题头
        /// </summary>
        public List<PtQuestionTableSettingModel> TableSetting { get; set; } = new List<PtQuestionTableSettingModel>();

        /// <summary>
        /// Holds only the last list built by QuestionImages. The getter overwrites it on every
        /// read, and nothing else reads it.
        /// </summary>
        private List<string> _questionImages;
    }

    /// <summary>
    /// 报告查看与评分--名义子对象--选项对象
    /// </summary>
    public class CubeQuestionOptionModel
    {
        /// <summary>
        /// ID
        /// </summary>            
        public int Id { get; set; }
        /// <summary>
        /// 选择题选项内容
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 选择题选项图片地址,如果有多张图片用','分隔
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 是否为用户正确答案
        /// </summary>
        public bool isAnswer { get; set; }
        /// <summary>
        /// 是否为学生选择的答案
        /// </summary>
        public bool IsUserSelect { get; set; }
        /// <summary>
        /// 选择题选项内容图片集合
        /// </summary>
        public List<string> OptionImages
        {
            get
            {
                // Rebuilt on every read, by the same rules as QuestionImages. A null Url gives an
                // empty list, blank pieces are dropped, and other pieces are kept untrimmed.
                _optionImages = new List<string>();
                if (Url != null)
                {
                    // "x.png,y.png" yields two images. Edits made to the returned list are not
                    // written back to Url.
                    var images = Url.Split(new char[] { ',' });
                    foreach (var item in images)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            _optionImages.Add(item);
                        }
                    }
                }
                return _optionImages;
            }
        }

        /// <summary>
        /// 头标内容 例如：A|B|C|D|E
        /// </summary>
        public string HeadName { get; set; }

        /// <summary>
        /// Holds only the last list built by OptionImages. The getter replaces it on every read.
        /// </summary>
        private List<string> _optionImages;

    }

    /// <summary>
    /// 报告查看与评分--名义子对象--填空题选项对象
    /// </summary>
    public class CubeQuestionBlankOptionModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 正确答案
        /// </summary>
        public string Answer { get; set; }
        /// <summary>
        /// 试题ID
        /// </summary>
        public int CubeQuestionId { get; set; }
        /// <summary>
        /// 填空题选项分数！！！
        /// </summary>
        public decimal Score { get; set; }
        /// <summary>
        /// 学生报告情况-填空题分数
        /// </summary>
        public decimal UserScore { get; set; }
        /// <summary>
        /// 学生报告情况-填空题是否正确
        /// </summary>
        public bool UserIsRight { get; set; }
        /// <summary>
        /// 学生报告情况-学生报告答题内容
        /// </summary>
        public string UserAnswer { get; set; }
        /// <summary>
        /// 填空题匹配规则
        /// </summary>
        public BlkAnswerTypeEnum BlkAnswerType { get; set; }
        /// <summary>
        /// 评分规则
        /// </summary>
        public BlkScoreRuleEnum BlkScoreRule { get; set; }
        /// <summary>
        /// 数字最小值
        /// </summary>
        public decimal BlkMinNum { get; set; }
        /// <summary>
        /// 数字最大值
        /// </summary>
        public decimal BlkMaxNum { get; set; }
        /// <summary>
        /// 是否区分大小写--只作用于英文字母
        /// </summary>
        public bool? IsMatchCase { get; set; }
    }

    /// <summary>
    /// 报告查看与评分--名义子对象 -- 矩阵题集合
    /// </summary>
    public class PtQuestionTableSettingModel
    {
        /// <summary>
        /// ID
        /// </summary> 
        public int Id { get; set; }
        /// <summary>
        /// 试题ID
        /// </summary>
        public int CubeQuestionId { get; set; }
        /// <summary>
        /// 表格
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 表格行坐标
        /// </summary>
        public int TdRow { get; set; }
        /// <summary>
        /// 行数
        /// </summary>
        public int Rowspan { get; set; }
        /// <summary>
        /// 表格列坐标
        /// </summary>
        public int TdColumn { get; set; }
        /// <summary>
        /// 列数
        /// </summary>
        public int Colspan { get; set; }
        /// <summary>
        /// 答案
        /// </summary>
        public string Answer { get; set; }
        /// <summary>
        /// 分数
        /// </summary>
        public decimal Score { get; set; }
        /// <summary>
        /// 自己可填的空
        /// </summary>
        public bool IsUserWrite { get; set; }
        /// <summary>
        /// 用户分数
        /// </summary>
        public decimal UserScore { get; set; }
        /// <summary>
        /// 用户是否这题正确
        /// </summary>
        public bool UserIsRight { get; set; }
        /// <summary>
        /// 用户回答答案
        /// </summary>
        public string UserAnswer { get; set; }
    }

    /// <summary>
    /// 报告查看与评分--名义子对象--选项对象
    /// </summary>
    public class BlankOptionModel
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 正确答案
        /// </summary>
        public string Answer { get; set; }
        /// <summary>
        /// 试题ID
        /// </summary>
        public int CubeQuestionId { get; set; }
        /// <summary>
        /// 填空题选项分数！！！
        /// </summary>
        public decimal Score { get; set; }
        /// <summary>
        /// 选项名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 选项类型
        /// </summary>
        public BankEnum BankType { get; set; }
        /// <summary>
        /// 回答答案
        /// </summary>
        public string UserAnswer { get; set; }
        /// <summary>
        /// 是否正确
        /// </summary>
        public bool UserIsRight { get; set; }
        /// <summary>
        /// 填空题匹配规则
        /// </summary>
        public BlkAnswerTypeEnum BlkAnswerType { get; set; }
        /// <summary>
        /// 评分规则
        /// </summary>
        public BlkScoreRuleEnum BlkScoreRule { get; set; }
        /// <summary>
        /// 数字最小值
        /// </summary>
        public decimal BlkMinNum { get; set; }
        /// <summary>
        /// 数字最大值
        /// </summary>
        public decimal BlkMaxNum { get; set; }
        /// <summary>
        /// 是否区分大小写--只作用于英文字母
        /// </summary>
        public bool? IsMatchCase { get; set; }
        /// <summary>
        /// 选项列表
        /// </summary>
        public List<BlankOptionModel> BlankList { get; set; } = new List<BlankOptionModel>();
    }
}
