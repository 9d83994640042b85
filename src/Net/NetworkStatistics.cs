using System;
using System.Net;
using System.IO;

namespace System.Net {
    public static class NetworkStatistics {
        public static double GetRouteTime(string url) {
            DateTime Timer1 = DateTime.Now;
            WebRequest httpRequest = WebRequest.Create(url); 
            HttpWebResponse webResponse = (HttpWebResponse)httpRequest.GetResponse();
            double TimeSpent = (DateTime.Now - Timer1).TotalMilliseconds;
            webResponse.Close();

            return TimeSpent;
        }

        public static double GetRouteTime(string url, int tries, int interval, double updatePower) {
            double TimeSpent = 0;
            DateTime Timer1 = DateTime.Now;
            WebRequest httpRequest = WebRequest.Create(url);
            HttpWebResponse webResponse = (HttpWebResponse)httpRequest.GetResponse();
            TimeSpan firstTimeSpanSpent = DateTime.Now - Timer1;
            double TimeSpentFirst = firstTimeSpanSpent.TotalMilliseconds;
            webResponse.Close();
            TimeSpent = TimeSpentFirst;
            tries--;
            while(tries-- > 0) {
                Timer1 = DateTime.Now;
                httpRequest = WebRequest.Create(url);
                webResponse = (HttpWebResponse)httpRequest.GetResponse();
                TimeSpent = ((1 - updatePower) * TimeSpent) + (updatePower * (DateTime.Now - Timer1).TotalMilliseconds);
                webResponse.Close();
            }
            return TimeSpent;
        }
    }
}
