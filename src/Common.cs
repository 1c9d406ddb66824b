using System;
using System.Web;

/// <summary>
/// Page helpers shared by the signed-in pages.
/// </summary>
public class Common
{
	public Common()
	{
	}

    /// <summary>
    /// HTML that signs an idle browser out after the Data.Config timeout (minutes); empty for 0.
    /// </summary>
    public string TimeoutHtml()
    {
        int timeout = 0;
        int.TryParse(ResourceData.ReadTimeout(), out timeout);
        if (timeout <= 0)
        {
            return string.Empty;
        }
        return "<meta http-equiv=\"refresh\" content=\"" + (timeout * 60).ToString() + ";url=../Logout.aspx\" />";
    }
}
