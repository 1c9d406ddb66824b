using System;
using System.Web;

/// <summary>
/// The current user's branch, department and section restrictions for one request, read by
/// ResourceData.FilterUser. Kept in the request the way Authentication keeps its properties.
/// </summary>
public class Authorisation
{
    public static string Branch
    {
        get { return Authentication.GetRequestItem("Authorisation.Branch", string.Empty); }
        set { Authentication.SetRequestItem("Authorisation.Branch", value); }
    }
    public static string Department
    {
        get { return Authentication.GetRequestItem("Authorisation.Department", string.Empty); }
        set { Authentication.SetRequestItem("Authorisation.Department", value); }
    }
    public static string Section
    {
        get { return Authentication.GetRequestItem("Authorisation.Section", string.Empty); }
        set { Authentication.SetRequestItem("Authorisation.Section", value); }
    }
}
