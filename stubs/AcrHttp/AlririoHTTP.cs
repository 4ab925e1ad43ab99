// Stand-in for AcrHttp, the client of the vendor's update service, which can't be had.
// The server is the address in LMLIVEUPDATE_SERVER (http://127.0.0.1:PORT/ or a file:/// folder);
// the update list of a model, SKU and language lies at {server}{model}/{sku}/{lang}.xml.
using System;
using System.Net;
using System.Text;

namespace AcrHttp
{
    public class AlririoHTTP
    {
        public static string GetGDUrl()
        {
            return Environment.GetEnvironmentVariable("LMLIVEUPDATE_SERVER");
        }

        public static string GetXmlDataByModelSkuLang(string model, string sku, string lang, out string strData)
        {
            strData = string.Empty;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(new Uri(new Uri(GetGDUrl()), model + "/" + sku + "/" + lang + ".xml"));
                }
            }
            catch (Exception ex)
            {
                strData = ex.Message;
                return string.Empty;
            }
        }
    }
}
