// Stand-in for the teaching platform's web API: the older resource API under Url (005's ResourceCore
// and BillCore), answering plain JSON that they read with DataContractJsonSerializer. Its user
// authorisation answers (api/Sel/PostUserAuth, api/Auch/PostAddAuchTab) are a licence check and always
// refuse: null, which the client reads as "not authorised". Its bills are a plain billing stand-in
// that takes no payment: each bill is kept as posted and none comes back paid (null).
using System.Linq;

namespace PlatformServer.Routes
{
    static class OldApi
    {
        [Route("api/Professional/GetProfessionalList", Reply.Raw, Anonymous = true)]
        static object GetProfessionalList(Call call)
        {
            return Server.Data.List("professionals");
        }

        [Route("api/vbType/GetvbTypeList", Reply.Raw, Anonymous = true)]
        static object GetvbTypeList(Call call)
        {
            return Server.Data.List("vbTypes");
        }

        [Route("api/SysType/GetSysTypeList", Reply.Raw, Anonymous = true)]
        static object GetSysTypeList(Call call)
        {
            return Server.Data.List("sysTypes");
        }

        /// <summary>{UserId, macAdr}: the training boxes listed for the machine with that MAC address (vbSize in bytes).</summary>
        [Route("api/UserVbDes/PostUserVbDesList", Reply.Raw, Anonymous = true)]
        static object PostUserVbDesList(Call call)
        {
            return Server.Data.List("userVbDes").Where(v => (string)v["macAdr"] == (string)call.Body["macAdr"]).ToList();
        }

        [Route("api/Sel/PostUserAuth", Reply.Raw, Anonymous = true)]
        [Route("api/Auch/PostAddAuchTab", Reply.Raw, Anonymous = true)]
        static object Refuse(Call call)
        {
            return null;
        }

        [Route("api/UserBills/PostAddUserBills", Reply.Raw, Anonymous = true)]
        [Route("api/UBC/Post", Reply.Raw, Anonymous = true)]
        static object Bill(Call call)
        {
            Server.Data.List("bills").Add(call.Body);
            return null;
        }
    }
}
