using System;
using System.Net;
using System.IO;

namespace System.Net {
    public static class NetworkStatistics {
        public static double GetRouteTime(string url) {
            DateTime start = DateTime.Now;
            WebRequest httpRequest = WebRequest.Create(url); 
            HttpWebResponse webResponse = (HttpWebResponse)httpRequest.GetResponse();
            // The time covers creating the request and waiting for the response. It is taken
            // before Close, so closing is not counted.
            double timeSpent = (DateTime.Now - start).TotalMilliseconds;
            webResponse.Close();

            return timeSpent;
        }

        /// <summary>
        /// The first response seeds the value, then each later one is blended in. Example: with
        /// updatePower 0.25, a previous 100 ms and a new 140 ms give 0.75*100 + 0.25*140 = 110.
        /// With tries of 1 or less, only one request is made.
        /// </summary>
        public static double GetRouteTime(string url, int tries, int interval, double updatePower) {
            double timeSpent = 0;
            DateTime start = DateTime.Now;
            WebRequest httpRequest = WebRequest.Create(url);
            HttpWebResponse webResponse = (HttpWebResponse)httpRequest.GetResponse();
            timeSpent = (DateTime.Now - start).TotalMilliseconds;
            webResponse.Close();
            tries--;
            while(tries-- > 0) {
                start = DateTime.Now;
                httpRequest = WebRequest.Create(url);
                webResponse = (HttpWebResponse)httpRequest.GetResponse();
                timeSpent = ((1 - updatePower) * timeSpent) + (updatePower * (DateTime.Now - start).TotalMilliseconds);
                webResponse.Close();
            }
            return timeSpent;
        }
    }
}
