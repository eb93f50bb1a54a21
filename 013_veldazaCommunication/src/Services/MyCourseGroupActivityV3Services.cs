/*
 * Builds commands for micro-teaching activities and runs them through TerminalPool, returning each
 * result directly to the caller. Every method looks up a named template in
 * TerminalPool.CommandList, fills its positional string arguments with SetValue, and passes the
 * command to the synchronous Read<T>, which hands back a typed value instead of calling back
 * later. The delete, publish and stop calls also attach six log fields with SetLogArgs. They use
 * the DeleteActivity, PublishActivity and StopActivity commands, keyed only by the activity id.
 */
using veldaza.DallaVel.Model.WebModel2.MyCourse;

namespace veldaza.Communication.Services
{
    /// <summary>
    /// 我的课程服务层V3
    /// </summary>
    public class MyCourseGroupActivityV3Services
    {
        #region 微格教学
        /// <summary>
        /// 微格教学练习查询
        /// </summary>
        /// <param name="id">参与练习的活动Id或小组活动Id</param>
        /// <param name="type">活动类型</param>
        public CubeExerciseInfo GetActivitysCubeExercise(int id, ActivityTypeEnum type)
        {
            // The enum is sent as its numeric value, not its name. The null second argument means
            // no request body, only the two positional arguments.
            CommandInfo command = TerminalPool.CommandList["GetActivitysCubeExercise"].SetValue(new string[] { id.ToString(), ((int)type).ToString() }, null);
            return TerminalPool.Read<CubeExerciseInfo>(command);
        }
        /// <summary>
        /// 删除微格教学活动
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteActivitysCubeExercise(int id, string operationSystem, string softVersion, string moduleName, string objectName, string taskType, string activityType)
        {
            var args = new string[] {
                id.ToString()
            };
            // The six caller-supplied strings are attached as log fields in the order given. The
            // command itself carries only the id.
            CommandInfo command = TerminalPool.CommandList["DeleteActivity"].SetValue(args, null).SetLogArgs(operationSystem, softVersion, moduleName, objectName, taskType, activityType);
            return TerminalPool.Read<int>(command);
        }
        /// <summary>
        /// 发布微格教学活动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="operationSystem"></param>
        /// <param name="softVersion"></param>
        /// <param name="moduleName"></param>
        /// <param name="objectName"></param>
        /// <param name="taskType"></param>
        /// <param name="activityType"></param>
        /// <returns></returns>
        public int PublishCubeExercise(int id, string operationSystem, string softVersion, string moduleName, string objectName, string taskType, string activityType)
        {
            var args = new string[] {
                id.ToString()
            };
            // Same shape as the delete call but under the publish command. The int result is
            // returned unchecked, so callers interpret its value.
            CommandInfo command = TerminalPool.CommandList["PublishActivity"].SetValue(args, null).SetLogArgs(operationSystem, softVersion, moduleName, objectName, taskType, activityType);

            return TerminalPool.Read<int>(command);
        }
        /// <summary>
        /// 终止微格教学活动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="operationSystem"></param>
        /// <param name="softVersion"></param>
        /// <param name="moduleName"></param>
        /// <param name="objectName"></param>
        /// <param name="taskType"></param>
        /// <param name="activityType"></param>
        /// <returns></returns>
        public int StopCubeExercise(int id, string operationSystem, string softVersion, string moduleName, string objectName, string taskType, string activityType)
        {
            var args = new string[] {
                id.ToString()
            };
            // Stop mirrors publish: one id argument, no body, and the same six log fields.
            CommandInfo command = TerminalPool.CommandList["StopActivity"].SetValue(args, null).SetLogArgs(operationSystem, softVersion, moduleName, objectName, taskType, activityType);

            return TerminalPool.Read<int>(command);
        }

        /// <summary>
        /// 生成扫一扫体验课二维码
        /// </summary>
        /// <param name="activityId">[活动ID]</param>
        /// <param name="activityType">活动类型</param>
        /// <returns></returns>
        public string GenerateScanCodeActivity(int activityId, int activityType)
        {
            // SetValue gets only the argument array here, and no log fields are attached. Both ids
            // go as decimal strings.
            CommandInfo command = TerminalPool.CommandList["GenerateScanCodeActivity"].SetValue(new string[] { activityId.ToString(), activityType.ToString() });
            return TerminalPool.Read<string>(command);
        }
        #endregion
    }
}
