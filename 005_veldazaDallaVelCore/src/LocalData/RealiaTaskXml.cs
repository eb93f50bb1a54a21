using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using veldaza.DallaVel.Model;

namespace veldaza.DallaVel.Core.LocalData
{
    /// <summary>
    /// 教具任务配置: the TaskSetting.xml a training tool ships in its data folder. It lists the
    /// tool's tasks and, under each task, its diagnosis points in groups:
    /// <code>
    /// &lt;TaskSetting DiagnosisPointType="1"&gt;
    ///   &lt;Task code="T001" name="拆卸气缸盖" type="1"&gt;
    ///     &lt;Member code="M01" name="点火系统"&gt;&lt;Item code="F01" name="火花塞断路" /&gt;&lt;/Member&gt;
    ///   &lt;/Task&gt;
    /// &lt;/TaskSetting&gt;
    /// </code>
    /// </summary>
    public class RealiaTaskXml
    {
        private readonly XElement root;

        public RealiaTaskXml(string path)
        {
            root = XDocument.Load(path).Root;
        }

        /// <summary>诊断点类型: 1 故障点, 2 检查点 (0 when the file names none).</summary>
        public int DiagnosisPointType()
        {
            return (int?)root.Attribute("DiagnosisPointType") ?? 0;
        }

        /// <summary>The tool's tasks: code, name and type (1 拆卸安装, 2 故障诊断, 3 维护).</summary>
        public List<TaskModel> Tasks()
        {
            return root.Elements("Task").Select(t => new TaskModel
            {
                UnityTaskCode = (string)t.Attribute("code"),
                Title = (string)t.Attribute("name"),
                TaskType = (int?)t.Attribute("type") ?? 0
            }).ToList();
        }

        /// <summary>The groups of diagnosis points of the task with that code; none for another code.</summary>
        public List<Member> DiagnosisPoints(string taskCode)
        {
            return root.Elements("Task").Where(t => (string)t.Attribute("code") == taskCode).Elements("Member").Select(m => new Member
            {
                name = (string)m.Attribute("name"),
                code = (string)m.Attribute("code"),
                Items = m.Elements("Item").Select(i => new Item { name = (string)i.Attribute("name"), code = (string)i.Attribute("code") }).ToList()
            }).ToList();
        }
    }

    /// <summary>诊断点分组</summary>
    public class Member
    {
        public string name { get; set; }
        public string code { get; set; }
        public List<Item> Items { get; set; }
    }

    /// <summary>诊断点</summary>
    public class Item
    {
        public string name { get; set; }
        public string code { get; set; }
    }

    /// <summary>
    /// 发布的诊断点: one entry of the JSON list an exercise's DetailContent holds.
    /// </summary>
    public class TaskDetail
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
