using System.Net.NetworkInformation;

namespace MovieMaker.Common.Utls
{
    public static class InternetUtil
    {
        /// <summary>True when a network connection is up (checked locally; no host is contacted).</summary>
        public static bool IsConnectInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
