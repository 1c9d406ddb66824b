/*
 * Shows attendance rows from .dbf tables read through OLE DB, either for the signed-in badge over
 * a chosen period or, for a single chosen day, for everyone or one department. Page_Load builds a
 * period list or a day-by-day date list, depending on whether Session holds DateFormat and
 * DateNow, and then calls Bind_Attendance. Bind_Attendance turns the selection into a date range,
 * reads settings and clock data, and replaces punch times that fail its checks with "??:??" before
 * it binds and colours the GridView. ViewerCtrl, AuditCtrl, change and DefaultEncoding build the
 * two-character check strings that those checks compare against. GetClk finds which clock recorded
 * a punch, and Str2Date parses date-list values in the format that Bind_Attendance stored in
 * Session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;

public partial class aspx_Attendance : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Clears any message from an earlier request, so only an OleDb error raised in this
        // request is shown.
        ltrException.Text = string.Empty;

        // SET UP PAGE CONTROLS
        ResourceText.ContentPlaceHolderString(((ContentPlaceHolder)Form.FindControl("ContentPlaceHolder1")).Controls, IsPostBack ? ((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue : Session["Culture"] == null ? string.Empty : Session["Culture"].ToString());
        // Period mode is used when either Session value is missing. The date list needs DateFormat
        // both to format its items and, through Str2Date, to parse them back.
        ddlPeriod.Visible = (Session["DateFormat"] == null || Session["DateNow"] == null);
        ddlDate.Visible = !ddlPeriod.Visible;

        // On a postback this holds whenever Session has any culture stored, so in that case the
        // lists are rebuilt and the grid is rebound on each request, not only on the first load.
        if (!IsPostBack || Session["Culture"] != null || ((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue != (string)Session["Culture"])
        {
            // SET UP PROFILE

            new Authentication().AuthenticateRequest();

            // SET UP CONTROLS

            if (ddlPeriod.Visible)
            {
                // PERIOD LIST

                int i = ddlPeriod.SelectedIndex;
                // The index is saved before the list is cleared and rebuilt with translated texts.
                // The four items are always added in the same order, so the saved index maps back
                // to the same period value.
                ddlPeriod.Items.Clear();

                ListItem item = null;

                item = new ListItem();
                item.Text = ResourceText.GetString("Select", "Select");
                // An empty value sends Bind_Attendance to its default case, which sets both range
                // ends to DateTime.MaxValue.
                item.Value = "";
                ddlPeriod.Items.Add(item);

                item = new ListItem();
                item.Text = ResourceText.GetString("ThisWeek", "This Week");
                item.Value = "TW";
                ddlPeriod.Items.Add(item);

                item = new ListItem();
                item.Text = ResourceText.GetString("ThisMonth", "This Month");
                item.Value = "TM";
                ddlPeriod.Items.Add(item);

                item = new ListItem();
                item.Text = ResourceText.GetString("LastMonth", "Last Month");
                item.Value = "LM";
                ddlPeriod.Items.Add(item);

                // Restores the selection before binding, because Bind_Attendance reads
                // ddlPeriod.SelectedValue to choose the range.
                ddlPeriod.SelectedIndex = i;

                Bind_Attendance();
                ddlPeriod.Focus();

                // The identity name is pipe-separated, as built in btnUserID_Click: field 0 is the
                // badge number, field 1 the long name and field 2 the department. The badge number
                // is shown when the name field is empty.
                string[] split = User.Identity.Name.Split('|');
                txtDescription.Text = (split[1].Equals(string.Empty)) ? split[0] : split[1];
            }
            else
            {
                // DATE LIST

                DateTime dt = DateTime.Now;

                // The current month is rebuilt on the first load, or when the selected value
                // starts with "TM", which is the item that the last-month list appends to return
                // here. Choosing a plain date keeps the existing list.
                if (!IsPostBack || ddlDate.SelectedValue.StartsWith("TM"))
                {
                    // THIS MONTH

                    ddlDate.Items.Clear();
                    
                    ListItem item = null;
                    
                    // Index 0 is the item that switches to the previous month, so the day items
                    // begin at index 1.
                    item = new ListItem();
                    item.Text = ResourceText.GetString("LastMonth", "Last Month");
                    item.Value = "LM";
                    ddlDate.Items.Add(item);

                    // Adds one item per day, starting on the 1st and stopping when AddDays moves
                    // into the next month. A 30-day month gives 30 day items, 31 items counting
                    // LM.
                    for (DateTime toDate = new DateTime(dt.Year, dt.Month, 1); toDate.Month.Equals(dt.Month); toDate = toDate.AddDays(1.0))
                    {
                        item = new ListItem();
                        item.Text = item.Value = toDate.ToString(Session["DateFormat"].ToString());
                        ddlDate.Items.Add(item);

                        // Preselects today's item. Items.Count - 1 is the index of the item just
                        // added.
                        if (toDate.Day.Equals(dt.Day))
                        {
                            ddlDate.SelectedIndex = ddlDate.Items.Count - 1;
                        }
                    }

                    // Falls back to the first day, at index 1, if no day ended up selected, so the
                    // LM item is never the default choice.
                    if (ddlDate.SelectedIndex < 1 && ddlDate.Items.Count > 1)
                    {
                        ddlDate.SelectedIndex = 1;
                    }
                }
                else if (ddlDate.SelectedValue.StartsWith("LM"))
                {
                    // LAST MONTH

                    dt = new DateTime(dt.Year, dt.Month, 1);
                    // dt is set to the 1st before AddMonths, so dt.Day is 1 for the loop below and
                    // the first day of last month becomes the selected item.
                    dt = dt.AddMonths(-1);

                    ddlDate.Items.Clear();
                    
                    ListItem item = null;
                    
                    for (DateTime toDate = new DateTime(dt.Year, dt.Month, 1); toDate.Month.Equals(dt.Month); toDate = toDate.AddDays(1.0))
                    {
                        item = new ListItem();
                        item.Text = item.Value = toDate.ToString(Session["DateFormat"].ToString());
                        ddlDate.Items.Add(item);

                        // dt.Day is 1 here, so only the first item, at index 0, matches.
                        if (toDate.Day.Equals(dt.Day))
                        {
                            ddlDate.SelectedIndex = ddlDate.Items.Count - 1;
                        }
                    }

                    // The "TM" item goes last in this list, after the day items.
                    item = new ListItem();
                    item.Text = ResourceText.GetString("ThisMonth", "This Month");
                    item.Value = "TM";
                    ddlDate.Items.Add(item);

                    // Index 0 is the first day of last month here, so a missing selection ends on
                    // that day.
                    if (ddlDate.SelectedIndex < 1 && ddlDate.Items.Count > 1)
                    {
                        ddlDate.SelectedIndex = 0;
                    }
                }

                // Binds after the list is settled, because Bind_Attendance parses
                // ddlDate.SelectedValue with Str2Date.
                Bind_Attendance();
                ddlDate.Focus();
            }

            ((System.Web.UI.HtmlControls.HtmlTable)Form.FindControl("tblTitle")).Style["background-image"] = "url('../images/title-bg.jpg')";
        }

        // Date items use digits and separators only, while "TM" and "LM" contain an M, so only a
        // real date shows its weekday name.
        if (ddlDate.Visible && ddlDate.SelectedValue.IndexOf("M") < 0)
        {
            DateTime toDate = Str2Date(ddlDate.SelectedValue);

            // Uses the language list on postback and the Session culture on the first load, so the
            // "dddd" weekday name follows the selected language.
            CultureInfo ci = new CultureInfo(IsPostBack ? ((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue : Session["Culture"].ToString());

            txtDescription.Text = toDate.ToString("dddd", ci);
        }

        // Runs before the role checks below, which read User.Identity and User.IsInRole.
        new Authentication().AuthenticateRequest();

        ((System.Web.UI.HtmlControls.HtmlGenericControl)Form.FindControl("divChangeDate")).Visible = (User.Identity.IsAuthenticated && (User.IsInRole("Admin") || User.IsInRole("Dept")));
        ((System.Web.UI.HtmlControls.HtmlGenericControl)Form.FindControl("divSwitchUser")).Visible = (User.Identity.IsAuthenticated && (User.IsInRole("Admin") || User.IsInRole("Dept")));
        ((System.Web.UI.HtmlControls.HtmlGenericControl)Form.FindControl("divSetting")).Visible = (User.Identity.IsAuthenticated && User.IsInRole("Admin"));
        ((System.Web.UI.HtmlControls.HtmlGenericControl)Form.FindControl("divNewPassword")).Visible = !ddlDate.Visible;

        // Regenerates the timeout HTML on the first load, when no culture is stored, or when the
        // selected language differs from the stored one.
        if (!IsPostBack || Session["Culture"] == null || !Session["Culture"].Equals(((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue))
        {
            hidHTML.Value = new Common().TimeoutHtml();
        }
    }

    /// <summary>
    /// Fills the grid for the current mode. In period mode it shows the user's own badge over a
    /// week or month. In date mode it shows one day, limited to the department for the Dept role.
    /// It also writes Session["DateFormat"], which Page_Load and Str2Date depend on.
    /// </summary>
    protected void Bind_Attendance()
    {
        // DEFINE VARIABLES

        string badgeNo = User.Identity.Name.Split('|')[0];

        // Both ends start at the current moment, and each case moves them. The SQL below uses only
        // the year, month and day of each end.
        DateTime fromDate = DateTime.Now;
        DateTime toDate = DateTime.Now;
        string dept = string.Empty;
        string deptValue = null;
        if (ddlPeriod.Visible)
        {
            // PERIOD LIST

            switch (ddlPeriod.SelectedValue)
            {
                // Walks back to Sunday and ends six days later on Saturday. On a Wednesday,
                // fromDate steps back 3 days and toDate is that Sunday plus 6.
                case "TW":
                    // THIS WEEK
                    while (fromDate.DayOfWeek != DayOfWeek.Sunday)
                    {
                        fromDate = fromDate.AddDays(-1.0);
                    }

                    toDate = fromDate.AddDays(6.0);
                    break;
                case "TM":
                case "LM":
                    // THIS MONTH & LAST MONTH

                    if (ddlPeriod.SelectedValue.Equals("LM"))
                    {
                        // For last month, fromDate goes to the 1st of this month, steps back one
                        // day into the last day of the previous month, then walks back to that
                        // month's 1st.
                        while (fromDate.Day != 1)
                        {
                            fromDate = fromDate.AddDays(-1.0);
                        }

                        fromDate = fromDate.AddDays(-1.0);

                        while (fromDate.Day != 1)
                        {
                            fromDate = fromDate.AddDays(-1.0);
                        }
                    }
                    else
                    {
                        while (fromDate.Day != 1)
                        {
                            fromDate = fromDate.AddDays(-1.0);
                        }
                    }

                    // Starts at day 29 of the month and steps forward until the month changes,
                    // then steps back one day. In a 31-day month, day 29 advances to the next
                    // month's 1st, which minus 1 gives the 31st. In a 28-day month, day 29 is
                    // already the next month's 1st, so the loop does not run and the result is the
                    // 28th.
                    toDate = fromDate.AddDays(28.0);
                    while (toDate.Month == fromDate.Month)
                    {
                        toDate = toDate.AddDays(1.0);
                    }
                    toDate = toDate.AddDays(-1.0);
                    break;
                default:
                    // With no period selected, both ends become the date of DateTime.MaxValue.
                    fromDate = toDate = DateTime.MaxValue;
                    break;
            }

            // The clause has one positional "?" placeholder, which is filled from deptValue when
            // the adapter is built.
            dept = " AND a.BadgeNo=?";
            deptValue = badgeNo;
        }
        else
        {
            // DATE LIST
            fromDate = toDate = Str2Date(ddlDate.SelectedValue);

            // In date mode the Dept role is limited to the department in field 2 of the identity
            // name. Other roles get no extra clause and see every badge for the day.
            if (User.IsInRole("Dept"))
            {
                dept = " AND b.Dept=?";
                deptValue = User.Identity.Name.Split('|')[2];
            }
        }

        // DATABASE
        string vendor  = string.Empty;
        string dataDir = string.Empty;

        // For each line that does not start with "connectionStrings", the following line is
        // consumed by advancing i and split on '|'. If its first field is "VFP", fields 1 and 2
        // become the provider and the data directory. A later "VFP" line overwrites an earlier
        // one.
        string[] reader = ResourceData.ReadDataString(string.Empty);
        if (reader[0] != null)
        {
            for (int i = 0; i < reader.Length && reader[i] != null; i++)
            {
                if (!reader[i].StartsWith("connectionStrings"))
                {
                    string[] split = reader[++i].Split('|');
                    if (split[0].Equals("VFP"))
                    {
                        vendor  = split[1];
                        dataDir = split[2];
                    }
                }
            }
        }

        // READ ATTENDANCE

        OleDbConnection myConn = null;
        OleDbDataAdapter myDa = null;
        OleDbCommand myCmd = null;

        DataSet ds = new DataSet();

        string connectionString = string.Empty, strSQL = string.Empty;

        // dataDir is joined directly to "attend.dbf", so it needs its own trailing separator. If
        // no "VFP" line was found, both parts are empty.
        connectionString = string.Format(@"Provider={0};Data Source={1}attend.dbf;Mode=ReadWrite;", vendor, dataDir);

        try
        {
            myConn = new OleDbConnection(connectionString);
            myConn.Open();

            // GET DateFormat
            strSQL = "SELECT DateFormat\r\n                        FROM sys;";
            myCmd = new OleDbCommand(strSQL, myConn);
            myCmd.CommandType = CommandType.Text;
            object ui_DateFormat = myCmd.ExecuteScalar();
            // Maps the stored code to a format: "1" gives month first, "3" gives year first, and
            // any other value gives day first. Str2Date switches on these exact strings, so the
            // two must change together.
            switch (ui_DateFormat.ToString())
            {
                case "1":
                    Session["DateFormat"] = "MM/dd/yyyy";
                    break;
                case "3":
                    Session["DateFormat"] = "yyyy/MM/dd";
                    break;
                default:
                    Session["DateFormat"] = "dd/MM/yyyy";
                    break;
            }

            // GET DifferentOtOn
            strSQL = "SELECT COUNT(*)\r\n                        FROM scheweek\r\n                        WHERE !EMPTY(DiffOtFrom) OR !EMPTY(DiffOtTo);";
            myCmd = new OleDbCommand(strSQL, myConn);
            myCmd.CommandType = CommandType.Text;
            // This count and the one below are cast to decimal when the grid is laid out, to
            // decide whether the different-overtime column is shown.
            object ui_SchewDiffOt = myCmd.ExecuteScalar();
            strSQL = "SELECT COUNT(*)\r\n                        FROM schedule\r\n                        WHERE !EMPTY(DiffOtFrom) OR !EMPTY(DiffOtTo);";
            myCmd = new OleDbCommand(strSQL, myConn);
            myCmd.CommandType = CommandType.Text;
            object ui_SchedDiffOt = myCmd.ExecuteScalar();

            strSQL = "SELECT *\r\n                        FROM finger\r\n                        WHERE EMPTY(Disabled) AND !EMPTY(ClkID) AND !EMPTY(Model) AND !EMPTY(Connection) AND !EMPTY(ProductKey) AND !EMPTY(SerialNo) AND !EMPTY(Viewer)\r\n                        ORDER BY ClkID;";
            myDa = new OleDbDataAdapter(strSQL, myConn);
            myDa.Fill(ds, "finger");

            // Holds one entry per clock ID from 0 to 99. An entry is 0 when no validated row has
            // that ID, 1 when exactly one does, and -1 when more than one does. Only an entry of 1
            // lets the audit check below keep a time.
            int[] isClk = new int[100];
            foreach (DataRow dr in ds.Tables["finger"].Rows)
            {
                // Only finger rows whose serial number, product key and Viewer value pass CheckPID
                // are counted.
                if (Encryption.CheckPID("Viewer", dr["SerialNo"].ToString(), dr["ProductKey"].ToString(), dr["Viewer"].ToString()))
                {
                    // VALIDATED
                    int clkid = Convert.ToInt16(dr["ClkID"].ToString());
                    if (isClk[clkid].Equals(0))
                    {
                        isClk[clkid] = 1;
                    }
                    else
                    {
                        isClk[clkid] = -1;
                    }
                }
            }

            // The computed columns are selected as placeholders: 0000000 gives numeric columns,
            // and SPACE(n) gives text columns n characters wide for the strings written in the
            // loop below. The range ends are built into the text as DATE(y,m,d) from integers, and
            // dept contributes at most one "?" placeholder.
            strSQL = "SELECT a.*,b.BadgeName,0000000 AS 'No',0000000 AS 'Auto_ID',SPACE(10) AS 'Attend_Date',SPACE(50) AS 'Weekday',SPACE(5) AS 'WorkHr',SPACE(5) AS 'OtHr',SPACE(5) AS 'DiffHr',SPACE(5) AS 'ShortHr'\r\n                        FROM attend a, badge b\r\n                        WHERE a.BadgeNo=b.BadgeNo " + dept + " AND Date>=DATE(" + fromDate.Year + "," + fromDate.Month + "," + fromDate.Day + ") AND Date<=DATE(" + toDate.Year + "," + toDate.Month + "," + toDate.Day + ")  ORDER BY a.BadgeNo,Date;";
            myDa = new OleDbDataAdapter(strSQL, myConn);
            if (deptValue != null)
            {
                myDa.SelectCommand.Parameters.AddWithValue("?", deptValue);
            }
            myDa.Fill(ds, "attend");

            CultureInfo ci = new CultureInfo(((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue);

            // viewerCtrl is true when any column name contains "in_v", ignoring case. When it is
            // false, both checks below fail, so every HH:MM time not flagged _c is shown as
            // "??:??".
            bool viewerCtrl = false;
            foreach (DataColumn dc in ds.Tables["attend"].Columns)
            {
                if (dc.ColumnName.ToLower().IndexOf("in_v") >= 0)
                {
                    viewerCtrl = true;
                    break;
                }
            }

            foreach (DataRow dr in ds.Tables["attend"].Rows)
            {
                // Fills the placeholder columns: the date in the Session format and the weekday
                // name in the selected language.
                dr["Attend_Date"] = ((DateTime)dr["Date"]).ToString(Session["DateFormat"].ToString());
                dr["Weekday"]     = ((DateTime)dr["Date"]).ToString("dddd", ci);

                // An hour value shows only when it is above zero, so 0 or a negative value leaves
                // the cell blank.
                dr["WorkHr"]  = (Convert.ToDecimal(dr["Work"].ToString()) > 0) ? dr["Work"].ToString() : string.Empty;
                dr["OtHr"]    = (Convert.ToDecimal(dr["Overtime"].ToString()) > 0) ? dr["Overtime"].ToString() : string.Empty;
                dr["DiffHr"]  = (Convert.ToDecimal(dr["DiffOt"].ToString()) > 0) ? dr["DiffOt"].ToString() : string.Empty;
                dr["ShortHr"] = (Convert.ToDecimal(dr["Short"].ToString()) > 0) ? dr["Short"].ToString() : string.Empty;

                // Slot 1 is checked only when it looks like HH:MM, with the colon at index 2, and
                // In_c is false. The time is kept if In_v matches ViewerCtrl. Otherwise it is kept
                // only if In_v matches AuditCtrl and GetClk finds a clock whose isClk entry is 1.
                // In every other case it is masked.
                if (dr["In"].ToString().IndexOf(":").Equals(2) && !((bool)dr["In_c"]))
                {
                    if (!viewerCtrl || !dr["In_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 1, dr["In"].ToString())))
                    {
                        if (!viewerCtrl || !dr["In_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 1, dr["In"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["In"].ToString(), 1)] != 1)
                        {
                            dr["In"] = "??:??";
                        }
                    }
                }

                // Same check as slot 1, for Break as slot 2, using Break_v and Break_c.
                if (dr["Break"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Break_c"]))
                {
                    if (!viewerCtrl || !dr["Break_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 2, dr["Break"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Break_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 2, dr["Break"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Break"].ToString(), 2)] != 1)
                        {
                            dr["Break"] = "??:??";
                        }
                    }
                }

                // Same check for Resume as slot 3.
                if (dr["Resume"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Resume_c"]))
                {
                    if (!viewerCtrl || !dr["Resume_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 3, dr["Resume"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Resume_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 3, dr["Resume"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Resume"].ToString(), 3)] != 1)
                        {
                            dr["Resume"] = "??:??";
                        }
                    }
                }

                // Same check for Out as slot 4.
                if (dr["Out"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Out_c"]))
                {
                    if (!viewerCtrl || !dr["Out_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 4, dr["Out"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Out_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 4, dr["Out"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Out"].ToString(), 4)] != 1)
                        {
                            dr["Out"] = "??:??";
                        }
                    }
                }

                // Same check for Ot as slot 5.
                if (dr["Ot"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Ot_c"]))
                {
                    if (!viewerCtrl || !dr["Ot_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 5, dr["Ot"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Ot_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 5, dr["Ot"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Ot"].ToString(), 5)] != 1)
                        {
                            dr["Ot"] = "??:??";
                        }
                    }
                }

                // Same check for Done as slot 6.
                if (dr["Done"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Done_c"]))
                {
                    if (!viewerCtrl || !dr["Done_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 6, dr["Done"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Done_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 6, dr["Done"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Done"].ToString(), 6)] != 1)
                        {
                            dr["Done"] = "??:??";
                        }
                    }
                }
            }

            // An empty result gets one blank row so the grid still draws. Its empty BadgeNo makes
            // the styling loop skip it.
            if (ds.Tables["attend"].Rows.Count.Equals(0))
            {
                ds.Tables["attend"].Rows.Add(ds.Tables["attend"].NewRow());
            }

            Session["DataSet"] = ds;
            GridView1.DataSource = ds.Tables["attend"].DefaultView;
            // Only date mode pages the grid. Period mode shows the whole range on one page.
            GridView1.AllowPaging = ddlDate.Visible;
            GridView1.DataBind();
            // Column 0 is shown in period mode and column 1 in date mode.
            GridView1.Columns[0].Visible = ddlPeriod.Visible;
            GridView1.Columns[1].Visible = !ddlPeriod.Visible;
            // Column 12 is shown only when at least one scheweek or schedule row has a DiffOtFrom
            // or DiffOtTo value.
            GridView1.Columns[12].Visible = ((decimal)ui_SchewDiffOt > 0 || (decimal)ui_SchedDiffOt > 0);

            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                // GridView1.Rows holds only the current page, so the data row is offset by the
                // page start. With PageSize 10, row 3 on page index 1 maps to data row 13.
                DataRow dr = ds.Tables["attend"].Rows[GridView1.PageIndex * GridView1.PageSize + i];

                GridViewRow row = GridView1.Rows[i];

                if (!dr["BadgeNo"].ToString().Equals(string.Empty))
                {
                    // Cell 0 turns red on Sundays. Time cells 4 to 9 turn red when their _s value
                    // is above zero, get a yellow background when _x is true, and turn bold when
                    // _c is true, which is the same flag that exempts a time from masking.
                    row.Cells[0].ForeColor = ((DateTime)dr["Date"]).DayOfWeek.Equals(DayOfWeek.Sunday) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[4].ForeColor = (Convert.ToDouble(dr["In_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[5].ForeColor = (Convert.ToDouble(dr["Break_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[6].ForeColor = (Convert.ToDouble(dr["Resume_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[7].ForeColor = (Convert.ToDouble(dr["Out_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[8].ForeColor = (Convert.ToDouble(dr["Ot_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[9].ForeColor = (Convert.ToDouble(dr["Done_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;

                    row.Cells[4].BackColor = ((bool)dr["In_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.Empty;
                    row.Cells[5].BackColor = ((bool)dr["Break_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.Empty;
                    row.Cells[6].BackColor = ((bool)dr["Resume_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.Empty;
                    row.Cells[7].BackColor = ((bool)dr["Out_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.Empty;
                    row.Cells[8].BackColor = ((bool)dr["Ot_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.Empty;
                    row.Cells[9].BackColor = ((bool)dr["Done_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.Empty;

                    row.Cells[4].Font.Bold = (bool)dr["In_c"];
                    row.Cells[5].Font.Bold = (bool)dr["Break_c"];
                    row.Cells[6].Font.Bold = (bool)dr["Resume_c"];
                    row.Cells[7].Font.Bold = (bool)dr["Out_c"];
                    row.Cells[8].Font.Bold = (bool)dr["Ot_c"];
                    row.Cells[9].Font.Bold = (bool)dr["Done_c"];
                }
            }
        }
        catch (OleDbException err)
        {
            // Only OleDb errors are caught and shown in the literal. Any other exception leaves
            // the method.
            ltrException.Text = err.Message;
        }
        finally
        {
            // myConn stays null if the constructor threw, so the connection is closed only when it
            // was created.
            if (myConn != null)
            {
                myConn.Close();
            }
        }
    }

    /// <summary>
    /// Runs the period-mode binding alone. It always reads ddlPeriod, filters attend by the user's
    /// badge with no badge join, has no paging offset, and lays out the grid with every column one
    /// place to the left.
    /// </summary>
    protected void Bind_Attendance0()
    {
        // DEFINE VARIABLES

        DateTime fromDate = DateTime.Now;
        DateTime toDate = DateTime.Now;

        // PERIOD LIST

        switch (ddlPeriod.SelectedValue)
        {
            case "TW":
                // THIS WEEK
                while (fromDate.DayOfWeek != DayOfWeek.Sunday)
                {
                    fromDate = fromDate.AddDays(-1.0);
                }

                toDate = fromDate.AddDays(6.0);
                break;
            case "TM":
            case "LM":
                // THIS MONTH & LAST MONTH

                if (ddlPeriod.SelectedValue.Equals("LM"))
                {
                    while (fromDate.Day != 1)
                    {
                        fromDate = fromDate.AddDays(-1.0);
                    }

                    fromDate = fromDate.AddDays(-1.0);

                    while (fromDate.Day != 1)
                    {
                        fromDate = fromDate.AddDays(-1.0);
                    }
                }
                else
                {
                    while (fromDate.Day != 1)
                    {
                        fromDate = fromDate.AddDays(-1.0);
                    }
                }

                toDate = fromDate.AddDays(28.0);
                while (toDate.Month == fromDate.Month)
                {
                    toDate = toDate.AddDays(1.0);
                }
                toDate = toDate.AddDays(-1.0);
                break;
            default:
                fromDate = toDate = DateTime.MaxValue;
                break;
        }

        // DATABASE

        string vendor  = string.Empty;
        string dataDir = string.Empty;

        string[] reader = ResourceData.ReadDataString(string.Empty);
        if (reader[0] != null)
        {
            for (int i = 0; i < reader.Length && reader[i] != null; i++)
            {
                if (!reader[i].StartsWith("connectionStrings"))
                {
                    string[] split = reader[++i].Split('|');
                    if (split[0].Equals("VFP"))
                    {
                        vendor  = split[1];
                        dataDir = split[2];
                    }
                }
            }
        }

        // READ ATTENDANCE

        OleDbConnection myConn = null;
        OleDbDataAdapter myDa = null;
        OleDbCommand myCmd = null;

        DataSet ds = new DataSet();

        string connectionString = string.Empty, strSQL = string.Empty;

        // Field 0 of the pipe-separated identity name is the badge number, which fills the single
        // "?" in the attend query.
        string badgeNo = User.Identity.Name.Split('|')[0];

        connectionString = string.Format(@"Provider={0};Data Source={1}attend.dbf;Mode=ReadWrite;", vendor, dataDir);

        try
        {
            myConn = new OleDbConnection(connectionString);

            myConn.Open();

            // GET DateFormat
            strSQL = "SELECT DateFormat\r\n                        FROM sys;";
            myCmd = new OleDbCommand(strSQL, myConn);
            myCmd.CommandType = CommandType.Text;
            object ui_DateFormat = myCmd.ExecuteScalar();
            switch (ui_DateFormat.ToString())
            {
                case "1":
                    Session["DateFormat"] = "MM/dd/yyyy";
                    break;
                case "3":
                    Session["DateFormat"] = "yyyy/MM/dd";
                    break;
                default:
                    Session["DateFormat"] = "dd/MM/yyyy";
                    break;
            }

            // GET DifferentOtOn
            strSQL = "SELECT COUNT(*)\r\n                        FROM scheweek\r\n                        WHERE !EMPTY(DiffOtFrom) OR !EMPTY(DiffOtTo);";
            myCmd = new OleDbCommand(strSQL, myConn);
            myCmd.CommandType = CommandType.Text;
            object ui_SchewDiffOt = myCmd.ExecuteScalar();
            strSQL = "SELECT COUNT(*)\r\n                        FROM schedule\r\n                        WHERE !EMPTY(DiffOtFrom) OR !EMPTY(DiffOtTo);";
            myCmd = new OleDbCommand(strSQL, myConn);
            myCmd.CommandType = CommandType.Text;
            object ui_SchedDiffOt = myCmd.ExecuteScalar();

            strSQL = "SELECT *\r\n                        FROM finger\r\n                        WHERE EMPTY(Disabled) AND !EMPTY(ClkID) AND !EMPTY(Model) AND !EMPTY(Connection) AND !EMPTY(ProductKey) AND !EMPTY(SerialNo) AND !EMPTY(Viewer)\r\n                        ORDER BY ClkID;";
            myDa = new OleDbDataAdapter(strSQL, myConn);
            myDa.Fill(ds, "finger");

            int[] isClk = new int[100];
            foreach (DataRow dr in ds.Tables["finger"].Rows)
            {
                if (Encryption.CheckPID("Viewer", dr["SerialNo"].ToString(), dr["ProductKey"].ToString(), dr["Viewer"].ToString()))
                {
                    // VALIDATED
                    int clkid = Convert.ToInt16(dr["ClkID"].ToString());
                    if (isClk[clkid].Equals(0))
                    {
                        isClk[clkid] = 1;
                    }
                    else
                    {
                        isClk[clkid] = -1;
                    }
                }
            }

            // Selects attend alone, so this result has no BadgeName column. The badge number is
            // the only positional parameter.
            strSQL = "SELECT *,0000000 AS 'No',0000000 AS 'Auto_ID',SPACE(10) AS 'Attend_Date',SPACE(50) AS 'Weekday',SPACE(5) AS 'WorkHr',SPACE(5) AS 'OtHr',SPACE(5) AS 'DiffHr',SPACE(5) AS 'ShortHr'\r\n                        FROM attend a\r\n                        WHERE a.BadgeNo=? AND Date>=DATE(" + fromDate.Year + "," + fromDate.Month + "," + fromDate.Day + ") AND Date<=DATE(" + toDate.Year + "," + toDate.Month + "," + toDate.Day + ")  ORDER BY BadgeNo,Date;";
            myDa = new OleDbDataAdapter(strSQL, myConn);
            myDa.SelectCommand.Parameters.AddWithValue("?", badgeNo);
            myDa.Fill(ds, "attend");

            CultureInfo ci = new CultureInfo(((DropDownList)Form.FindControl("ddlLanguage")).SelectedValue);

            bool viewerCtrl = false;
            foreach (DataColumn dc in ds.Tables["attend"].Columns)
            {
                if (dc.ColumnName.ToLower().IndexOf("in_v") >= 0)
                {
                    viewerCtrl = true;
                    break;
                }
            }

            foreach (DataRow dr in ds.Tables["attend"].Rows)
            {
                dr["Attend_Date"] = ((DateTime)dr["Date"]).ToString(Session["DateFormat"].ToString());
                dr["Weekday"]     = ((DateTime)dr["Date"]).ToString("dddd", ci);

                dr["WorkHr"]  = (Convert.ToDecimal(dr["Work"].ToString())     > 0) ? dr["Work"].ToString()     : string.Empty;
                dr["OtHr"]    = (Convert.ToDecimal(dr["Overtime"].ToString()) > 0) ? dr["Overtime"].ToString() : string.Empty;
                dr["DiffHr"]  = (Convert.ToDecimal(dr["DiffOt"].ToString())   > 0) ? dr["DiffOt"].ToString()   : string.Empty;
                dr["ShortHr"] = (Convert.ToDecimal(dr["Short"].ToString())    > 0) ? dr["Short"].ToString()    : string.Empty;

                if (dr["In"].ToString().IndexOf(":").Equals(2) && !((bool)dr["In_c"]))
                {
                    if (!viewerCtrl || !dr["In_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 1, dr["In"].ToString())))
                    {
                        if (!viewerCtrl || !dr["In_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 1, dr["In"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["In"].ToString(), 1)] != 1)
                        {
                            dr["In"] = "??:??";
                        }
                    }
                }

                if (dr["Break"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Break_c"]))
                {
                    if (!viewerCtrl || !dr["Break_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 2, dr["Break"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Break_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 2, dr["Break"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Break"].ToString(), 2)] != 1)
                        {
                            dr["Break"] = "??:??";
                        }
                    }
                }

                if (dr["Resume"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Resume_c"]))
                {
                    if (!viewerCtrl || !dr["Resume_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 3, dr["Resume"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Resume_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 3, dr["Resume"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Resume"].ToString(), 3)] != 1)
                        {
                            dr["Resume"] = "??:??";
                        }
                    }
                }

                if (dr["Out"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Out_c"]))
                {
                    if (!viewerCtrl || !dr["Out_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 4, dr["Out"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Out_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 4, dr["Out"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Out"].ToString(), 4)] != 1)
                        {
                            dr["Out"] = "??:??";
                        }
                    }
                }

                if (dr["Ot"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Ot_c"]))
                {
                    if (!viewerCtrl || !dr["Ot_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 5, dr["Ot"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Ot_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 5, dr["Ot"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Ot"].ToString(), 5)] != 1)
                        {
                            dr["Ot"] = "??:??";
                        }
                    }
                }

                if (dr["Done"].ToString().IndexOf(":").Equals(2) && !((bool)dr["Done_c"]))
                {
                    if (!viewerCtrl || !dr["Done_v"].ToString().Equals(ViewerCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 6, dr["Done"].ToString())))
                    {
                        if (!viewerCtrl || !dr["Done_v"].ToString().Equals(AuditCtrl(string.Empty, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], 6, dr["Done"].ToString())) || isClk[GetClk(connectionString, dr["BadgeNo"].ToString(), (DateTime)dr["Date"], dr["Done"].ToString(), 6)] != 1)
                        {
                            dr["Done"] = "??:??";
                        }
                    }
                }
            }

            if (ds.Tables["attend"].Rows.Count.Equals(0))
            {
                ds.Tables["attend"].Rows.Add(ds.Tables["attend"].NewRow());
            }

            Session["DataSet"] = ds;
            GridView1.DataSource = ds.Tables["attend"].DefaultView;
            GridView1.DataBind();
            // Column 11 here plays the role of column 12 in Bind_Attendance, one place to the
            // left.
            GridView1.Columns[11].Visible = ((decimal)ui_SchewDiffOt > 0 || (decimal)ui_SchedDiffOt > 0);

            for (int i = 0; i < GridView1.Rows.Count; i++)
            {
                // The data row index is used without a page offset, so rows line up only while the
                // grid shows its first page.
                DataRow dr = ds.Tables["attend"].Rows[i];

                GridViewRow row = GridView1.Rows[i];

                if (!dr["BadgeNo"].ToString().Equals(string.Empty))
                {
                    row.Cells[0].ForeColor = ((DateTime)dr["Date"]).DayOfWeek.Equals(DayOfWeek.Sunday) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[3].ForeColor = (Convert.ToDouble(dr["In_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[4].ForeColor = (Convert.ToDouble(dr["Break_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[5].ForeColor = (Convert.ToDouble(dr["Resume_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[6].ForeColor = (Convert.ToDouble(dr["Out_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[7].ForeColor = (Convert.ToDouble(dr["Ot_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;
                    row.Cells[8].ForeColor = (Convert.ToDouble(dr["Done_s"]) > 0) ? System.Drawing.Color.Red : System.Drawing.Color.Black;

                    // Unflagged cells here get a white background instead of the empty colour used
                    // in Bind_Attendance.
                    row.Cells[3].BackColor = ((bool)dr["In_x"])     ? System.Drawing.Color.Yellow : System.Drawing.Color.White;
                    row.Cells[4].BackColor = ((bool)dr["Break_x"])  ? System.Drawing.Color.Yellow : System.Drawing.Color.White;
                    row.Cells[5].BackColor = ((bool)dr["Resume_x"]) ? System.Drawing.Color.Yellow : System.Drawing.Color.White;
                    row.Cells[6].BackColor = ((bool)dr["Out_x"])    ? System.Drawing.Color.Yellow : System.Drawing.Color.White;
                    row.Cells[7].BackColor = ((bool)dr["Ot_x"])     ? System.Drawing.Color.Yellow : System.Drawing.Color.White;
                    row.Cells[8].BackColor = ((bool)dr["Done_x"])   ? System.Drawing.Color.Yellow : System.Drawing.Color.White;

                    row.Cells[3].Font.Bold = (bool)dr["In_c"];
                    row.Cells[4].Font.Bold = (bool)dr["Break_c"];
                    row.Cells[5].Font.Bold = (bool)dr["Resume_c"];
                    row.Cells[6].Font.Bold = (bool)dr["Out_c"];
                    row.Cells[7].Font.Bold = (bool)dr["Ot_c"];
                    row.Cells[8].Font.Bold = (bool)dr["Done_c"];
                }
            }
        }
        catch (OleDbException err)
        {
            ltrException.Text = err.Message;
        }
        finally
        {
            if (myConn != null)
            {
                myConn.Close();
            }
        }
    }

	/// <summary>
	/// Turns a date-list value back into a DateTime using the format held in Session["DateFormat"].
	/// Values shorter than 10 characters, such as "TM" or "LM", return the current moment.
	/// </summary>
	private DateTime Str2Date(string date)
	{
        if (date.Length < 10)
        {
            return DateTime.Now;
        }

        int year, month, day;

        // Reads fixed character positions. For the default day-first format, characters 0-1 are
        // the day, 3-4 the month and 6-9 the year. Non-digit text makes Convert.ToInt16 throw, and
        // an impossible day or month makes the DateTime constructor throw.
        switch (Session["DateFormat"].ToString())
        {
            case "MM/dd/yyyy":
                year  = Convert.ToInt16(date.Substring(6,4));
                month = Convert.ToInt16(date.Substring(0,2));
                day   = Convert.ToInt16(date.Substring(3,2));
                break;
            case "yyyy/MM/dd":
                year  = Convert.ToInt16(date.Substring(0,4));
                month = Convert.ToInt16(date.Substring(5,2));
                day   = Convert.ToInt16(date.Substring(8,2));
                break;
            default:
                year  = Convert.ToInt16(date.Substring(6,4));
                month = Convert.ToInt16(date.Substring(3,2));
                day   = Convert.ToInt16(date.Substring(0,2));
                break;
        }

        return new DateTime(year, month, day);
	}

    /// <summary>
    /// The grid is bound from code, so a page change has to rebind it for the new PageIndex to take
    /// effect.
    /// </summary>
    protected void GridView1_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        GridView1.PageIndex = e.NewPageIndex;
        Bind_Attendance();
    }

    protected void ddlPeriod_SelectedIndexChanged(object sender, EventArgs e)
    {
        Bind_Attendance();
    }

    /// <summary>
    /// Resets to the first page, because a new day can have fewer rows than the old page index
    /// needs.
    /// </summary>
    protected void ddlDate_SelectedIndexChanged(object sender, EventArgs e)
    {
        GridView1.PageIndex = 0;
        Bind_Attendance();
    }

    /// <summary>
    /// Returns the ClkID of the clkdata row that matches badge, date, time and slot, but only when
    /// exactly one row matches and its ClkID is not blank. Otherwise it returns 0. Each call opens
    /// its own connection, so Bind_Attendance opens one per slot that reaches the audit check. The
    /// result is used as an index into isClk.
    /// </summary>
    protected int GetClk(string connStr, string badgeno, DateTime date, string time, int slot)
    {
        OleDbConnection myConn = null;
        OleDbDataAdapter myDa = null;

        DataSet ds = new DataSet();

        string strSQL = string.Empty;

        int i = 0;

        try
        {
            myConn = new OleDbConnection(connStr);

            myConn.Open();

            // Positional parameters are bound in the order they appear: the badge first, then the
            // time. The date and slot are built into the text.
            strSQL = "SELECT * FROM clkdata\r\n                        WHERE BadgeNo=? AND Date=DATE(" + date.Year + "," + date.Month + "," + date.Day + ")  AND Time=? AND Slot=" + slot.ToString();
            myDa = new OleDbDataAdapter(strSQL, myConn);
            myDa.SelectCommand.Parameters.AddWithValue("?", badgeno);
            myDa.SelectCommand.Parameters.AddWithValue("?", time);
            myDa.Fill(ds, "clkdata");

            if (ds.Tables["clkdata"].Rows.Count.Equals(1) && !ds.Tables["clkdata"].Rows[0]["ClkID"].ToString().Trim().Equals(string.Empty))
            {
                i = Convert.ToInt16(ds.Tables["clkdata"].Rows[0]["ClkID"].ToString());
            }
        }
        catch (OleDbException err)
        {
            // On a database error the message is shown and 0 is returned.
            ltrException.Text = err.Message;
        }
        finally
        {
            if (myConn != null)
            {
                myConn.Close();
            }
        }

        return i;
    }

    /// <summary>
    /// Builds a key from the clock ID padded to 3 characters, the badge padded to 6, the 14-digit
    /// timestamp, the slot digit and the time padded to 4 digits without its colon. That is 28
    /// characters when no part overflows its width. The key is folded into one integer, then turned
    /// into two characters. Bind_Attendance compares the result with the _v columns.
    /// </summary>
    protected string ViewerCtrl(string cClkID, string cBadgeNo, DateTime tDateTime, int nSlot, string cTime)
    {
        string cAut = string.Empty;

        cClkID  = cClkID.PadLeft(3, '0');
        cBadgeNo= cBadgeNo.PadLeft(6, '0');
        cTime   = cTime.Replace(":", "").PadLeft(4, '0');

        cAut = cClkID + cBadgeNo + tDateTime.ToString("yyyyMMddHHmmss") + nSlot.ToString() + cTime;

        int lnS = 0;
        int i = 0;
        char a, b;
        int lnLen = cAut.Length;
        for (i = 1; i <= lnLen; i++)
        {
            int lnCh = (int)cAut[i - 1];
            // Odd character codes are reflected to 256 minus the code, and even codes are kept.
            lnCh = (((lnCh % 2) == 1)) ? 256 - lnCh : lnCh;
            // Each term is lnCh + m * k + (lnLen - i). m is i + lnCh for an even lnCh and lnCh for
            // an odd one, and k is i at every third position and 3 elsewhere. For '0' (48) at i =
            // 1 in a 28-character key: 48 + 49 * 3 + 27 = 222.
            lnS += (lnCh + (((lnCh % 2) == 0) ? i + lnCh : lnCh) * ((i % 3 == 0) ? i : 3) + (lnLen - i));
        }

        if (lnS > 65536)
        {
            // Folds sums above 65536 back below it. 70000 becomes 65536 - 4464 = 61072.
            lnS = 65536 - (lnS - 65536);
        }

        cAut = string.Empty;
        // A sum under 256 gives an empty string. Otherwise the high byte and low byte each become
        // one character. 61072 gives 238 and 144. A low byte of 0 repeats the high character.
        if ((lnS / 256) != 0)
        {
            a = (char)change(lnS / 256);
            b = (char)change(lnS % 256);
            cAut = a.ToString() + (((lnS % 256)==0) ? a.ToString():b.ToString());
        }
        return DefaultEncoding(cAut);
    }

    /// <summary>
    /// Builds the same 28-character key as ViewerCtrl with a different fold, used as the second
    /// check before a time is masked.
    /// </summary>
    protected string AuditCtrl(string cClkID, string cBadgeNo, DateTime tDateTime, int nSlot, string cTime)
    {
        string cAut = string.Empty;

        cClkID  = cClkID.PadLeft(3, '0');
        cBadgeNo= cBadgeNo.PadLeft(6, '0');
        cTime   = cTime.Replace(":", "").PadLeft(4, '0');

        cAut = cClkID + cBadgeNo + tDateTime.ToString("yyyyMMddHHmmss") + nSlot.ToString() + cTime;

        int lnS = 0;
        int i = 0;
        char a, b;
        int lnLen = cAut.Length;
        for (i = 1; i <= lnLen; i++)
        {
            int lnCh = (int)cAut[i-1];
            // Here even codes are reflected instead of odd ones.
            lnCh = (((lnCh % 2) == 0)) ? 256 - lnCh : lnCh;
            // m is i + lnCh for an odd lnCh, and the last part is lnLen * lnLen - i. For '0' (48)
            // at i = 1 in a 28-character key, lnCh becomes 208, and the term is 208 + 208 * 3 +
            // 783 = 1615.
            lnS += (lnCh + (((lnCh % 2) == 1) ? i + lnCh : lnCh) * ((i % 3 == 0) ? i : 3) + (lnLen * lnLen - i));
        }

        if (lnS > 65536)
        {
            lnS = 65536 - (lnS - 65536);
        }

        cAut = string.Empty;
        if ((lnS / 256) != 0)
        {
            a = (char)change(lnS / 256);
            b = (char)change(lnS % 256);
            cAut = a.ToString() + (((lnS % 256) == 0) ? a.ToString():b.ToString());
        }
        return DefaultEncoding(cAut);
    }

    /// <summary>
    /// Replaces the listed values between 128 and 159 with the fixed values shown and returns every
    /// other value unchanged. ViewerCtrl and AuditCtrl cast the result to char.
    /// </summary>
    protected int change(int i)
    {
        if (i == 128)
            i = 8364;
        else if (i == 130)
            i = 8218;
        else if (i == 131)
            i = 402;
        else if (i == 132)
            i = 8222;
        else if (i == 133)
            i = 8230;
        else if (i == 134)
            i = 8224;
        else if (i == 135)
            i = 8225;
        else if (i == 136)
            i = 710;
        else if (i == 137)
            i = 8240;
        else if (i == 138)
            i = 352;
        else if (i == 139)
            i = 8249;
        else if (i == 140)
            i = 338;
        else if (i == 142)
            i = 381;
        else if (i == 145)
            i = 8216;
        else if (i == 146)
            i = 8217;
        else if (i == 147)
            i = 8220;
        else if (i == 148)
            i = 8221;
        else if (i == 149)
            i = 8226;
        else if (i == 150)
            i = 8211;
        else if (i == 151)
            i = 8212;
        else if (i == 152)
            i = 732;
        else if (i == 153)
            i = 8482;
        else if (i == 154)
            i = 353;
        else if (i == 155)
            i = 8250;
        else if (i == 156)
            i = 339;
        else if (i == 158)
            i = 382;
        else if (i == 159)
            i = 376;
        return i;
    }

    /// <summary>
    /// Encodes the string with code page 1252, then decodes the bytes with Encoding.Default. The
    /// result is the form that the _v columns are compared against.
    /// </summary>
    protected string DefaultEncoding(string str)
    {
        Encoding enc = Encoding.GetEncoding(1252);
        byte[] bytes = enc.GetBytes(str);
        return Encoding.Default.GetString(bytes);
    }

    /// <summary>
    /// Switches the session to the user whose link was clicked. The link's text is the badge and
    /// its CommandArgument is the long name. The department comes from the current user, and an
    /// empty department gives the new cookie the Admin role instead of Dept.
    /// </summary>
    protected void btnUserID_Click(object sender, EventArgs e)
    {
        string empid    = ((LinkButton)sender).Text;
        string longName = ((LinkButton)sender).CommandArgument;
        string dept     = User.Identity.Name.Split('|')[2];
        string role     = (dept.Equals(string.Empty)) ? "Admin" : "Dept";

        // Keeps the pipe layout that Page_Load and Bind_Attendance split: badge, name, department,
        // then four empty fields.
        string userData = empid + "|" + longName + "|" + dept + "||||";

        Response.Cookies.Add(new Authentication().AuthenticateCookie(userData, role));

        // Without DateNow, Page_Load shows the period list after the redirect.
        Session.Remove("DateNow");

        // Redirecting sends a fresh request that carries the cookie just added.
        Response.Redirect(@"~\aspx\Attendance.aspx");
    }
}
