/*
 * Localizes ASP.NET pages by walking their control trees and replacing each control's text with a
 * resource string keyed by its ID or by a column's field, keeping the existing text when no entry
 * exists. ControlsString walks the master page tree and hands the form's ContentPlaceHolder1 to
 * ContentPlaceHolderString, which also translates grid and detail headers, sets date formats and
 * swaps a table background for Arabic cultures. Both read the culture from the TCMSv2 cookie when
 * given an empty string and set the thread culture first, since GetString reads the current UI
 * culture. The culture, resource manager and date format are static fields shared by all requests.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Drawing;
using System.Resources;
using System.Threading;
using MySql.Data.MySqlClient;

public class ResourceText
{
    /// <summary>
    /// Shared by every request and thread: the last cookie read sets it for all until the next
    /// read.
    /// </summary>
    private static string _culture = "en-US";
    private static ResourceManager _resourceManager;
    /// <summary>
    /// Replaced from the session when a content tree is processed; this value covers requests where
    /// none has been loaded yet.
    /// </summary>
    private static string _dateformat = "dd/MM/yyyy";

    public static void InitializeResources()
    {
        //Use file based text for TextRes resources (locale)
        string ApplicationPath = HttpContext.Current.Request.PhysicalApplicationPath.Replace("\\", "/");
        // Resources are read from the TextRes folder under the application root. The path keeps
        // its case and uses forward slashes.
        ApplicationPath += "TextRes/";

        // A file-based manager reads TextRes.resources and culture files such as
        // TextRes.ar-SA.resources from this folder, falling back to the neutral file.
        _resourceManager = ResourceManager.CreateFileBasedResourceManager("TextRes", ApplicationPath, null);

        // Key lookup ignores case, so a control ID of lblTitle matches a resource named LBLTITLE.
        _resourceManager.IgnoreCase = true;
    }

    public static void InitializeCulture(System.Web.UI.ControlCollection controls, string culture)
    {
        if (controls != null)
        {
            // Only a MasterPage at index 0 is read for the cookie; otherwise the search moves to
            // the grandparent's controls and tries again, ending when no grandparent with children
            // exists. The culture argument is not used in this branch.
            if (controls[0] is System.Web.UI.MasterPage)
            {
                System.Web.UI.MasterPage aMasterPage = (System.Web.UI.MasterPage)controls[0];
                HttpCookie aCookie = aMasterPage.Request.Cookies["TCMSv2"];
                // A missing cookie or a missing CULTURE value gives en-US.
                _culture = (aCookie == null || aCookie["CULTURE"] == null) ?
                    "en-US" :
                    aCookie["CULTURE"];
            }
            else if (controls[0].Parent.Parent != null &&
                controls[0].Parent.Parent.HasControls())
            {
                InitializeCulture(controls[0].Parent.Parent.Controls, culture);
            }
        }
        else
        {
            // With no control tree the culture argument is applied directly to both the UI culture
            // used by resource lookup and the formatting culture.
            if (!System.Globalization.CultureInfo.CurrentUICulture.TextInfo.CultureName.Equals(culture))
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            }
            if (!System.Globalization.CultureInfo.CurrentCulture.TextInfo.CultureName.Equals(culture))
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
            }
        }
    }
    public static void ControlsString(System.Web.UI.ControlCollection controls, string culture)
    {
        // An empty culture is first read from the cookie into _culture; recursive calls pass the
        // resolved value, so this happens once per top-level call.
        if (culture.Equals(string.Empty))
        {
            InitializeCulture(controls, culture);
            culture = _culture;
        }

        // Thread cultures are changed only when the name differs, so nested calls do not create
        // new culture objects.
        if (!System.Globalization.CultureInfo.CurrentUICulture.TextInfo.CultureName.Equals(culture))
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        }
        if (!System.Globalization.CultureInfo.CurrentCulture.TextInfo.CultureName.Equals(culture))
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        }
        foreach (System.Web.UI.Control aControl in controls)
        {
            // Containers are recursed into and not translated themselves; only leaf controls get a
            // resource string.
            if (aControl.HasControls())
            {
                ControlsString(aControl.Controls, culture);
            }
            else
            {
                //Main Content
                if (aControl.Parent is System.Web.UI.HtmlControls.HtmlForm)
                {
                    // A leaf directly under the form triggers translation of the content
                    // placeholder, once for each such leaf; FindControl's result is cast, so a
                    // control with that ID must be a ContentPlaceHolder.
                    System.Web.UI.WebControls.ContentPlaceHolder content = (System.Web.UI.WebControls.ContentPlaceHolder)((System.Web.UI.HtmlControls.HtmlForm)aControl.Parent).FindControl("ContentPlaceHolder1");
                    if (content != null)
                    {
                        ContentPlaceHolderString(content.Controls, culture);
                    }
                }

                // The type tests run in order and only the first match applies; RadioButton
                // derives from CheckBox and takes that branch. Each lookup uses the control's ID
                // as key and its current text or value as fallback.
                if (aControl is TreeView)
                {
                    TreeNodeString(((TreeView)aControl).Nodes);
                }
                //Validator Controls
                else if (aControl is RequiredFieldValidator)
                {
                    ((RequiredFieldValidator)aControl).ErrorMessage = GetString(((RequiredFieldValidator)aControl).ID, ((RequiredFieldValidator)aControl).ErrorMessage);
                }
                //Label
                else if (aControl is Label)
                {
                    ((Label)aControl).Text = GetString(((Label)aControl).ID, ((Label)aControl).Text);
                }
                //Button
                else if (aControl is System.Web.UI.WebControls.Button)
                {
                    ((System.Web.UI.WebControls.Button)aControl).Text = GetString(((System.Web.UI.WebControls.Button)aControl).ID, ((System.Web.UI.WebControls.Button)aControl).Text);
                }
                //LinkButton
                else if (aControl is System.Web.UI.WebControls.LinkButton)
                {
                    ((System.Web.UI.WebControls.LinkButton)aControl).Text = GetString(((System.Web.UI.WebControls.LinkButton)aControl).ID, ((System.Web.UI.WebControls.LinkButton)aControl).Text);
                }
                //CheckBox
                else if (aControl is System.Web.UI.WebControls.CheckBox)
                {
                    ((System.Web.UI.WebControls.CheckBox)aControl).Text = GetString(((System.Web.UI.WebControls.CheckBox)aControl).ID, ((System.Web.UI.WebControls.CheckBox)aControl).Text);
                }
                //Literal
                else if (aControl is System.Web.UI.WebControls.Literal)
                {
                    ((System.Web.UI.WebControls.Literal)aControl).Text = GetString(((System.Web.UI.WebControls.Literal)aControl).ID, ((System.Web.UI.WebControls.Literal)aControl).Text);
                }
                //HiddenField
                else if (aControl is System.Web.UI.WebControls.HiddenField)
                {
                    ((System.Web.UI.WebControls.HiddenField)aControl).Value = GetString(((System.Web.UI.WebControls.HiddenField)aControl).ID, ((System.Web.UI.WebControls.HiddenField)aControl).Value);
                }

                // HTML Controls
                else if (aControl is System.Web.UI.HtmlControls.HtmlInputButton)
                {
                    ((System.Web.UI.HtmlControls.HtmlInputButton)aControl).Value = GetString(((System.Web.UI.HtmlControls.HtmlInputButton)aControl).ID, ((System.Web.UI.HtmlControls.HtmlInputButton)aControl).Value);
                }
                else if (aControl is System.Web.UI.HtmlControls.HtmlInputHidden)
                {
                    ((System.Web.UI.HtmlControls.HtmlInputHidden)aControl).Value = GetString(((System.Web.UI.HtmlControls.HtmlInputHidden)aControl).ID, ((System.Web.UI.HtmlControls.HtmlInputHidden)aControl).Value);
                }

                //Label change to LinkButton Visual Style
                if (aControl is System.Web.UI.WebControls.Label &&
                    ((System.Web.UI.WebControls.Label)aControl).ID != null &&
                    ((System.Web.UI.WebControls.Label)aControl).ID.StartsWith("btn"))
                {
                    ((System.Web.UI.WebControls.Label)aControl).Attributes.Add("onmouseover", "javascript:this.style.textDecoration='underline'");
                    ((System.Web.UI.WebControls.Label)aControl).Attributes.Add("onmouseout", "javascript:this.style.textDecoration='none'");
                }
                // Labels and LinkButtons whose ID starts with "btn" get script attributes that
                // underline them on hover.
                if (aControl is System.Web.UI.WebControls.LinkButton &&
                    ((System.Web.UI.WebControls.LinkButton)aControl).ID != null &&
                    ((System.Web.UI.WebControls.LinkButton)aControl).ID.StartsWith("btn"))
                {
                    ((System.Web.UI.WebControls.LinkButton)aControl).Attributes.Add("onmouseover", "javascript:this.style.textDecoration='underline'");
                    ((System.Web.UI.WebControls.LinkButton)aControl).Attributes.Add("onmouseout", "javascript:this.style.textDecoration='none'");
                }
            }
        }
    }
    public static string GetString(string key, string text)
    {
        // Resources are loaded on first use; if the manager is still null afterwards, the text is
        // returned unchanged.
        if (_resourceManager == null) InitializeResources();
        if (_resourceManager == null) return text;
        // A null result for a missing key is turned into an exception so it shares the catch with
        // lookup failures; e.g. key "lblSave" with no entry, or a null key, returns the given
        // text. The lookup uses the thread's UI culture.
        try
        {
            string result = _resourceManager.GetString(key);
            if (result == null) throw new Exception();
            else return result;
        }
        catch { return text; }
    }
    private static void TreeNodeString(TreeNodeCollection nodes)
    {
        foreach (TreeNode aNode in nodes)
        {
            // Tree nodes are keyed by Value rather than ID, and every level of child nodes is
            // visited.
            aNode.Text = GetString(aNode.Value, aNode.Text);
            if (aNode.ChildNodes.Count > 0) TreeNodeString(aNode.ChildNodes);
        }
    }
    public static void ContentPlaceHolderString(System.Web.UI.ControlCollection controls, string culture)
    {
        if (culture.Equals(string.Empty))
        {
            InitializeCulture(controls, culture);
            culture = _culture;
        }
        // The date format is loaded once per session and only for an authenticated user; otherwise
        // _dateformat keeps whatever the shared field last held.
        if (HttpContext.Current.Session["DateFormat"] == null)
        {
            if (HttpContext.Current.User != null)
            {
                if (HttpContext.Current.User.Identity.IsAuthenticated)
                {             
                    // The default is stored before the query so a failed or empty query still
                    // leaves a format in the session.
                    HttpContext.Current.Session["DateFormat"] = "dd/MM/yyyy";
                    string query = @"SELECT Date_Format
                                    FROM sys LIMIT 1";
                    object result = null;
                    if (ResourceData.ExecuteScalar(query, null, ref result))
                    {
                        if (result != null)
                        {
                            // The stored format is lowercased and then "mm" uppercased, so
                            // "DD/MM/YYYY" becomes "dd/MM/yyyy" and "YYYY-mm-dd" becomes
                            // "yyyy-MM-dd", using .NET's month specifier.
                            HttpContext.Current.Session["DateFormat"] = result.ToString().ToLower().Replace("mm","MM");
                        }
                    }
                    _dateformat = HttpContext.Current.Session["DateFormat"].ToString();
                }
            }
        }
        else
        {
            _dateformat = HttpContext.Current.Session["DateFormat"].ToString();
        }
        // Only the UI culture is set here, not the formatting culture.
        if (!System.Globalization.CultureInfo.CurrentUICulture.TextInfo.CultureName.Equals(culture))
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
        }
        foreach (System.Web.UI.Control aControl in controls)
        {
            if (aControl is System.Web.UI.HtmlControls.HtmlTable)
            {
                System.Web.UI.HtmlControls.HtmlTable aHtmlTable = (System.Web.UI.HtmlControls.HtmlTable)aControl;
                // The table with ID tbl, in any case, gets the right-to-left background for
                // cultures starting with "ar", such as ar-SA, and the normal one for all others.
                if (aHtmlTable.ID != null && aHtmlTable.ID.ToLower().Equals("tbl"))
                {
                    if (culture.StartsWith("ar"))
                    {
                        aHtmlTable.Style["background-image"] = aHtmlTable.Style["background-image"].Replace("content-bg.jpg", "content-r2l.jpg");
                    }
                    else
                    {
                        aHtmlTable.Style["background-image"] = aHtmlTable.Style["background-image"].Replace("content-r2l.jpg", "content-bg.jpg");
                    }
                }
            }
            //GridView SubControls
            if (aControl is System.Web.UI.WebControls.GridView)
            {
                System.Web.UI.WebControls.GridView aGridView = (System.Web.UI.WebControls.GridView)aControl;
                for (int i = 0; i < aGridView.Columns.Count && aGridView.Rows.Count >= 0; i++)
                {
                    // Headers are keyed per column type: BoundField by DataField, TemplateField by
                    // FooterText, ButtonField by DataTextField, and edit command columns by
                    // btnEdit.
                    if (aGridView.Columns[i] is System.Web.UI.WebControls.BoundField)
                    {
                        System.Web.UI.WebControls.BoundField aBoundField = (System.Web.UI.WebControls.BoundField)aGridView.Columns[i];
                        aBoundField.HeaderText = GetString(aBoundField.DataField, aBoundField.HeaderText);
                        // _DateTime is tested before _Date because every _DateTime field also
                        // contains _Date; e.g. "Start_DateTime" with dd/MM/yyyy gets {0:dd/MM/yyyy
                        // HH:mm:ss}. IndexOf > 0 excludes a name that begins with the suffix.
                        if (aBoundField.DataField.IndexOf("_DateTime") > 0)
                        {
                            aBoundField.DataFormatString = "{0:" + _dateformat + " HH:mm:ss}";
                            // HtmlEncode is turned off so the format string is applied to the
                            // bound value.
                            aBoundField.HtmlEncode = false;
                        }
                        else if (aBoundField.DataField.IndexOf("_Date") > 0)
                        {
                            aBoundField.DataFormatString = "{0:" + _dateformat + "}";
                            aBoundField.HtmlEncode = false;
                        }
                    }
                    else if (aGridView.Columns[i] is System.Web.UI.WebControls.TemplateField)
                    {
                        ((System.Web.UI.WebControls.TemplateField)aGridView.Columns[i]).HeaderText = GetString(((System.Web.UI.WebControls.TemplateField)aGridView.Columns[i]).FooterText,
                            ((System.Web.UI.WebControls.TemplateField)aGridView.Columns[i]).HeaderText);
                    }
                    else if (aGridView.Columns[i] is System.Web.UI.WebControls.CommandField &&
                        ((System.Web.UI.WebControls.CommandField)aGridView.Columns[i]).ShowEditButton &&
                        aGridView.HeaderRow != null)
                    {
                        // The edit-column header is written into the header row's cell, which a
                        // grid bound to no rows does not have.
                        aGridView.HeaderRow.Cells[i].Text = GetString("btnEdit",
                            ((System.Web.UI.WebControls.CommandField)aGridView.Columns[i]).HeaderText);
                    }
                    else if (aGridView.Columns[i] is System.Web.UI.WebControls.ButtonField)
                    {
                        ((System.Web.UI.WebControls.ButtonField)aGridView.Columns[i]).HeaderText = GetString(((System.Web.UI.WebControls.ButtonField)aGridView.Columns[i]).DataTextField,
                            ((System.Web.UI.WebControls.ButtonField)aGridView.Columns[i]).HeaderText);
                    }
                }
            }
            //DetailsView
            else if (aControl is System.Web.UI.WebControls.DetailsView)
            {
                System.Web.UI.WebControls.DetailsView aDetailsView = (System.Web.UI.WebControls.DetailsView)aControl;
                for (int i = 0; i < aDetailsView.Fields.Count; i++)
                {
                    if (aDetailsView.Fields[i] is System.Web.UI.WebControls.BoundField)
                    {
                        ((System.Web.UI.WebControls.BoundField)aDetailsView.Fields[i]).HeaderText = GetString(((System.Web.UI.WebControls.BoundField)aDetailsView.Fields[i]).DataField,
                            ((System.Web.UI.WebControls.BoundField)aDetailsView.Fields[i]).HeaderText);
                        // In Edit mode the rendered table already exists, so the translated header
                        // is also written into the first cell of row i + 1, which skips one row
                        // before the field rows in the view's child table.
                        if (aDetailsView.CurrentMode.Equals(System.Web.UI.WebControls.DetailsViewMode.Edit))
                        {
                            ((System.Web.UI.WebControls.Table)aDetailsView.Controls[0]).Rows[i + 1].Cells[0].Text =
                                GetString(((System.Web.UI.WebControls.BoundField)aDetailsView.Fields[i]).DataField,
                                    ((System.Web.UI.WebControls.BoundField)aDetailsView.Fields[i]).HeaderText);
                        }
                    }
                    else if (aDetailsView.Fields[i] is System.Web.UI.WebControls.TemplateField)
                    {
                        ((System.Web.UI.WebControls.TemplateField)aDetailsView.Fields[i]).HeaderStyle.ForeColor = Color.Blue;
                        ((System.Web.UI.WebControls.TemplateField)aDetailsView.Fields[i]).HeaderText = GetString(((System.Web.UI.WebControls.TemplateField)aDetailsView.Fields[i]).FooterText,
                            ((System.Web.UI.WebControls.TemplateField)aDetailsView.Fields[i]).HeaderText);
                        // Template fields use FooterText as the key and get a blue header in every
                        // mode; in Edit mode the cell is rewritten as for bound fields.
                        if (aDetailsView.CurrentMode.Equals(System.Web.UI.WebControls.DetailsViewMode.Edit))
                        {
                            ((System.Web.UI.WebControls.Table)aDetailsView.Controls[0]).Rows[i + 1].Cells[0].Text =
                                GetString(((System.Web.UI.WebControls.TemplateField)aDetailsView.Fields[i]).FooterText,
                                    ((System.Web.UI.WebControls.TemplateField)aDetailsView.Fields[i]).HeaderText);
                        }
                    }
                }
            }
            //Label
            else if (aControl is Label)
            {
                ((Label)aControl).Text = GetString(((Label)aControl).ID, ((Label)aControl).Text);
            }
            // Unlike ControlsString, recursion also follows controls already handled above, such
            // as a GridView's children, and passes the resolved culture.
            if (aControl.HasControls())
            {
                ContentPlaceHolderString(aControl.Controls, culture);
            }
        }
    }
}
