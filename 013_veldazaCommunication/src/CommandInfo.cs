namespace veldaza.Communication
{
    /// <summary>
    /// One named operation of the web API in TerminalPool.CommandList: its URL template, method,
    /// reply format, and the arguments, body and log values of the call that is being made.
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// The 7-argument form (most of the table) reads replies as version "1.0" with Base64 on:
        /// a JSON string holding Base64 of the UTF-8 JSON of the result. WebTerminal forces Base64
        /// off for "GetJsonQRCode" and reads "GetQRCodeToken" as a wrapped result although Base64
        /// is on, under "1.0"; both are 7-argument commands, so those branches only act when this
        /// default is "1.0" with Base64 on. 004 marks the same endpoints (Authenticate2,
        /// GetQRCodeToken2, GetBdKey ...) as Base64 too. Nothing reads the action or the text
        /// after the URL template.
        /// </summary>
        public CommandInfo(string key, object model, EnumCommandAction action, string command, string description, string[] args, string method)
            : this(key, model, action, command, description, args, method, "1.0", true, "", 0)
        {
        }

        public CommandInfo(string key, object model, EnumCommandAction action, string command, string description, string[] args, string method,
            string version, bool base64Decoder, string resourceId, int resourceType)
        {
            Key = key;
            Model = model;
            Command = command;
            Args = args;
            Method = method;
            Version = version;
            Base64Decoder = base64Decoder;
            ResourceID = resourceId;
            ResourceType = resourceType;
        }

        public string Key { get; set; }
        /// <summary>The request body, sent as JSON; null sends none.</summary>
        public object Model { get; set; }
        /// <summary>The values for the {0}-style slots of Command; null leaves Command as it is.</summary>
        public string[] Args { get; set; }
        /// <summary>The URL, or a URL template filled from Args.</summary>
        public string Command { get; set; }
        public string Method { get; set; }
        /// <summary>Milliseconds; 0 takes the terminal's default.</summary>
        public int TimeOut { get; set; }
        /// <summary>"1.0": AjaxResponseModel wrapper, or Base64 when Base64Decoder is on; "2.0": the JSON itself.</summary>
        public string Version { get; set; }
        public bool Base64Decoder { get; set; }
        public string OperationSystem { get; set; }
        public string SystemVersion { get; set; }
        public string ModuleName { get; set; }
        public string ObjectName { get; set; }
        public string TaskType { get; set; }
        public string ActivityType { get; set; }
        public string ResourceID { get; set; }
        public int ResourceType { get; set; }

        public CommandInfo SetValue(params string[] value)
        {
            return SetValue(value, null);
        }

        public CommandInfo SetValue(object value)
        {
            return SetValue(null, value);
        }

        /// <summary>
        /// Sets the arguments and the body on this table entry (some callers keep using the entry
        /// itself) and returns a copy of it, so that a command handed on (to AsyncRead, or kept as
        /// an upload's PostCommands) keeps its own values when the entry is set again.
        /// </summary>
        public CommandInfo SetValue(string[] value = null, object obj = null)
        {
            Args = value;
            Model = obj;
            return (CommandInfo)MemberwiseClone();
        }

        public CommandInfo SetValue(string[] value, object obj, int timeOut)
        {
            TimeOut = timeOut;
            return SetValue(value, obj);
        }

        public CommandInfo SetValue(string[] value, object obj, string resourceId, int resourceType = 0)
        {
            ResourceID = resourceId;
            ResourceType = resourceType;
            return SetValue(value, obj);
        }

        /// <summary>The values of the log headers (SystemEdition, ClientEdition, Module, ObjectName, TaskType, ActivityType).</summary>
        public CommandInfo SetLogArgs(string operationSystem, string softVersion, string sourceClassify, string logContent, string taskType = "", string activityType = "")
        {
            OperationSystem = operationSystem;
            SystemVersion = softVersion;
            ModuleName = sourceClassify;
            ObjectName = logContent;
            TaskType = taskType;
            ActivityType = activityType;
            return this;
        }

        public CommandInfo SetResourceID(long resourceId)
        {
            ResourceID = resourceId.ToString();
            return this;
        }
    }
}
