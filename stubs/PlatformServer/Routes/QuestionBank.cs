// Stand-in for the teaching platform's web API: the teacher's question bank (api/QuestionBank/*) in the
// teacher client (011), version "2.0" commands answered as {"Result": ..., "Success": ...}. Each
// teacher has structures ("questionStructs": {Id, Title, OwnerId}) holding questions ("questions": Id,
// StructureId, QuestionType, QuestionStem and Answer as JSON texts, Analysis, Knowledge, Cognition,
// Difficulty from 0.2 to 1, UseCount, CreationTime); a structure's knowledge points are the Knowledge
// of its questions. The filters, sorts and question types are "questionConfig".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer.Routes
{
    static class QuestionBank
    {
        const string Api = "api/QuestionBank/";

        static object Result(object result, bool success = true)
        {
            return new { Result = result, Success = success };
        }

        static IEnumerable<JObject> Structs(Call call)
        {
            return Server.Data.List("questionStructs").OfType<JObject>().Where(s => (int)s["OwnerId"] == (int)call.User["UserId"]);
        }

        static IEnumerable<JObject> Questions(Call call)
        {
            return Server.Data.List("questions").OfType<JObject>().Where(q => Structs(call).Any(s => (int)s["Id"] == (int)q["StructureId"]));
        }

        [Route(Api + "GetQuestionStructs", Reply.Raw)]
        static object GetQuestionStructs(Call call)
        {
            return Result(Structs(call).Select(s => new { Id = s["Id"], ParentId = 0, Title = s["Title"], QuestionCount = Questions(call).Count(q => (int)q["StructureId"] == (int)s["Id"]) }).ToList());
        }

        [Route(Api + "GetQuestionKnowledge", Reply.Raw)]
        static object GetQuestionKnowledge(Call call)
        {
            return Result(Questions(call).Where(q => (int)q["StructureId"] == call.IntArg("structId") && !string.IsNullOrEmpty((string)q["Knowledge"]))
                .GroupBy(q => (string)q["Knowledge"]).Select(g => new { BankKeyId = g.Key, Title = g.Key, QuestionCount = g.Count() }).ToList());
        }

        [Route(Api + "GetQuestionConfig", Reply.Raw)]
        static object GetQuestionConfig(Call call)
        {
            return Result(Server.Data.Root["questionConfig"]);
        }

        /// <summary>
        /// A page of the questions that pass the filters (-1 or empty: any; difficultyCode is the
        /// difficulty times 5), in Displayorder 0 newest first, 1 oldest first, 2 most used first, 3 least.
        /// </summary>
        [Route(Api + "GetQuestionBankPageList", Reply.Raw)]
        static object GetQuestionBankPageList(Call call)
        {
            int structId = call.IntArg("structId"), type = call.IntArg("quesType"), cognition = call.IntArg("cognitionId"), difficulty = call.IntArg("difficultyCode");
            string knowledge = call.Query["knowledge"], keyword = call.Query["keyword"];
            var found = Questions(call).Where(q => (structId == -1 || (int)q["StructureId"] == structId) && (type == -1 || (int)q["QuestionType"] == type)
                && (cognition == -1 || (int)q["Cognition"] == cognition) && (difficulty == -1 || (int)Math.Round((double)q["Difficulty"] * 5) == difficulty)
                && (string.IsNullOrEmpty(knowledge) || (string)q["Knowledge"] == knowledge)
                && (string.IsNullOrEmpty(keyword) || ((string)JObject.Parse((string)q["QuestionStem"])["Title"]).Contains(keyword)));
            int order = call.IntArg("Displayorder");
            Func<JObject, object> key = order < 2 ? (Func<JObject, object>)(q => (DateTime)q["CreationTime"]) : q => (int)q["UseCount"];
            found = order % 2 == 0 ? found.OrderByDescending(key) : found.OrderBy(key);
            List<JObject> all = found.ToList();
            int size = call.IntArg("pagesize");
            var items = all.Skip(call.IntArg("pageindex") * size).Take(size).Select(q =>
            {
                var item = (JObject)q.DeepClone();
                item["StructureTitle"] = Structs(call).First(s => (int)s["Id"] == (int)q["StructureId"])["Title"];
                return item;
            });
            return Result(new { TotalCount = all.Count, Items = items.ToList() });
        }

        static JObject Struct(Call call, int id)
        {
            return Structs(call).FirstOrDefault(s => (int)s["Id"] == id);
        }

        /// <summary>A new structure {Title}; its Id as Result.</summary>
        [Route(Api + "SubStruct", Reply.Raw)]
        static object SubStruct(Call call)
        {
            return Result(Server.Data.Add("questionStructs", new JObject { ["Title"] = call.Body["Title"], ["OwnerId"] = call.User["UserId"] }));
        }

        [Route(Api + "UpdateStruct", Reply.Raw)]
        static object UpdateStruct(Call call)
        {
            JObject found = Struct(call, (int)call.Body["Id"]);
            if (found != null)
                found["Title"] = call.Body["Title"];
            return Result(null, found != null);
        }

        /// <summary>Deletes an empty structure; one that holds questions stays (Success false).</summary>
        [Route(Api + "DelStruct", Reply.Raw)]
        static object DelStruct(Call call)
        {
            JObject found = Struct(call, (int)call.Body["Id"]);
            bool empty = found != null && !Questions(call).Any(q => (int)q["StructureId"] == (int)found["Id"]);
            if (empty)
                found.Remove();
            return Result(null, empty);
        }

        [Route(Api + "DelQuestionBank", Reply.Raw)]
        static object DelQuestionBank(Call call)
        {
            JObject found = Questions(call).FirstOrDefault(q => (string)q["Id"] == (string)call.Body["KeyId"]);
            found?.Remove();
            return Result(null, found != null);
        }

        /// <summary>
        /// Saves an edited question (EditorQuestionBankModel; StructId 0 files it under a new structure
        /// named StructTitle). A question of the same title in its structure is a duplicate: Success false.
        /// </summary>
        [Route(Api + "UpdateQuestionBank", Reply.Raw)]
        static object UpdateQuestionBank(Call call)
        {
            JObject model = (JObject)call.Body;
            JObject question = Questions(call).FirstOrDefault(q => (string)q["Id"] == (string)model["KeyId"]);
            int structId = (int)model["StructId"];
            string title = (string)JObject.Parse((string)model["QuestionStem"])["Title"];
            if (question == null || (structId != 0 && Struct(call, structId) == null)
                || Questions(call).Any(q => q != question && (int)q["StructureId"] == structId && (string)JObject.Parse((string)q["QuestionStem"])["Title"] == title))
                return Result(null, false);
            if (structId == 0)
                structId = Server.Data.Add("questionStructs", new JObject { ["Title"] = model["StructTitle"], ["OwnerId"] = call.User["UserId"] });
            question["StructureId"] = structId;
            foreach (string name in new[] { "QuestionType", "QuestionStem", "Answer", "Analysis", "Knowledge", "Cognition", "Difficulty" })
                question[name] = model[name];
            return Result(null);
        }
    }
}
