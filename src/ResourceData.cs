/*
 * Static ASP.NET data-access helper that resolves database connection details for the current
 * request, runs MySQL or SQL Server queries, and maintains an encrypted Data.Config file and
 * web.config connection strings. Connection details come from one of two places: a pipe-separated
 * data string handed to the *Ex methods, or the authenticated user's identity name. Each query
 * method calls DataSource first and then builds a provider-specific connection string from those
 * details. Connections, adapters and details live in request items through Authentication's
 * helpers. Caught provider errors go into the public static Exception field and the method returns
 * false. For a batch of statements on one connection, call OpenConn, then ExecuteQuery one or more
 * times, then CloseConn.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Xml;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.IO;

/// <summary>
/// 資料庫連結相關物件
/// </summary>
public class ResourceData
{
    #region 錯誤訊息
    /// <summary>
    /// 可由外部直接取得錯誤訊息
    /// </summary>
    public static string Exception = string.Empty;
    #endregion

    // MySql 共用物件, kept in the current request, so concurrent requests never share them
    private static MySqlConnection mysqlconn // MySql 連線物件
    {
        // Read and written through Authentication's request-item helpers under a fixed key, with
        // null passed as the fallback; every property below with a GetRequestItem getter follows
        // the same pattern.
        get { return Authentication.GetRequestItem<MySqlConnection>("ResourceData.mysqlconn", null); }
        set { Authentication.SetRequestItem("ResourceData.mysqlconn", value); }
    }
    private static MySqlDataAdapter mysqlda // MySql DataAdapter物件
    {
        get { return Authentication.GetRequestItem<MySqlDataAdapter>("ResourceData.mysqlda", null); }
        set { Authentication.SetRequestItem("ResourceData.mysqlda", value); }
    }
    /// <summary>
    /// The command methods declare local commands with this same name, and inside them the locals
    /// hide this field.
    /// </summary>
    private static MySqlCommand mysqlcmd = null; // MySql Command物件

    // SQL Server 共用物件, kept in the current request as well
    private static SqlConnection sqlconn // SQL Server 連線物件
    {
        get { return Authentication.GetRequestItem<SqlConnection>("ResourceData.sqlconn", null); }
        set { Authentication.SetRequestItem("ResourceData.sqlconn", value); }
    }
    private static SqlDataAdapter sqlda // SQL Server DataAdapter 物件
    {
        get { return Authentication.GetRequestItem<SqlDataAdapter>("ResourceData.sqlda", null); }
        set { Authentication.SetRequestItem("ResourceData.sqlda", value); }
    }
    private static SqlCommand sqlcmd = null; // SQL Server Command 物件 

    /// <summary>
    /// Rebuilt from the provider-specific format each time a method opens a connection.
    /// </summary>
    private static string connstr // 連線字串
    {
        get { return Authentication.GetRequestItem("ResourceData.connstr", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData.connstr", value); }
    }

    /// <summary>
    /// Computed once, when the class is first used, from the current request's physical path, so a
    /// live HttpContext must exist at that moment.
    /// </summary>
    private static string _config = HttpContext.Current.Request.PhysicalApplicationPath + @"\Data.Config";
    // The data string and the connection details below belong to the current request
    private static string _datastring
    {
        // Set by the *Ex methods and cleared by DataSource once it is parsed, so a data string
        // applies to a single call only.
        get { return Authentication.GetRequestItem("ResourceData._datastring", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData._datastring", value); }
    }
    /// <summary>
    /// Must equal "MySql" or "SQL" exactly (case-sensitive); with any other value the database
    /// methods skip both branches and return false.
    /// </summary>
    private static string _provider
    {
        get { return Authentication.GetRequestItem("ResourceData._provider", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData._provider", value); }
    }
    private static string _server
    {
        get { return Authentication.GetRequestItem("ResourceData._server", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData._server", value); }
    }
    private static string _catelog
    {
        get { return Authentication.GetRequestItem("ResourceData._catelog", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData._catelog", value); }
    }
    private static string _userid
    {
        get { return Authentication.GetRequestItem("ResourceData._userid", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData._userid", value); }
    }
    private static string _password
    {
        get { return Authentication.GetRequestItem("ResourceData._password", string.Empty); }
        set { Authentication.SetRequestItem("ResourceData._password", value); }
    }

    #region DataSource
    /// <summary>
    /// 取得連線資訊
    /// </summary>
    /// <returns></returns>
    private static bool DataSource()
    {
        // An explicit data string wins over the identity. Field 0 is the entry's name
        // (SaveDataConfig matches on it) and is not used here; e.g. "main|SQL|srv|db|sa|pw" gives
        // provider SQL, server srv, catalog db, user sa, password pw. A string with fewer than six
        // fields makes this indexing throw.
        if (!_datastring.Equals(string.Empty))
        {
            string[] dsn = _datastring.Split("|".ToCharArray());
            _provider = dsn[1];
            _server = dsn[2];
            _catelog = dsn[3];
            _userid = dsn[4];
            _password = dsn[5];
            // Cleared so that the next call made without a data string falls back to the identity.
            _datastring = string.Empty;

            return true;
        }
        else if (HttpContext.Current.User.Identity.IsAuthenticated)
        {
            // The identity name carries the connection details as pipe-separated key=value pairs,
            // for example "provider=SQL|server=...". Keys that are absent keep whatever value this
            // request already gave them.
            new Authentication().AuthenticateRequest();

            // Each Substring offset equals its prefix length, e.g. "server=" is 7 characters, so
            // "server=db1" yields "db1"; pieces with no known prefix are ignored.
            string[] dsn = HttpContext.Current.User.Identity.Name.Split("|".ToCharArray());
            for (int i = 0; i < dsn.Length; i++)
            {
                if (dsn[i].StartsWith("provider="))
                {
                    _provider = dsn[i].Substring(9);
                }
                else if (dsn[i].StartsWith("server="))
                {
                    _server = dsn[i].Substring(7);
                }
                else if (dsn[i].StartsWith("catelog="))
                {
                    _catelog = dsn[i].Substring(8);
                }
                else if (dsn[i].StartsWith("userid="))
                {
                    _userid = dsn[i].Substring(7);
                }
                else if (dsn[i].StartsWith("password="))
                {
                    _password = dsn[i].Substring(9);
                }
            }

            // Returns true even if no key matched, which can leave _provider empty so the caller
            // falls through to false.
            return true;
        }
        else
        {
            // Neither a data string nor an authenticated user: callers return false without
            // setting Exception.
            return false;
        }
    }

    #endregion

    #region 管理授權檔
    /// <summary>
    /// 讀取授權碼
    /// </summary>
    /// <param name="startstring"></param>
    /// <returns></returns>
    public static string ReadSignature(string startstring)
    {
        // Returns the decrypted text of the first element whose name starts with startstring. The
        // result is empty if the file is missing, no element matches, or the matching element's
        // text is blank.
        string readstr = string.Empty;
        if (File.Exists(_config))
        {
            XmlTextReader tr = new XmlTextReader(_config);
            // Prohibiting DTDs makes Read throw XmlException if the file contains a DOCTYPE.
            tr.DtdProcessing = DtdProcessing.Prohibit;
            while (tr.Read())
            {
                if (tr.NodeType.Equals(XmlNodeType.Element))
                {
                    if (tr.Name.StartsWith(startstring))
                    {
                        // Moves past the start tag so that Value is the element's text; the search
                        // stops at the first matching element even when that text is blank.
                        tr.ReadStartElement(tr.Name);
                        if (tr.Value.Trim().Equals(string.Empty))
                        {
                            break;
                        }

                        readstr = Encryption.Decrypt(tr.Value, "YOUR_ENCRYPTION_KEY");
                        break;
                    }
                }
            }
            tr.Close();
        }

        return readstr;
    }
    /// <summary>
    /// 寫入授權碼
    /// </summary>
    /// <param name="signature"></param>
    /// <returns></returns>
    public static bool WriteSignature(string signature)
    {
        // Empty timeout, data string and name make SaveDataConfig keep the stored timeout and
        // every connection string. A signature starting with "?" is stored as the reserved value,
        // and the stored signature is kept.
        return SaveDataConfig(signature, string.Empty, string.Empty, string.Empty);
    }
    /// <summary>
    /// 讀取Timeout
    /// </summary>
    /// <returns></returns>
    public static string ReadTimeout()
    {
        // Same scan as ReadSignature with the fixed prefix "timeout", but the result defaults to
        // "0" when the file, the element or its text is missing.
        string readstr = "0";
        if (File.Exists(_config))
        {
            XmlTextReader tr = new XmlTextReader(_config);
            tr.DtdProcessing = DtdProcessing.Prohibit;
            while (tr.Read())
            {
                if (tr.NodeType.Equals(XmlNodeType.Element))
                {
                    if (tr.Name.StartsWith("timeout"))
                    {
                        tr.ReadStartElement(tr.Name);
                        if (tr.Value.Trim().Equals(string.Empty))
                        {
                            break;
                        }

                        readstr = Encryption.Decrypt(tr.Value, "YOUR_ENCRYPTION_KEY");
                        break;
                    }
                }
            }
            tr.Close();
        }

        return readstr;
    }
    /// <summary>
    /// 寫入Timeout
    /// </summary>
    /// <param name="timeout"></param>
    /// <returns></returns>
    public static bool WriteTimeout(string timeout)
    {
        // Keeps the stored signature, the reserved value and all connection strings; only the
        // timeout is replaced.
        return SaveDataConfig(string.Empty, timeout, string.Empty, string.Empty);
    }
    /// <summary>
    /// 讀取連結字串
    /// </summary>
    /// <param name="name"></param>
    public static string[] ReadDataString(string name)
    {
        // Holds name/value pairs in consecutive slots: element name at even index, decrypted value
        // at the following odd index, then null after the last pair. It fits at most 50 pairs, and
        // more make the indexing throw. An empty name returns every connectionString* element;
        // otherwise only the element with exactly that name is returned.
        string[] readstr = new string[100];
        int count = 0;

        if (File.Exists(_config))
        {
            XmlTextReader tr = new XmlTextReader(_config);
            tr.DtdProcessing = DtdProcessing.Prohibit;
            while (tr.Read())
            {
                if (tr.NodeType.Equals(XmlNodeType.Element))
                {
                    if (name.Equals(string.Empty) || name.Equals(tr.Name))
                    {
                        // The root element connectionStrings also passes this prefix test. Its
                        // following node is blank, so count is not advanced and the next match
                        // overwrites its name slot.
                        if (tr.Name.StartsWith("connectionString"))
                        {
                            readstr[count] = tr.Name;

                            tr.ReadStartElement(tr.Name);
                            if (!tr.Value.Trim().Equals(string.Empty))
                            {
                                // Worked example: the first match writes its name to slot 0, this
                                // increment moves to slot 1 for the value, and the post-increment
                                // leaves count at 2 for the next name. A blank value leaves count
                                // alone, so that name is overwritten.
                                count++;
                                readstr[count++] = Encryption.Decrypt(tr.Value, "YOUR_ENCRYPTION_KEY");
                            }
                        }
                    }
                }
            }
            tr.Close();
        }

        return readstr;
    }
    /// <summary>
    /// 寫入連結字串
    /// </summary>
    /// <param name="datastring"></param>
    public static bool WriteDataString(string datastring)
    {
        // Appends the string as the next numbered connectionString element. Its first pipe field
        // acts as the entry's name for DeleteDataString.
        return SaveDataConfig(string.Empty, string.Empty, datastring, string.Empty);
    }
    /// <summary>
    /// 刪除連結字串
    /// </summary>
    /// <param name="name"></param>
    public static bool DeleteDataString(string name)
    {
        // Rewrites the file without every stored string whose first pipe field equals name, and
        // renumbers the remaining entries.
        return SaveDataConfig(string.Empty, string.Empty, string.Empty, name);
    }
    /// <summary>
    /// 寫入Data.Config
    /// </summary>
    /// <param name="signature"></param>
    /// <param name="timeout"></param>
    /// <param name="datastring"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    private static bool SaveDataConfig(string signature, string timeout, string datastring, string name)
    {
        string plaintext = string.Empty;
        string ciphertext = string.Empty;

        string reservedstr = string.Empty;
        // A leading "?" marks the value as the reserved entry rather than the signature.
        if (signature.StartsWith("?"))
        {
            reservedstr = signature;
            signature = string.Empty;
        }

        // Only when no value of either kind was given is the stored reserved value carried over;
        // passing a normal signature leaves reservedstr empty, so no reserved element is written.
        if (signature.Equals(string.Empty) && reservedstr.Equals(string.Empty))
        {
            reservedstr = ReadSignature("reserved");
        }
        if (signature.Equals(string.Empty))
        {
            signature = ReadSignature("signature");
        }

        plaintext = signature;
        signature = Encryption.Encrypt(plaintext);

        if (timeout.Equals(string.Empty))
        {
            timeout = ReadTimeout();
        }

        plaintext = timeout;
        timeout = Encryption.Encrypt(plaintext);

        // An empty data string means nothing new is appended; SaveDataConfig itself never stores
        // an empty connectionString.
        if (!datastring.Equals(string.Empty))
        {
            plaintext = datastring;
            datastring = Encryption.Encrypt(plaintext);
        }

        // 讀取Data.Config文件內容
        string[] readstr = ResourceData.ReadDataString(string.Empty);

        // Opening the writer replaces Data.Config, which is why the signature, reserved value,
        // timeout and entries were all read into locals above; from here the whole file is
        // rebuilt. A null encoding makes the writer produce UTF-8.
        XmlTextWriter wt = new XmlTextWriter(_config, null);
        wt.Formatting = Formatting.Indented;
        wt.WriteStartDocument();
        wt.WriteStartElement("connectionStrings");
        wt.WriteElementString("signature", signature);

        if (!reservedstr.Equals(string.Empty))
        {
            plaintext = reservedstr;
            reservedstr = Encryption.Encrypt(plaintext);
            wt.WriteElementString("reserved", reservedstr);
        }

        wt.WriteElementString("timeout", timeout);
        int count = 0;
        if (readstr[0] != null)
        {
            // Walks the pairs from ReadDataString: at a name slot the inner i++ steps to its
            // value, and the loop's i++ moves on to the next name. Kept entries are re-encrypted
            // and renumbered from 1, so deleting the second of three gives connectionString1 and
            // connectionString2.
            for (int i = 0; i < readstr.Length && readstr[i] != null; i++)
            {
                if (!readstr[i].StartsWith("connectionStrings"))
                {
                    i++;

                    string[] dsn = readstr[i].Split("|".ToCharArray());
                    // 先全部刪除，然後再重建檔案
                    if (name.Equals(string.Empty) || !name.Equals(dsn[0]))
                    {
                        count++;
                        wt.WriteElementString("connectionString" + count.ToString(), Encryption.Encrypt(readstr[i]));
                    }
                }
            }
        }

        // The new string, encrypted earlier, goes last with the next number.
        if (!datastring.Equals(string.Empty))
        {
            count++;
            wt.WriteElementString("connectionString" + count.ToString(), datastring);
        }

        wt.WriteEndElement();
        wt.WriteEndDocument();
        wt.Close();

        // Always true when reached; file and XML errors are not caught and propagate to the
        // caller.
        return true;
    }
    #endregion

    #region 管理DataSource
    #region GetDataSource
    /// <summary>
    /// 讀取web.config裏的資料庫連線字串
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string GetDataSource(string name)
    {
        // Opens the application root web.config and returns the first entry whose name matches.
        // With an empty name it returns the first entry that has an empty provider name, and it
        // returns an empty string when nothing matches.
        Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
        ConnectionStringSettings settings = null;

        int count = 0;
        while (count < config.ConnectionStrings.ConnectionStrings.Count)
        {
            settings = config.ConnectionStrings.ConnectionStrings[count];

            if (settings.Name.Equals(name) || (name.Equals(string.Empty) && settings.ProviderName.Equals(string.Empty)))
            {
                return settings.ConnectionString;
            }
            count++;
        }

        return string.Empty;
    }

    #region AddDataSource
    /// <summary>
    /// 動態增加web.config內的連線資訊
    /// </summary>
    /// <param name="name"></param>
    /// <param name="connectionString"></param>
    public static void AddDataSource(string name, string connectionString)
    {
        // Removing first means the following Add replaces any entry of the same name.
        Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
        config.ConnectionStrings.ConnectionStrings.Remove(name);

        ConnectionStringSettings connectionStringSettings = new ConnectionStringSettings(name, connectionString);

        config.ConnectionStrings.ConnectionStrings.Add(connectionStringSettings);
        // Saving rewrites web.config, which ASP.NET normally answers by restarting the
        // application.
        config.Save();
    }
    #endregion

    #region Delete DataSource
    /// <summary>
    /// Removes the named entry from the root web.config and saves the file.
    /// </summary>
    public static void DelDataSource(string name)
    {
        Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
        config.ConnectionStrings.ConnectionStrings.Remove(name);
        config.Save();
    }
    #endregion
    #endregion

    #region FilterUser
    /// <summary>
    /// 依據使用者帳號建立查詢條件
    /// </summary>
    /// <returns></returns>
    public static string FilterUser(string table, string tbl)
    {
        // Builds " AND column='value'" clauses from the Authorisation Branch, Department and
        // Section values that are set, each prefixed with table. E.g. table "u", tbl "", Branch
        // "Taipei", other values empty gives " AND u.Branch='Taipei'". The leading " AND " means
        // the result is appended to an existing WHERE condition.
        if (!table.Equals(string.Empty))
        {
            table += ".";
        }

        string filter = string.Empty;

        if (!Authorisation.Branch.Equals(string.Empty))
        {
            // An empty tbl includes all three columns; otherwise only the column it names
            // (case-insensitive) is filtered.
            if (tbl.Equals(string.Empty) || tbl.ToLower().Equals("branch"))
            {
                filter += " AND " + table + "Branch='" + Authorisation.Branch.Replace("'", "''") + "'";
            }
        }
        if (!Authorisation.Department.Equals(string.Empty))
        {
            if (tbl.Equals(string.Empty) || tbl.ToLower().Equals("department"))
            {
                filter += " AND " + table + "Department='" + Authorisation.Department.Replace("'", "''") + "'";
            }
        }
        if (!Authorisation.Section.Equals(string.Empty))
        {
            if (tbl.Equals(string.Empty) || tbl.ToLower().Equals("section"))
            {
                filter += " AND " + table + "Section='" + Authorisation.Section.Replace("'", "''") + "'";
            }
        }

        return filter;
    }
    #endregion
    #endregion

    #region 建立DataSet物件
    /// <summary>
    /// 執行DataSet查詢
    /// </summary>
    /// <param name="query"></param>
    /// <param name="datastring"></param>
    /// <returns></returns>
    public static bool DataSetEx(DataSet ds, string table, string query, object[,] param, string datastring)
    {
        // Stored for this request so the DataSource call inside DataSet parses and then clears it.
        _datastring = datastring;

        return DataSet(ds, table, query, param);
    }
    #endregion

    #region 執行Command Sql (Insert, Update, Delete)
    /// <summary>
    /// 執行Command Sql
    /// </summary>
    /// <param name="query"></param>
    /// <param name="datastring"></param>
    /// <returns></returns>
    public static bool ExecuteNonQueryEx(string query, object[,] param, string datastring)
    {
        _datastring = datastring;

        return ExecuteNonQuery(query, param);
    }
    #endregion

    #region 取得單一值
    /// <summary>
    /// 執行Command Sql，取得單一值
    /// </summary>
    /// <param name="query"></param>
    /// <param name="datastring"></param>
    /// <returns></returns>
    public static bool ExecuteScalarEx(string query, object[,] param, ref object obj, string datastring)
    {
        _datastring = datastring;

        return ExecuteScalar(query, param, ref obj);
    }
    #endregion

    #region DataSet
    /// <summary>
    /// 取得DataSet
    /// </summary>
    /// <param name="ds"></param>
    /// <param name="table"></param>
    /// <param name="query"></param>
    /// <returns></returns>
    public static bool DataSet(DataSet ds, string table, string query, object[,] param)
    {
        // Fills table in ds on a connection opened and closed within this call; false when no
        // connection details are available.
        if (!DataSource())
        {
            return false;
        }

        if (_provider.Equals("MySql"))
        {
            connstr = string.Format("server={0};user id={1}; password={2}; database={3}; pooling=false",
                _server, _userid, _password, _catelog);

            mysqlconn = new MySqlConnection(connstr);
            try
            {
                mysqlconn.Open();

                // Parameters are written with @ for both providers; on MySql every @ in the query
                // and in each parameter name becomes ?.
                mysqlda = new MySqlDataAdapter(query.Replace("@", "?"), mysqlconn);
                // param is an n×2 array of name and value; Length / 2 is the row count, e.g. new
                // object[2,2] has Length 4, giving 2 rows. Rows with a null name are skipped, and
                // a null param adds no parameters.
                for (int i = 0; param != null && i < param.Length / 2; i++)
                {
                    if (param[i, 0] != null)
                    {
                        mysqlda.SelectCommand.Parameters.AddWithValue(param[i, 0].ToString().Replace("@", "?"), param[i, 1]);
                    }
                }
                mysqlda.Fill(ds, table);

                // Returning from inside try still runs the finally block, so the connection is
                // closed after the fill.
                return true;
            }
            catch (MySqlException ex)
            {
                // Only MySqlException is caught; its message is kept and the method ends at the
                // final return false, while other exception types propagate.
                Exception = ex.Message;
            }
            finally
            {
                if (mysqlconn != null)
                {
                    mysqlconn.Close();
                }
            }
        }
        else if (_provider.Equals("SQL"))
        {
            // SQL Server is reached with the user id and password in the connection string rather
            // than integrated security.
            connstr = string.Format("Data Source={0};Initial Catalog={1}; User Id={2}; Password={3}", _server, _catelog, _userid, _password);
            sqlconn = new SqlConnection(connstr);
            try
            {
                sqlconn.Open();

                sqlda = new SqlDataAdapter(query, sqlconn);
                for (int i = 0; param != null && i < param.Length / 2; i++)
                {
                    if (param[i, 0] != null)
                    {
                        sqlda.SelectCommand.Parameters.AddWithValue(param[i, 0].ToString(), param[i, 1]);
                    }
                }
                sqlda.Fill(ds, table);

                return true;
            }
            catch (SqlException ex)
            {
                Exception = ex.Message;
            }
            finally
            {
                if (sqlconn != null)
                {
                    sqlconn.Close();
                }
            }
        }

        // Reached after a caught provider error or when the provider is neither "MySql" nor "SQL".
        return false;
    }
    #endregion

    #region 執行Command Sql (Insert, Update, Delete)
    /// <summary>
    /// 執行Command Sql
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public static bool ExecuteNonQuery(string query, object[,] param)
    {
        // Same flow as DataSet: each call opens its own connection, runs one statement and closes
        // the connection again.
        if (!DataSource())
        {
            return false;
        }

        if (_provider.Equals("MySql"))
        {
            connstr = string.Format("server={0};user id={1}; password={2}; database={3}; pooling=false",
                _server, _userid, _password, _catelog);

            mysqlconn = new MySqlConnection(connstr);
            try
            {
                mysqlconn.Open();

                MySqlCommand mysqlcmd = new MySqlCommand(query.Replace("@", "?"), mysqlconn);
                mysqlcmd.CommandType = CommandType.Text;
                for (int i = 0; param != null && i < param.Length / 2; i++)
                {
                    if (param[i, 0] != null)
                    {
                        mysqlcmd.Parameters.AddWithValue(param[i, 0].ToString().Replace("@", "?"), param[i, 1]);
                    }
                }
                // The affected-row count is discarded, so success only means no provider exception
                // occurred.
                mysqlcmd.ExecuteNonQuery();

                return true;
            }
            catch (MySqlException ex)
            {
                Exception = ex.Message;
            }
            finally
            {
                if (mysqlconn != null)
                {
                    mysqlconn.Close();
                }
            }
        }
        else if (_provider.Equals("SQL"))
        {
            connstr = string.Format("Data Source={0};Initial Catalog={1}; User Id={2}; Password={3}", _server, _catelog, _userid, _password);
            sqlconn = new SqlConnection(connstr);
            try
            {
                sqlconn.Open();

                SqlCommand sqlcmd = new SqlCommand(query, sqlconn);
                sqlcmd.CommandType = CommandType.Text;
                for (int i = 0; param != null && i < param.Length / 2; i++)
                {
                    if (param[i, 0] != null)
                    {
                        sqlcmd.Parameters.AddWithValue(param[i, 0].ToString(), param[i, 1]);
                    }
                }
                sqlcmd.ExecuteNonQuery();

                return true;
            }
            catch (SqlException ex)
            {
                Exception = ex.Message;
            }
            finally
            {
                if (sqlconn != null)
                {
                    sqlconn.Close();
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 取得查詢結果的單一值
    /// </summary>
    /// <param name="query"></param>
    /// <param name="param"></param>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool ExecuteScalar(string query, object[,] param, ref object obj)
    {
        // Same flow as ExecuteNonQuery, but the first column of the first row is handed back
        // through obj.
        if (!DataSource())
        {
            return false;
        }

        if (_provider.Equals("MySql"))
        {
            connstr = string.Format("server={0};user id={1}; password={2}; database={3}; pooling=false",
                _server, _userid, _password, _catelog);

            mysqlconn = new MySqlConnection(connstr);
            try
            {
                mysqlconn.Open();

                MySqlCommand mysqlcmd = new MySqlCommand(query.Replace("@", "?"), mysqlconn);
                mysqlcmd.CommandType = CommandType.Text;
                for (int i = 0; param != null && i < param.Length / 2; i++)
                {
                    if (param[i, 0] != null)
                    {
                        mysqlcmd.Parameters.AddWithValue(param[i, 0].ToString().Replace("@", "?"), param[i, 1]);
                    }
                }
                // ExecuteScalar yields null when the query returns no rows; after a caught error
                // obj keeps the caller's value.
                obj = mysqlcmd.ExecuteScalar();

                return true;
            }
            catch (MySqlException ex)
            {
                Exception = ex.Message;
            }
            finally
            {
                if (mysqlconn != null)
                {
                    mysqlconn.Close();
                }
            }
        }
        else if (_provider.Equals("SQL"))
        {
            connstr = string.Format("Data Source={0};Initial Catalog={1}; User Id={2}; Password={3}", _server, _catelog, _userid, _password);
            sqlconn = new SqlConnection(connstr);
            try
            {
                sqlconn.Open();

                SqlCommand sqlcmd = new SqlCommand(query, sqlconn);
                sqlcmd.CommandType = CommandType.Text;
                for (int i = 0; param != null && i < param.Length / 2; i++)
                {
                    if (param[i, 0] != null)
                    {
                        sqlcmd.Parameters.AddWithValue(param[i, 0].ToString(), param[i, 1]);
                    }
                }
                obj = sqlcmd.ExecuteScalar();

                return true;
            }
            catch (SqlException ex)
            {
                Exception = ex.Message;
            }
            finally
            {
                if (sqlconn != null)
                {
                    sqlconn.Close();
                }
            }
        }

        return false;
    }
    #endregion

    #region MySql和SqlServer可用的程式

    #region OpenConn 啟動資料庫連接
    /// <summary>
    /// 啟動資料庫連結
    /// </summary>
    public static bool OpenConn()
    {
        // OpenConn, ExecuteQuery and CloseConn share the request's connection, so a series of
        // statements runs on one open connection. OpenConn must come first.
        if (!DataSource())
        {
            return false;
        }

        if (_provider.Equals("MySql"))
        {
            connstr = string.Format("server={0};user id={1}; password={2}; database={3}; pooling=false",
                _server, _userid, _password, _catelog);

            // Stored in the request item and deliberately left open on success so ExecuteQuery and
            // CloseConn can reach it.
            mysqlconn = new MySqlConnection(connstr);
            try
            {
                mysqlconn.Open();

                return true;
            }
            catch (MySqlException ex)
            {
                // On failure the unopened connection stays in the request item.
                Exception = ex.Message;
            }
        }
        else if (_provider.Equals("SQL"))
        {
            connstr = string.Format("Data Source={0};Initial Catalog={1}; User Id={2}; Password={3}", _server, _catelog, _userid, _password);
            sqlconn = new SqlConnection(connstr);
            try
            {
                sqlconn.Open();

                return true;
            }
            catch (SqlException ex)
            {
                Exception = ex.Message;
            }
        }

        return false;
    }
    #endregion

    #region CloseConn 關閉資料庫連接
    /// <summary>
    /// 關閉資料庫連結
    /// </summary>
    public static bool CloseConn()
    {
        // DataSource is consulted only to learn which of the request's connections to close.
        if (!DataSource())
        {
            return false;
        }

        if (_provider.Equals("MySql"))
        {
            try
            {
                // The connection can be null when OpenConn was never called in this request, in
                // which case this still returns true.
                if (mysqlconn != null)
                {
                    mysqlconn.Close();
                }
                return true;
            }
            catch (MySqlException ex)
            {
                Exception = ex.Message;
            }
        }
        else if (_provider.Equals("SQL"))
        {
            try
            {
                if (sqlconn != null)
                {
                    sqlconn.Close();
                }
                return true;
            }
            catch (SqlException ex)
            {
                Exception = ex.Message;
            }
        }

        return false;
    }
    #endregion

    #region Execute Query (Insert, Update, Delete)
    /// <summary>
    /// 執行Sql (Insert, Update, Delete)
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    public static bool ExecuteQuery(string query, object[,] param)
    {
        // Unlike ExecuteNonQuery, this runs on the request's connection from OpenConn and neither
        // opens nor closes it.
        if (!DataSource())
        {
            return false;
        }

        if (_provider.Equals("MySql"))
        {
            try
            {
                // Without a prior OpenConn the connection is null and the method falls through to
                // false without setting Exception.
                if (mysqlconn != null)
                {
                    MySqlCommand mysqlcmd = new MySqlCommand(query.Replace("@", "?"), mysqlconn);
                    mysqlcmd.CommandType = CommandType.Text;
                    for (int i = 0; param != null && i < param.Length / 2; i++)
                    {
                        if (param[i, 0] != null)
                        {
                            mysqlcmd.Parameters.AddWithValue(param[i, 0].ToString().Replace("@", "?"), param[i, 1]);
                        }
                    }
                    mysqlcmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (MySqlException ex)
            {
                Exception = ex.Message;
            }
        }
        else if (_provider.Equals("SQL"))
        {
            try
            {
                if (sqlconn != null)
                {
                    SqlCommand sqlcmd = new SqlCommand(query, sqlconn);
                    sqlcmd.CommandType = CommandType.Text;
                    for (int i = 0; param != null && i < param.Length / 2; i++)
                    {
                        if (param[i, 0] != null)
                        {
                            sqlcmd.Parameters.AddWithValue(param[i, 0].ToString(), param[i, 1]);
                        }
                    }
                    sqlcmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (SqlException ex)
            {
                Exception = ex.Message;
            }
        }

        return false;
    }
    #endregion

    #region 執行異動設定的項目
    /// <summary>
    /// 更新項目的變更
    /// </summary>
    /// <param name="column"></param>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    /// <returns></returns>
    public static bool UpdateChanges(string column, string oldValue, string newValue)
    {
        string query = string.Empty;

        // Both values are passed as parameters; column is only inserted into the SQL text after
        // matching one of the case labels below.
        object[,] param = new object[2, 2];
        param[0, 0] = "@NewValue";
        param[0, 1] = newValue;
        param[1, 0] = "@OldValue";
        param[1, 1] = oldValue;

        switch (column)
        {
            case "Branch":
            case "Department":
            case "Section":
                // Renames an organisation value across every user row that holds it.
                query = "UPDATE user SET " + column + "=@NewValue\r\n" +
                        "                            WHERE " + column + "=@OldValue;";
                break;
            case "Leave_Type":
                // Two statements in one command text, so both tables are updated in a single
                // ExecuteNonQuery call.
                query = "UPDATE userleave SET\r\n" +
                        "                            Leave_Type=@NewValue\r\n" +
                        "                            WHERE Leave_Type=@OldValue;\r\n" +
                        "                            UPDATE attendance SET\r\n" +
                        "                            Leave_Type=@NewValue\r\n" +
                        "                            WHERE Leave_Type=@oldValue;";
                break;
            case "Remark":
                query = "UPDATE attendance SET\r\n" +
                        "                            Remark=@NewValue\r\n" +
                        "                            WHERE Remark=@OldValue;";
                break;
            default:
                // Any other column is rejected before the database is touched.
                return false;
        }

        // Uses the connection details DataSource resolves, normally the authenticated identity,
        // since no data string is passed here.
        if (ExecuteNonQuery(query, param))
        {
            return true;
        }

        return false;
    }

    #endregion
    #endregion
}
