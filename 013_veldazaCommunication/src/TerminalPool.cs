/*
 * Keeps a process-wide table of web API commands and a set of terminals, and routes each read or
 * write command through those terminals in priority order. The static constructor reads the base
 * address from application settings, fills the command table with finished URL templates keyed by
 * name, and registers a WebTerminal. Read and Write try terminals from the smallest Priority
 * number upward and put every exception into the shared ErrorModelException.listException. When no
 * terminal produces a result and that list is not empty, they raise ErrorChanged. A Write failure
 * sets an offline flag that the remaining terminals receive, and Sync later replays each
 * terminal's new cache entries into the terminal with the next smaller Priority. The login result
 * is stored here and pushed into every terminal, both when it is assigned and when a terminal
 * registers.
 */
namespace veldaza.Communication
{
    using veldaza.Communication.Model;
    using ssk.Common;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Net;

    /// <summary>
    /// Static, so every caller in the process shares one command table, one terminal list and one
    /// login value. The static constructor runs before any member is first used. An exception
    /// inside it, such as a duplicate command key, makes every later access to the class fail with
    /// TypeInitializationException.
    /// </summary>
    public static class TerminalPool
    {
        private static FileSecurity fs = new FileSecurity();
        /// <summary>
        /// Read once from the WebApiAddress2 app setting in the static constructor. Every URL in
        /// CommandList is built from it at that moment, so assigning this public field later
        /// changes none of the stored URLs; only code that reads the field afterwards sees the new
        /// value.
        /// </summary>
        public static string WebApiAddress2;
        /// <summary>
        /// Backing field for LoginUserInfo. It has no initializer, so it is null until the property
        /// is assigned, and the terminal registered inside the static constructor therefore starts
        /// with a null login value.
        /// </summary>
        private static Authenticate2Result _loginUserInfo;
        /// <summary>
        /// Assigned only in the static constructor: the user's ApplicationData folder with a fixed
        /// two-level subfolder appended after a literal backslash, so the path uses the Windows
        /// separator. Nothing here creates the folder on disk.
        /// </summary>
        public static readonly string appDataPath;
        /// <summary>
        /// The current user's temporary folder as Path.GetTempPath returns it, which ends with a
        /// directory separator.
        /// </summary>
        public static readonly string appDataPathTemp;
        /// <summary>
        /// Built by appending a Cache segment to appDataPath, so it always sits inside that folder
        /// and shares its backslash-separated form.
        /// </summary>
        public static readonly string appCachePath;
        /// <summary>
        /// Command definitions looked up by key. The default comparer is case-sensitive, so a
        /// lookup must use exactly the casing given here, and one key is entirely lower case. The
        /// dictionary is public and mutable, so entries can be added or replaced after startup; Add
        /// throws for a key that is already present.
        /// </summary>
        public static Dictionary<string, CommandInfo> CommandList;
        /// <summary>
        /// Raised by Read and Write with ErrorModelException.listException itself rather than a
        /// copy. A handler that keeps the reference will see later calls add to the list, and Read
        /// clears it.
        /// </summary>
        public static event Error ErrorChanged;
        /// <summary>
        /// Terminals keyed by their Priority value, and the key also sets the order. Read and Write
        /// visit keys from smallest to largest and Sync from largest to smallest. Because the
        /// dictionary is keyed by priority, no two terminals can share one.
        /// </summary>
        private static Dictionary<int, ITerminal> TerminalList;

        /// <summary>
        /// Runs once, before the first use of any member. Order matters here. WebApiAddress2 must
        /// be read before any URL is built, because each URL string is completed on the spot.
        /// TerminalList must exist before the Register call at the end.
        /// </summary>
        static TerminalPool()
        {
            // SpecialFolder.ApplicationData resolves to the per-user application data folder. The
            // subfolder is joined with a plain backslash instead of Path.Combine.
            appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Calnorex\DallaVel";
            appDataPathTemp = Path.GetTempPath();
            appCachePath = appDataPath + @"\Cache";
            // Created before any entry is added. Every Add below throws ArgumentException on a
            // repeated key, and that exception aborts the whole static constructor, so each new
            // key must differ from all others, including those in the regions further down.
            CommandList = new Dictionary<string, CommandInfo>();
            // Clears the event's delegate field. No handler can have subscribed yet, because
            // subscribing first forces this constructor to run.
            ErrorChanged = null;
            TerminalList = new Dictionary<int, ITerminal>();
            // AppSettings returns null when the key is absent. Concatenation and string.Format
            // both treat null as empty, so every URL below then becomes only its relative path and
            // nothing fails here. Most stored paths begin with "api/" or "QRCode/" and have no
            // leading slash, so the setting needs its own trailing slash for the two parts to join
            // into one address.
            WebApiAddress2 = ConfigurationManager.AppSettings["WebApiAddress2"];
            // In most entries the key is also the first CommandInfo argument. The remaining
            // arguments are, in order: null, the action value, the full URL template, an empty
            // string, null and the HTTP verb. In this string.Format form the doubled braces are
            // escapes: string.Format("{0}api/...?hash={{0}}", base) yields base +
            // "api/...?hash={0}", which leaves a literal {0} marker in the stored URL.
            CommandList.Add("GetCubeResourceRecordByHash", new CommandInfo("GetCubeResourceRecordByHash", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/GetCubeResourceRecordByHash?hash={{0}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("InsertCubeResourceRecord", new CommandInfo("InsertCubeResourceRecord", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/InsertCubeResourceRecord", WebApiAddress2), "", null, "POST"));
            // Constant query values such as expirationInSeconds=3600 are fixed into the template.
            // Only the id position stays as a {0} marker.
            CommandList.Add("GetSignature", new CommandInfo("GetSignature", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/GetSignature?expirationInSeconds=3600&id={{0}}", WebApiAddress2), "", null, "GET"));
            // The verb is stored exactly as written, and entries mix "GET", "Get", "POST" and
            // "Post". This class never compares or normalizes the verb itself.
            CommandList.Add("GetVECMajorsByParentId", new CommandInfo("GetVECMajorsByParentId", null, EnumCommandAction.Read, string.Format("{0}api/VECMajor/GetVECMajorsByParentId?ParentId={{0}}&UpdateTime=0", WebApiAddress2), "", null, "Get"));
            CommandList.Add("GetCubeMajor", new CommandInfo("GetCubeMajor", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/GetCubeMajor?enterpriseId={{0}}", WebApiAddress2), "", null, "Get"));
            // Concatenation form: WebApiAddress2 + "...?id={0}" stores the same kind of template
            // as the string.Format form, because no formatting happens on this side, so single
            // braces are correct here. Inside a string.Format entry, a single {0} would be
            // replaced by the base address, and {1} or higher would throw FormatException during
            // startup.
            CommandList.Add("GetHashByResourceId", new CommandInfo("GetHashByResourceId", null, EnumCommandAction.Read, WebApiAddress2 + "api/DallaVel/GetHashByResourceId?id={0}", "", null, "GET"));
            // The action value is chosen per entry and does not follow the verb. This POST entry
            // uses Write, many POST entries further down use Read, and many GET entries use Write,
            // so the verb cannot be used to infer the action.
            CommandList.Add("UpdateDownloadCount", new CommandInfo("UpdateDownloadCount", null, EnumCommandAction.Write, WebApiAddress2 + "api/DallaVel/UpdateDownloadCount", "", null, "POST"));
            CommandList.Add("IsCanBeDownload", new CommandInfo("IsCanBeDownload", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResourcesPackage/IsCanBeDownload?vecresourcesId={0}", "", null, "GET"));
            // Templates with several markers keep them in query order. If they are filled by
            // index, arguments bind by position: the directory id goes to {0} and the resource id
            // to {1}.
            CommandList.Add("AddCourseResFromLibrary", new CommandInfo("AddCourseResFromLibrary", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResourcesPackage/AddCourseResFromLibrary?CubeCourseDirtectoryId={0}&vecresourcesId={1}", "", null, "GET"));
            CommandList.Add("UpdateVECResourcesFromLibrary", new CommandInfo("UpdateVECResourcesFromLibrary", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECResourcesPackage/UpdateVECResourcesFromLibrary", "", null, "POST"));
            // Values such as keyword go into the query as they are, and the template does no URL
            // encoding. A value containing characters like & or spaces must therefore be escaped
            // before substitution, or it changes the query.
            CommandList.Add("SearchVECResources", new CommandInfo("SearchVECResources", null, EnumCommandAction.Read, WebApiAddress2 + "api/DallaVel/SearchVECResources?parentId={0}&type={1}&keyword={2}", "", null, "GET"));
            CommandList.Add("GetCubeResourceByKeywordForTask", new CommandInfo("GetCubeResourceByKeywordForTask", null, EnumCommandAction.Read, WebApiAddress2 + "api/DallaVel/GetCubeResourceByKeywordForTask?keyword={0}&&id={1}&type={2}", "", null, "GET"));
            // Three escaped markers: string.Format turns {{0}}, {{1}} and {{2}} into {0}, {1} and
            // {2}, while only the leading {0} receives WebApiAddress2.
            CommandList.Add("GetCubeResourceForTask", new CommandInfo("GetCubeResourceForTask", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/GetCubeResourceForTask?parentId={{0}}&type={{1}}&keyword={{2}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("GetCubeSchoolResourceForTask", new CommandInfo("GetCubeSchoolResourceForTask", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/GetCubeSchoolResourceForTask?parentId={{0}}&cubeMajorId={{1}}&isTrial={{2}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("GetVECMajorsList", new CommandInfo("GetVECMajorsList", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECMajor/GetVECMajorsList?updatetime={0}", "", null, "GET"));
            CommandList.Add("GetCubeSchoolResource", new CommandInfo("GetCubeSchoolResource", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/GetCubeSchoolResource?parentId={{0}}&cubeMajorId={{1}}&isTrial={{2}}", WebApiAddress2), "", null, "Get"));
            // 011's DataPool: the user's own space resources under a parent, as InsertCubeResource/DeleteCubeResource name them.
            CommandList.Add("GetCubeResource", new CommandInfo("GetCubeResource", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/GetCubeResource?parentId={{0}}", WebApiAddress2), "", null, "Get"));
            CommandList.Add("AddVECResources", new CommandInfo("AddVECResources", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/AddVECResourcesBase64", WebApiAddress2), "", null, "POST"));
            CommandList.Add("UpdateVECResources", new CommandInfo("UpdateVECResources", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/UpdateVECResources", WebApiAddress2), "", null, "POST"));
            CommandList.Add("DeleteVECResourcesBase64", new CommandInfo("DeleteVECResourcesBase64", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/DeleteVECResourcesBase64?id={{0}}", WebApiAddress2), "", null, "GET"));
            // This entry passes four more arguments after the verb: the string "2.0", true, an
            // empty string and 0. Entries that stop at the verb use the shorter argument list.
            // Many entries in the region further down also pass the longer list, mostly with
            // false.
            CommandList.Add("Authenticate", new CommandInfo("Authenticate", null, EnumCommandAction.Write, WebApiAddress2 + "api/Account/Authenticate", "", null, "POST", "2.0", true, "", 0));
            CommandList.Add("GetMediaUrl", new CommandInfo("GetMediaUrl", null, EnumCommandAction.Write, WebApiAddress2 + "api/Cloud/GetMediaUrl?id={0}", "", null, "GET"));
            CommandList.Add("GetMyCourses", new CommandInfo("GetMyCourses", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/GetMyCourses", "", null, "GET"));
            CommandList.Add("GetStudenCourse", new CommandInfo("GetStudenCourse", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/GetStudenCourse", "", null, "GET"));
            CommandList.Add("GetCubeWorkPages", new CommandInfo("GetCubeWorkPages", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPages?courseId={0}&&v={1}", "", null, "GET"));
            CommandList.Add("GetCubeWorkPageQuestions", new CommandInfo("GetCubeWorkPageQuestions", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPageQuestions?cubeworkpageId={0}", "", null, "GET"));
            CommandList.Add("GetCourseWorkPageGroups", new CommandInfo("GetCourseWorkPageGroups", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCourseWorkPageGroups?courseId={0}&workPageId={1}", "", null, "GET"));
            CommandList.Add("GetCubeWorkPageRecordList", new CommandInfo("GetCubeWorkPageRecordList", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPageRecordList?workPageId={0}&groupId={1}", "", null, "GET"));
            // Body-carrying commands such as this POST have no markers. Their URL is complete as
            // stored, and only the key and the verb tell them apart from read commands.
            CommandList.Add("WorkPageSubmit", new CommandInfo("WorkPageSubmit", null, EnumCommandAction.Write, WebApiAddress2 + "api/WorkPage/WorkPageSubmit", "", null, "POST"));
            CommandList.Add("GetMyCourseWorkPageScore", new CommandInfo("GetMyCourseWorkPageScore", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetMyCourseWorkPageScore?courseId={0}&workPageId={1}", "", null, "GET"));
            CommandList.Add("GetCubeWorkPageGroupScore", new CommandInfo("GetCubeWorkPageGroupScore", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPageGroupScore?workPageId={0}", "", null, "GET"));
            CommandList.Add("GetCubeWorkPageGroupStudent", new CommandInfo("GetCubeWorkPageGroupStudent", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPageGroupStudent?workPageId={0}&groupId={1}", "", null, "GET"));
            CommandList.Add("GetCubeWorkPageQuestionRecord", new CommandInfo("GetCubeWorkPageQuestionRecord", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPageQuestionRecord?groupId={0}&cubeWorkpageId={1}", "", null, "GET"));
            CommandList.Add("GetCubeWorkPagePreview", new CommandInfo("GetCubeWorkPagePreview", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetCubeWorkPagePreview?workPageId={0}", "", null, "GET"));
            CommandList.Add("StartWorkPage", new CommandInfo("StartWorkPage", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/StartWorkPage?workPageId={0}", "", null, "GET"));
            CommandList.Add("StopWorkPage", new CommandInfo("StopWorkPage", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/StopWorkPage?workPageId={0}", "", null, "GET"));
            CommandList.Add("AddCubeWorkPages", new CommandInfo("AddCubeWorkPages", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/AddCubeWorkPages", "", null, "POST"));
            CommandList.Add("Connection", new CommandInfo("Connection", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/Connection", "", null, "GET"));
            CommandList.Add("GetStudents", new CommandInfo("GetStudents", null, EnumCommandAction.Read, WebApiAddress2 + "api/Users/GetStudents?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("AddCourses", new CommandInfo("GetStudents", null, EnumCommandAction.Read, WebApiAddress2 + "api/MyCourseContentV3/AddCourses", "", null, "POST"));
            CommandList.Add("GetWorkPageQuestionAccuracyReport", new CommandInfo("GetWorkPageQuestionAccuracyReport", null, EnumCommandAction.Read, WebApiAddress2 + "api/Report/GetWorkPageQuestionAccuracyReport?workPageId={0}", "", null, "GET"));
            CommandList.Add("GetCubeExercise", new CommandInfo("GetCubeExercise", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/GetCubeExercise?courseId={0}", "", null, "GET"));
            CommandList.Add("GetStudentExercises", new CommandInfo("GetStudentExercises", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/GetStudentExercises?courseId={0}", "", null, "GET"));
            CommandList.Add("AddCubeExercise", new CommandInfo("AddCubeExercise", null, EnumCommandAction.Write, WebApiAddress2 + "api/Exercises/AddCubeExercise", "", null, "POST"));
            CommandList.Add("GetCubeExerciseById", new CommandInfo("GetCubeExerciseById", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/GetCubeExerciseById?id={0}", "", null, "GET"));
            CommandList.Add("DeleteExercise", new CommandInfo("DeleteExercise", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/DeleteExercise?id={0}", "", null, "GET"));
            CommandList.Add("PublishExercise", new CommandInfo("PublishExercise", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/PublishExercise", "", null, "Post"));
            CommandList.Add("CloseExercise", new CommandInfo("CloseExercise", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/CloseExercise", "", null, "Post"));
            CommandList.Add("GetCubeTrainings", new CommandInfo("GetCubeTrainings", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetCubeTrainings?courseId={0}", "", null, "GET"));
            CommandList.Add("UpdateTrainingAgent", new CommandInfo("UpdateTrainingAgent", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/UpdateTrainingAgent", "", null, "POST"));
            CommandList.Add("GetTrainingItems", new CommandInfo("GetTrainingItems", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetTrainingItems?cubeTrainingId={0}", "", null, "GET"));
            CommandList.Add("GetCourseGroupList", new CommandInfo("GetCourseGroupList", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetCourseGroupList?courseId={0}", "", null, "GET"));
            CommandList.Add("AddLoginInfo", new CommandInfo("AddLoginInfo", null, EnumCommandAction.Read, WebApiAddress2 + "api/LoginCheck/AddLoginInfo", "", null, "POST"));
            CommandList.Add("GetCurrentUserId", new CommandInfo("GetCurrentUserId", null, EnumCommandAction.Read, WebApiAddress2 + "api/Account/GetCurrentUserId", "", null, "GET"));
            CommandList.Add("InsertTrainingResult", new CommandInfo("InsertTrainingResult", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/InsertTrainingResult", "", null, "POST"));
            CommandList.Add("GetTrainingResult", new CommandInfo("GetTrainingResult", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetTrainingResult?courseId={0}&trainingId={1}&groupId={2}", "", null, "GET"));
            CommandList.Add("InsertTraining", new CommandInfo("InsertTraining", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/InsertTraining", "", null, "POST"));
            CommandList.Add("UpdateTraining", new CommandInfo("UpdateTraining", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/UpdateTraining", "", null, "POST"));
            CommandList.Add("GetReportTrainingGroup", new CommandInfo("GetReportTrainingGroup", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetReportTrainingGroup?cubeTrainingId={0}", "", null, "GET"));
            CommandList.Add("GetReportTrainingItem", new CommandInfo("GetReportTrainingItem", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetReportTrainingItem?cubeTrainingId={0}", "", null, "GET"));
            // Two markers in the order UserId, then UniqueCode.
            CommandList.Add("JoinCourse", new CommandInfo("JoinCourse", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/JoinCourse?UserId={0}&UniqueCode={1}", "", null, "GET"));
            CommandList.Add("GetCourseUserMap", new CommandInfo("GetCourseUserMap", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/GetCourseUserMap?courseId={0}", "", null, "GET"));
            CommandList.Add("UpdateCourseGroups", new CommandInfo("UpdateCourseGroups", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/UpdateCourseGroups?courseId={0}", "", null, "POST"));
            CommandList.Add("GetWorkPage", new CommandInfo("GetWorkPage", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/GetWorkPage?id={0}", "", null, "GET"));
            // Eight markers, {0} through {7}, in the same query order as the count entry that
            // follows. The same ordered values fit both templates.
            CommandList.Add("GetVECResources1", new CommandInfo("GetVECResources1", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/GetVECResources?majorId={0}&majorId2={1}&resType={2}&enterpriseId={3}&keyword={4}&isPublic={5}&pageSize={6}&pageIndex={7}", "", null, "GET"));
            CommandList.Add("GetVECResourcesCount", new CommandInfo("GetVECResourcesCount", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/GetVECResourcesCount?majorId={0}&majorId2={1}&resType={2}&enterpriseId={3}&keyword={4}&isPublic={5}&pageSize={6}&pageIndex={7}", "", null, "GET"));
            CommandList.Add("GetVECResourcesPackage", new CommandInfo("GetVECResourcesPackage", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/GetVECResourcesPackage?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("SearchPackageResources", new CommandInfo("SearchPackageResources", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/SearchPackageResources?enterpriseId={0}&keyword={1}&packageId={2}", "", null, "GET"));
            CommandList.Add("AddProject", new CommandInfo("AddProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/AddProject", "", null, "POST"));
            CommandList.Add("GetProject", new CommandInfo("GetProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/GetProject", "", null, "GET"));
            CommandList.Add("DeleteProject", new CommandInfo("DeleteProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/DeleteProject?id={0}", "", null, "GET"));
            CommandList.Add("UpdateProject", new CommandInfo("UpdateProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/UpdateProject", "", null, "POST"));
            CommandList.Add("AddProjectCourseMapping", new CommandInfo("AddProjectCourseMapping", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/AddProjectCourseMapping", "", null, "POST"));
            CommandList.Add("GetProjectCourseMapping", new CommandInfo("GetProjectCourseMapping", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/GetProjectCourseMapping?projectId={0}", "", null, "GET"));
            CommandList.Add("DeleteProjectCourseMapping", new CommandInfo("DeleteProjectCourseMapping", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/DeleteProjectCourseMapping?id={0}", "", null, "GET"));
            CommandList.Add("ProjectItemRename", new CommandInfo("ProjectItemRename", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/ProjectItemRename?id={0}&newName={1}", "", null, "GET"));
            CommandList.Add("GetAllProjectCourseMapping", new CommandInfo("GetProjectCourseMapping", null, EnumCommandAction.Read, WebApiAddress2 + "api/Project/GetProjectCourseMapping?courseOrPackage={0}", "", null, "GET"));
            CommandList.Add("DeleteCourse", new CommandInfo("DeleteCourse", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/DeleteCourse?id={0}", "", null, "GET"));
            CommandList.Add("DeleteWorkPage", new CommandInfo("DeleteWorkPage", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/DeleteWorkPage?id={0}", "", null, "GET"));
            CommandList.Add("DeleteTraining", new CommandInfo("DeleteTraining", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/DeleteTraining?id={0}", "", null, "GET"));
            CommandList.Add("GetAttributeOption", new CommandInfo("GetAttributeOption", null, EnumCommandAction.Read, WebApiAddress2 + "api/Common/GetAttributeOption?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetSchoolCustomers", new CommandInfo("GetSchoolCustomers", null, EnumCommandAction.Read, WebApiAddress2 + "api/Users/GetSchoolCustomers?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("UpdateCourse", new CommandInfo("UpdateCourse", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/UpdateCourse", "", null, "Post"));
            CommandList.Add("UpdateCourseStatus", new CommandInfo("UpdateCourseStatus", null, EnumCommandAction.Read, WebApiAddress2 + "api/Course/UpdateCourseStatus", "", null, "Post"));
            CommandList.Add("GetCurrentAbpUser", new CommandInfo("GetCurrentAbpUser", null, EnumCommandAction.Read, WebApiAddress2 + "api/Account/GetCurrentAbpUser", "", null, "Get"));
            CommandList.Add("GetJsonQRCode", new CommandInfo("GetJsonQRCode", null, EnumCommandAction.Read, WebApiAddress2 + "QRCode/GetJsonQRCode?qRCodeType={0}", "", null, "Get"));
            CommandList.Add("GetQRCodeToken", new CommandInfo("GetQRCodeToken", null, EnumCommandAction.Read, WebApiAddress2 + "QRCode/GetQRCodeToken?ConnectionId={0}", "", null, "Get"));
            // A GET with no markers and the extended arguments "1.0", false, "" and 0. The stored
            // URL is complete as it stands.
            CommandList.Add("ResourceDownload", new CommandInfo("ResourceDownload", null, EnumCommandAction.Read, WebApiAddress2 + "api/DallaVel/ResourceDownload", "", null, "GET", "1.0", false, "", 0));
            CommandList.Add("DirectoryList", new CommandInfo("DirectoryList", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/DirectoryList?courseId={0}", "", null, "Get"));
            CommandList.Add("GetResourceList", new CommandInfo("GetResourceList", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/GetResourceList?coursePackageId={0}&pageIndex={1}&pagesize={2}", "", null, "Get"));
            CommandList.Add("CreateResourcesFromNative", new CommandInfo("CreateResourcesFromNative", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/CreateResourcesFromNative", "", null, "POST"));
            CommandList.Add("CreateResourcesFormCloud", new CommandInfo("CreateResourcesFormCloud", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/CreateResourcesFormCloud", "", null, "POST"));
            CommandList.Add("ModifyDirOrRes", new CommandInfo("ModifyDirOrRes", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/ModifyDirOrRes", "", null, "POST"));
            CommandList.Add("AddChildProjectPackage", new CommandInfo("AddChildProjectPackage", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/AddChildProjectPackage", "", null, "POST"));
            CommandList.Add("ModifyProjectPackageView", new CommandInfo("ModifyProjectPackageView", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/ModifyProjectPackageView", "", null, "POST"));
            CommandList.Add("CopyResources", new CommandInfo("CopyResources", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/CopyResources", "", null, "POST"));
            CommandList.Add("DeleteResources", new CommandInfo("DeleteResources", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/DeleteResources", "", null, "POST"));
            CommandList.Add("CreateResourceDirectory", new CommandInfo("CreateResourceDirectory", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/CreateResourceDirectory", "", null, "POST"));
            CommandList.Add("GetHashByResId", new CommandInfo("GetHashByResId", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/GetHashByResId?id={0}", "", null, "Get"));
            // Four markers: parent id, task type, then the page index and page size. The paging
            // values are part of the template rather than fixed.
            CommandList.Add("GetTasksInProject", new CommandInfo("GetTasksInProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/GetTasksInProject?parentId={0}&taskType={1}&pageIndex={2}&pagesize={3}", "", null, "Get"));
            CommandList.Add("StartTaskInProject", new CommandInfo("StartTaskInProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/StartTaskInProject", "", null, "POST"));
            CommandList.Add("CloseTaskInProject", new CommandInfo("CloseTaskInProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/CloseTaskInProject", "", null, "POST"));
            CommandList.Add("DelTaskInProject", new CommandInfo("DelTaskInProject  ", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/DelTaskInProject", "", null, "POST"));
            CommandList.Add("RenameTaskInProject", new CommandInfo("RenameTaskInProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/RenameTaskInProject", "", null, "POST"));
            CommandList.Add("EditCubeWorkPages", new CommandInfo("EditCubeWorkPages", null, EnumCommandAction.Read, WebApiAddress2 + "api/WorkPage/EditCubeWorkPages", "", null, "POST"));
            CommandList.Add("EditTraining", new CommandInfo("EditTraining", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/EditTraining", "", null, "POST"));
            CommandList.Add("EditCubeExercise", new CommandInfo("EditCubeExercise", null, EnumCommandAction.Read, WebApiAddress2 + "api/Exercises/EditCubeExercise", "", null, "POST"));
            CommandList.Add("GetAllTaskList", new CommandInfo("GetAllTaskList", null, EnumCommandAction.Read, string.Format("{0}api/CoursePackage/GetAllTaskList?courseId={{0}}&taskType={{1}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("GetTrainAgents", new CommandInfo("GetTrainAgents", null, EnumCommandAction.Read, string.Format("{0}api/Cloud/GetTrainAgents?trainId={{0}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("GetHistoryTrainAgents", new CommandInfo("GetHistoryTrainAgents", null, EnumCommandAction.Read, string.Format("{0}api/Cloud/GetHistoryTrainAgents?trainId={{0}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("GetHistoryTrainingResult", new CommandInfo("GetHistoryTrainingResult", null, EnumCommandAction.Read, WebApiAddress2 + "api/Cloud/GetHistoryTrainingResult?courseId={0}&trainingId={1}&groupId={2}", "", null, "GET"));
            CommandList.Add("DirectoryStuList", new CommandInfo("DirectoryStuList", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/DirectoryStuList?courseId={0}", "", null, "GET"));
            CommandList.Add("GetStuTasksInProject", new CommandInfo("GetStuTasksInProject", null, EnumCommandAction.Read, WebApiAddress2 + "/api/CoursePackage/GetStuTasksInProject?parentId={0}&taskType={1}&pageIndex={2}&pageSize={3}", "", null, "GET"));
            CommandList.Add("GetStuAllTaskList", new CommandInfo("GetStuAllTaskList", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/GetStuAllTaskList?courseId={0}&taskType={1}", "", null, "GET"));
            CommandList.Add("CopyCourse", new CommandInfo("CopyCourse", null, EnumCommandAction.Read, string.Format("{0}api/Course/CopyCourse", WebApiAddress2), "", null, "POST"));
            CommandList.Add("CubeExercisePreView", new CommandInfo("CubeExercisePreView", null, EnumCommandAction.Read, WebApiAddress2 + "api/exercises/CubeExercisePreView?exerciseid={0}", "", null, "GET"));
            CommandList.Add("GenerateScanCode", new CommandInfo("GenerateScanCode", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/GenerateScanCode?TaskId={0}&TaskType={1}", "", null, "Get"));
            CommandList.Add("GetTaskResInProject", new CommandInfo("GetTaskResInProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/CoursePackage/GetTaskResInProject?projectId={0}", "", null, "Get"));
            CommandList.Add("ImportProject", new CommandInfo("ImportProject", null, EnumCommandAction.Read, WebApiAddress2 + "api/coursepackage/ImportProject", "", null, "Post"));
            CommandList.Add("CopyPackageResToSpace", new CommandInfo("CopyPackageResToSpace", null, EnumCommandAction.Read, WebApiAddress2 + "api/coursepackage/CopyPackageResToSpace", "", null, "Post"));
            CommandList.Add("CopySpaceResToPackage", new CommandInfo("CopySpaceResToPackage", null, EnumCommandAction.Read, WebApiAddress2 + "api/coursepackage/CopySpaceResToPackage", "", null, "Post"));
            CommandList.Add("UpDownDirectory", new CommandInfo("UpDownDirectory", null, EnumCommandAction.Read, WebApiAddress2 + "api/coursepackage/UpDownDirectory", "", null, "Post"));
            // Nine markers, {0} through {8}, ending with tagIds and customerId. This list has no
            // majorId2, so its marker positions differ from the GetVECResources1 template above.
            CommandList.Add("GetVECResourcesList", new CommandInfo("GetVECResourcesList", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/GetVECResourcesList?majorId={0}&resType={1}&enterpriseId={2}&keyword={3}&isPublic={4}&pageSize={5}&pageIndex={6}&tagIds={7}&customerId={8}", "", null, "GET"));
            CommandList.Add("GetVecResInvokePackage", new CommandInfo("GetVecResInvokePackage", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/GetVecResInvokePackage?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetVecResourcesByPackage", new CommandInfo("GetVecResourcesByPackage", null, EnumCommandAction.Read, WebApiAddress2 + "api/VECResource/GetVecResourcesByPackage?packageId={0}&resType={1}&enterpriseId={2}&keyword={3}&pageSize={4}&pageIndex={5}&tagIds={6}", "", null, "GET"));
            // The key has a Space prefix, but the path segment is InsertCubeResource. Lookups use
            // the key, and the server sees only the path.
            CommandList.Add("SpaceInsertCubeResource", new CommandInfo("SpaceInsertCubeResource", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/InsertCubeResource", WebApiAddress2), "", null, "POST"));
            CommandList.Add("GetUserAuthorizationNumber", new CommandInfo("GetUserAuthorizationNumber", null, EnumCommandAction.Read, WebApiAddress2 + "api/PlayerAuthorize/GetUserAuthorizationNumber?userId={0}", "", null, "GET"));
            CommandList.Add("GenerateCode", new CommandInfo("GenerateCode", null, EnumCommandAction.Read, WebApiAddress2 + "api/PlayerAuthorize/GenerateCode", "", null, "POST"));
            CommandList.Add("CheckUserAuthorizeExist", new CommandInfo("CheckUserAuthorizeExist", null, EnumCommandAction.Read, WebApiAddress2 + "api/PlayerAuthorize/CheckUserAuthorizeExist?EquipmentNumber={0}", "", null, "GET"));
            CommandList.Add("SpaceUpdateCubeResource", new CommandInfo("SpaceUpdateCubeResource", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/UpdateCubeResource", WebApiAddress2), "", null, "POST"));
            CommandList.Add("CheckSystemPermission", new CommandInfo("CheckSystemPermission", null, EnumCommandAction.Write, WebApiAddress2 + "api/SystemPermission/CheckSystemPermission?systemNumber={0}&username={1}", "", null, "GET"));
            CommandList.Add("ChooseMyCourses", new CommandInfo("ChooseMyCourses", null, EnumCommandAction.Write, WebApiAddress2 + "api/course/ChooseMyCourses", "", null, "GET"));
            CommandList.Add("GetAllDirectoryList", new CommandInfo("GetAllDirectoryList", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetAllDirectoryList?courseid={0}", "", null, "GET"));
            CommandList.Add("GetAllDirList", new CommandInfo("GetAllDirList", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetAllDirList?courseid={0}", "", null, "GET"));
            CommandList.Add("GetAllResList", new CommandInfo("GetAllResList", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetAllResList?courseid={0}", "", null, "GET"));
            CommandList.Add("GetAllTaskLists", new CommandInfo("GetAllTaskLists", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetAllTaskLists?courseid={0}", "", null, "GET"));
            CommandList.Add("GetTaskInProject", new CommandInfo("GetTaskInProject", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetTaskInProject?taskId={0}&taskType={1}", "", null, "GET"));
            CommandList.Add("GetCubeExerciseUserRecords", new CommandInfo("GetCubeExerciseUserRecords", null, EnumCommandAction.Write, WebApiAddress2 + "api/Exercises/GetCubeExerciseUserRecords?cubeExerciseId={0}&isStartAnswer={1}&userId={2}", "", null, "GET"));
            CommandList.Add("CubeExerciseSubmit", new CommandInfo("CubeExerciseSubmit", null, EnumCommandAction.Write, WebApiAddress2 + "api/Exercises/CubeExerciseSubmit", "", null, "POST"));
            CommandList.Add("GetCubeExerciseUsersRecord", new CommandInfo("GetCubeExerciseUsersRecord", null, EnumCommandAction.Write, WebApiAddress2 + "api/Exercises/GetCubeExerciseUsersRecord?cubeExerciseId={0}&pageIndex={1}&pageSize={2}", "", null, "GET"));
            CommandList.Add("GetCubeExerciseAccuracyReport", new CommandInfo("GetCubeExerciseAccuracyReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/Exercises/GetCubeExerciseAccuracyReport?cubeExerciseId={0}", "", null, "GET"));
            CommandList.Add("GetExerciseScoreIntervalReport", new CommandInfo("GetExerciseScoreIntervalReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/Exercises/GetExerciseScoreIntervalReport?cubeExerciseId={0}", "", null, "GET"));
            CommandList.Add("GetCubeTrainingUsersRecord", new CommandInfo("GetCubeTrainingUsersRecord", null, EnumCommandAction.Write, WebApiAddress2 + "api/Cloud/GetCubeTrainingUsersRecord?cubeTrainingId={0}", "", null, "GET"));
            CommandList.Add("GetTraining", new CommandInfo("GetTraining", null, EnumCommandAction.Write, WebApiAddress2 + "api/Cloud/GetTraining?cubeTrainingId={0}", "", null, "GET"));
            CommandList.Add("GetCubeTrainingGroupRecords", new CommandInfo("GetCubeTrainingGroupRecords", null, EnumCommandAction.Write, WebApiAddress2 + "api/Cloud/GetCubeTrainingGroupRecords?cubeTrainingId={0}&groupId={1}&userId={2}", "", null, "GET"));
            CommandList.Add("CubeTrainingSubmit", new CommandInfo("CubeTrainingSubmit", null, EnumCommandAction.Write, WebApiAddress2 + "api/Cloud/CubeTrainingSubmit", "", null, "POST"));
            CommandList.Add("CreateStudentClassOrMajor", new CommandInfo("CreateStudentClassOrMajor", null, EnumCommandAction.Write, WebApiAddress2 + "api/users/CreateStudentClassOrMajor", "", null, "POST"));
            CommandList.Add("CreateStudent", new CommandInfo("CreateStudent", null, EnumCommandAction.Write, WebApiAddress2 + "api/users/CreateStudent", "", null, "POST"));
            // Three markers: directory id, customer id and type. These apply to the recursive
            // variant here and to the non-recursive one that follows.
            CommandList.Add("GetCubeCourseDirtectoryRecursionContentByParentId", new CommandInfo("GetCubeCourseDirtectoryRecursionContentByParentId", null, EnumCommandAction.Write, WebApiAddress2 + "api/dallavel/GetCubeCourseDirtectoryRecursionContentByParentId?cubeCourseDirtectoryId={0}&customerId={1}&type={2}", "", null, "GET"));
            CommandList.Add("GetCubeCourseDirtectoryContentByParentId", new CommandInfo("GetCubeCourseDirtectoryContentByParentId", null, EnumCommandAction.Write, WebApiAddress2 + "api/dallavel/GetCubeCourseDirtectoryContentByParentId?cubeCourseDirtectoryId={0}&customerId={1}&type={2}", "", null, "GET"));
            CommandList.Add("GetCubeCourseDirtectoryResParents", new CommandInfo("GetCubeCourseDirtectoryResParents", null, EnumCommandAction.Write, WebApiAddress2 + "api/dallavel/GetCubeCourseDirtectoryResParents?resIdOrDirId={0}&type={1}", "", null, "GET"));
            CommandList.Add("GetCourseUsers", new CommandInfo("GetCourseUsers", null, EnumCommandAction.Write, WebApiAddress2 + "api/course/GetCourseUsers?courseId={0}", "", null, "GET"));
            CommandList.Add("DeleteCourseStudent", new CommandInfo("DeleteCourseStudent", null, EnumCommandAction.Write, WebApiAddress2 + "api/course/DeleteCourseStudent", "", null, "POST"));
            CommandList.Add("DeleteCourseStudents", new CommandInfo("DeleteCourseStudents", null, EnumCommandAction.Write, WebApiAddress2 + "api/course/DeleteCourseStudents", "", null, "POST"));
            CommandList.Add("UpdateCourseStudent", new CommandInfo("UpdateCourseStudent", null, EnumCommandAction.Write, WebApiAddress2 + "api/course/UpdateCourseStudent", "", null, "POST"));
            CommandList.Add("GetCoursePackageProjects", new CommandInfo("GetCoursePackageProjects", null, EnumCommandAction.Write, WebApiAddress2 + "api/DallaVel/GetCoursePackageProjects?id={0}", "", null, "GET"));
            CommandList.Add("GetCouProDirResParents", new CommandInfo("GetCouProDirResParents", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetCouProDirResParents?resIdOrDirId={0}&type={1}", "", null, "GET"));
            CommandList.Add("GetDirectoryAllContent", new CommandInfo("GetDirectoryAllContent", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetDirectoryAllContent?coursePackageId={0}", "", null, "GET"));
            CommandList.Add("GetResourceHashByUrl", new CommandInfo("GetResourceHashByUrl", null, EnumCommandAction.Write, WebApiAddress2 + "api/coursepackage/GetResourceHashByUrl?url={0}", "", null, "GET"));
            CommandList.Add("GetResourceSizeByUrl", new CommandInfo("GetResourceSizeByUrl", null, EnumCommandAction.Write, WebApiAddress2 + "api/coursepackage/GetResourceSizeByUrl?url={0}", "", null, "GET"));
            CommandList.Add("GetSystemNotifications", new CommandInfo("GetSystemNotifications", null, EnumCommandAction.Write, WebApiAddress2 + "api/app/CubeNotification/GetSystemNotifications", "", null, "GET"));
            // Escaped marker again: {{0}} becomes the literal {0} after the Id parameter, while
            // the leading {0} takes the base address.
            CommandList.Add("DeleteCubeResource", new CommandInfo("DeleteCubeResource", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/DeleteCubeResource?Id={{0}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("DeleteDirectory", new CommandInfo("DeleteDirectory", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/DeleteDirectory?Id={{0}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("DeleteVECMajor", new CommandInfo("DeleteVECMajor", null, EnumCommandAction.Write, string.Format("{0}api/VECResource/DeleteVECMajor?id={{0}}", WebApiAddress2), "", null, "GET"));
            CommandList.Add("UpdateVECMajor", new CommandInfo("UpdateVECMajor", null, EnumCommandAction.Write, string.Format("{0}api/VECResource/UpdateVECMajor", WebApiAddress2), "", null, "POST"));
            CommandList.Add("AddVECMajor", new CommandInfo("AddVECMajor", null, EnumCommandAction.Write, string.Format("{0}api/VECResource/AddVECMajorBase64", WebApiAddress2), "", null, "POST"));
            // Four markers in the order resource id, parent id, enterprise id, new name. A name
            // containing & or = would need encoding before it is placed in the query.
            CommandList.Add("AsyncCopyResource", new CommandInfo("AsyncCopyResource", null, EnumCommandAction.Read, string.Format("{0}api/DallaVel/AsyncCopyResource?resourceId={{0}}&parentId={{1}}&enterpriseId={{2}}&newName={{3}}", WebApiAddress2), "", null, "Get"));
            CommandList.Add("CloudResOrDirsImportSpace", new CommandInfo("CloudResOrDirsImportSpace", null, EnumCommandAction.Write, string.Format("{0}api/DallaVel/CloudResOrDirsImportSpace", WebApiAddress2), "", null, "Post"));
            CommandList.Add("CloudResOrDirsImportCourse", new CommandInfo("CloudResOrDirsImportCourse", null, EnumCommandAction.Write, string.Format("{0}api/CoursePackage/CloudResOrDirsImportCourse", WebApiAddress2), "", null, "Post"));
            
            #region     2.0
            // The nested regions that start here change nothing at compile time. Their entries go
            // into the same CommandList as every entry above, so their keys must not repeat any
            // earlier key.
            CommandList.Add("Authenticate2", new CommandInfo("Authenticate2", null, EnumCommandAction.Read, WebApiAddress2 + "api/Account/Authenticate2", "", null, "POST"));
            CommandList.Add("GetQRCodeToken2", new CommandInfo("GetQRCodeToken2", null, EnumCommandAction.Read, WebApiAddress2 + "QRCode/GetQRCodeToken2?ConnectionId={0}", "", null, "Get"));
            // Two escaped markers: vecMajorId becomes {0} and enterpriseId becomes {1} in the
            // stored URL.
            CommandList.Add("GetFullDataVECTags", new CommandInfo("GetFullDataVECTags", null, EnumCommandAction.Write, string.Format("{0}api/VECTag/GetFullDataVECTags?vecMajorId={{0}}&enterpriseId={{1}}", WebApiAddress2), "", null, "Get"));
            CommandList.Add("GetSKTInfo", new CommandInfo("GetSKTInfo", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetSKTInfo?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseSummaryData", new CommandInfo("GetEnterpriseSummaryData", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseSummaryData?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseDailyActivityData", new CommandInfo("GetEnterpriseDailyActivityData", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseDailyActivityData?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseMajorStudentsReport", new CommandInfo("GetEnterpriseMajorStudentsReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseMajorStudentsReport?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseMajorCourseNumReport", new CommandInfo("GetEnterpriseMajorCourseNumReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseMajorCourseNumReport?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseMajorResDatas", new CommandInfo("GetEnterpriseMajorResDatas", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseMajorResDatas?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseAuditingLog", new CommandInfo("GetEnterpriseAuditingLog", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseAuditingLog?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetEnterpriseAuditingLog1", new CommandInfo("GetEnterpriseAuditingLog", null, EnumCommandAction.Write, WebApiAddress2 + "api/Report/GetEnterpriseAuditingLog?enterpriseId={0}&startTime={1}", "", null, "GET"));
            CommandList.Add("AddVECTag", new CommandInfo("AddVECTag", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTag/AddVECTag", "", null, "POST"));
            CommandList.Add("UpdateVECTag", new CommandInfo("UpdateVECTag", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTag/UpdateVECTag", "", null, "POST"));
            CommandList.Add("DeleteVECTag", new CommandInfo("DeleteVECTag", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTag/DeleteVECTag", "", null, "POST"));
            CommandList.Add("AddTagType", new CommandInfo("AddTagType", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTagType/AddTagType", "", null, "POST"));
            CommandList.Add("UpdateTagType", new CommandInfo("UpdateTagType", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTagType/UpdateTagType", "", null, "POST"));
            CommandList.Add("DeleteTagType", new CommandInfo("DeleteTagType", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTagType/DeleteTagTypeCheckTags", "", null, "POST"));
            // Ten markers, {0} through {9}, the longest template in the table, running from
            // majorId to packageId.
            CommandList.Add("GetYunLiFangResourceLibrary", new CommandInfo("GetYunLiFangResourceLibrary", null, EnumCommandAction.Read, WebApiAddress2 + "api/YunLiFangResourceLibraryV3/GetYunLiFangResourceLibrary?majorId={0}&majorId2={1}&resType={2}&enterpriseId={3}&keyword={4}&isPublic={5}&pageSize={6}&pageIndex={7}&tagIds={8}&packageId={9}", "", null, "GET"));
            CommandList.Add("GetYunLiFangSchoolResourceLibrary", new CommandInfo("GetYunLiFangSchoolResourceLibrary", null, EnumCommandAction.Read, WebApiAddress2 + "api/YunLiFangSchoolResourceLibraryV3/GetYunLiFangSchoolResourceLibrary?majorId={0}&resType={1}&enterpriseId={2}&keyword={3}&isPublic={4}&pageSize={5}&pageIndex={6}&tagIds={7}&customerId={8}", "", null, "GET"));
            CommandList.Add("GetTodayCourseStudentsScores", new CommandInfo("GetTodayCourseStudentsScores", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseScore/GetTodayCourseStudentsScores?CourseID={0}", "", null, "GET"));
            CommandList.Add("GetCourseScoreLevels", new CommandInfo("GetCourseScoreLevels", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseScore/GetCourseScoreLevels?CourseID={0}", "", null, "GET"));
            CommandList.Add("InsertStudentCourseScore", new CommandInfo("InsertStudentCourseScore", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseScore/InsertStudentCourseScore?CourseID={0}", "", null, "Post"));
            CommandList.Add("GetCourseStudentsRanking", new CommandInfo("GetCourseStudentsRanking", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseScore/GetCourseStudentsRanking?CourseID={0}&Sorting={1}", "", null, "GET"));
            CommandList.Add("GetCourseSignRecordsByDataType", new CommandInfo("GetCourseSignRecordsByDataType", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/GetCourseSignRecordsByDataType?CourseID={0}&DateType={1}", "", null, "GET"));
            CommandList.Add("StartCourseSign", new CommandInfo("StartCourseSign", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/StartCourseSign", "", null, "POST"));
            CommandList.Add("EndCourseSign", new CommandInfo("EndCourseSign", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/EndCourseSign", "", null, "POST"));
            CommandList.Add("GetCourseUserSignRecords", new CommandInfo("GetCourseUserSignRecords", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/GetCourseUserSignRecords?SignId={0}", "", null, "GET"));
            CommandList.Add("UpdateCourseUserSignRecord", new CommandInfo("UpdateCourseUserSignRecord", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/UpdateCourseUserSignRecord", "", null, "POST"));
            CommandList.Add("GetCourseUserRealTimeSignRecord", new CommandInfo("GetCourseUserRealTimeSignRecord", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/GetCourseUserRealTimeSignRecord?signId={0}&StartTime={1}", "", null, "GET"));
            CommandList.Add("GetCourseScoreReport", new CommandInfo("GetCourseScoreReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseScore/GetCourseScoreReport?courseId={0}&userId={1}", "", null, "GET"));
            CommandList.Add("DeleteSignRecord", new CommandInfo("DeleteSignRecord", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/DeleteSignRecord", "", null, "POST"));
            CommandList.Add("GetSchoolAuthCourses", new CommandInfo("GetSchoolAuthCourses", null, EnumCommandAction.Write, WebApiAddress2 + "api/CubeCourseDirectory/GetSchoolAuthCourses?isFilter={0}", "", null, "GET"));
            CommandList.Add("GetCourseAllDirectorys", new CommandInfo("GetCourseAllDirectorys", null, EnumCommandAction.Write, WebApiAddress2 + "api/CubeCourseDirectory/GetCourseAllDirectorys?parentId={0}", "", null, "GET"));
            CommandList.Add("GetResourceTagList", new CommandInfo("GetResourceTagList", null, EnumCommandAction.Write, WebApiAddress2 + "api/VECTag/GetResourceTagList?resId={0}", "", null, "GET"));
            CommandList.Add("ShareCourse", new CommandInfo("ShareCourse", null, EnumCommandAction.Write, WebApiAddress2 + "api/Course/ShareCourse", "", null, "POST"));
            CommandList.Add("GetShareCourses", new CommandInfo("GetShareCourses", null, EnumCommandAction.Write, WebApiAddress2 + "api/Course/GetShareCourses?enterpriseId={0}", "", null, "GET"));
            CommandList.Add("GetMyCourseAllDirectorys", new CommandInfo("GetMyCourseAllDirectorys", null, EnumCommandAction.Write, WebApiAddress2 + "api/Course/GetMyCourseAllDirectorys?id={0}", "", null, "GET"));
            CommandList.Add("GetCoursesForImport", new CommandInfo("GetCoursesForImport", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseContentV3/GetCoursesForImport?enterpriseId={0}&isShare={1}", "", null, "GET"));
            CommandList.Add("GetCourseProjects", new CommandInfo("GetCourseProjects", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseContentV3/GetCourseProjects?courseId={0}", "", null, "GET"));
            CommandList.Add("GetStudentManageGroupList", new CommandInfo("GetStudentManageGroupList", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupStudentV3/GetStudentManageGroupList?CubeCourseId={0}", "", null, "GET"));
            CommandList.Add("GetCourseUnGroupStudents", new CommandInfo("GetCourseUnGroupStudents", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupStudentV3/GetCourseUnGroupStudents?CubeCourseId={0}", "", null, "GET"));
            CommandList.Add("GetEditGroupStudents", new CommandInfo("GetEditGroupStudents", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupStudentV3/GetEditGroupStudents?groupid={0}&&courseid={1}", "", null, "GET"));
            CommandList.Add("CreateStudentGroup", new CommandInfo("CreateStudentGroup", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupStudentV3/CreateStudentGroup", "", null, "POST"));
            CommandList.Add("EditStudentGroup", new CommandInfo("EditStudentGroup", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupStudentV3/EditStudentGroup", "", null, "POST"));
            CommandList.Add("DeleteStudentGroup", new CommandInfo("DeleteStudentGroup", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupStudentV3/DeleteStudentGroup", "", null, "POST"));
            CommandList.Add("GetCourseSignRecords", new CommandInfo("GetCourseSignRecords", null, EnumCommandAction.Write, WebApiAddress2 + "api/app/MyCourseGroupActivityV3/GetCourseSignRecords?courseId={0}", "", null, "GET"));
            CommandList.Add("GetCourseSignRecordById", new CommandInfo("GetCourseSignRecordById", null, EnumCommandAction.Write, WebApiAddress2 + "api/app/MyCourseGroupActivityV3/GetCourseSignRecordById?courseId={0}&Signid={1}", "", null, "GET"));
            CommandList.Add("CreateSignRecords", new CommandInfo("CreateSignRecords", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/CreateSignRecords", "", null, "POST"));
            CommandList.Add("UpdateCourseSignRecord", new CommandInfo("UpdateCourseSignRecord", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/UpdateCourseSignRecord", "", null, "POST"));
            CommandList.Add("GetUserCurrentStorageSize", new CommandInfo("GetUserCurrentStorageSize", null, EnumCommandAction.Write, WebApiAddress2 + "api/AccountV3/GetUserCurrentStorageSize", "", null, "GET"));
            CommandList.Add("GenerateCourseCode", new CommandInfo("GenerateCourseCode", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseContentV3/GenerateCourseCode?CourseId={0}&code={1}", "", null, "GET"));
            CommandList.Add("GetResourceAuthHearder", new CommandInfo("GetResourceUrl", null, EnumCommandAction.Write, WebApiAddress2 + "api/DallaVel/GetResourceAuthHearder?url={0}", "", null, "GET"));
            CommandList.Add("GetEducationActivityPage", new CommandInfo("GetEducationActivityPage", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetEducationActivityPage?CourseId={0}&Type={1}&PageIndex={2}&PageSize={3}&Status={4}", "", null, "GET"));
            CommandList.Add("GetActivitysCubeExercise", new CommandInfo("GetActivitysCubeExercise", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetActivitysCubeExercise?id={0}&type={1}", "", null, "GET"));
            CommandList.Add("DeleteActivity", new CommandInfo("DeleteActivity", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/DeleteActivity?id={0}", "", null, "GET"));
            CommandList.Add("PublishActivity", new CommandInfo("PublishActivity", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/PublishActivity?id={0}", "", null, "GET"));
            CommandList.Add("StopActivity", new CommandInfo("StopActivity", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/StopActivity?id={0}", "", null, "GET"));
            CommandList.Add("GenerateScanCodeActivity", new CommandInfo("GenerateScanCodeActivity", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GenerateScanCodeActivity?activityId={0}&activityType={1}", "", null, "GET"));
            // The only all-lower-case key. Because the dictionary comparison is case-sensitive, a
            // lookup for "GetResUrl" would not find it.
            CommandList.Add("getresurl", new CommandInfo("getresurl", null, EnumCommandAction.Write, WebApiAddress2 + "api/common/getresurl?url={0}", "", null, "GET", "1.0", false, "", 0));
            CommandList.Add("GetCourseFirstList", new CommandInfo("GetCourseFirstList", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/GetCourseFirstList?courseId={0}&isStu={1}", "", null, "GET"));
            // From here on, many entries pass "2.0", false, "" and 0 after the verb, while a few
            // keep the short form. Each entry's argument list stands on its own.
            CommandList.Add("GetQuestionStructs", new CommandInfo("GetQuestionStructs", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/GetQuestionStructs?enterpriseId={0}&isShare={1}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("GetQuestionKnowledge", new CommandInfo("GetQuestionKnowledge", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/GetQuestionKnowledge?structId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("GetQuestionConfig", new CommandInfo("GetQuestionConfig", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/GetQuestionConfig", "", null, "GET", "2.0", false, "", 0));
            // Nine markers ending with difficultyCode, which comes after the paging values rather
            // than beside the other filters.
            CommandList.Add("GetQuestionBankPageList", new CommandInfo("GetQuestionBankPageList", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/GetQuestionBankPageList?structId={0}&quesType={1}&cognitionId={2}&knowledge={3}&keyword={4}&Displayorder={5}&pageindex={6}&pagesize={7}&difficultyCode={8}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("UpdateQuestionBank", new CommandInfo("UpdateQuestionBank", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/UpdateQuestionBank", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("DelQuestionBank", new CommandInfo("DelQuestionBank", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/DelQuestionBank", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("IsCompleteCognitions", new CommandInfo("IsCompleteCognitions", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/IsCompleteCognitions?exerciseId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("GetCognitions", new CommandInfo("GetCognitions", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/GetCognitions?exerciseId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("SubStruct", new CommandInfo("SubStruct", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/SubStruct", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("UpdateStruct", new CommandInfo("UpdateStruct", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/UpdateStruct", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("DelStruct", new CommandInfo("DelStruct", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/DelStruct", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("InsertCoursePackageResUserView", new CommandInfo("InsertCoursePackageResUserView", null, EnumCommandAction.Write, WebApiAddress2 + "api/app/MyCourseContentV3/InsertCoursePackageResUserView", "", null, "Post"));
            CommandList.Add("CopyExercise", new CommandInfo("CopyExercise", null, EnumCommandAction.Write, WebApiAddress2 + "api/OpenActivityClient/CopyExercise", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("GetAllVirResList", new CommandInfo("GetAllVirResList", null, EnumCommandAction.Write, WebApiAddress2 + "api/Vircourseclient/GetAllVirResList?courseId={0}", "", null, "Get"));
            CommandList.Add("IsNewestVersion", new CommandInfo("IsNewestVersion", null, EnumCommandAction.Write, WebApiAddress2 + "api/appversion/IsNewestVersion?clienttype={0}&version={1}", "", null, "GET", "2.0", false, "", 0));
            // Five markers, one for each version value, version1 through version5.
            CommandList.Add("GetPcHistoryVersions", new CommandInfo("GetPcHistoryVersions", null, EnumCommandAction.Write, WebApiAddress2 + "api/appversion/GetPcHistoryVersions?version1={0}&version2={1}&version3={2}&version4={3}&version5={4}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("SubmitCourseLevels", new CommandInfo("SubmitCourseLevels", null, EnumCommandAction.Write, WebApiAddress2 + "api/coursescore/SubmitCourseLevels", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("UpdateSignCode", new CommandInfo("UpdateSignCode", null, EnumCommandAction.Write, WebApiAddress2 + "api/CourseSign/UpdateSignCode", "", null, "POST"));
            CommandList.Add("GetQuestionBankItems", new CommandInfo("GetQuestionBankItems", null, EnumCommandAction.Write, WebApiAddress2 + "api/questionbank/GetQuestionBankItems", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("SubmitAutoQuestionBanks", new CommandInfo("SubmitAutoQuestionBanks", null, EnumCommandAction.Write, WebApiAddress2 + "api/questionbank/SubmitAutoQuestionBanks", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("GetEPTPackages", new CommandInfo("GetEPTPackages", null, EnumCommandAction.Write, WebApiAddress2 + "api/PTPackage/GetEPTPackages?eId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("GetPTPackageDirs", new CommandInfo("GetPTPackageDirs", null, EnumCommandAction.Write, WebApiAddress2 + "api/PTPackage/GetPTPackageDirs?pTPackageId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("CreatePTTask", new CommandInfo("CreatePTTask", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/CreatePTTask", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskForEdit", new CommandInfo("GetPTTaskForEdit", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskForEdit?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("UpdatePTTask", new CommandInfo("UpdatePTTask", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/UpdatePTTask", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskResDetail", new CommandInfo("GetPTTaskResDetail", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskResDetail?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskStuResult", new CommandInfo("GetPTTaskStuResult", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskStuResult?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GroupEvaluateItem", new CommandInfo("GroupEvaluateItem", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GroupEvaluateItem?ptTaskGroupId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskStuResultReport", new CommandInfo("GetPTTaskStuResultReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskStuResultReport?ptTaskId={0}&stuId={1}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("StuEvaluate", new CommandInfo("StuEvaluate", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/StuEvaluate", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("GroupEvaluate", new CommandInfo("GroupEvaluate", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GroupEvaluate", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskGroups", new CommandInfo("GetPTTaskGroups", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskGroups?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskReportUserRecords", new CommandInfo("GetPTTaskReportUserRecords", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskReportUserRecords?reportId={0}&userId={1}&ptTaskId={2}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskCommentTemp", new CommandInfo("GetPTTaskCommentTemp", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskCommentTemp", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("UpdatePTTaskEndDate", new CommandInfo("UpdatePTTaskEndDate", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/UpdatePTTaskEndDate", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskSumData", new CommandInfo("GetPTTaskSumData", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskSumData?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskResStuView", new CommandInfo("GetPTTaskResStuView", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskResStuView?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPTTaskStuResultList", new CommandInfo("GetPTTaskStuResultList", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetPTTaskStuResultList?ptTaskId={0}", "", null, "Get", "2.0", false, "", 0));
            // This entry passes "1.0" with true, unlike the "2.0", false pattern of its
            // neighbours.
            CommandList.Add("GetBdKey", new CommandInfo("GetBdKey", null, EnumCommandAction.Write, WebApiAddress2 + "api/account/GetBdKey", "", null, "Get", "1.0", true, "", 0));
            CommandList.Add("GetAllDirs", new CommandInfo("GetAllDirs", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackageV4/GetAllDirs?courseid={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetAllRes", new CommandInfo("GetAllRes", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackageV4/GetAllRes?courseid={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetAllInRes", new CommandInfo("GetAllInRes", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackageV4/GetAllInRes?dirId={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetCubeExerciseUserRecordsNew", new CommandInfo("GetCubeExerciseUserRecordsNew", null, EnumCommandAction.Write, WebApiAddress2 + "api/ExerciseReport/GetCubeExerciseUserRecords?cubeExerciseId={0}&userId={1}&username={2}&isStartAnswer={3}&enterpriseId={4}", "", null, "GET"));
            CommandList.Add("GetCubeExerciseAccuracyReportNew", new CommandInfo("GetCubeExerciseAccuracyReportNew", null, EnumCommandAction.Write, WebApiAddress2 + "api/ExerciseReport/GetCubeExerciseAccuracyReport?cubeExerciseId={0}", "", null, "GET"));
            CommandList.Add("CubeExerciseSubmitNew", new CommandInfo("CubeExerciseSubmitNew", null, EnumCommandAction.Write, WebApiAddress2 + "api/ExerciseReport/CubeExerciseSubmit", "", null, "POST"));
            CommandList.Add("ImportExerciseToWord", new CommandInfo("ImportExerciseToWord", null, EnumCommandAction.Write, WebApiAddress2 + "api/exercises/ImportExerciseToWord?exerciseId={0}&isActivity={1}", "", null, "Get", "2.0", true, "", 0));
            CommandList.Add("CopyProjects", new CommandInfo("CopyProjects", null, EnumCommandAction.Write, WebApiAddress2 + "api/CoursePackage/CopyProjects", "", null, "POST", "1.0", true, "", 0));
            CommandList.Add("CommentPTTaskReport", new CommandInfo("CommentPTTaskReport", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/CommentPTTaskReport", "", null, "POST", "2.0", true, "", 0));
            CommandList.Add("TaskDetail", new CommandInfo("TaskDetail", null, EnumCommandAction.Write, WebApiAddress2 + "api/HomeWork/TaskDetail?taskId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("CreateTask", new CommandInfo("CreateTask", null, EnumCommandAction.Write, WebApiAddress2 + "api/HomeWork/CreateTask", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("EditTask", new CommandInfo("EditTask", null, EnumCommandAction.Write, WebApiAddress2 + "api/HomeWork/EditTask", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("GetSubTaskStudents", new CommandInfo("GetSubTaskStudents", null, EnumCommandAction.Write, WebApiAddress2 + "api/HomeWork/GetSubTaskStudents?taskId={0}", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("SubmitComment", new CommandInfo("SubmitComment", null, EnumCommandAction.Write, WebApiAddress2 + "api/HomeWork/SubmitComment", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("TeacherCommentTemp", new CommandInfo("TeacherCommentTemp", null, EnumCommandAction.Write, WebApiAddress2 + "api/HomeWork/TeacherCommentTemp", "", null, "GET", "2.0", false, "", 0));
            CommandList.Add("UpdateCPResourceShowState", new CommandInfo("UpdateCPResourceShowState", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseContentV3/UpdateCPResourceShowState", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("GetCPResUsersViewDetail", new CommandInfo("GetCPResUsersViewDetail", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseContentV3/GetCPResUsersViewDetail?resId={0}&courseId={1}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("ResetEStuAnswertimes", new CommandInfo("ResetEStuAnswertimes", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/ResetEStuAnswertimes", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("GetExerciseAttr", new CommandInfo("GetExerciseAttr", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV3/GetExerciseAttr?id={0}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetExerciseExportData", new CommandInfo("GetExerciseExportData", null, EnumCommandAction.Write, WebApiAddress2 + "api/MyCourseGroupActivityV34/GetExerciseExportData?exerciseId={0}", "", null, "Get", "2.0", false, "", 0));

            #region     公共题库
            // Entries in this inner region use the api/PublicJQuestionBank path, except the last
            // one, which uses api/QuestionBank.
            CommandList.Add("GetConfigTagList", new CommandInfo("GetConfigTagList", null, EnumCommandAction.Write, WebApiAddress2 + "api/PublicJQuestionBank/GetConfigTagList", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetPackageTasks", new CommandInfo("GetPackageTasks", null, EnumCommandAction.Write, WebApiAddress2 + "api/PublicJQuestionBank/GetPackageTasks?packageId={0}", "", null, "Get", "2.0", false, "", 0));
            // Seven markers, with page and page size first and the package and child ids last.
            CommandList.Add("GetPackageQuestionPageList", new CommandInfo("GetPackageQuestionPageList", null, EnumCommandAction.Write, WebApiAddress2 + "api/PublicJQuestionBank/GetPackageQuestionPageList?page={0}&pagesize={1}&difficultyCode={2}&questionType={3}&keyword={4}&packageId={5}&childId={6}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetAuthPackageList", new CommandInfo("GetAuthPackageList", null, EnumCommandAction.Write, WebApiAddress2 + "api/PublicJQuestionBank/GetAuthPackageList?page={0}&pagesize={1}", "", null, "Get", "2.0", false, "", 0));
            CommandList.Add("GetJQuestionBankAutoItems", new CommandInfo("GetJQuestionBankAutoItems", null, EnumCommandAction.Write, WebApiAddress2 + "api/PublicJQuestionBank/GetJQuestionBankAutoItems", "", null, "Post", "2.0", false, "", 0));
            CommandList.Add("SubmitAutoQuestionBank", new CommandInfo("SubmitAutoQuestionBank", null, EnumCommandAction.Write, WebApiAddress2 + "api/PublicJQuestionBank/SubmitAutoQuestionBank", "", null, "POST", "2.0", false, "", 0));
            CommandList.Add("ImportQuestionBank", new CommandInfo("ImportQuestionBank", null, EnumCommandAction.Write, WebApiAddress2 + "api/QuestionBank/ImportQuestionBank", "", null, "POST", "2.0", false, "", 0));
            #endregion


            #endregion
            // Registered last, after the command table is complete and while _loginUserInfo is
            // still null, so Register hands this terminal a null login value. Its Priority becomes
            // its key. Any terminal added later needs a different priority, and whether that
            // priority is smaller or larger decides whether it is tried before or after this one.
            Register(new WebTerminal());
        }

        /// <summary>
        /// Adds a terminal to the pool, with two duplicate checks. A matching Name throws the
        /// ArgumentException below before anything changes. A Priority already used as a key makes
        /// Dictionary.Add throw its own ArgumentException, and by then the terminal's LoginUserInfo
        /// has already been overwritten. A null terminal fails with NullReferenceException.
        /// </summary>
        public static void Register(ITerminal terminal)
        {
            // Count scans every entry, and any result above zero means another terminal already
            // uses this Name. The comparison is ordinary string equality, so names that differ
            // only in case count as different.
            if (TerminalList.Count(model => model.Value.Name == terminal.Name) > 0)
            {
                throw new ArgumentException("The terminal has been registered.");
            }
            // Copies the current login value, so a terminal registered after login starts with the
            // same value as the others. The LoginUserInfo setter reaches only terminals that are
            // already in the list.
            terminal.LoginUserInfo = LoginUserInfo;
            TerminalList.Add(terminal.Priority, terminal);
        }

        /// <summary>
        /// Tries each terminal in ascending Priority order and returns the first result from a
        /// terminal whose Write does not throw, even if that result is null or default. Example
        /// with keys 0 and 1: terminal 0 throws WebException, which is recorded, and isOffLine
        /// becomes true; terminal 1 is then called with true. If terminal 1 succeeds, its value is
        /// returned and ErrorChanged is not raised, although the list now holds an error.
        /// </summary>
        public static T Write<T>(CommandInfo command)
        {
            // Sorting by key makes the smallest Priority number the first terminal tried.
            var tls = TerminalList.OrderBy(model => model.Key);
            // Starts false, so the first terminal is called in online mode. After any terminal
            // throws, it stays true for every remaining terminal in this call.
            bool isOffLine = false;
            T item = default(T);
            foreach (var t in tls)
            {
                // Checks the key again before indexing. The indexer then returns the same terminal
                // that t.Value already holds.
                if (TerminalList.ContainsKey(t.Key))
                {
                    try
                    {
                        // Hands the offline flag to the terminal. The return inside try means no
                        // later terminal is asked once one call succeeds.
                        item = TerminalList[t.Key].Write<T>(command, isOffLine);
                        return item;
                    }
                    catch (WebException wex)
                    {
                        // All three catch blocks do the same thing: record the exception and set
                        // the flag. WebException and TimeoutException have their own clauses ahead
                        // of the general one, and any other exception type ends up in the list as
                        // well.
                        ErrorModelException.listException.Add(wex);
                        // The if only guards an assignment of the same value. The net effect is
                        // that isOffLine is true after the first failure.
                        if (!isOffLine)
                            isOffLine = true;
                    }
                    catch (TimeoutException toex)
                    {
                        ErrorModelException.listException.Add(toex);
                        if (!isOffLine)
                            isOffLine = true;
                    }
                    catch (Exception ex)
                    {
                        ErrorModelException.listException.Add(ex);
                        if (!isOffLine)
                            isOffLine = true;
                    }
                }
            }
            // Reached only when every terminal threw. Unlike Read, Write does not clear the list
            // first, so the list may also hold exceptions recorded by earlier calls, and handlers
            // receive those together with this call's.
            if (ErrorModelException.listException.Count > 0)
            {
                if (ErrorChanged != null)
                {
                    // The handler runs synchronously on the calling thread before Write returns.
                    // An exception thrown by a handler propagates out of Write.
                    ErrorChanged(ErrorModelException.listException);
                }
            }
            // item is still default(T) here, because every successful terminal call already
            // returned from inside the loop.
            return item;
        }

        /// <summary>
        /// Returns the first non-null result, visiting terminals in ascending Priority order. A
        /// terminal that returns null or throws passes the command on to the next one. There is no
        /// offline flag here. When TResult is a non-nullable value type, the null check is always
        /// true, so the first terminal that does not throw wins even if it returns zero.
        /// </summary>
        public static TResult Read<TResult>(CommandInfo command)
        {
            // Clearing first means ErrorChanged receives only this call's exceptions, provided no
            // other call touches the list at the same time. AsyncRead and AsyncWrite run Read and
            // Write on other threads, and they use the same static list.
            ErrorModelException.listException.Clear();
            var tls = TerminalList.OrderBy(model => model.Key);
            foreach (var t in tls)
            {
                try
                {
                    // The key check sits inside the try here, unlike in Write. A
                    // KeyNotFoundException from the indexer would be caught below in any case.
                    if (TerminalList.ContainsKey(t.Key))
                    {
                        TResult result = TerminalList[t.Key].Read<TResult>(command);
                        // A null result is treated like a miss: the loop continues with the next
                        // terminal and nothing is added to the error list.
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
                catch (KeyNotFoundException knex)
                {
                    // The KeyNotFoundException and InvalidCastException clauses behave exactly
                    // like the general one that follows. Each records the exception and lets the
                    // loop move on.
                    ErrorModelException.listException.Add(knex);
                }
                catch (InvalidCastException ivex)
                {
                    ErrorModelException.listException.Add(ivex);
                }
                catch (Exception ex)
                {
                    ErrorModelException.listException.Add(ex);
                }
            }
            // Fires only when at least one terminal threw and none returned a non-null value. If
            // every terminal returned null without throwing, the list stays empty, no event fires,
            // and the caller receives only default(TResult).
            if (ErrorModelException.listException.Count > 0)
            {
                if (ErrorChanged != null)
                {
                    ErrorChanged(ErrorModelException.listException);
                }
            }
            // null for reference types, or the zero value for value types. The return value alone
            // cannot tell "no data" from "every terminal failed"; ErrorChanged carries that
            // distinction.
            return default(TResult);
        }

        /// <summary>
        /// Starts Read&lt;T&gt; on a thread-pool thread through the delegate's BeginInvoke and
        /// returns immediately. The callback receives an IAsyncResult, and the value comes from
        /// calling EndInvoke on the same delegate. That delegate is reachable as AsyncDelegate of
        /// System.Runtime.Remoting.Messaging.AsyncResult. The state argument is null, so AsyncState
        /// carries nothing. Delegate BeginInvoke is a .NET Framework feature and throws
        /// PlatformNotSupportedException on .NET Core and later.
        /// </summary>
        public static void AsyncRead<T>(CommandInfo command, AsyncCallback callback)
        {
            try
            {
                // The method group Read<T> binds to OnRead<T> because both take a CommandInfo and
                // return T.
                OnRead<T> OnReadHandle = new OnRead<T>(Read<T>);
                // Exceptions raised inside Read on the worker thread do not reach this try, and
                // Read catches its own terminal failures anyway. Only a failure to start the call
                // surfaces here.
                OnReadHandle.BeginInvoke(command, callback, null);
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// The same pattern as AsyncRead, applied to Write&lt;T&gt; and without a try block, so any
        /// error starting the call propagates directly to the caller.
        /// </summary>
        public static void AsyncWrite<T>(CommandInfo command, AsyncCallback callback)
        {
            // The method group Write<T> matches OnWrite<T>'s single CommandInfo parameter and T
            // return. The isOffLine handling stays internal to Write.
            OnWrite<T> OnWriteHandle = new OnWrite<T>(Write<T>);
            OnWriteHandle.BeginInvoke(command, callback, null);
        }



        /// <summary>
        /// Has the same shape as Read&lt;TResult&gt;, so that method can be invoked asynchronously.
        /// Its type parameter is separate from any class parameter, so OnRead&lt;int&gt; and
        /// OnRead&lt;string&gt; are distinct delegate types.
        /// </summary>
        public delegate T OnRead<T>(CommandInfo commandInfo);

        /// <summary>
        /// The counterpart of OnRead for Write&lt;T&gt;. It is declared separately, though the
        /// signature is identical.
        /// </summary>
        public delegate T OnWrite<T>(CommandInfo commandInfo);

        /// <summary>
        /// The signature of ErrorChanged. Handlers receive the live exception list that Read and
        /// Write fill.
        /// </summary>
        public delegate void Error(List<Exception> list);

        /// <summary>
        /// A single login value shared by the pool and every registered terminal.
        /// </summary>
        public static Authenticate2Result LoginUserInfo
        {
            get
            {
                return _loginUserInfo;
            }
            set
            {
                _loginUserInfo = value;
                // Pushes the value to terminals already registered; terminals added later receive
                // it in Register. Assigning the same value again still reassigns it on every
                // terminal.
                foreach (var terminal in TerminalList.Values)
                {
                    terminal.LoginUserInfo = value;
                }
            }
        }

        /// <summary>
        /// Replays each terminal's newly cached commands into the terminal with the next smaller
        /// Priority, then writes the same command back into the source terminal in online mode.
        /// Example with keys 0 and 5: tList is [5, 0]. Each cached command of terminal 5 goes to
        /// terminal 0 with isOffLine true and, if that does not throw, to terminal 5 with false.
        /// For terminal 0 the loop breaks on its first item, because no terminal lies below it.
        /// Every path ends by returning false.
        /// </summary>
        public static bool Sync()
        {
            // Descending order guarantees that tList[i + 1] is always the next smaller key after
            // tList[i].
            var tps = TerminalList.Keys.OrderByDescending(model => model);
            // Copied into a list so the loop can index its neighbour at i + 1.
            var tList = new List<int>();
            foreach (var i in tps)
                tList.Add(i);
            for (int i = 0; i < tList.Count; i++)
            {
                if (TerminalList.ContainsKey(tList[i]))
                {
                    HashSet<LocalCacheInfo> list;
                    // A null from GetNewCache skips this terminal, and an empty set simply runs no
                    // iterations. The set is fetched even for the last terminal, whose items are
                    // then never written.
                    if ((list = TerminalList[tList[i]].GetNewCache()) != null)
                    {
                        foreach (var item in list)
                        {
                            try
                            {
                                // The last index has no neighbour, so break leaves the item loop
                                // at once. None of that terminal's items are written anywhere, not
                                // even back to the terminal itself.
                                if (i == tList.Count - 1)
                                    break;
                                // Written to the neighbour with isOffLine true. The result is
                                // discarded, because the call is made only for its effect.
                                TerminalList[tList[i + 1]].Write<object>(item.Command, true);
                            }
                            catch
                            {
                                // A failure on the neighbour skips this item completely, so it is
                                // not written back to its own terminal either. The exception is
                                // swallowed and never added to the error list or reported through
                                // ErrorChanged.
                                continue;
                            }
                            // Runs only after the neighbour accepted the item. It sits outside the
                            // try, so an exception here leaves Sync and stops processing of all
                            // remaining items and terminals.
                            TerminalList[tList[i]].Write<object>(item.Command, false);
                        }
                    }
                }
            }
            return false;
        }
    }
}
