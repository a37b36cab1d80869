using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using mff = TelleRa.MFFunctions;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Raised when map key retrieval fails; ErrorType tells callers which failure occurred.
    /// </summary>
    public class GoogleMapKeyGetterException : Exception
    {
        public GoogleKeyGetterErrorType ErrorType;
        public GoogleMapKeyGetterException(string Message, GoogleKeyGetterErrorType ErrorType)
            : base(Message)
        {
            this.ErrorType = ErrorType;
        }
    }




    public class GoogleMapKeyGetter
    {
        public GoogleMapKeyGetter()
        {
        }

        /// <summary>
        /// Signs the path and query of a maps URL with the URL-safe base64 signing secret (HMAC-SHA1)
        /// and appends it as "&amp;signature=". Without a secret the URL is returned unchanged.
        /// </summary>
        public static string SignGoogleURL(string URL, string PrivateKey)
        {
            if (string.IsNullOrEmpty(PrivateKey))
                return URL;
            byte[] key = Convert.FromBase64String(PrivateKey.Replace('-', '+').Replace('_', '/'));
            using (HMACSHA1 hmac = new HMACSHA1(key))
            {
                string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(URL)));
                return URL + "&signature=" + signature.Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>
        /// Geocodes an address at the maps server named by the GOOGLE_MAPS_URL setting (this machine
        /// unless set). Sets Latitude and Longitude and returns the formatted address of the first
        /// result, or null when nothing was found.
        /// </summary>
        public static string AddressToCoordinates(string GoogleKey, string Address, ref double Latitude, ref double Longitude, string SecretSigningKey)
        {
            string url = "/maps/api/geocode/json?address=" + Uri.EscapeDataString(Address) + "&sensor=false" + (GoogleKey.StartsWith("gme-") ? "&client=" + GoogleKey : "&key=" + GoogleKey);
            string json;
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                json = client.DownloadString(Utility.AppSettings.GetSetting<string>("GOOGLE_MAPS_URL", "http://127.0.0.1") + SignGoogleURL(url, SecretSigningKey));
            }

            Dictionary<string, object> response = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
            object[] results = response.ContainsKey("results") ? response["results"] as object[] : null;
            if ((string)response["status"] != "OK" || results == null || results.Length == 0)
                return null;

            Dictionary<string, object> result = (Dictionary<string, object>)results[0];
            Dictionary<string, object> location = (Dictionary<string, object>)((Dictionary<string, object>)result["geometry"])["location"];
            Latitude = Convert.ToDouble(location["lat"]);
            Longitude = Convert.ToDouble(location["lng"]);
            return (string)result["formatted_address"];
        }
    }
}
