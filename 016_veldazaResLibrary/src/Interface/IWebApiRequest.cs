/*
 * Fetches a reply from a URI as a string, optionally sending a model.
 */
namespace veldaza.ResLibrary.Interface
{
    using System;

    public interface IWebApiRequest
    {
        string GetJsonString(string Uri, object model = null);
    }
}
