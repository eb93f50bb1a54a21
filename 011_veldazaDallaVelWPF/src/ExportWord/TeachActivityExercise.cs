/*
 * Exports an exercise's questions to a Word document by mail merge. Unless voteQuestion is set,
 * ExportWord first asks whether answers should appear. It then asks for a target path, and
 * cancelling either dialog ends the call. The rest runs on a background task: it reads the
 * questions through TerminalPool and flattens them into four lists (questions, question images,
 * options, option images). These become named DataTables linked by relations in one DataSet, which
 * is merged into a template chosen by whether any image rows exist. The shared
 * PageMyCourseViewModel wait indicator is shown for the task and hidden both after success and in
 * the catch block.
 */
using Aspose.Words;
using Aspose.Words.Reporting;
using veldaza.DallaVel.WPF.Common;
using veldaza.DallaVel.WPF.Model;
using veldaza.DallaVel.WPF.Model.CoursePackage;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.View.ClassCourse.TeachingActivity;
using veldaza.DallaVel.WPF.ViewModel.ClassCourse;
using veldaza.Communication;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace veldaza.DallaVel.WPF.ExportWord
{
    public class TeachActivityExercise
    {
        /// <summary>
        /// 导出Wprd
        /// </summary>
        public void ExportWord(int exerciseID,bool isActivity = true,bool voteQuestion = false)
        {
            // Stays false when voteQuestion is true, so that path never writes answers into
            // question titles.
            bool isExportAnswer = false;
            
            //如果是开放问题 直接导出
            if (!voteQuestion)
            {
                //首先设置是否导出答案                
                ExportAnswerWindow window = new ExportAnswerWindow();
                // ShowDialog blocks until the window closes, so DialogResult and isAnswer below
                // are final when read.
                window.ShowDialog();
                // A false result means the dialog was cancelled and nothing is requested or
                // written.
                if (window.DialogResult == false)
                {
                    return;
                }
                isExportAnswer = window.isAnswer;
            }
            // Only the .doc type is offered, and the OverwritePrompt setting below makes the
            // dialog confirm before replacing an existing file.
            string Filter = "Word文档(*.doc)|*.doc";
            SaveFileDialog SaveFileDialog1 = new SaveFileDialog();
            SaveFileDialog1.Filter = Filter;
            SaveFileDialog1.FilterIndex = 0;
            SaveFileDialog1.Title = "导出到";
            SaveFileDialog1.OverwritePrompt = true;
            string outputFilePath = null;
            // Any result other than OK returns before the server is contacted.
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                outputFilePath = SaveFileDialog1.FileName;
            }
            else
                return;
            // Runs on a thread-pool task, so ExportWord returns before the file is written and
            // errors surface only as the tooltip and the log entry.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    PageMyCourseViewModel.Instance.IsWaitVisibility = Visibility.Visible;
                    // Requests the exercise by id, with isActivity passed as text; the Questions
                    // list of the result drives everything below.
                    var response = TerminalPool.Read<ResultResponseModel<RecordQuestionModel>>(TerminalPool.CommandList["ImportExerciseToWord"].SetValue(
                        exerciseID.ToString(), isActivity.ToString()).SetLogArgs(Globals.OperationSystem, Globals.SoftVersion, "我的课群"
                       , "导出word", "", ""));

                    

                    // When the response or its Result is null the merge is skipped, no file is
                    // created, and the tooltip below reports failure.
                    if (response != null && response.Result != null)
                    {
                        List<DtQuestion> questionlist = new List<DtQuestion>();
                        List<DtQuestionImages> questionImageslist = new List<DtQuestionImages>();
                        List<DtOption> optionlist = new List<DtOption>();
                        List<DtOptionImages> optionImageslist = new List<DtOptionImages>();
                        // num counts only numbered questions, because image and text items skip
                        // the increment; for the order text, single, image, judge, the single gets
                        // 1、 and the judge gets 2、.
                        int num = 0;
                        foreach (var re in response.Result.Questions)
                        {
                            // i picks each option's head from GlobalVariable.QuestionOptionHead by
                            // position and restarts at 0 for every question.
                            int i = 0;
                            // strOps collects the answer marker that is written into the title
                            // when answers are exported.
                            string strOps = "";
                            #region 选项及其图片
                            // A judge question's marker is a tick or a cross, and its options loop
                            // is skipped, so it adds no option rows.
                            if (re.QuesType == CubeQuestionPatternEnum.判断题)
                            {
                                strOps = re.JudgeAnswer == true ? "√" : "×";
                            }
                            else
                            {
                                foreach (var option in re.QuesOptions)
                                {
                                    var optionTitle = option.OptionTitle;
                                    // The head and '、' are prefixed unless the title already
                                    // contains that text anywhere, so a title that already carries
                                    // its head does not get it twice.
                                    if (!option.OptionTitle.Contains(GlobalVariable.QuestionOptionHead[i] + "、"))
                                    {
                                        optionTitle = GlobalVariable.QuestionOptionHead[i] + "、" + option.OptionTitle;
                                    }

                                    optionlist.Add(new DtOption { ID = option.OptionId, OptionTitle = optionTitle, QuestionID = re.QuesId });
                                    if (option.IsAnswer)
                                    {
                                        // Heads of correct options are joined with no separator;
                                        // correct first and third options give head0 followed
                                        // directly by head2.
                                        strOps += GlobalVariable.QuestionOptionHead[i];
                                    }
                                    i++;
                                    foreach (string imagurl in option.ImageUrlList)
                                    {
                                        optionImageslist.Add(new DtOptionImages { OptionID = option.OptionId, ImageUrl = imagurl });
                                    }
                                }
                            }
                            #endregion

                            string Qustions = "";
                            // An image item gets a row holding only its ID, so the question-image
                            // relation still has a parent for its pictures.
                            if (re.QuesType == CubeQuestionPatternEnum.图片)
                            {
                                questionlist.Add(new DtQuestion { ID = re.QuesId, });
                            }
                            else
                            {
                                if (re.QuesType == CubeQuestionPatternEnum.文本)
                                {
                                    // Text items are unnumbered and have every tag-shaped span
                                    // removed; for example, '<p>Note</p>' becomes 'Note'.
                                    Qustions = Regex.Replace(re.QuesTitle, "<[^>]+>", "");
                                }
                                else
                                {
                                    num++;
                                    if (isExportAnswer)
                                    {
                                        // Every non-nested parenthesised blank, full-width or
                                        // ASCII, is replaced by the marker in ASCII parentheses;
                                        // for example, with num 2, 'Water is wet （ ）' and a true
                                        // judge answer, the result is '2、Water is wet (√)'.
                                        Qustions = num + "、" + Regex.Replace(re.QuesTitle, @"\（[^\(\)]*?\）|\([^\(\)]*?\)", "(" + strOps + ")");
                                        // A title with no such blank gets the marker appended at
                                        // the end instead.
                                        if (!Regex.IsMatch(re.QuesTitle, @"\（[^\(\)]*?\）|\([^\(\)]*?\)"))
                                        {
                                            Qustions = num + "、" + re.QuesTitle + "(" + strOps + ")";
                                        }
                                    }
                                    else
                                    {
                                        Qustions = num + "、" + re.QuesTitle;
                                    }
                                }

                                // A present Analysis is wrapped in double braces and the type name
                                // in square brackets, and these strings are what the template
                                // receives.
                                questionlist.Add(new DtQuestion
                                {
                                    ID = re.QuesId,
                                    QuesTitle = Qustions,
                                    Analysis = string.IsNullOrEmpty(re.Analysis) ? "" : "{{" + re.Analysis + "}}",
                                    QuesType = "[" + re.QuesType.ToString() + "]",
                                });
                            }
                            #region 题目图片
                            // Question images are collected for every item type, including image
                            // items.
                            foreach (string imagurl in re.ImageUrlList)
                            {
                                questionImageslist.Add(new DtQuestionImages { QuestionID = re.QuesId, ImageUrl = imagurl });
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
                        string templateName = "WordTemplate//TeachActivityTemplate.doc";
                        // The image template is chosen as soon as a single question or option
                        // image row exists.
                        if (subjectImage.Rows.Count > 0 || optionImagTable.Rows.Count > 0)
                        {
                            templateName = "WordTemplate//TeachActivityImageTemplate.doc";
                        }
                        Document document = new Aspose.Words.Document(templateName);     //打开模板
                        // The callback is set before ExecuteWithRegions so that it is consulted
                        // for the merged fields.
                        document.MailMerge.FieldMergingCallback = new HandleMergeFieldInsertDocument();   //插入图片（题目中有图片的话）
                        // By default, each added relation also adds constraints: the parent ID
                        // columns must be unique and every child key must match a parent. A
                        // repeated question or option ID therefore throws here, and the catch
                        // reports failure.
                        ds.Relations.Add(new DataRelation("QuestionListForOption", testPaperTable.Columns["ID"], optionTable.Columns["QuestionID"]));
                        ds.Relations.Add(new DataRelation("QuestionListForImage", testPaperTable.Columns["ID"], subjectImage.Columns["QuestionID"]));
                        ds.Relations.Add(new DataRelation("OptionListForImage", optionTable.Columns["ID"], optionImagTable.Columns["OptionID"]));
                        // The relations let nested template regions take only the child rows of
                        // the current question or option.
                        document.MailMerge.ExecuteWithRegions(ds);
                        document.MailMerge.DeleteFields();              //移除n.doc末尾多余的合并域
                        document.Save(outputFilePath);
                    }
                    PageMyCourseViewModel.Instance.IsWaitVisibility = Visibility.Collapsed;
                    // Success is reported only when a result was received and the save above
                    // completed without throwing.
                    Globals.ShowToolTip(response != null && response.Result != null ? "导出成功" : "导出失败");
                }
                catch (Exception ex)
                {
                    Globals.ShowToolTip("导出失败");
                    PageMyCourseViewModel.Instance.IsWaitVisibility = Visibility.Collapsed;
                    // The full exception is logged under the "Error" logger after the user sees
                    // the failure tooltip.
                    ILog LogError = LogManager.GetLogger("Error");
                    LogError.Error(ex.Message, ex);
                }
            });
        }
        /// <summary>
        /// 合并域插入内容
        /// </summary>
        private class HandleMergeFieldInsertDocument : IFieldMergingCallback
        {
            /// <summary>
            /// Leaves ordinary fields alone, so they merge with their values unchanged.
            /// </summary>
            void IFieldMergingCallback.FieldMerging(FieldMergingArgs e)
            {
            }
            // 可以对word图片处进行插入操作
            void IFieldMergingCallback.ImageFieldMerging(ImageFieldMergingArgs args)
            {
                // Only the ImageUrl field is handled, and an empty value returns without touching
                // the document.
                if (args.DocumentFieldName.Equals("ImageUrl"))
                {
                    if (args.FieldValue.ToString() == "")
                    {
                        return;
                    }
                    DocumentBuilder builder = new DocumentBuilder(args.Document);
                    builder.MoveToMergeField(args.FieldName);
                }
            }
        }
    }
}
