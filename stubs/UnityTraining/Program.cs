// Stands in for the Unity training programs (training tools) that the training centre (009)
// downloads and starts: a plain host with no scene. It connects to the training centre's socket
// (UnityTraining.exe [IP] [PORT], by default 127.0.0.1:8885, the SocketIP/SocketPort of 009's
// App.config), says it is ready, takes its task (the init message: ExamTime, Mode, TaskID, UserID,
// UserName), then sends the same five steps whatever task it is given (a host stand-in), then the
// finish with the totals and the radar map worked out from those steps. Messages are lines of JSON
// {MessageType, Detail}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityTraining
{
    public static class Program
    {
        /// <summary>The steps of a run: its name, the radar dimension it counts in, whether it was done to standard, its score and seconds.</summary>
        private static readonly (string Step, string Dimension, bool Standard, double Score, double FullScore, int Seconds)[] Steps =
        {
            ("选择工具", "ToolUse", true, 10, 10, 20),
            ("拆卸部件", "OperatingProcess", true, 30, 30, 90),
            ("按规范紧固", "OperationSpecification", false, 10, 30, 60),
            ("佩戴防护", "SafetySpecification", true, 20, 20, 15),
            ("限时完成", "TimeControl", true, 10, 10, 5),
        };

        public static int Main(string[] args)
        {
            Run(args.Length > 0 ? args[0] : "127.0.0.1", args.Length > 1 ? int.Parse(args[1]) : 8885);
            return 0;
        }

        /// <summary>One run of a task, from connecting to the finish; the task as the training centre sent it.</summary>
        public static JObject Run(string ip, int port)
        {
            using (var client = new TcpClient(ip, port))
            using (var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false)))
            using (var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" })
            {
                Send(writer, "Ready", null);
                JObject task = JObject.Parse(reader.ReadLine());
                foreach (var step in Steps)
                {
                    Send(writer, "Step", new JObject
                    {
                        ["StepInfo"] = step.Step,
                        ["Dimension"] = step.Dimension,
                        ["IsStandard"] = step.Standard,
                        ["Score"] = step.Score,
                        ["FullScore"] = step.FullScore,
                        ["OperateTime"] = step.Seconds,
                        ["ErrorInfo"] = step.Standard ? new JArray() : new JArray(new JObject { ["ErrorMessage"] = "未按规范操作", ["ErrorPoint"] = step.Step })
                    });
                }
                int seconds = Steps.Sum(s => s.Seconds);
                var radar = new JObject();
                foreach (var dimension in Steps.GroupBy(s => s.Dimension))
                {
                    radar[dimension.Key] = new JObject
                    {
                        ["Name"] = dimension.Key,
                        ["RadarValue"] = dimension.Sum(s => s.Score) / dimension.Sum(s => s.FullScore),
                        ["Score"] = dimension.Sum(s => s.Score),
                        ["TotalScore"] = dimension.Sum(s => s.FullScore),
                        ["EvaluativeItemList"] = new JArray(dimension.Select(s => new JObject
                        {
                            ["Name"] = s.Step,
                            ["IsStandard"] = s.Standard,
                            ["RadarValue"] = s.Score / s.FullScore,
                            ["Count"] = s.Seconds,
                            ["Details"] = new JArray()
                        }))
                    };
                }
                Send(writer, "Finished", new JObject
                {
                    ["TaskID"] = task["TaskID"],
                    ["UserID"] = task["UserID"],
                    ["UserName"] = task["UserName"],
                    ["TotalScore"] = Steps.Sum(s => s.Score),
                    ["TotalTime"] = seconds,
                    ["OperateTime"] = seconds.ToString(),
                    ["NormalTime"] = int.TryParse((string)task["ExamTime"], out int minutes) ? minutes * 60 : 0,
                    ["ComplianceRate"] = ((double)Steps.Count(s => s.Standard) / Steps.Length).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    ["IsStandard"] = Steps.All(s => s.Standard),
                    ["RadarMap"] = radar
                });
                return task;
            }
        }

        private static void Send(StreamWriter writer, string type, JObject detail)
        {
            writer.WriteLine(new JObject { ["MessageType"] = type, ["Detail"] = detail }.ToString(Formatting.None));
        }
    }
}
