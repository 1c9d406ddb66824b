using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Net.NetworkInformation;

/// <summary>
/// RensaBex Class
/// Base object class to all RensaBex device and SDK operations
/// </summary>
public class RensaBex
{
    #region Property
    /// <summary>
    /// All device state is static, so every instance shares one connection and one set of device
    /// details.
    /// </summary>
    public static string Model = string.Empty;
    public static string Serial_No = string.Empty;
    public static string Vendor = string.Empty;  
    public static string MAC = string.Empty;
    public static string Product_ID = string.Empty;
    public static string Activation_Key = string.Empty;

    public static int Device_No = 0;
    public static bool Connected = false;
    public static bool Stay_Connect = false;

    public static string Input = string.Empty;
    public static string Output = string.Empty;
    #endregion

    #region Searchable Model, List must be in this order
    /// <summary>
    /// The index in this array plus 128 is the verify code sent to the device by GetVerifyType, so
    /// inserting or reordering entries changes the codes.
    /// </summary>
    public static string[] Verify_array = new string[] { "FP/PW/RF", "FP", "PIN", "PW", "RF", "FP/PW", "FP/RF", "PW/RF", "PIN&FP", "FP&PW", "FP&RF", "PW&RF", "FP&PW&RF", "PIN&FP&PW", "FP&RF/PIN" };
    #endregion

    #region Terminal Activation
    public bool WebActivation(string serial_no, string company, string email)
    {
        // Clears the static results first so a failed or thrown call leaves both empty. The return
        // value depends only on Activation_Key.
        Product_ID = Activation_Key = string.Empty;

        TempTCMSv2Service.TCMSv2Service TServer = new TempTCMSv2Service.TCMSv2Service();
        try
        {
            // Only a reply of exactly two '|'-separated parts is accepted. Any other shape, or any
            // exception, leaves activation unset.
            string Result = TServer.GetActivationKey("TCMSv2", string.Empty, serial_no, string.Empty, company, email);
            string[] Res = Result.Split('|');
            if (Res.Length.Equals(2))
            {
                Activation_Key = Res[0];
                Product_ID = Res[1];
            }
        }
        catch { }

        // Not reached if the constructor throws. Exceptions from the call itself are swallowed
        // above.
        TServer.Dispose();

        return !Activation_Key.Equals(string.Empty);
    }

    public bool ActivateTerminal(int Auto_ID, string serial_no, string product_id, string activation_key)
    {
        bool Activated = false;
        // Tries offline validation first. The licensing service is called only if the stored
        // product ID and key do not validate.
        Activated = Encryption.CheckPID("TCMSv2", serial_no, product_id, activation_key);
        if (!Activated)
        {
            RensaBex TerminalAct = new RensaBex();
            if (TerminalAct.WebActivation(serial_no, string.Empty, string.Empty))
            {
                // WebActivation writes the results to static fields, so they are copied out here.
                // Concurrent activations could overwrite each other.
                product_id = Product_ID;
                activation_key = Activation_Key;
                Activated = true;
            }
        }

        // An Auto_ID of 0 or less only validates and never writes to the database. A failed
        // activation writes an empty Activation, clearing any earlier one.
        if (Auto_ID > 0)
        {
            // The trailing '|' is part of the stored format, so readers splitting this value see
            // an empty fourth field.
            string Activation = Activated ? Encryption.Encrypt(serial_no + "|" + product_id + "|" + activation_key + "|") : string.Empty;
            string SQL = @"UPDATE terminal SET
                                Activation=@Activation
                                WHERE Auto_ID=@Auto_ID;";
            object[,] Args = new object[,]
            {
                {"@Activation", Activation},
                {"@Auto_ID", Auto_ID}
            };

            // A failed save reports the terminal as not activated, even if validation succeeded.
            if (!ResourceData.ExecuteNonQuery(SQL, Args))
            {
                Activated = false;
            }
        }

        return Activated;
    }

    /// <summary>
    /// Checks a product ID and activation key against a serial number using only the character
    /// table below. The product ID must be exactly 14 characters: four leading characters, a dash
    /// at index 4, four more, a dash at index 9, then four check characters. Any failure returns
    /// false rather than throwing.
    /// </summary>
    public bool CheckPID0(string sSN, string sPID, string sKEY)
    {
        string sPID1 = "";
        string s;
        // Every index below wraps modulo this table's length of 32, so reordering or resizing the
        // table changes every computed check character and key.
        char[] term_chars = new char[] { 'V', 'D', 'S', '5', 'K', 'T', 'B', 'N', '8', 'X', 'H', '9', 'Z', 'M', 'C', '4', 'Y', 'F', 'W', '7', 'J', 'Q', 'A', 'G', 'L', '3', 'E', 'R', '6', 'U', '2', 'P' };
        sPID = sPID.Trim().ToUpper();
        sSN = sSN.Trim().ToUpper();
        if (sPID.Equals("") || sPID.LastIndexOf(" ") > 0 || sPID.Length != 14)
        {
            return false;
        }
        int m = 0, m0 = 0, m1 = 0, m2 = 0, m3 = 0, m4 = 0, m5 = 0;
        int o = 0, o0 = 0, o1 = 0, o2 = 0, o3 = 0, o4 = 0, o5 = 0, l = 0;
        m = m0 = m1 = m2 = m3 = m4 = m5 = 0;

        // Scans indexes 0 to 8. m0 and m2 take the first digit in indexes 0 to 3 and its 1-based
        // position. m1 and m3 take the last digit in indexes 5 to 8 and its position. Any
        // character that is not a digit or an uppercase letter ends the scan early.
        for (l = 0; l < 9; l++)
        {
            s = sPID.Substring(l, 1);
            if (l == 4)
            {
                if (s.CompareTo("-") == 0)
                {
                    continue;
                }
                else
                {
                    break;
                }
            }
            // The m0.Equals(0) test keeps the first nonzero digit. A digit 0 leaves m0 at 0, so a
            // later digit in the same group can still replace it.
            if (l < 4 && m0.Equals(0) && s.CompareTo("0") >= 0 && s.CompareTo("9") <= 0)
            {
                m0 = int.Parse(s);
                m2 = l + 1;
            }
            if (l > 4 && s.CompareTo("0") >= 0 && s.CompareTo("9") <= 0)
            {
                m1 = int.Parse(s);
                m3 = l + 1;
            }
            if ((s.CompareTo("0") < 0 || s.CompareTo("9") > 0) && (s.CompareTo("A") < 0 || s.CompareTo("Z") > 0))
            {
                break;
            }
        }
        sPID1 = "";

        // l is 9 only if the scan was not cut short. Each of m0 to m3 must be nonzero, because
        // they become multipliers, and m0 and m1 are later used as one-based table indexes.
        if (l == 9 && sPID.Substring(l, 1).Equals("-") && m0 > 0 && m1 > 0 && m2 > 0 && m3 > 0)
        {
            // Each of these four loops encodes one letter, so sPID1 holds at most four characters.
            // The offset is m0*m1*m2+m3 for the first group and m0*m1*m3+m2 for the second. It is
            // added to the first letter found and subtracted from the last letter found, each
            // wrapped into 0..31. For example, m0=2, m1=3, m2=1, m3=6 gives an offset of 12. A
            // letter at index 25 then becomes index 37-32=5.
            for (o = 0; o < 4; o++)
            {
                s = sPID.Substring(o, 1);
                if (s.CompareTo("A") >= 0 && s.CompareTo("Z") <= 0)
                {
                    // A letter missing from the table leaves o1 at 32, and it is still shifted and
                    // wrapped rather than rejected.
                    for (o1 = 0; o1 < term_chars.Length; o1++)
                    {
                        if (s.CompareTo(term_chars[o1].ToString()) == 0)
                        {
                            break;
                        }
                    }
                    o1 += m0 * m1 * m2 + m3;
                    while (o1 >= term_chars.Length)
                    {
                        o1 -= term_chars.Length;
                    }
                    // Prepending means the last loop's letter ends up first in sPID1.
                    sPID1 = term_chars[o1] + sPID1;
                    break;
                }
            }
            for (o = 3; o >= 0; o--)
            {
                s = sPID.Substring(o, 1);
                if (s.CompareTo("A") >= 0 && s.CompareTo("Z") <= 0)
                {
                    for (o1 = 0; o1 < term_chars.Length; o1++)
                    {
                        if (s.CompareTo(term_chars[o1].ToString()) == 0)
                        {
                            break;
                        }
                    }
                    o1 -= m0 * m1 * m2 + m3;
                    while (o1 < 0)
                    {
                        o1 += term_chars.Length;
                    }
                    sPID1 = term_chars[o1] + sPID1;
                    break;
                }
            }
            for (o = 8; o >= 5; o--)
            {
                s = sPID.Substring(o, 1);
                if (s.CompareTo("A") >= 0 && s.CompareTo("Z") <= 0)
                {
                    for (o1 = 0; o1 < term_chars.Length; o1++)
                    {
                        if (s.CompareTo(term_chars[o1].ToString()) == 0)
                        {
                            break;
                        }
                    }
                    o1 += m0 * m1 * m3 + m2;
                    while (o1 >= term_chars.Length)
                    {
                        o1 -= term_chars.Length;
                    }
                    sPID1 = term_chars[o1] + sPID1;
                    break;
                }
            }
            for (o = 5; o < 9; o++)
            {
                s = sPID.Substring(o, 1);
                if (s.CompareTo("A") >= 0 && s.CompareTo("Z") <= 0)
                {
                    for (o1 = 0; o1 < term_chars.Length; o1++)
                    {
                        if (s.CompareTo(term_chars[o1].ToString()) == 0)
                        {
                            break;
                        }
                    }
                    o1 -= m0 * m1 * m3 + m2;
                    while (o1 < 0)
                    {
                        o1 += term_chars.Length;
                    }
                    sPID1 = term_chars[o1] + sPID1;
                    break;
                }
            }
        }
        // If either group lacks a letter, sPID1 is shorter than four and this comparison fails. It
        // is case-sensitive, so it relies on the ToUpper above.
        if (sPID1.Equals("") || sPID1.CompareTo(sPID.Substring(10, 4)) != 0)
        {
            return false;
        }

        // Serial number and key checks come only after the product ID passes. A key shorter than 8
        // or containing an inner space fails here, even though only an exact 8-character match can
        // succeed below.
        if (sSN.Equals("") || sSN.LastIndexOf(" ") > 0 || sSN.Length < 4 || sKEY.Equals("") || sKEY.LastIndexOf(" ") > 0 || sKEY.Length < 8)
        {
            return false;
        }
        string sKEY1 = "";
        // Pads the serial number with m0, m1 and two table characters, so the 8-character cut
        // below succeeds for any serial of at least 4 characters.
        s = sSN + m0 + m1 + term_chars[m0 - 1] + term_chars[m1 - 1];

        sSN = s.Substring(0, 8);
        sSN = sSN.Replace("0", m0.ToString());
        sSN = sSN.Replace("1", m1.ToString());
        sSN = sSN.Replace("I", m2.ToString());
        sSN = sSN.Replace("O", m3.ToString());
        o0 = 0;
        // Position-weighted checksum over the 8 characters. The first character weighs 8 and the
        // last weighs 1, each times its 1-based table index. A character not in the table counts
        // as 33.
        for (o = 0; o < sSN.Length; o++)
        {
            s = sSN.Substring(o, 1);
            for (o1 = 0; o1 < term_chars.Length; o1++)
            {
                if (s.CompareTo(term_chars[o1].ToString()) == 0)
                {
                    break;
                }
            }
            o0 += (sSN.Length - o) * (o1 + 1);
        }

        // Builds the 8-character key by interleaving one character from each product ID group per
        // round. The offsets differ by group and grow by one each round.
        for (o = 0; o < 4; o++)
        {
            s = sPID.Substring(o, 1);
            for (o1 = 0; o1 < term_chars.Length; o1++)
            {
                if (s.CompareTo(term_chars[o1].ToString()) == 0)
                {
                    break;
                }
            }
            o1 += o + 1 + m0 * m3 + m1 * m2 + o0;
            while (o1 >= term_chars.Length)
            {
                o1 -= term_chars.Length;
            }
            sKEY1 = sKEY1 + term_chars[o1];
            s = sPID.Substring(5 + o, 1);
            for (o1 = 0; o1 < term_chars.Length; o1++)
            {
                if (s.CompareTo(term_chars[o1].ToString()) == 0)
                {
                    break;
                }
            }
            o1 += (5 + (o + 1)) + m0 * m1 + m2 * m3 + o0;
            while (o1 >= term_chars.Length)
            {
                o1 -= term_chars.Length;
            }
            sKEY1 = sKEY1 + term_chars[o1];
        }
        return sKEY1.Equals(sKEY);
    }
    #endregion
    
    #region connect/disconnect
    /// <summary>
    /// A single SDK object is shared by the whole process. A connect from any instance drops the
    /// previous device.
    /// </summary>
    private static zkemkeeper.CZKEM zk = new zkemkeeper.CZKEMClass();
    /// <summary>
    /// Call Connect_TCPIP or Connect_COM for connection automatically
    /// </summary>
    /// <param name="id">Device number if COM Port</param>
    /// <param name="connection">TCP/IP or COMx</param>
    /// <param name="ip">IP address if TCP/IP</param>
    /// <param name="baudrate">Set to 0 if not COM</param>
    /// <param name="key">Comm key</param>
    /// <returns>Connection status</returns>
    public bool Connect(int id, string connection, string ip, int baudrate, int key)
    {
        if (Connected)
        {
            Disconnect();
        }
        if (connection.Equals("TCP/IP"))
        {
            // Always uses port 4370 for TCP/IP, whatever port the caller might expect.
            Connect_TCPIP(ip, 4370, key);
        }
        else if (connection.StartsWith("COM"))
        {
            // Every character after "COM" is read, so COM10 and higher keep their number. A
            // non-digit there throws.
            int com = System.Convert.ToInt16(connection.Substring(3));
            Connect_COM(id, com, baudrate, key);
        }

        return Connected;
    }

    /// <summary>
    /// Disconnect from the connected device
    /// </summary>
    public void Disconnect()
    {
        zk.Disconnect();

        // MAC is reset to empty rather than null, so DeviceInfo's StartsWith is safe after a
        // disconnect.
        Vendor = MAC = Serial_No = Model = string.Empty;
        Device_No = 0;
        Connected = false;
    }

    /// <summary>
    /// Connect to device based on TCP/IP
    /// </summary>
    /// <param name="ip">IP address of the device</param>
    /// <param name="port">Leave 0 to default standard communication to 4370</param>
    /// <param name="key">Comm key</param>
    /// <returns>Connection status</returns>
    public bool Connect_TCPIP(string ip, int port, int key)
    {
        if (Connected)
        {
            Disconnect();
        }
        if (port.Equals(0))
        {
            port = 4370;
        }
        // The key is always set, 0 (no password) too, so no password set by an earlier connect
        // on the shared SDK object stays in place.
        zk.SetCommPassword(key);
        Connected = zk.Connect_Net(ip, port);
        if (Connected)
        {
            DeviceInfo();
        }

        return Connected;
    }

    /// <summary>
    /// Connect using a serial cable
    /// </summary>
    /// <param name="device_no">Set to 0 for device using cable 1</param>
    /// <param name="comm">Comm port number</param>
    /// <param name="baudrate">Standard communication is 57600</param>
    /// <param name="key">Comm key</param>
    /// <returns>Connection status</returns>
    public bool Connect_COM(int device_no, int comm, int baudrate, int key)
    {
        if (Connected)
        {
            Disconnect();
        }
        zk.SetCommPassword(key);
        Connected = zk.Connect_Com(comm, device_no, baudrate);
        if (Connected)
        {
            DeviceInfo();
        }

        return Connected;
    }
    #endregion

    #region Device Information
    /// <summary>
    /// Get Device Information
    /// </summary>
    private void DeviceInfo()
    {
        if (Connected)
        {
            // Loads Device_No first, because the following calls address the device by it.
            zk.GetDeviceInfo(1, 2, ref Device_No);
            zk.GetSerialNumber(Device_No, ref Serial_No);
            zk.GetDeviceMAC(Device_No, ref MAC);
            zk.GetProductCode(Device_No, out Model);
            zk.GetVendor(ref Vendor);
            // Spaces are removed and the text is uppercased before the comparison. Devices that
            // report a different MAC prefix or vendor are disconnected, so Connect returns false
            // for them.
            Vendor = Vendor.Replace(" ", "").ToUpper();
            if (!(MAC.StartsWith("00:0A:5D") && Vendor.Equals("RENSABEX")))
            {
                Disconnect();
            }
        }
    }

    /// <summary>
    /// Enable device
    /// </summary>
    public void EnableDevice()
    {
        zk.EnableDevice(Device_No, true);
    }

    /// <summary>
    /// Disable device
    /// </summary>
    public void DisableDevice()
    {
        zk.EnableDevice(Device_No, false);
    }
    #endregion

    #region device operations
    /// <summary>
    /// Get Device IP if connected
    /// </summary>
    /// <returns>Device IP</returns>
    public string GetDeviceIP()
    {
        string result = string.Empty;
        if (Connected)
        {
            zk.GetDeviceIP(Device_No, ref result);
        }

        return result;
    }

    /// <summary>
    /// Set Device IP if connected
    /// </summary>
    /// <param name="ip">IP</param>
    /// <returns>Set result</returns>
    public bool SetDeviceIP(string ip)
    {
        return Connected && zk.SetDeviceIP(Device_No, ip);
    }

    /// <summary>
    /// Get SDK version if connected
    /// </summary>
    /// <returns>SDK version</returns>
    public string GetSDKVersion()
    {
        string sdk_version = string.Empty;
        if (Connected)
        {
            zk.GetSDKVersion(ref sdk_version);
        }

        return sdk_version;
    }

    /// <summary>
    /// Get Firmware Version if connected
    /// </summary>
    /// <returns>Firmware version</returns>
    public string GetFirmwareVersion()
    {
        string firmware_version = string.Empty;
        if (Connected)
        {
            zk.GetFirmwareVersion(Device_No, ref firmware_version);
        }

        return firmware_version;
    }

    /// <summary>
    /// Get Device status if connected based on available status
    /// </summary>
    /// <param name="status">Status</param>
    /// <returns>Status value</returns>
    public int GetDeviceStatus(int status)
    {
        int result = 0;
        if (Connected)
        {
            zk.GetDeviceStatus(Device_No, status, ref result);
        }

        return result;
    }

    /// <summary>
    /// Get Device Info value if connected based on available value
    /// </summary>
    /// <param name="info">Info name to look for</param>
    /// <returns>Value</returns>
    public int GetDeviceInfo(int info)
    {
        int ctype = 0;
        if (Connected)
        {
            zk.GetDeviceInfo(Device_No, info, ref ctype);
        }

        return ctype;
    }

    /// <summary>
    /// Set Device Info value if connected based on available info
    /// </summary>
    /// <param name="info">Info name used to set</param>
    /// <param name="value">Value to set</param>
    /// <returns>Set result</returns>
    public bool SetDeviceInfo(int info, int value)
    {
        return Connected && zk.SetDeviceInfo(Device_No, info, value);
    }

    /// <summary>
    /// Get device type based on model
    /// </summary>
    /// <param name="model">Model</param>
    /// <returns>Type code</returns>
    public int GetTerminalType(string model)
    {
        // This is a substring test, so a partial model such as "TA1" or an empty string also
        // counts as type 0.
        return "TA100,TA100R,AC100,AC100+,AC100R,AC500".IndexOf(model) >= 0 ? 0 : 1; //basic & advance
    }

    /// <summary>
    /// Restart Device
    /// </summary>
    /// <returns>Operation result</returns>
    public bool RestartDevice()
    {
        return Connected && zk.RestartDevice(Device_No);
    }

    /// <summary>
    /// Get device time
    /// </summary>
    /// <returns>Time in string format</returns>
    public string GetDeviceTime()
    {
        int year = 0, month = 0, date = 0, hour = 0, minute = 0, second = 0;
        string result = string.Empty;
        if (Connected)
        {
            if (zk.GetDeviceTime(Device_No, ref year, ref month, ref date, ref hour, ref minute, ref second))
            {
                // Fields are not zero-padded, so for example 2024/3/5 9:7:0.
                result = year.ToString() + "/" + month + "/" + date + " " + hour + ":" + minute + ":" + second;
            }
        }

        return result;
    }

    /// <summary>
    /// Set device time
    /// </summary>
    /// <param name="timestr">Empty string will sync time from computer but best to follow the order, Year|Month|Date|Hour|Minute|Second</param>
    /// <returns>Operation result</returns>
    public bool SetDeviceTime(string timestr)
    {
        bool result = false;
        if (Connected)
        {
            // The device is disabled while its clock is set and always enabled again afterwards,
            // even if setting the time fails.
            DisableDevice();
            try
            {
                if (timestr.Equals(string.Empty))
                {
                    result = zk.SetDeviceTime(Device_No);
                }
                else
                {
                    // Exactly six '|'-separated integers are needed. Fewer throw, and the device
                    // is still enabled again before the exception reaches the caller.
                    string[] time = timestr.Split('|');
                    result = zk.SetDeviceTime2(Device_No, System.Convert.ToInt32(time[0]), System.Convert.ToInt32(time[1]), System.Convert.ToInt32(time[2]), System.Convert.ToInt32(time[3]), System.Convert.ToInt32(time[4]), System.Convert.ToInt32(time[5]));
                }
            }
            finally
            {
                EnableDevice();
            }
        }

        return result;
    }
    #endregion

    #region user operations
    /// <summary>
    /// Read all user basic info, no template
    /// </summary>
    /// <returns>String of all user info, fields separated by \0 and users by new line</returns>
    public string ReadAllUser()
    {
        StringBuilder str = new StringBuilder();
        // Unlike most reads this one does not check Connected. It relies on the SDK call failing
        // when no device is connected.
        if (zk.ReadAllUserID(Device_No))
        {
            int enrollno = 0, privilege = 0;
            string name = string.Empty, password = string.Empty, cardnostr = string.Empty;
            bool enabled = false;
            int cardno;
            while (zk.GetAllUserInfo(Device_No, ref enrollno, ref name, ref password, ref privilege, ref enabled))
            {
                // The card number comes from the SDK's current record after each GetAllUserInfo
                // call, so it must be read inside the loop.
                cardno = zk.get_CardNumber(0);
                // The custom format prints a 0 card number as an empty string.
                cardnostr = string.Format("{0:##########}", cardno);
                str.Append(enrollno + "\0" + name + "\0" + password + "\0" + privilege + "\0" + cardnostr + "\0" + (enabled ? "1" : "0") + "\n");
            }
        }

        return str.ToString();
    }

    /// <summary>
    /// Read the template for specific user
    /// </summary>
    /// <param name="enrollno">User to read</param>
    /// <returns>Templates</returns>
    public string ReadUserTemplate(int enrollno)
    {
        StringBuilder str = new StringBuilder();
        string sEnrollData = string.Empty;
        int length = 0;
        // Template slots 0 to 9 are tried. Empty slots are skipped, so the position in the output
        // does not identify the slot number.
        for (int backupno = 0; backupno < 10; backupno++)
        {
            sEnrollData = string.Empty;
            if (zk.GetUserTmpStr(Device_No, enrollno, backupno, ref sEnrollData, ref length) && !sEnrollData.Equals(string.Empty))
            {
                str.Append((str.Length.Equals(0) ? "" : "\n") + sEnrollData);
            }
        }

        return str.ToString();
    }

    /// <summary>
    /// Read all log in the device
    /// </summary>
    /// <returns>String of all log info, fields separated by \0 and logs by new line</returns>
    public string ReadAllLog()
    {
        StringBuilder str = new StringBuilder();
        if (zk.ReadGeneralLogData(Device_No))
        {
            int verify = 0, attendance = 0;
            int uid = 0, year = 0, month = 0, date = 0, hour = 0, minute = 0, second = 0;
            int work = 0, reserved = 0;
            string datetime = string.Empty;
            while (zk.GetGeneralExtLogData(Device_No, ref uid, ref verify, ref attendance, ref year, ref month, ref date, ref hour, ref minute, ref second, ref work, ref reserved))
            {
                datetime = year + "/" + month + "/" + date + " " + hour + ":" + minute + ":" + second;
                // A nonzero work code overrides the attendance state with its last two decimal
                // digits.
                if (work > 0)
                {
                    attendance = work % 100;
                }
                // The remapped verify value is not included in the output line. Only uid, time and
                // attendance are written.
                if (verify.Equals(1) || verify.Equals(0))
                {
                    verify = attendance.Equals(1) ? 9 : 0;
                }
                else if (verify.Equals(3))
                {
                    verify = 7;
                }
                str.Append(uid + "\0" + datetime + "\0" + attendance + "\n");
            }
        }

        return str.ToString();
    }

    /// <summary>
    /// Clear log in device
    /// </summary>
    /// <returns>Operation result</returns>
    public bool ClearLog()
    {
        return zk.ClearGLog(Device_No);
    }

    /// <summary>
    /// Upgrade firmware, firmware in *.dlm file in terminal's folder
    /// </summary>
    /// <param name="firmware">dlm file</param>
    /// <returns>Upgrade result</returns>
    public bool UpgradeFirmware(string firmware)
    {
        return zk.UpdateFirmware(firmware);
    }

    /// <summary>
    /// Backup data in device as a *.fpt file in terminal folder
    /// </summary>
    /// <param name="datafile">Path and filename of the backup file</param>
    /// <returns>Operation result</returns>
    public bool BackupData(string datafile)
    {
        return zk.BackupData(datafile);
    }

    /// <summary>
    /// Restore data from a *.fpt file in terminal folder
    /// </summary>
    /// <param name="datafile">Path and filename of the restore file</param>
    /// <returns>Operation result</returns>
    public bool RestoreData(string datafile)
    {
        return zk.RestoreData(datafile);
    }

    /// <summary>
    /// Set device's time zone info
    /// </summary>
    /// <param name="id">ID, use 1 - 10</param>
    /// <param name="tz">Time Zone e,g: 0800,1000</param>
    /// <returns>Operation result</returns>
    public bool SetTZInfo(int id, string tz)
    {
        return zk.SetTZInfo(Device_No, id, tz);
    }

    /// <summary>
    /// Delete all user operations
    /// </summary>
    /// <returns>Operation result</returns>
    public bool ClearAllUser()
    {
        // Stops at the first failing step, so a failure can leave the device partly cleared.
        return zk.ClearAdministrators(Device_No) && zk.ClearData(Device_No, 2)
            && zk.ClearData(Device_No, 5);
    }

    /// <summary>
    /// Update user basic info to device
    /// </summary>
    /// <param name="enrollno">User</param>
    /// <param name="name">Name</param>
    /// <param name="password">Password</param>
    /// <param name="privilege">Class</param>
    /// <param name="enabled">Enable</param>
    /// <returns>Update result</returns>
    public bool SetUserInfo(int enrollno, string name, string password, int privilege, bool enabled, int cardno, string verifytype)
    {
        // The card number is staged on the SDK before SetUserInfo, which sends it with the user
        // record.
        zk.set_CardNumber(0, cardno);
        if (zk.SetUserInfo(Device_No, enrollno, name, password, privilege, enabled))
        {
            // Only models starting with R2 or M2 get a verify type. On other models verifytype is
            // ignored and the result is true.
            if (Model.StartsWith("R2") || Model.StartsWith("M2"))
            {
                if (!verifytype.Equals(string.Empty))
                {
                    byte flagstr = 0;
                    int verify = GetVerifyType(verifytype);
                    // When a verify type is given, its result becomes the method's result, even
                    // though the basic info is already saved.
                    return zk.SetUserInfoEx(Device_No, enrollno, verify, ref flagstr);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Delete user template
    /// </summary>
    /// <param name="enrollno">User to delete</param>
    /// <returns>Delete result</returns>
    public bool ClearUser(int enrollno)
    {
        // Backup number 12 is passed straight to the SDK delete call.
        return DeleteUserTemplate(enrollno, 12);
    }

    /// <summary>
    /// Get Verify type
    /// </summary>
    /// <param name="verify">Description</param>
    /// <returns>Code</returns>
    private int GetVerifyType(string verify)
    {
        for (int i = 0; i < Verify_array.Length; i++)
        {
            if (Verify_array[i].Equals(verify))
            {
                return i + 128;
            }
        }

        // An unknown description falls back to code 133, the same as "FP/PW" at index 5.
        return 133;
    }

    /// <summary>
    /// Update template to user
    /// </summary>
    /// <param name="enrollno">User</param>
    /// <param name="backupno">Backup number</param>
    /// <param name="enrolldata">Template</param>
    /// <returns>Update result</returns>
    public bool SetUserTemplate(int enrollno, int backupno, string enrolldata)
    {
        try
        {
            // An exception from the SDK is reported as false.
            return zk.SetUserTmpStr(Device_No, enrollno, backupno, enrolldata);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Delete user template
    /// </summary>
    /// <param name="enrollno">User to delete</param>
    /// <returns>Delete result</returns>
    public bool DeleteUserTemplate(int enrollno, int backupno)
    {
        // Device_No is passed in both device-number positions of this SDK call.
        return zk.DeleteEnrollData(Device_No, enrollno, Device_No, backupno);
    }

    /// <summary>
    /// Update user TZ
    /// </summary>
    /// <param name="enrollno">User</param>
    /// <param name="tz">TZ</param>
    /// <returns>Update result</returns>
    public bool SetUserTz(int enrollno, string tz)
    {
        return zk.SetUserTZStr(Device_No, enrollno, tz);
    }

    /// <summary>
    /// Get user TZ
    /// </summary>
    /// <param name="enrollno">User</param>
    /// <param name="tz">TZ</param>
    /// <returns>operation result</returns>
    public bool GetUserTz(int enrollno, ref string tz)
    {
        return zk.GetUserTZStr(Device_No, enrollno, ref tz);
    }
    #endregion

    #region Template extraction
    /// <summary>
    /// Convert template from non-SDK to SDK format
    /// </summary>
    /// <param name="enrolldata">Template from device</param>
    /// <param name="template">Non-SDK</param>
    /// <param name="size">SDK</param>
    /// <returns>operation result</returns>
    public bool ConvertTemplate(string enrolldata, ref string template, ref int size)
    {
        return zk.FPTempConvertStr(enrolldata, ref template, ref size);
    }
    #endregion
}
