/*
 * Turns packaged course-task archives, or page models already open in the editor, into exercise or
 * training models, uploads their images to object storage and submits them as add or edit commands
 * through TerminalPool. Exercises go through ObjectiveJgwLoadPath or ObjectiveJgwPageModel, then
 * ObjectiveJgwUploadImages, then one of the ObjectiveJgw or CourseExerciseJge data methods.
 * Training packages upload their images while they are being built, in SubjectiveJgtLoadPath or
 * SubjectiveJgtPageModel, before SubjectiveJgtData or SubjectiveEditorJgtData send them. Every
 * upload asks the web API first for an object key and then for each signature, sending the login
 * token when a user is signed in. All uploads share one static request field and the temp folder
 * in Globals.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using veldaza.DallaVel.Model;
using veldaza.CloudCude.Evaluate;
using veldaza.Transmission;
using log4net;
using veldaza.DallaVel.Model.WebModel2.MyCourse;
using veldaza.Communication;
using veldaza.DallaVel.Model.WebModel2.MyCourse.Training;
using veldaza.DallaVel.Model.WebModel;
using Calnorex.BaiDuBCE;
using Calnorex.BaiDuBCE.Model;
using ssk.Serializer;
using veldaza.DallaVel.WPF.Model.Training;
using veldaza.CloudCude.Evaluate.Model;
using veldaza.DallaVel.WPF.Command;

namespace veldaza.DallaVel.WPF.Model.CoursePackage
{
    /// <summary>
    /// 创建任务类
    /// </summary>
    public class CreateTask
    {
        /// <summary>
        /// Holds the multipart request of the latest upload. Each UploadResource call replaces it
        /// and then reads its target URI from it, so the value only matches the most recent call.
        /// </summary>
        private static PutMultipartObjectRequest putmultipartobjectrequest;
        /// <summary>
        ///  上传图片
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static string Upload(string filePath)
        {
            // Only the bare file name goes to the key route. For example, "C:\tmp\g\k.png" is sent
            // as fileName=k.png. A null or blank result means the upload failed.
            return UploadResource(BosHelper.PUBLIC_BUCKETNAME, veldaza.Transmission.Globals.WebApiAddress2 + "api/DallaVel/GetVECloudHeadPicture?fileName=" + Path.GetFileName(filePath), filePath);
        }


        /// <summary>
        /// 上传资源方法
        /// </summary>
        /// <param name="BucketName">空间名</param>
        /// <param name="Command">地址</param>
        /// <param name="localPath">本地地址</param>
        /// <returns></returns>
        private static string UploadResource(string BucketName, string Command, string localPath)
        {
            // With no format arguments, this only matters when Command holds braces. Then
            // string.Format throws, the catch below logs it, and the method returns null.
            string access = string.Format(Command, new object[0]);
            string putkey = string.Empty;
            string tagetUri = null;
            try
            {
                // First round trip: the server answers with the object key under which the file is
                // stored.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(access);
                request.Method = "GET";
                request.ContentType = "application/json; charset=utf-8";
                // Without a signed-in user the request goes out with no Authorization header.
                if (Globals.LoginUserInfo != null)
                {
                    request.Headers.Add("Authorization", "Bearer " + Globals.LoginUserInfo.Token);
                }
                WebResponse response = request.GetResponse();
                using (Stream s = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(s))
                    {
                        // The body is a JSON string literal. Its quotes are stripped, the rest is
                        // read as Base64, and the decoded UTF-8 text is the key. A body that is
                        // not valid Base64 throws, and the method returns null.
                        string html = sr.ReadToEnd();
                        byte[] outputb = Convert.FromBase64String(html.Replace("\"", ""));
                        putkey = Encoding.UTF8.GetString(outputb);
                    }
                }
                // The key request is closed before the upload starts, so its connection is not
                // held during the transfer.
                request.Abort();
                request = null;
                response.Close();

                putmultipartobjectrequest = new PutMultipartObjectRequest(BucketName);
                // Part size is 20 × 1024 × 1024 = 20971520 bytes, so each 20 MiB of the file goes
                // as one part.
                putmultipartobjectrequest.PartSize = 20971520;
                // Signatures come from the server through the handler below, not from a key held
                // on this machine.
                putmultipartobjectrequest.signatureKeyFrom = SignatureKeyFromEnum.PrivateDataServer;
                putmultipartobjectrequest.OnCreateSignature += Putmultipartobjectrequest_OnCreateSignature;
                // Starts the part upload of localPath under putkey. The remaining arguments are
                // passed empty.
                putmultipartobjectrequest.AsyncPutPartObject(localPath, putkey, null, 0, null);

                // The returned URI is derived from the key on the same request object.
                tagetUri = putmultipartobjectrequest.GetTagetUri(putkey); //定义返回的url
            }
            catch (Exception ex)
            {
                // Any failure in the key request, the decoding or the upload setup is logged, and
                // null is returned in place of a URI.
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.Message, ex);
            }
            return tagetUri;
        }

        /// <summary>
        /// 从服务器获取签名
        /// </summary>
        /// <param name="path"></param>
        /// <param name="queryString"></param>
        /// <param name="headers"></param>
        /// <param name="httpMethod"></param>
        /// <param name="expiration_in_seconds"></param>
        /// <returns></returns>
        private static string Putmultipartobjectrequest_OnCreateSignature(string path, string queryString, string headers, string httpMethod, int expiration_in_seconds = 1800)
        {
            // The placeholders are not in order, but they match the argument list: {3} is
            // expiration_in_seconds and {4} is httpMethod. Path, query string and headers go
            // through HttpUtils.normalizePath; the method and the expiry go as they are. The
            // default 1800 seconds is 30 minutes.
            string access = string.Format(veldaza.Transmission.Globals.WebApiAddress2 + "api/DallaVel/CreateSignature?path={0}&queryString={1}&headers={2}&httpMethod={4}&expiration_in_seconds={3}", HttpUtils.normalizePath(path), HttpUtils.normalizePath(queryString), HttpUtils.normalizePath(headers), expiration_in_seconds, httpMethod);
            string signature = string.Empty;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(access);
            request.Method = "GET";
            request.ContentType = "application/json; charset=utf-8";
            // Same token rule as the key request: the header is added only for a signed-in user.
            if (Globals.LoginUserInfo != null)
            {
                request.Headers.Add("Authorization", "Bearer " + Globals.LoginUserInfo.Token);
            }
            // This method has no try/catch, so a network or decoding error here goes back into the
            // upload library's call.
            WebResponse response = request.GetResponse();
            using (Stream s = response.GetResponseStream())
            {
                using (StreamReader sr = new StreamReader(s))
                {
                    // The signature comes back in the same quoted, Base64-encoded UTF-8 form as
                    // the object key.
                    string html = sr.ReadToEnd();
                    byte[] outputb = Convert.FromBase64String(html.Replace("\"", ""));
                    signature = Encoding.UTF8.GetString(outputb);
                }
            }
            request.Abort();
            request = null;
            response.Close();
            response = null;
            return signature;
        }

        /// <summary>
        /// 删除临时目录
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetFolder(string name)
        {
            // Takes the text after the last backslash as the folder name. "D:\pkg\a.jgt" gives
            // "a.jgt". A name with no backslash, or one only at index 0, is used whole.
            string displayName = name.LastIndexOf("\\", StringComparison.Ordinal) > 0 ? name.Substring(name.LastIndexOf("\\", StringComparison.Ordinal) + 1) : name;
            // A separator is added only when the temp path lacks one. "C:\T" with "a.jgt" gives
            // "C:\T\a.jgt\".
            string destPath = Globals.appDataPathTemp + (Globals.appDataPathTemp.Substring(Globals.appDataPathTemp.Length - 1) == "\\" ? "" : "\\") + displayName + "\\";
            try
            {
                // Deleting first means files from an earlier extraction of the same package can't
                // mix with the new one. On error the path is still returned, and it may not exist.
                if (Directory.Exists(destPath)) Directory.Delete(destPath, true);
                Directory.CreateDirectory(destPath);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(ex.ToString(), ex);
            }
            return destPath;
        }

        /// <summary>
        /// 传入jgw路径后返回客观题CubeExerciseModel,并且更新ceM类中的IImage的URLImage属性
        /// </summary>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public static CubeExerciseModel ObjectiveJgwLoadPath(string localPath, string name)
        {
            try
            {
                // A fresh GUID folder per call keeps loads apart. It is joined without a separator
                // check, so it only lands inside the temp folder when appDataPathTemp ends with a
                // backslash.
                string directoryName = Globals.appDataPathTemp + Guid.NewGuid().ToString() + "\\";
                ZipHelper zh = new ZipHelper();
                zh.UnZip(localPath, directoryName, "", true);
                // An archive without Data.dat skips this block and reaches the final return null.
                if (File.Exists(string.Concat(directoryName, "Data.dat")))
                {
                    using (var fs = new FileStream(string.Concat(directoryName, "Data.dat"), FileMode.Open, FileAccess.Read))
                    {
                        byte[] buffer = new byte[fs.Length];
                        fs.Read(buffer, 0, buffer.Length);
                        var model = OwnTypesBinder.Deserialize<PageViewModel>(buffer);
                        // The name argument is used only when the package has no EName.
                        CubeExerciseModel ceM = new CubeExerciseModel() { Questions = new List<CubeQuestionModel>(), Name = model.EName == null ? name : model.EName, Mission = model.Mission, MissionDesc = model.MissionDesc, Taget = model.Taget, TimeLimit = model.TimeLimit, IsAllowRedo = model.IsRedoAllowed, TimeToViewAnswer = model.TimetoViewAnswer };
                        // TaskType 0 means "take it from the extension": ".jgw" gives 1, ".jge"
                        // gives 3 and ".jgs" gives 4. The match is case-sensitive, so ".JGW" or
                        // any other extension leaves ceM.TaskType at its default. A path with no
                        // dot throws, and null is returned.
                        if (model.TaskType == 0)
                        {
                            switch (localPath.Substring(localPath.LastIndexOf(".")))
                            {
                                case ".jgw":
                                    ceM.TaskType = 1;
                                    break;
                                case ".jge":
                                    ceM.TaskType = 3;
                                    break;
                                case ".jgs":
                                    ceM.TaskType = 4;
                                    break;
                            }
                        }
                        else
                        {
                            ceM.TaskType = model.TaskType;
                        }
                        foreach (var item in model.Items)
                        {
                            if (!string.IsNullOrWhiteSpace(item.ImageFileName))
                            {
                                // Invoke is synchronous, so URLImage is already set on the UI
                                // thread when the code below reads it for the question's Name and
                                // Url.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                             {
                                 item.URLImage = directoryName + item.ImageFileName;
                             }));
                            }
                            CubeQuestionModel cqM = new CubeQuestionModel();
                            bool trueORfalse = false;
                            // For type 2 the answer is the first answer's IsTrue. An empty
                            // MyAnswer throws, and the whole load returns null.
                            if (item.ItemType == 2)//如果题型为judgequestion
                            {
                                trueORfalse = item.MyAnswer[0].IsTrue;
                            }
                            cqM.JudgeAnswer = trueORfalse;
                            // The question text depends on its type. Type 4 uses Document, type 5
                            // uses the image path (or "" without one), and every other type uses
                            // IContent.
                            if (item.ItemType == 4)
                            {
                                cqM.Name = item.Document;
                            }
                            else if (item.ItemType == 5)
                            {
                                if (string.IsNullOrWhiteSpace(item.URLImage))
                                {
                                    cqM.Name = "";
                                }
                                else
                                {
                                    cqM.Name = item.URLImage;
                                }
                            }
                            else
                            {
                                cqM.Name = item.IContent;
                            }
                            cqM.Pattern = item.ItemType;
                            // Only types 0, 1 and 2 keep their score. For example, a type 3 item
                            // with Score 5 is stored with 0.
                            cqM.Score = new[] { 0, 1, 2 }.Contains(item.ItemType) ? (decimal)item.Score : 0;
                            cqM.ShowOrder = item.SortInfo.Sort;
                            cqM.Options = new List<CubeQuestionOptionModel>();
                            cqM.Url = item.URLImage;
                            // Types 0 and 1 get choice options. Their images are expected in the
                            // archive's myBagItems subfolder.
                            if (item.ItemType < 2)
                            {
                                foreach (var answerLocal in item.MyAnswer)
                                {
                                    if (!string.IsNullOrWhiteSpace(answerLocal.ImageFileName))
                                    {
                                        answerLocal.URLImage = directoryName + "myBagItems\\" + answerLocal.ImageFileName;
                                    }
                                    CubeQuestionOptionModel option = new CubeQuestionOptionModel();
                                    // A missing option text becomes a single space here.
                                    option.Name = answerLocal.IContent == null ? " " : answerLocal.IContent;
                                    option.ShowOrder = answerLocal.SortInfo.Sort;
                                    option.IsAnswer = answerLocal.IsTrue;
                                    option.Url = answerLocal.URLImage;
                                    // Each answer keeps a link to the option built from it, just
                                    // as each item keeps its question at the end of the loop. This
                                    // lets later code reach the models from the page items.
                                    answerLocal._cubeQuestionOptionModel = option;
                                    cqM.Options.Add(option);
                                }
                            }
                            else if (item.ItemType == 3)
                            {
                                cqM.BlankOption = new List<CubeQuestionBlankOptionModel>();
                                foreach (var answerLocal in item.MyAnswer)
                                {
                                    if (answerLocal != null && answerLocal.IContent != null)
                                    {
                                        CubeQuestionBlankOptionModel cqbM = new CubeQuestionBlankOptionModel();
                                        cqbM.Answer = answerLocal.IContent;
                                        cqbM.ShowOrder = answerLocal.SortInfo.Sort;
                                        cqM.BlankOption.Add(cqbM);
                                    }
                                }
                            }
                            item.cubeQuestionModel = cqM;
                            ceM.Questions.Add(cqM);
                        }
                        return ceM;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during extraction, deserialisation or mapping yields null, never a
                // partly built model.
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.ToString(), ex);
                return null;
            }
            return null;

        }
        /// <summary>
        /// 传入PageViewModel后返回客观题CubeExerciseModel,并且更新ceM类中的IImage的URLImage属性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static CubeExerciseModel ObjectiveJgwPageModel(PageViewModel model)
        {
            try
            {
                string directoryName = Globals.appDataPathTemp + Guid.NewGuid().ToString() + "\\";
                // Unlike the archive loader, there is no name fallback, and TaskType, TimeLimit,
                // IsAllowRedo and TimeToViewAnswer are not copied. They keep CubeExerciseModel's
                // defaults.
                CubeExerciseModel ceM = new CubeExerciseModel() { Questions = new List<CubeQuestionModel>(), Name = model.EName, Mission = model.Mission, MissionDesc = model.MissionDesc, Taget = model.Taget };
                foreach (var item in model.Items)
                {
                    // A loaded page's image keeps the place that its URLImage names; the folder
                    // above is neither made nor filled.
                    if (!string.IsNullOrWhiteSpace(item.ImageFileName) && string.IsNullOrWhiteSpace(item.URLImage))
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                     {
                         item.URLImage = directoryName + item.ImageFileName;
                     }));
                    }
                    CubeQuestionModel cqM = new CubeQuestionModel();
                    bool trueORfalse = false;
                    // The same type mapping as the archive loader follows. Type 2 reads its first
                    // answer, which must exist.
                    if (item.ItemType == 2)//如果题型为judgequestion
                    {
                        trueORfalse = item.MyAnswer[0].IsTrue;
                    }
                    cqM.JudgeAnswer = trueORfalse;
                    if (item.ItemType == 4)
                    {
                        cqM.Name = item.Document;
                    }
                    else if (item.ItemType == 5)
                    {
                        if (string.IsNullOrWhiteSpace(item.URLImage))
                        {
                            cqM.Name = "";
                        }
                        else
                        {
                            cqM.Name = item.URLImage;
                        }
                    }
                    else
                    {
                        cqM.Name = item.IContent;
                    }
                    cqM.Pattern = item.ItemType;
                    // Scores are kept for types 0, 1 and 2 only, as in the archive loader.
                    cqM.Score = new[] { 0, 1, 2 }.Contains(item.ItemType) ? (decimal)item.Score : 0;
                    cqM.ShowOrder = item.SortInfo.Sort;
                    cqM.Options = new List<CubeQuestionOptionModel>();
                    cqM.Url = item.URLImage;
                    if (item.ItemType < 2)
                    {
                        foreach (var answerLocal in item.MyAnswer)
                        {
                            // An option image gets the GUID-folder path only when it has no
                            // URLImage yet.
                            if (!string.IsNullOrWhiteSpace(answerLocal.ImageFileName) && string.IsNullOrWhiteSpace(answerLocal.URLImage))
                            {
                                answerLocal.URLImage = directoryName + "myBagItems\\" + answerLocal.ImageFileName;
                            }
                            CubeQuestionOptionModel option = new CubeQuestionOptionModel();
                            // Unlike the archive loader, a null option text stays null.
                            option.Name = answerLocal.IContent;
                            option.ShowOrder = answerLocal.SortInfo.Sort;
                            option.IsAnswer = answerLocal.IsTrue;
                            option.Url = answerLocal.URLImage;
                            answerLocal._cubeQuestionOptionModel = option;
                            cqM.Options.Add(option);
                        }
                    }
                    else if (item.ItemType == 3)
                    {
                        // Blank answers with no text are left out, as in the archive loader.
                        cqM.BlankOption = new List<CubeQuestionBlankOptionModel>();
                        foreach (var answerLocal in item.MyAnswer)
                        {
                            if (answerLocal != null && answerLocal.IContent != null)
                            {
                                CubeQuestionBlankOptionModel cqbM = new CubeQuestionBlankOptionModel();
                                cqbM.Answer = answerLocal.IContent;
                                cqbM.ShowOrder = answerLocal.SortInfo.Sort;
                                cqM.BlankOption.Add(cqbM);
                            }
                        }
                    }
                    item.cubeQuestionModel = cqM;
                    ceM.Questions.Add(cqM);
                }
                return ceM;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and give null.
                ILog log = LogManager.GetLogger("Error");
                log.Error(ex.ToString(), ex);
                return null;
            }

        }


        /// <summary>
        /// 将cubeExerciseMode类中的IImage传入BOS后回写URLImage路径,如果文件不存在则不上传,如果URLImage不为空上传下一条
        /// </summary>
        /// <param name="ceM"></param>
        /// <returns>上传是否成功</returns>
        public static bool ObjectiveJgwUploadImages(CubeExerciseModel ceM)
        {
            // Uploads every question and option image that has a path and replaces the local path
            // with the returned URI. The model is changed in place, so after a failure the images
            // uploaded before it already carry remote URIs.
            bool flag = true;
            string uploadUrl = string.Empty;
            foreach (CubeQuestionModel question in ceM.Questions)
            {
                // An option failure only breaks the inner loop. This check stops the outer loop on
                // the next question. For example, if an option of question 2 fails, question 3 is
                // never touched.
                if (!flag)
                {
                    break;
                }
                // Entries with a blank Url are skipped, not treated as failures.
                if (!string.IsNullOrWhiteSpace(question.Url))
                {
                    uploadUrl = Upload(question.Url);
                    if (string.IsNullOrWhiteSpace(uploadUrl))
                    {
                        flag = false;
                        break;
                    }
                    question.Url = uploadUrl;
                }
                foreach (CubeQuestionOptionModel option in question.Options)
                {
                    if (!string.IsNullOrWhiteSpace(option.Url))
                    {
                        uploadUrl = Upload(option.Url);
                        if (string.IsNullOrWhiteSpace(uploadUrl))
                        {
                            flag = false;
                            break;
                        }
                        option.Url = uploadUrl;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// 传入CubeExerciseModel类,courseid(课程id),parentid(此包所属目录)后返回cubeExerciseCourseid
        /// </summary>
        /// <param name="ceM"></param>
        /// <returns></returns>
        public static int ObjectiveJgwData(CubeExerciseModel ceM, int courseID, int parentID, string url, bool isValidate = false)
        {
            // The question list is passed as the same list object the model holds, so the uploaded
            // URLs from ObjectiveJgwUploadImages go out with it.
            AddCubeExerciseInputModel inputModel = new AddCubeExerciseInputModel()
            {
                CubeExerciseModel = new CubeExerciseInfo()
                {
                    Name = ceM.Name,
                    CubeCourseId = courseID,
                },
                QuestionModels = ceM.Questions,
            };
            inputModel.CubeExerciseModel.IsValidate = isValidate;
            inputModel.CubeExerciseModel.IsAllowRedo = ceM.IsAllowRedo;
            inputModel.CoursePackageDirId = parentID;

            // The time limit is sent only for TaskType 4; every other type sends 0.
            inputModel.CubeExerciseModel.TimeLimit = ceM.TaskType == 4 ? ceM.TimeLimit : 0;
            inputModel.CubeExerciseModel.TaskType = ceM.TaskType;
            inputModel.CubeExerciseModel.TimeToViewAnswer = ceM.TimeToViewAnswer;

            inputModel.Url = url;

            var oslog = Globals.OperationSystem;
            var softVer = Globals.SoftVersion;
            // A fixed module label, the OS name and the software version go only into the log
            // arguments.
            var objmNmae = "我的课群";
            string Log = "";
            // The log subject is a prefix chosen by task type (1 to 4) plus the name. Any other
            // type gets no prefix.
            if (ceM.TaskType == 1)
            {
                Log = "练习_";
            }
            else if (ceM.TaskType == 2)
            {
                Log = "小组测评_";
            }
            else if (ceM.TaskType == 3)
            {
                Log = "课堂互动_";
            }
            else if (ceM.TaskType == 4)
            {
                Log = "测试_";
            }
            var sj = Log + ceM.Name;
            // Sends the AddCubeExercise command and returns the integer the terminal reads back.
            return TerminalPool.Read<int>(TerminalPool.CommandList["AddCubeExercise"].SetValue(null, inputModel).SetLogArgs(oslog, softVer, objmNmae, sj, "", ""));
        }


        /// <summary>
        /// 传入CubeExerciseModel类,courseid(课程id),parentid(此包所属目录)后返回cubeExerciseCourseid
        /// </summary>
        /// <param name="ceM"></param>
        /// <returns></returns>
        public static int ObjectiveEditorJgwData(CubeExerciseModel ceM, int courseID, int parentID, string url, int taskMapID, int taskID, bool isValidate = false)
        {
            // Differs from ObjectiveJgwData in three ways: the time limit is sent for every task
            // type, the exercise Id is set from taskID, and TaskMapID is set from taskMapID.
            AddCubeExerciseInputModel inputModel = new AddCubeExerciseInputModel()
            {
                CubeExerciseModel = new CubeExerciseInfo()
                {
                    Name = ceM.Name,
                    CubeCourseId = courseID,
                },
                QuestionModels = ceM.Questions,
            };
            inputModel.CubeExerciseModel.IsValidate = isValidate;
            inputModel.CubeExerciseModel.IsAllowRedo = ceM.IsAllowRedo;
            inputModel.CoursePackageDirId = parentID;
            inputModel.CubeExerciseModel.TimeLimit = ceM.TimeLimit;
            inputModel.CubeExerciseModel.TaskType = ceM.TaskType;
            inputModel.CubeExerciseModel.TimeToViewAnswer = ceM.TimeToViewAnswer;
            //课群编辑相关
            inputModel.CubeExerciseModel.Id = taskID;
            inputModel.TaskMapID = taskMapID;
            //url
            inputModel.Url = url;
            var oslog = Globals.OperationSystem;
            var softVer = Globals.SoftVersion;
            var objmNmae = "我的课群";
            string Log = "";
            if (ceM.TaskType == 1)
            {
                Log = "练习_";
            }
            else if (ceM.TaskType == 2)
            {
                Log = "小组测评_";
            }
            else if (ceM.TaskType == 3)
            {
                Log = "课堂互动_";
            }
            else if (ceM.TaskType == 4)
            {
                Log = "测试_";
            }
            var sj = Log + ceM.Name;
            // The edit goes out as EditCubeExercise with the same log format as the add.
            return TerminalPool.Read<int>(TerminalPool.CommandList["EditCubeExercise"].SetValue(null, inputModel).SetLogArgs(oslog, softVer, objmNmae, sj, "", ""));
        }


        /// <summary>
        /// 传入jgt路径后返回主观题CubeTrainingModel
        /// 如果点击创建按钮上传时文件或图片时有一个不存在则不能提交
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="name"></param>
        /// <param name="courseID"></param>
        /// <param name="parentID"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static CubeTrainingModel SubjectiveJgtLoadPath(string localPath, string name, int courseID, int parentID, string url)
        {
            // Stays null unless the model is built fully. The early returns below give null on a
            // missing index file or any failed upload.
            CubeTrainingModel CubeTrainingModel = null;
            //创建一个临时目录解压当前课程包中的文件
            try
            {
                ZipHelper zh = new ZipHelper();
                // The folder is named after the package file and is emptied first, so loading the
                // same package again reuses and clears the same folder.
                string directoryName = GetFolder(localPath);

                zh.UnZip(localPath, directoryName, "", true);//这里解压到了本地某个目录

                // The archive must contain an "index" entry at its root.
                if (!File.Exists(string.Concat(directoryName, "index")))
                {
                    return null;
                }
                using (FileStream fs = new FileStream(string.Concat(directoryName, "index"), System.IO.FileMode.Open))
                {
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    var model = OwnTypesBinder.Deserialize<PageTrainingViewModel>(buffer);
                    if (model == null) return null;
                    foreach (var item in model.TrainingList)
                    {
                        // An Information item is pointed at its extracted file only if that file
                        // exists. The file name is the item Key plus the old path's extension: key
                        // g with "x/pic.png" gives dir\g.png. A null ImageUrl throws here, and
                        // null is returned.
                        if (item.ItemType == veldaza.CloudCude.Evaluate.Model.TrainingItemType.Information && File.Exists(string.Concat(directoryName, item.Key.ToString(), item.ImageUrl.Substring(item.ImageUrl.LastIndexOf("."))))) item.ImageUrl = string.Concat(directoryName, item.Key.ToString(), item.ImageUrl.Substring(item.ImageUrl.LastIndexOf(".")));//咨询类型如果有图片则判断文件是否存在,如果存在则更新
                        // Each image entry is rewritten to folder + key + original extension,
                        // whether or not that file exists. Key k with "a.jpg" gives dir\k.jpg.
                        for (int i = 0; i < item.ImageKeyList.Count; i++)
                        {
                            item.ImageKeyList[i] = new KeyValuePair<Guid, string>(item.ImageKeyList[i].Key,
                                string.Concat(directoryName, item.ImageKeyList[i].Key.ToString(),
                                    item.ImageKeyList[i].Value.Substring(
                                        item.ImageKeyList[i].Value.LastIndexOf(".", System.StringComparison.Ordinal))));
                        }
                    }

                    CubeTrainingModel = new CubeTrainingModel();
                    // The name argument is used only when the package has no title.
                    CubeTrainingModel.Title = (model.Title == null) ? name : model.Title;//标题
                    CubeTrainingModel.Key = Guid.NewGuid();
                    CubeTrainingModel.CubeCourseId = courseID;
                    CubeTrainingModel.Status = TrainingStatus.WatingSubmit;
                    CubeTrainingModel.CoursePackageDirId = parentID;
                    CubeTrainingModel.Url = url;
                    foreach (var item in model.TrainingList)
                    {
                        CubeTrainingItemModel CubeTrainingItemModel = new CubeTrainingItemModel()
                        {
                            Key = item.Key,
                            Title = item.Title,
                            MultiTitle = item.MultiTitle,
                            Score = item.ItemType == veldaza.CloudCude.Evaluate.Model.TrainingItemType.Task ? item.Score : 0,
                            Sort = item.Sort,
                            ImageUrl = (item.ImageUrl == null) ? "" : Upload(item.ImageUrl),
                            ItemType = item.ItemType,
                        };
                        // A failed upload of an item image aborts the whole load with null.
                        if (!string.IsNullOrEmpty(item.ImageUrl) && CubeTrainingItemModel.ImageUrl == null) return null;
                        // item.ImageUrl is reused to hold each upload result. An entry with an
                        // empty value skips the upload and takes whatever item.ImageUrl holds at
                        // that point.
                        foreach (var item2 in item.ImageKeyList)
                        {
                            if (!string.IsNullOrEmpty(item2.Value))
                            {
                                item.ImageUrl = Upload(item2.Value);
                                if (item.ImageUrl == null) return null;
                            }
                            // Each image entry records its key, its local path and its remote URL.
                            // SubjectiveJgtData joins these URLs later.
                            CubeTrainingItemModel.ImageInfo IImageOut = new CubeTrainingItemModel.ImageInfo();
                            IImageOut.Key = item2.Key.ToString();
                            IImageOut.Local = item2.Value;
                            IImageOut.Url = item.ImageUrl;
                            CubeTrainingItemModel.ImageKeyList1.Add(IImageOut);
                        }
                        CubeTrainingModel.CubeTrainingList.Add(CubeTrainingItemModel);
                    }
                    return CubeTrainingModel;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged. If one happens after the model is created, the partly
                // filled model is returned, not null.
                LogManager.GetLogger("Error").Error(ex.ToString(), ex);
            }
            return CubeTrainingModel;
        }

        /// <summary>
        /// 从我的课群里传入jgt返回CubeTrainingModel
        /// </summary>
        /// <param name="PageTrainingVM"></param>
        /// <returns></returns>
        public static CubeTrainingModel SubjectiveJgtPageModel(PageTrainingViewModel PageTrainingVM, int courseID, int parentID, string url)
        {
            CubeTrainingModel CubeTrainingModel = null;
            try
            {
                // A null page model gives null at once.
                if (PageTrainingVM == null) return null;
                // The folder that the editor's save has just filled (as its GetFolder names it), not
                // emptied again.
                string directoryName = Globals.appDataPathTemp + (Globals.appDataPathTemp.Substring(Globals.appDataPathTemp.Length - 1) == "\\" ? "" : "\\") + PageTrainingVM.Key + "\\";
                foreach (var item in PageTrainingVM.TrainingList)
                {
                    // Same path rewriting as the archive loader, against the Key folder named
                    // above.
                    if (item.ItemType == veldaza.CloudCude.Evaluate.Model.TrainingItemType.Information && File.Exists(string.Concat(directoryName, item.Key.ToString(), item.ImageUrl.Substring(item.ImageUrl.LastIndexOf("."))))) item.ImageUrl = string.Concat(directoryName, item.Key.ToString(), item.ImageUrl.Substring(item.ImageUrl.LastIndexOf(".")));//咨询类型如果有图片则判断文件是否存在,如果存在则更新
                    for (int i = 0; i < item.ImageKeyList.Count; i++)
                    {
                        item.ImageKeyList[i] = new KeyValuePair<Guid, string>(item.ImageKeyList[i].Key,
                            string.Concat(directoryName, item.ImageKeyList[i].Key.ToString(),
                                item.ImageKeyList[i].Value.Substring(
                                    item.ImageKeyList[i].Value.LastIndexOf(".", System.StringComparison.Ordinal))));
                    }
                }

                CubeTrainingModel = new CubeTrainingModel();
                // A missing title becomes an empty string; there is no name argument here.
                CubeTrainingModel.Title = (PageTrainingVM.Title == null) ? "" : PageTrainingVM.Title;//标题
                CubeTrainingModel.Key = Guid.NewGuid();
                CubeTrainingModel.CubeCourseId = courseID;
                CubeTrainingModel.Status = TrainingStatus.WatingSubmit;
                CubeTrainingModel.CoursePackageDirId = parentID;
                CubeTrainingModel.Url = url;
                foreach (var item in PageTrainingVM.TrainingList)
                {
                    // Unlike the archive loader, the score is kept for every item type and the
                    // item image itself is not uploaded. ImageUrl starts empty.
                    CubeTrainingItemModel CubeTrainingItemModel = new CubeTrainingItemModel()
                    {
                        Key = item.Key,
                        Title = item.Title,
                        MultiTitle = item.MultiTitle,
                        Score = item.Score,
                        Sort = item.Sort,
                        ImageUrl = "",
                        ItemType = item.ItemType,
                    };
                    foreach (var item2 in item.ImageKeyList)
                    {
                        // Every image entry is uploaded, including empty ones. The result is not
                        // checked, so a failed upload leaves a null Url in that entry.
                        item.ImageUrl = Upload(item2.Value);
                        CubeTrainingItemModel.ImageInfo IImageOut = new CubeTrainingItemModel.ImageInfo();
                        IImageOut.Key = item2.Key.ToString();
                        IImageOut.Local = item2.Value;
                        IImageOut.Url = item.ImageUrl;
                        CubeTrainingItemModel.ImageKeyList1.Add(IImageOut);
                    }
                    CubeTrainingModel.CubeTrainingList.Add(CubeTrainingItemModel);
                }
                // The method returns the model, or null if the page model is null or an exception
                // is logged.
                return CubeTrainingModel;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger("Error").Error(ex.ToString(), ex);
            }
            return CubeTrainingModel;
        }

        /// <summary>
        /// 传入CubeExerciseModel类,courseid(课程id),parentid(此包所属目录),url(路径)后返回cubeExerciseCourseid
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static int SubjectiveJgtData(CubeTrainingModel model)
        {
            //训练选项
            foreach (var train in model.CubeTrainingList)
            {
                // ImageUrl becomes a comma-joined list of the uploaded URLs, with a trailing
                // comma. Information items start from empty, so u1 and u2 give "u1,u2,". Other
                // types append to the ImageUrl they already hold.
                if (train.ItemType == TrainingItemType.Information)
                    train.ImageUrl = "";
                foreach (var f in train.ImageKeyList1)
                    train.ImageUrl += f.Url + ",";
            }
            object modelObj = null;
            // On a 32-bit system whose OS name differs from the one compared here, the model is
            // sent wrapped in Win732CubeTrainingModel. Otherwise it is sent as it is.
            if (Globals.Is32BitSystem && Globals.OperationSystem != "Windows 10")
            {
                modelObj = new Win732CubeTrainingModel(model);
            }
            else
            {
                modelObj = model;
            }

            var oslog = Globals.OperationSystem;
            var softVer = Globals.SoftVersion;
            var objmNmae = "我的课群";
            // The log subject always uses the prefix that ObjectiveJgwData gives TaskType 2,
            // whatever the content.
            var sj = "小组测评_" + model.Title;
            return TerminalPool.Read<int>(TerminalPool.CommandList["InsertTraining"].SetValue(null, modelObj).SetLogArgs(oslog, softVer, objmNmae, sj, "", ""));
        }

        /// <summary>
        /// 传入CubeExerciseModel类,courseid(课程id),parentid(此包所属目录),url(路径)后返回cubeExerciseCourseid
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static int SubjectiveEditorJgtData(CubeTrainingModel model, int taskMapID, int taskID)
        {
            // The Id and TaskMapID choose the training to edit. This path sends the model
            // unwrapped on every system.
            model.TaskMapID = taskMapID;
            model.Id = taskID;
            //训练选项
            foreach (var train in model.CubeTrainingList)
            {

                if (train.ItemType == TrainingItemType.Information)
                    train.ImageUrl = "";
                // As in SubjectiveJgtData, URLs are appended. Calling this twice on the same model
                // appends them again for items that are not Information.
                foreach (var f in train.ImageKeyList1)
                    train.ImageUrl += f.Url + ",";
            }
            var oslog = Globals.OperationSystem;
            var softVer = Globals.SoftVersion;
            var objmNmae = "我的课群";
            var sj = "小组测评_" + model.Title;
            // Sends EditTraining and returns the integer the terminal reads back.
            return TerminalPool.Read<int>(TerminalPool.CommandList["EditTraining"].SetValue(null, model).SetLogArgs(oslog, softVer, objmNmae, sj, "", ""));
        }



        /// <summary>
        /// 传入CubeExerciseModel类,courseid(课程id),parentid(此包所属目录)后返回cubeExerciseCourseid
        /// </summary>
        /// <param name="ceM"></param>
        /// <returns></returns>
        public static int CourseExerciseJgeData(CubeExerciseModel ceM, int courseID, int parentID, string url, bool isValidate = false)
        {
            // Like ObjectiveJgwData, but the time limit is sent for every task type and the log
            // subject is the bare name, with no type prefix.
            AddCubeExerciseInputModel inputModel = new AddCubeExerciseInputModel()
            {
                CubeExerciseModel = new CubeExerciseInfo()
                {
                    Name = ceM.Name,
                    CubeCourseId = courseID,
                },
                QuestionModels = ceM.Questions,
            };
            inputModel.CubeExerciseModel.IsValidate = isValidate;
            inputModel.CubeExerciseModel.IsAllowRedo = ceM.IsAllowRedo;
            inputModel.CubeExerciseModel.TimeLimit = ceM.TimeLimit;
            inputModel.CubeExerciseModel.TimeToViewAnswer = ceM.TimeToViewAnswer;
            inputModel.CubeExerciseModel.TaskType = ceM.TaskType;
            inputModel.CoursePackageDirId = parentID;


            inputModel.Url = url;
            var oslog = Globals.OperationSystem;
            var softVer = Globals.SoftVersion;
            var objmNmae = "我的课群";
            var sj = ceM.Name;
            // Uses the same AddCubeExercise command as the objective add path.
            return TerminalPool.Read<int>(TerminalPool.CommandList["AddCubeExercise"].SetValue(null, inputModel).SetLogArgs(oslog, softVer, objmNmae, sj, "", ""));
        }



        /// <summary>
        /// 传入CubeExerciseModel类,courseid(课程id),parentid(此包所属目录)后返回cubeExerciseCourseid
        /// </summary>
        /// <param name="ceM"></param>
        /// <returns></returns>
        public static int CourseEditorExerciseJgeData(CubeExerciseModel ceM, int courseID, int parentID, string url, int taskMapID, int taskID, bool isValidate = false)
        {
            // The Id is set in the initializer. IsAllowRedo, TaskType and TimeToViewAnswer are not
            // copied, so they keep CubeExerciseInfo's defaults.
            AddCubeExerciseInputModel inputModel = new AddCubeExerciseInputModel()
            {
                CubeExerciseModel = new CubeExerciseInfo()
                {
                    Id = taskID,
                    Name = ceM.Name,
                    CubeCourseId = courseID,
                },
                QuestionModels = ceM.Questions,
            };
            inputModel.CubeExerciseModel.IsValidate = isValidate;
            inputModel.CubeExerciseModel.TimeLimit = ceM.TimeLimit;
            inputModel.CoursePackageDirId = parentID;
            inputModel.Url = url;
            inputModel.TaskMapID = taskMapID;
            var oslog = Globals.OperationSystem;
            var softVer = Globals.SoftVersion;
            var objmNmae = "我的课群";
            var sj = ceM.Name;
            // Sends EditCubeExercise with TaskMapID from taskMapID and returns the integer the
            // terminal reads back.
            return TerminalPool.Read<int>(TerminalPool.CommandList["EditCubeExercise"].SetValue(null, inputModel).SetLogArgs(oslog, softVer, objmNmae, sj, "", ""));
        }


    }
}
