/*
 * Drives the question bank tab's view model, the question editor and the question picker against
 * the platform server's in-memory store, with pictures uploaded to the BOS server of
 * BosServerFixture. The constructor takes deep copies of the "questionStructs" and "questions"
 * lists under the store's lock, and Dispose puts those copies back and deletes the test's folder,
 * so additions, edits and deletions made by one test do not reach the next. Each fact hands its
 * folder to a static method that logs in, acts on the UI thread through OnUi and polls the outcome
 * with Until.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Calnorex.BaiDuBCE;
using Newtonsoft.Json.Linq;
using veldaza.DallaVel.WPF.Model.QuestionBank;
using veldaza.DallaVel.WPF.ViewModel.QuestionBank;
using veldaza.Tests.BaiDuBCE;
using Xunit;
using static veldaza.Tests.TeacherClient.TeacherClientFixture;
using static veldaza.Tests.TeacherClient.LibrariesTests;

namespace veldaza.Tests.TeacherClient
{
    /// <summary>
    /// The teacher client's (011) question bank, through its tab's view model and the editor's and
    /// picker's (as their windows make them), against the platform stand-in; pictures go to the BOS
    /// stand-in. Each test leaves the seeded bank as it found it.
    /// </summary>
    [Collection("Platform")]
    public class QuestionBankTests : IClassFixture<BosServerFixture>, IDisposable
    {
        /// <summary>
        /// A new random folder under the temp directory for each test instance; it receives the
        /// written files, is handed to LogIn, and is deleted recursively in Dispose.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Copies rather than references: the lists in the store are changed in place by the tests,
        /// so without DeepClone the restore in Dispose would put back the changed lists.
        /// </summary>
        readonly JToken structs, questions;

        public QuestionBankTests()
        {
            TeacherClientFixture.Load();
            // Read under the store's lock, as the other accesses in these tests are, so the copies
            // are not taken while another thread is changing the lists.
            lock (PlatformServer.Server.Data)
            {
                structs = PlatformServer.Server.Data.List("questionStructs").DeepClone();
                questions = PlatformServer.Server.Data.List("questions").DeepClone();
            }
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            lock (PlatformServer.Server.Data)
            {
                // The roots are replaced by the saved copies, which discards every question and
                // structure added, edited or removed since construction.
                PlatformServer.Server.Data.Root["questionStructs"] = structs;
                PlatformServer.Server.Data.Root["questions"] = questions;
            }
        }

        /// <summary>
        /// Returns null once the question is gone; SingleOrDefault throws if two share an Id, which
        /// is why the copies at 173 each get their own Id.
        /// </summary>
        static JObject Stored(string id)
        {
            lock (PlatformServer.Server.Data)
                return PlatformServer.Server.Data.List("questions").OfType<JObject>().SingleOrDefault(q => (string)q["Id"] == id);
        }

        [Fact]
        public void TheBankPagesFiltersByStructureAndKnowledgeAndHandsTheChosenQuestionsOn()
        {
            Browse(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Browse(string dir)
        {
            LogIn("MyCourse", dir);
            // Clearing the static field makes Instance build a new view model instead of returning
            // one left by an earlier test.
            PageQuestionBankViewModel._instance = null;
            var bank = OnUi(() => PageQuestionBankViewModel.Instance);
            // The seeded bank holds four questions; the four structures are "全部" and three others,
            // as the titles asserted at 247 and the removed "未分类" show.
            Until(() => bank.QuestionBankList.Count == 4 && bank.QuestionBankStuctList.Count == 4 && bank.QuestionBankConfigQueType.QuestionDifficultys.Count == 6);
            Assert.Equal(4, bank.TotalCount);
            Assert.Equal("下列哪些属于安全电压？", bank.QuestionBankList[0].QuestionModel.Title);

            // A structure lists its knowledge points and questions; a knowledge point narrows them.
            OnUi(() => { bank.QuestionBankStuctList.Single(s => s.Title == "电工基础").IsChecked = true; });
            // Checking "电工基础" lists three knowledge points ("全部" and its two) and its three
            // questions.
            Until(() => bank.QuestionBankKnowledgePointList.Count == 3 && bank.QuestionBankList.Count == 3);
            Assert.Equal(new[] { "全部", "交流电", "电路基础" }, bank.QuestionBankKnowledgePointList.Select(k => k.Title));
            OnUi(() => { bank.SelectedKnowledgePoint = bank.QuestionBankKnowledgePointList.Last(); });
            Until(() => bank.QuestionBankList.Count == 2);

            // Ten questions a page.
            lock (PlatformServer.Server.Data)
                for (int i = 0; i < 10; i++)
                {
                    // Ten copies of q-1004, with ids q-copy-0 to q-copy-9, are added in a single
                    // pass under one lock.
                    var copy = (JObject)Stored("q-1004").DeepClone();
                    copy["Id"] = "q-copy-" + i;
                    // The stem is stored as a JSON string (it is parsed at 232), so the title is
                    // changed by text replacement, which gives each copy a distinct title.
                    copy["QuestionStem"] = copy["QuestionStem"].ToString().Replace("下列哪些", "第" + i + "题：下列哪些");
                    PlatformServer.Server.Data.List("questions").Add(copy);
                }
            OnUi(() => { bank.QuestionBankStuctList.Single(s => s.Title == "安全用电").IsChecked = true; });
            // "安全用电" now holds q-1004 and its ten copies, 11 questions: the first page shows ten.
            Until(() => bank.QuestionBankList.Count == 10 && bank.TotalCount == 11);
            // PageIndex is counted from zero here: page 1 is the second page, which holds the
            // eleventh question.
            OnUi(() => { bank.PageIndex = 1; });
            OnUi(() => { bank.GetQuetionBank(); });
            Until(() => bank.QuestionBankList.Count == 1);
            // A page past the end still tells the pager the bank's total, so it can page back.
            int? reported = null;
            // Set before the request so the callback of the page-2 request, which holds none of
            // the 11 questions, is the one caught.
            bank.pageChangeAction = total => reported = total;
            OnUi(() => { bank.PageIndex = 2; });
            OnUi(() => { bank.GetQuetionBank(); });
            Until(() => reported.HasValue);
            Assert.Equal(11, reported);
            // Refreshed structures keep the "全部" entry first.
            OnUi(() => bank.RefreshStuct());
            Until(() => bank.QuestionBankStuctList.Count == 4);
            Assert.Equal("全部", bank.QuestionBankStuctList[0].Title);

            // The picker of a test's questions hands on those chosen, with their answers.
            var picker = OnUi(() => new ChoiceQuestionViewModel());
            string chosen = null;
            picker.choiceQuesJsonAction = json => chosen = json;
            Until(() => picker.QuestionBankList.Count == 10);
            var question = OnUi(() => picker.QuestionBankList.First());
            OnUi(() => { question.IsChoice = true; });
            OnUi(() => picker.ChoiceCommand.Execute(question));
            // Hands on, through choiceQuesJsonAction, a JSON array of the chosen questions; with
            // one question chosen it has one element.
            OnUi(() => picker.SureChoiceCommand.Execute(null));
            var handed = (JObject)JArray.Parse(chosen).Single();
            Assert.Equal(question.Id, (string)handed["keyid"]);
            // The chosen question's three options keep their answer flags: the first two are
            // answers.
            Assert.Equal(new[] { true, true, false }, handed["items"].Select(o => (bool)o["isanswer"]));
        }

        [Fact]
        public void AnEditedQuestionIsSavedWithItsPictureAndQuestionsAndEmptyStructuresAreDeleted()
        {
            Edit(dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Edit(string dir)
        {
            LogIn("MyCourse", dir);
            PageQuestionBankViewModel._instance = null;
            var bank = OnUi(() => PageQuestionBankViewModel.Instance);
            Until(() => bank.QuestionBankList.Count == 4 && bank.QuestionBankConfigQueType.QuestionDifficultys.Count == 6);

            // The editor (as its window makes it) uploads the question's new picture before it saves.
            var editor = OnUi(() => new EditorQuestionViewModel(bank.QuestionBankList.Single(q => q.Id == "q-1003")));
            Until(() => editor.SelectedKnowledgePoint != null);
            string picture = Path.Combine(dir, "circuit.png");
            // Seven bytes, read back from BOS at 235 as offset 0, length 7.
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            editor.EditorQuesBankModel.Title = "电阻两端电压为 12V、电流为 3A 时，电阻是多少？";
            // A picture marked as local is uploaded when saving, and the saved stem then holds its
            // BOS URL in Title_Imgs.
            editor.EditorQuesBankModel.QuestionImageUrlList.Add(new ImageUrlModel { IsLocalImage = true, Url = picture });
            // The command takes a Window as its parameter; a bare one is passed.
            OnUi(() => editor.SaveQuestionCommand.Execute(new System.Windows.Window()));
            Until(() => Stored("q-1003")["QuestionStem"].ToString().Contains("12V"));
            var stem = JObject.Parse((string)Stored("q-1003")["QuestionStem"]);
            string prefix = "http://bj.bcebos.com/v1/mediapublic/";
            Assert.StartsWith(prefix, (string)stem["Title_Imgs"]);
            // The object key is the URL after the mediapublic bucket's prefix.
            Assert.Equal(File.ReadAllBytes(picture), new BosClient("mediapublic").GetObjectBytes(((string)stem["Title_Imgs"]).Substring(prefix.Length), 0, 7));
            Assert.Equal("电路基础", (string)Stored("q-1003")["Knowledge"]);
            Until(() => bank.QuestionBankList.Any(q => q.QuestionModel.Title.Contains("12V")));

            // A question is deleted once the teacher confirms; a structure only when it holds none.
            TeacherClientFixture.Answer = true;
            OnUi(() => bank.DeleteCommand.Execute(bank.QuestionBankList.Single(q => q.Id == "q-1002")));
            // The question leaves the store and the bank's list goes from four rows to three.
            Until(() => Stored("q-1002") == null && bank.QuestionBankList.Count == 3);
            OnUi(() => bank.DeleteCommand.Execute(bank.QuestionBankStuctList.Single(s => s.Title == "电工基础")));
            // "电工基础" still holds questions, so it is refused with this message and stays.
            Until(() => TeacherClientFixture.Messages.Last() == "该分类下存在题目，不能删除。");
            OnUi(() => bank.DeleteCommand.Execute(bank.QuestionBankStuctList.Single(s => s.Title == "未分类")));
            // "未分类" holds no question, so it is removed, leaving the three titles asserted next.
            Until(() => !bank.QuestionBankStuctList.Any(s => s.Title == "未分类"));
            Assert.Equal(new[] { "全部", "电工基础", "安全用电" }, bank.QuestionBankStuctList.Select(s => s.Title));
        }
    }
}
