/*
 * Writes training records to Word documents from templates by mail merge. Both public methods
 * first ask for a .doc target. Each returns null if that dialog is cancelled, true after saving,
 * and false when an exception is caught and logged. StudentListExportWord merges the student
 * detail rows and the task name into one template. StudentScoreRecordExportWord also fills one
 * student's header fields, then flattens the report's questions into question, option and image
 * rows, links options to their questions in a DataSet, and merges that into the same document
 * before saving.
 */
using Aspose.Words;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.Model.TrainingTask;
using log4net;
using System;
using System.Collections.Generic;
using System.Data ;
using System.Linq;
using System.Windows.Forms;

namespace veldaza.DallaVel.WPF.ExportWord
{
    public class TrainingRecordScore
    {
        /// <summary>
        /// 导出训练记录
        /// </summary>
        public bool? StudentListExportWord(GetPTTaskStuResultOutput ptTaskStudents)
        {
            string Filter = "Word文档(*.doc)|*.doc";
            SaveFileDialog SaveFileDialog1 = new SaveFileDialog();
            SaveFileDialog1.Filter = Filter;
            SaveFileDialog1.FilterIndex = 0;
            SaveFileDialog1.Title = "导出到";
            SaveFileDialog1.OverwritePrompt = true;
            string outputFilePath = null;
            // Cancelling returns null rather than false, so callers can tell a cancelled export
            // from a failed one.
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                outputFilePath = SaveFileDialog1.FileName;
            }
            else
                return null;
            try
            {
                // The template path is relative, so it resolves against the process's current
                // directory.
                string templateName = "WordTemplate//TrainingRecordTemplate.doc";
                Document document = new Document(templateName);     //打开模板                
                DataTable PTTaskStuDetailsTable = ptTaskStudents.PTTaskStuDetails.ToDataTable();
                // The table name selects the template region this table fills.
                PTTaskStuDetailsTable.TableName = "PTTaskStuDetails";
                // Repeating rows are merged into the region first, and the single task-name field
                // is filled afterwards.
                document.MailMerge.ExecuteWithRegions(PTTaskStuDetailsTable);
                string[] keyValue = new string[] { "PTTaskName" };
                object[] values = new object[] { ptTaskStudents.PTTaskName };
                document.MailMerge.Execute(keyValue, values);
                // Runs after both merges, so it removes only fields that no data filled.
                document.MailMerge.DeleteFields();              //移除n.doc末尾多余的合并域
                document.Save(outputFilePath);
                return true;
            }
            catch (Exception ex)
            {
                ILog LogError = LogManager.GetLogger("Error");
                LogError.Error(ex.Message, ex);
                return false;
            }
        }
        /// <summary>
        /// 导出个人训练记录
        /// </summary>
        public bool? StudentScoreRecordExportWord(GetPTTaskStuResultOutput ptTaskStudents, GetPTTaskStuResultReportOutput stuResult, PTReportModel ptReport)
        {
            string Filter = "Word文档(*.doc)|*.doc";
            SaveFileDialog SaveFileDialog1 = new SaveFileDialog();
            SaveFileDialog1.Filter = Filter;
            SaveFileDialog1.FilterIndex = 0;
            SaveFileDialog1.Title = "导出到";
            SaveFileDialog1.OverwritePrompt = true;
            string outputFilePath = null;
            // Any result other than OK returns null before the template is opened.
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                outputFilePath = SaveFileDialog1.FileName;
            }
            else
                return null;
            try
            {
                string templateName = "WordTemplate//StudentTrainingRecordTemplate.doc";
                Document document = new Document(templateName);     //打开模板                
                // The student detail rows fill the PTTaskStuDetails region exactly as in the list
                // export.
                DataTable PTTaskStuDetailsTable = ptTaskStudents.PTTaskStuDetails.ToDataTable();
                PTTaskStuDetailsTable.TableName = "PTTaskStuDetails";
                document.MailMerge.ExecuteWithRegions(PTTaskStuDetailsTable);
                // Keys and values pair by position, 13 of each, so adding a field needs its value
                // at the same index.
                string[] keyValue = new string[] { "PTTaskName", "UserName", "StudentNumber", "GroupName", "Workplace", "TrainingDate", "PTTotalScore", "PTReportRate", "PTProcessRate", "PTScore", "PTComment","TotalScore","UserScore" };
                object[] values = new object[] {
                    ptTaskStudents.PTTaskName,
                    stuResult.StuName,
                    stuResult.StudentNumber,
                    stuResult.PTTaskGroupName,
                    stuResult.PTWorkplaceName,
                    stuResult.EndTime?.ToString("yyyy/MM/dd HH:mm"),
                    stuResult.PTTotalScore.ToString("0.0"),
                    ptTaskStudents.PTReportRate,
                    ptTaskStudents.PTProcessRate,
                    stuResult.PTScore,
                    stuResult.PTComment,
                    ptReport.TotalScore.ToString("0.0"),
                    ptReport.IsSubmit?ptReport.UserScore.ToString("0.0"):"未提交"
                };
                // The header fields are filled now, before the question regions are merged into
                // the same document.
                document.MailMerge.Execute(keyValue, values);

                List<DtQuestion> questionlist = new List<DtQuestion>();
                List<DtQuestionImages> questionImageslist = new List<DtQuestionImages>();
                List<DtOption> optionlist = new List<DtOption>();
                List<DtOptionImages> optionImageslist = new List<DtOptionImages>();
                // num numbers only questions that are neither Text nor Step, so those items leave
                // gaps out of the numbering.
                int num = 0;
                foreach (var re in ptReport.Questions)
                {
                    #region 题目
                    string RightAnswerstr = "";//正确答案

                    string Qustions = "";
                    string typeName = "";
                    string isRight = "";
                    string isError = "";
                    // Text and Step items use their name as an unnumbered title with no type
                    // label, score or marks.
                    if (re.Pattern == CubeQuestionPatternEnum.Text || re.Pattern == CubeQuestionPatternEnum.Step)
                    {
                        Qustions = re.Name;
                        typeName = "";
                    }
                    else
                    {
                        num++;
                        if (re.Pattern == CubeQuestionPatternEnum.Blank)
                        {
                            // A right answer is shown only for automatically graded blanks; others
                            // leave it empty.
                            if (re.BlkGradeType == BlkGradeTypeEnum.自动)//判分方式
                            {
                                RightAnswerstr = re.RightAnswerStr;
                            }

                            // Unlike the other types, the blank label carries no score.
                            typeName = string.Format("[{0}]", re.PatternStr);
                            Qustions = num + "、";
                            // With several lines, the first becomes part of the title and each
                            // later line becomes an option row of this question, so it prints
                            // beneath it.
                            if (re.LineBlankList.Count() > 1)
                            {
                                int line = 0;
                                foreach (var blankLine in re.LineBlankList)
                                {
                                    string quesLineStr = "";
                                    foreach (var blank in blankLine.BlankList)
                                    {

                                        // Pieces are concatenated in order: for example, text
                                        // "2+2=", a text box answered "4" and a correct answer
                                        // mark give "2+2=（4）√".
                                        if (blank.BankType == BankEnum.Text)
                                        {
                                            quesLineStr += blank.Name;
                                        }
                                        else if (blank.BankType == BankEnum.TextBox)
                                        {
                                            quesLineStr += string.Format("（{0}）", blank.UserAnswer);
                                        }
                                        else if (blank.BankType == BankEnum.Answer)
                                        {
                                            quesLineStr += blank.UserIsRight ? "√" : "×";
                                        }
                                    }
                                    // Only the first line goes into the title; line counts from 0.
                                    if (line == 0)
                                    {
                                        Qustions += quesLineStr;
                                    }
                                    else
                                    {
                                        optionlist.Add(new DtOption() { OptionTitle = quesLineStr, QuestionID = re.Id });
                                    }
                                    line++;
                                }
                            }
                            else if (re.LineBlankList.Count() == 1)
                            {
                                // A single line is appended after "num、" using the same piece
                                // rules; with no lines at all, the title stays just "num、".
                                foreach (var blank in re.LineBlankList[0].BlankList)
                                {
                                    if (blank.BankType == BankEnum.Text)
                                    {
                                        Qustions += blank.Name;
                                    }
                                    else if (blank.BankType == BankEnum.TextBox)
                                    {
                                        Qustions += string.Format("（{0}）", blank.UserAnswer);
                                    }
                                    else if (blank.BankType == BankEnum.Answer)
                                    {
                                        Qustions += blank.UserIsRight ? "√" : "×";
                                    }
                                }
                            }
                        }
                        // A blank question matches none of the following branches, so its right
                        // and wrong marks stay empty.
                        if (re.Pattern == CubeQuestionPatternEnum.Judge)
                        {
                            // A true JudgeAnswer gives "正确答案：正确", and a false one gives "正确答案：错误".
                            RightAnswerstr = re.JudgeAnswer == true ? "正确" : "错误";
                            RightAnswerstr = "正确答案：" + RightAnswerstr;

                            // Two fixed option rows are added, the user's choice is ticked, and
                            // the other choice gets two spaces as a placeholder.
                            optionlist.Add(new DtOption() { OptionTitle = "正确", QuestionID = re.Id, UserAnswer = re.UserJudgeRight ? "√" : "  " });
                            optionlist.Add(new DtOption() { OptionTitle = "错误", QuestionID = re.Id, UserAnswer = re.UserJudgeError ? "√" : "  " });
                            Qustions = num + "、" + re.Name;
                            typeName = string.Format("[{0}]({1}分)", re.PatternStr, re.Score.ToString("0.0"));
                            // Exactly one of isRight and isError is set, depending on UserIsRight.
                            isRight = re.UserIsRight ? "√" : "";
                            isError = !re.UserIsRight ? "×" : "";
                        }
                        else if (re.Pattern == CubeQuestionPatternEnum.Reply)
                        {
                            Qustions = num + "、" + re.Name;
                            typeName = string.Format("[{0}]({1}分)", re.PatternStr, re.Score.ToString("0.0"));
                            // The user's written answer becomes the only option row of a reply
                            // question.
                            optionlist.Add(new DtOption() { OptionTitle = re.UserAnswer, QuestionID = re.Id, UserAnswer = "  " });
                        }
                        else if (re.Pattern == CubeQuestionPatternEnum.Single || re.Pattern == CubeQuestionPatternEnum.Multi)
                        {
                            Qustions = num + "、" + re.Name;
                            typeName = string.Format("[{0}]({1}分)", re.PatternStr, re.Score.ToString("0.0"));
                            isRight = re.UserIsRight ? "√" : "";
                            isError = !re.UserIsRight ? "×" : "";
                            
                            int i = 0;
                            foreach (var op in re.Options)//选项
                            {
                                // Each option is prefixed by its positional head and ticked when
                                // the user selected it.
                                optionlist.Add(new DtOption() { ID = op.Id, OptionTitle = GlobalVariable.QuestionOptionHead[i] + "、" + op.Name, QuestionID = re.Id, UserAnswer = op.IsUserSelect ? "√" : "  " });

                                if (op.isAnswer)
                                {
                                    // The first correct head starts the string and later ones are
                                    // appended with '、'; correct first and third options give
                                    // "正确答案：" + head0 + "、" + head2.
                                    if (string.IsNullOrEmpty(RightAnswerstr))
                                    {
                                        RightAnswerstr = "正确答案：" + GlobalVariable.QuestionOptionHead[i];
                                    }
                                    else
                                    {
                                        RightAnswerstr += "、" + GlobalVariable.QuestionOptionHead[i];
                                    }
                                }
                                i++;
                                // Option images are added only when the list exists; a null list
                                // adds none.
                                if (op.OptionImages != null)
                                {
                                    foreach (string imagurl in op.OptionImages)
                                    {
                                        optionImageslist.Add(new DtOptionImages { OptionID = op.Id, ImageUrl = imagurl });
                                    }
                                }
                            }
                        }
                    }
                    // Every question gets a row, including Text and Step items, so each option row
                    // has a parent.
                    questionlist.Add(
                        new DtQuestion
                        {
                            ID = re.Id,
                            QuesTitle = Qustions,
                            Analysis = string.IsNullOrEmpty(re.Analysis) ? "" : "{{" + re.Analysis + "}}",
                            QuesType = typeName,
                            IsRight = isRight,
                            IsError = isError,
                            RightAnswerStr = RightAnswerstr
                        });
                    #endregion

                    #region 题目图片
                    // Question images are collected for every item, whatever its pattern.
                    foreach (string imagurl in re.QuestionImages)
                    {
                        questionImageslist.Add(new DtQuestionImages { QuestionID = re.Id, ImageUrl = imagurl });
                    }
                    #endregion
                }
                DataTable testPaperTable = questionlist.ToDataTable();
                DataTable subjectImage = questionImageslist.ToDataTable();
                DataTable optionTable = optionlist.ToDataTable();
                DataTable optionImagTable = optionImageslist.ToDataTable();

                DataSet ds = new DataSet();               //虚拟内存数据集创建，由于才采用了“套打”方式来导出数据，所以需要用到此模型

                testPaperTable.TableName = "QuestionList";           //虚拟表命名，此表名称与模板中表名称需要一致

                subjectImage.TableName = "QuestionImageList";           //虚拟表命名，此表名称与模板中表名称需要一致
                optionTable.TableName = "OptionList";           //虚拟表命名，此表名称与模板中表名称需要一致
                optionImagTable.TableName = "OptionImageList";           //虚拟表命名，此表名称与模板中表名称需要一致

                ds.Tables.Add(testPaperTable);            //虚拟表加入数据集中
                ds.Tables.Add(optionTable);
                ds.Tables.Add(subjectImage);              //虚拟表加入数据集中
                ds.Tables.Add(optionImagTable);

                // Only options are linked to questions here. The relation's constraints require
                // unique question IDs and an existing question for each option's QuestionID; a
                // breach throws and the method returns false.
                ds.Relations.Add(new DataRelation("QuestionListForOption", testPaperTable.Columns["ID"], optionTable.Columns["QuestionID"]));
                // The relation lets the nested option region take only the rows of the current
                // question.
                document.MailMerge.ExecuteWithRegions(ds);
                document.MailMerge.DeleteFields();              //移除n.doc末尾多余的合并域
                document.Save(outputFilePath);
                return true;
            }
            catch (Exception ex)
            {
                ILog LogError = LogManager.GetLogger("Error");
                LogError.Error(ex.Message, ex);
                return false;
            }
        }
    }
}
