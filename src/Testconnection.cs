using System.Net;

namespace soundapp
{
    public class Testconnection
    {
        // true when the web service's server answers, false when it can't be reached
        public bool CheckInternetConnection()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new nzawamel.ZawamelService().Url);
                request.Timeout = 5000;
                using (request.GetResponse())
                    return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
