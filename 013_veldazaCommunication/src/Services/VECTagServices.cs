/*
 * Manages education tags and their types through TerminalPool's asynchronous reads, each call
 * delivering its result to a caller-supplied action. Queries put ids into the positional argument
 * array. The add, update and delete calls instead send a model as the request body with a null
 * argument array, and attach four log fields plus two empty ones. Every callback recovers the
 * OnRead delegate from the AsyncResult, calls EndInvoke, and logs exceptions under the "Error"
 * logger, so failures never reach the action. Only the full-tag query filters out a null result;
 * the others pass on whatever EndInvoke returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using veldaza.DallaVel.Model.WebModel;
using veldaza.Communication.Services.Model;
using log4net;

namespace veldaza.Communication.Services
{
    public class VECTagServices
    {

        /// <summary>
        /// 获取教育行业Tag列表(包含类型和Tag)
        /// </summary>
        /// <param name="vecMajorId"></param>
        /// <param name="enterpriseId"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public void GetFullDataVECTagsAsync(int vecMajorId, int enterpriseId, Action<IList<VECTagTypeModel>> action)
        {
            // Major id first, enterprise id second; the command reads them by position.
            var args = new string[] {
                vecMajorId.ToString(),
                enterpriseId.ToString()
            };
            // Unlike the write calls, this query attaches no log fields.
            CommandInfo command = TerminalPool.CommandList["GetFullDataVECTags"].SetValue(args);       
            TerminalPool.AsyncRead<IList<VECTagTypeModel>>(command, (iar) =>
            {
                try
                {
                    // AsyncDelegate is the delegate whose BeginInvoke started this read. Casting
                    // it back to OnRead lets EndInvoke return the list or rethrow the read's
                    // exception into the catch.
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<IList<VECTagTypeModel>> func = (TerminalPool.OnRead<IList<VECTagTypeModel>>)result.AsyncDelegate;
                    IList<VECTagTypeModel> jsonData = func.EndInvoke(iar);

                    // A null list skips the action, so the caller hears nothing back in that case.
                    if (jsonData != null)
                    {
                        action(jsonData);
                    }
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }

        /// <summary>
        /// 添加VECTag
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="name"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public void AddVECTag(int typeId, string name, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            // The tag type id and the name travel in the body model rather than as positional
            // arguments.
            var inputModel = new AddVECTagInputModel()
            {
                name = name,
                typeId = typeId
            };
            // The null first argument means no positional values. The taskType and activityType
            // log fields are left empty.
            CommandInfo command = TerminalPool.CommandList["AddVECTag"].SetValue(null, inputModel).SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", "");
            TerminalPool.AsyncRead<int>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    // Inside this completion callback the read has already finished, so EndInvoke
                    // returns at once instead of blocking.
                    int jsonData = func.EndInvoke(iar);
                    // Unlike the full-tag query, the int is passed on unchecked, so zero or any
                    // other returned value reaches the action.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }

        /// <summary>
        /// 编辑VECTag
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public void UpdateVECTag(int id, string name, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            // Only id and name are sent; the tag's type is not part of the update.
            var inputModel = new UpdateVECTagInputModel()
            {
                id = id,
                name = name
            };
            // Four caller log fields plus two empty strings; the body is the update model.
            CommandInfo command = TerminalPool.CommandList["UpdateVECTag"].SetValue(null, inputModel).SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", "");
            TerminalPool.AsyncRead<int>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    int jsonData = func.EndInvoke(iar);
                    // The action receives the raw int whatever its value. An exception instead
                    // skips the action and is only logged.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }

        /// <summary>
        /// 删除VECTag
        /// </summary>
        /// <param name="id"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public void DeleteVECTag(int id, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            // The body holds just the id; no name or type goes with a delete.
            var inputModel = new DeleteVECTagInputModel();
            inputModel.Id = id;
            CommandInfo command = TerminalPool.CommandList["DeleteVECTag"].SetValue(null, inputModel).SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", "");
            TerminalPool.AsyncRead<int>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    int jsonData = func.EndInvoke(iar);
                    // As with add and update, failures are logged and the action is not called, so
                    // callers waiting on it get no reply.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }

        /// <summary>
        /// 添加标签分类
        /// </summary>
        /// <param name="name"></param>
        /// <param name="majorId"></param>
        /// <param name="enterpriseId"></param>
        /// <param name="action"></param>
        public void AddTagType(string name,int majorId,int enterpriseId, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            // The full tag-type model doubles as the add body. Id stays 0, IsDeleted stays false
            // and VECTags stays null, so only name, major and enterprise carry data.
            var tagTypeModel = new VECTagTypeModel()
            {
                Name = name,
                MajorId = majorId,
                EnterpriseId = enterpriseId
            };
            // Same command shape as the tag calls: no positional arguments, the model as body, and
            // six log fields.
            CommandInfo command = TerminalPool.CommandList["AddTagType"].SetValue(null, tagTypeModel).SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", "");
            TerminalPool.AsyncRead<int>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    int jsonData = func.EndInvoke(iar);
                    // The int from EndInvoke goes to the action without checks.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }
        /// <summary>
        /// 编辑标签分类
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="action"></param>
        public void UpdateTagType(int id, string name, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            // For an edit only Id and Name are filled; MajorId and EnterpriseId go out as 0 in the
            // body.
            var tagTypeModel = new VECTagTypeModel()
            {
                Id = id,
                Name = name
            };
            // Same body-plus-log-fields shape as AddTagType, under the update command name.
            CommandInfo command = TerminalPool.CommandList["UpdateTagType"].SetValue(null, tagTypeModel).SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", "");
            TerminalPool.AsyncRead<int>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    int jsonData = func.EndInvoke(iar);
                    // Passed through unchecked, as in the other write calls.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }
        /// <summary>
        /// 删除标签分类
        /// </summary>
        /// <param name="id"></param>
        /// <param name="action"></param>
        public void DeleteTagType(int id, Action<int> action, string operationSystem, string softVersion, string moduleName, string objectName)
        {
            // Delete reuses the same model with only Id set; every other field keeps its default.
            var tagTypeModel = new VECTagTypeModel();
            tagTypeModel.Id = id;
            CommandInfo command = TerminalPool.CommandList["DeleteTagType"].SetValue(null, tagTypeModel).SetLogArgs(operationSystem, softVersion, moduleName, objectName, "", "");
            TerminalPool.AsyncRead<int>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<int> func = (TerminalPool.OnRead<int>)result.AsyncDelegate;
                    int jsonData = func.EndInvoke(iar);
                    // No result filtering: the action sees whatever int the delete returns.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }
        /// <summary>
        /// 获取资源标签Id列表
        /// </summary>
        /// <param name="id"></param>
        /// <param name="action"></param>
        public void GetResourceTagList(int id, Action<IList<int>> action)
        {
            // The resource id is the single positional argument; there is no body and no log
            // fields.
            CommandInfo command = TerminalPool.CommandList["GetResourceTagList"].SetValue(new string[]{id.ToString()});
            // The callback follows the same recover-and-EndInvoke steps as the other reads.
            TerminalPool.AsyncRead<IList<int>>(command, (iar) =>
            {
                try
                {
                    AsyncResult result = (AsyncResult)iar;
                    TerminalPool.OnRead<IList<int>> func = (TerminalPool.OnRead<IList<int>>)result.AsyncDelegate;
                    IList<int> jsonData = func.EndInvoke(iar);
                    // Unlike GetFullDataVECTagsAsync, a null list is passed on to the action, so
                    // the action can receive null.
                    action(jsonData);
                }
                catch (Exception e)
                {
                    ILog logger = LogManager.GetLogger("Error");
                    logger.Error(e.Message, e);
                }
            });
        }
    }
}
