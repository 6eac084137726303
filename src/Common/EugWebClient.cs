using System;
using System.Net;

namespace core.Common
{
    /// <summary>
    /// WebClient whose requests time out after Timeout milliseconds.
    /// </summary>
    public class EugWebClient : WebClient
    {
        public int Timeout { get; set; } = 100000;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = Timeout;
            return request;
        }
    }
}
