using System;
using ssk.Model;

namespace veldaza.ResLibrary.Model
{
    /// <summary>Base of the library's models: the record's Id and change notices.</summary>
    [Serializable]
    public class BaseInfo : abstractBaseInfo
    {
        public int Id { get; set; }
    }
}
