/*
 * Handles the login page. It finds the "VFP" entry among the stored data strings, fills the
 * login-as list from dept_tbl, and checks a badge by password or by a fingerprint template over
 * OLE DB. Page_Load runs only on the first request. It checks CheckCPU, locates the provider and
 * folder, redirects to DataConfig when none is usable, and then calls Bind_Login. btnLogin_Click
 * reads the settings again, then queries dept_tbl, badge and fptmp in that order to decide success
 * and role. On success it adds the authentication cookie and redirects. btnFirstTime and btnScan
 * both route into btnLogin_Click, and the sender's ID is what tells them apart.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;


public partial class aspx_Login : System.Web.UI.Page
{
    //==============================================================================================================================

    protected void Page_Load(object sender, EventArgs e)
    {
        // Cleared on every request so an earlier message does not linger; later OLE DB errors and
        // login failures write their text here.
        ltrException.Text = string.Empty;

        if (!IsPostBack)
        {
            // Response.Redirect(string) ends the response, so nothing below runs when CheckCPU
            // returns false.
            if (!Encryption.CheckCPU())
                Response.Redirect("~\\Register.aspx");
            
            string DataProvider = string.Empty;
            string DataServer = string.Empty;

            string[] line = ResourceData.ReadDataString(string.Empty);
            if (line[0] != null)
            {
                // Lines starting with "connectionStrings" are skipped. Any other line is a header,
                // and the line after it (reached by ++i, so each entry uses two lines) holds
                // pipe-separated fields. For example, "VFP|VFPOLEDB.1|C:\data\|..." gives provider
                // s[1] and folder s[2]. A null line ends the list.
                for (int i = 0; i < line.Length; i++)
                {
                    if (line[i] == null)
                        break;
                    else if (line[i].StartsWith("connectionStrings")) continue;
                    else
                    {
                        string[] s = line[++i].Split(new char[] { '|' });
                        if (s[0].Equals("VFP"))
                        {
                            // Stops at the first VFP entry. If none of the three executables is in
                            // its folder, DataServer stays empty and the redirect below fires. The
                            // folder must end in a backslash, because file names are appended
                            // directly.
                            if (!System.IO.File.Exists(s[2] + "ft.exe") && !System.IO.File.Exists(s[2] + "dt.exe") && !System.IO.File.Exists(s[2] + "ip.exe")) break;
                            DataProvider = s[1];
                            DataServer = s[2];
                            break;
                        }
                    }
                }
            }

            // An empty DataServer means no VFP entry, or one whose folder failed the executable
            // check.
            if (DataServer.Equals(string.Empty))
            {
                Response.Redirect("~\\DataConfig.aspx");
                return;
            }
            else txtUserID.Focus();

            Bind_Login(DataProvider, DataServer);

            // Both extra buttons start hidden; when used, their handlers still end up in
            // btnLogin_Click.
            btnFirstTime.Style["Visibility"] = btnScan.Style["Visibility"] = "hidden";

            ((HtmlTable)this.Form.FindControl("tblTitle")).Style["background-image"] = "url('../images/title-bg.jpg')";
        }
    }

    /// <summary>
    /// Fills ddlLoginAs. The first item has value "User", which means a personal badge login. It is
    /// followed by one item per department that has a badge number, with the department name as its
    /// value.
    /// </summary>
    protected void Bind_Login(string DataProvider, string DataServer)
    {
        ddlLoginAs.Attributes.Add("onChange", "onSelect()");

        ListItem li = new ListItem();
        li.Text = string.Empty;
        li.Value = "User";
        ddlLoginAs.Items.Add(li);

        OleDbConnection cnTemp = null;
        OleDbDataAdapter daTemp;
        DataSet ds = new DataSet();

        string StrCnTemp = string.Empty;
        string StrCmdTemp = string.Empty;

        #region
        // Data Source is the folder with "badge.dbf" appended, so DataServer must already end with
        // a separator.
        StrCnTemp =
        string.Format(
                   ("Provider={0}" +
                    ";Data Source={1}" +
                    "badge.dbf;" +
                    "Mode=ReadWrite;"),
                    DataProvider, DataServer
                    );
        #endregion
        try
        {
            cnTemp = new OleDbConnection(StrCnTemp);
            cnTemp.Open();

            #region
            StrCmdTemp =
            ("SELECT *\r\n" +
             "                        FROM dept_tbl;");
            #endregion
            daTemp = new OleDbDataAdapter(StrCmdTemp, cnTemp);

            daTemp.Fill(ds, "dept");
            // Rows are added only if dept_tbl has a column whose name contains "badgeno" in any
            // case. Otherwise the list keeps just the "User" item. The break stops rows being
            // added again if more than one column matches.
            foreach (DataColumn dc in ds.Tables["dept"].Columns)
            {
                if (dc.ColumnName.ToLower().IndexOf("badgeno") >= 0)
                {
                    foreach (DataRow dr in ds.Tables["dept"].Rows)
                    {
                        // Departments without a badge number are skipped, because a department
                        // login takes its BadgeNo from this table.
                        if (dr["BadgeNo"].ToString().Trim().Equals(string.Empty)) continue;

                        li = new ListItem();
                        li.Value = dr["Dept"].ToString().Trim();
                        ddlLoginAs.Items.Add(li);
                    }
                    break;
                }
            }
        }
        catch (OleDbException oledbEx)
        {
            // Only OleDbException is caught and shown; other exceptions propagate, while finally
            // still closes the connection.
            ltrException.Text = oledbEx.Message;
        }
        finally
        {
            if (cnTemp != null) cnTemp.Close();
        }
    }

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string DataProvider = string.Empty;
        string DataServer = string.Empty;

        string[] line = ResourceData.ReadDataString(string.Empty);
        if (line[0] != null)
        {
            // Unlike Page_Load, this loop neither stops at the first VFP entry nor checks for the
            // executables, so the last VFP entry wins.
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == null)
                    break;
                else if (line[i].StartsWith("connectionStrings")) continue;
                else
                {
                    string[] s = line[++i].Split(new char[] { '|' });
                    if (s[0].Equals("VFP"))
                    {
                        DataProvider = s[1];
                        DataServer = s[2];
                    }
                }
            }
        }

        OleDbConnection cnTemp = null;
        OleDbDataAdapter daTemp;
        DataSet ds = new DataSet();
        DataRow dr = null;
        string StrCnTemp = string.Empty;
        string StrCmdTemp = string.Empty;

        bool exists = false;
        string Dept = ddlLoginAs.SelectedValue;
        // Pads the typed ID to six digits and keeps the last six. For example, "42" becomes
        // "00000042" and then "000042", and "1234567" becomes "234567".
        string UserID = "000000" + txtUserID.Text;
        UserID = UserID.Substring(UserID.Length - 6, 6);
        string UserName = string.Empty;
        string UserPW = string.Empty;

        // Any selected value other than "User" is a department name.
        string LoginAs = (ddlLoginAs.SelectedValue.Equals("User") ? "User" : "Dept");

        #region
        StrCnTemp =
        string.Format(
                   ("Provider={0}" +
                    ";Data Source={1}" +
                    "badge.dbf;" +
                    "Mode=ReadWrite;"),
                    DataProvider, DataServer
                    );
        #endregion
        try
        {
            cnTemp = new OleDbConnection(StrCnTemp);
            cnTemp.Open();
            // For a department login, the typed ID is ignored. The badge number comes from the
            // single dept_tbl row for that department. With zero rows or more than one, UserID
            // stays empty, the badge query is skipped and the login fails.
            if (LoginAs.Equals("Dept"))
            {
                UserID = string.Empty;
                #region
                StrCmdTemp =
                ("SELECT *\r\n" +
                 "                        FROM dept_tbl\r\n" +
                 "                        WHERE Dept=?;");
                #endregion
                daTemp = new OleDbDataAdapter(StrCmdTemp, cnTemp);
                daTemp.SelectCommand.Parameters.AddWithValue("Dept", Dept);
                daTemp.Fill(ds, "dept");

                if (ds.Tables["dept"].Rows.Count.Equals(1))
                    UserID = ds.Tables["dept"].Rows[0]["BadgeNo"].ToString();
            }
            else
                Dept = string.Empty;

            if (LoginAs.Equals("User") || !UserID.Equals(string.Empty))
            {
                DateTime NowTime = System.DateTime.Now;

                #region
                // A badge qualifies only if Expired is empty or later than the server's current
                // local date and Suspend is empty; the date is built from that day's year, month
                // and day.
                StrCmdTemp =
                ("SELECT *\r\n" +
                 "                        FROM badge\r\n" +
                 "                        WHERE BadgeNo=? AND (EMPTY(Expired) OR Expired>DATE(" +
                 NowTime.Year.ToString() + "," + NowTime.Month.ToString() + "," + NowTime.Day.ToString() +
                 ")) AND EMPTY(Suspend)");
                #endregion
                daTemp = new OleDbDataAdapter(StrCmdTemp, cnTemp);
                daTemp.SelectCommand.Parameters.AddWithValue("BadgeNo", UserID);
                daTemp.Fill(ds, "badge");

                // Exactly one row is required; both no match and duplicates leave exists false.
                if (ds.Tables["badge"].Rows.Count.Equals(1))
                {
                    dr = ds.Tables["badge"].Rows[0];
                    UserName = dr["BadgeName"].ToString().Trim();
                    UserPW = dr["Password"].ToString().Trim();

                    #region
                    StrCmdTemp =
                    ("SELECT *\r\n" +
                     "                            FROM fptmp\r\n" +
                     "                            WHERE BadgeNo=?;");
                    #endregion
                    daTemp = new OleDbDataAdapter(StrCmdTemp, cnTemp);
                    daTemp.SelectCommand.Parameters.AddWithValue("BadgeNo", UserID);
                    daTemp.Fill(ds, "fptmp");

                    // An empty hidUserFP means no fingerprint was submitted, so the password is
                    // checked.
                    if (hidUserFP.Value.Equals(string.Empty))
                    {
                        //==== 1. ID/Password ====
                        exists = !UserPW.Equals(string.Empty) && txtUserPW.Text.Equals(UserPW);
                        // If the badge password is empty or does not match, the fptmp password is
                        // tried. This happens only when there is exactly one fptmp row and either
                        // the badge password is empty or the privilege is "2".
                        if (!exists)
                        {
                            if (ds.Tables["fptmp"].Rows.Count.Equals(1))
                                if (UserPW.Equals(string.Empty) || ds.Tables["fptmp"].Rows[0]["Privilege"].ToString().Equals("2"))
                                    exists = txtUserPW.Text.Equals(ds.Tables["fptmp"].Rows[0]["Password"].ToString().Trim());
                        }
                    }

                    if (ds.Tables["fptmp"].Rows.Count.Equals(1))
                    {
                        dr = ds.Tables["fptmp"].Rows[0];
                        //==== 2. Privilege ====
                        if (LoginAs.Equals("User"))
                        {
                            // Privilege "2" or "3" raises a "User" login to "Admin"; a department
                            // login keeps the role "Dept".
                            if (dr["Privilege"].ToString().Equals("2") || dr["Privilege"].ToString().Equals("3"))
                                LoginAs = "Admin";
                        }
                        //==== 3. ScanFingerprint ====
                        if (!hidUserFP.Value.Equals(string.Empty))
                        {
                            string FP = string.Empty;
                            // Compares the scan against Fp0 through Fp9, skipping empty slots and
                            // stopping at the first match or once exists is already true.
                            for (int i = 0; !exists && i < 10; i++)
                            {
                                FP = dr["Fp" + i.ToString()].ToString().Trim();
                                if (!FP.Equals(string.Empty))
                                    exists = new Authentication().AuthenticateVerify(hidUserFP.Value, FP);
                            }
                            // After a matching scan from btnScan the hidden value is cleared, so
                            // the redirect below goes to Attendance. A match from btnFirstTime
                            // keeps it, which sends the user to NewPassword.
                            if (exists && ((LinkButton)sender).ID.Equals("btnScan"))
                                hidUserFP.Value = string.Empty;
                        }
                    }
                }
            }
            // The session date is set only for a successful department login.
            if (LoginAs.Equals("Dept")) //==== 4. date ====
                if (exists) Session["DateNow"] = System.DateTime.Now.Date;
        }
        catch (OleDbException oledbEx)
        {
            ltrException.Text = oledbEx.Message;
        }
        finally
        {
            if (cnTemp != null) cnTemp.Close();
        }

        // UserData takes the form "000042|Name|Dept||||", and NewPassword later splits it on '|'
        // to read the ID and name. The role is "User", "Admin" or "Dept".
        if (exists)
        {
            //****************************************************************
            string UserData = UserID + "|" + UserName + "|" + Dept + "||||";
            string Role = LoginAs;
            Response.Cookies.Add(new Authentication().AuthenticateCookie(UserData, Role));

            // A non-empty hidUserFP at this point means a first-time fingerprint login, which goes
            // on to set a password.
            Response.Redirect(hidUserFP.Value.Equals(string.Empty) ? "~\\aspx\\Attendance.aspx" : "~\\aspx\\NewPassword.aspx");
            //****************************************************************
        }
        else if (ltrException.Text.Equals(string.Empty))
            ltrException.Text = hidUserFP.Value.Equals(string.Empty) ? errNoLogin.Value : errNoScan.Value;
    }

    /// <summary>
    /// Shares the full login logic; sender's ID is what separates this path from btnScan.
    /// </summary>
    protected void btnFirstTime_Click(object sender, EventArgs e)
    {
        btnLogin_Click(sender, e);
    }

    protected void btnScan_Click(object sender, EventArgs e)
    {
        btnLogin_Click(sender, e);
    }
    //==============================================================================================================================
}
