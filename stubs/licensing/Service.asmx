<%@ WebService Language="C#" Class="TCMSv2Service" %>
// Stand-in for the licence server's web service, which can't be had here. It always refuses:
// no activation key is granted or sent.
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(Name = "TCMSv2ServiceSoap", ConformsTo = WsiProfiles.BasicProfile1_1)]
public class TCMSv2Service : WebService
{
    [WebMethod]
    public string GetActivationKey(string product, string pid, string sn, string user, string company, string email)
    {
        return string.Empty;
    }

    [WebMethod]
    public bool SendActivationKey(string product, string pid, string sn, string user, string company, string email)
    {
        return false;
    }
}
