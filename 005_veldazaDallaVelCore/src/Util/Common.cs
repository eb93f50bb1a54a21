namespace veldaza.DallaVel.Core.Util
{
    public static class Common
    {
        /// <summary>
        /// The MAC address of this machine's network card, as "AA-BB-CC-DD-EE-FF" (the address the
        /// resource server lists a machine's training boxes by); "" when there is none.
        /// </summary>
        public static string GetMacAdress()
        {
            return ssk.Common.Net.GetPhysicsNetworkMac();
        }
    }
}
