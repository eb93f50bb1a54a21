/*
 * A contract for objects saved to their Path or to a given path, and loaded from a path.
 */
using System.IO;
using System.Xml.Serialization;


namespace veldaza.CloudCude.Evaluate
{
    internal interface IFile<T>
    {
        string Path { get; set; }
        void Save();
        void Save(string path);
        T Load(string path);
    }
}
