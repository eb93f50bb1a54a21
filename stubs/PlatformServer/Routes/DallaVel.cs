// Stand-in for the teaching platform's web API: the object-storage buckets and the resource
// library (api/DallaVel/*).
namespace PlatformServer.Routes
{
    static class DallaVel
    {
        [Route("api/DallaVel/GetServerBucket", Reply.Raw, Anonymous = true)]
        static object GetServerBucket(Call call)
        {
            return (string)Server.Data.Root["bos"]["bucket"];
        }

        [Route("api/DallaVel/GetServerPublicBucket", Reply.Raw, Anonymous = true)]
        static object GetServerPublicBucket(Call call)
        {
            return (string)Server.Data.Root["bos"]["publicBucket"];
        }

        /// <summary>
        /// Registers an uploaded resource (016's VECResourcesInfo, 020's VECResourcesPageModel) with
        /// the user as its owner; returns its new Id. A task file that 011 uploaded is recorded the
        /// same way (020's CubeResourceRecordModel); it has no school or owner mark, so no library lists it.
        /// </summary>
        [Route("api/DallaVel/AddVECResources", Reply.Raw)]
        [Route("api/DallaVel/AddVECResourcesBase64", Reply.Base64)]
        [Route("api/DallaVel/InsertCubeResourceRecord", Reply.Base64)]
        static object AddVECResources(Call call)
        {
            var resource = (Newtonsoft.Json.Linq.JObject)call.Body;
            resource["OwnerId"] = call.User["UserId"];
            return Server.Data.Add("resources", resource);
        }
    }
}
