/*
 * Declares the parameterless ScoreChange delegate and IOld, which takes a path string.
 */
using System.Xml.Serialization;

namespace veldaza.CloudCude.Evaluate
{
    public delegate void ScoreChange();
    public interface IOld
    {
        void SetValue(string path);
    }
}
