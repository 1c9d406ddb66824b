// Stand-in for the fingerprint terminal SDK (zkemkeeper, a COM device SDK that can't be had here).
// It simulates one RensaBex terminal in memory, with only the members that RensaBex calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace zkemkeeper
{
    public interface CZKEM
    {
        bool Connect_Net(string IPAdd, int Port);
        bool Connect_Com(int ComPort, int MachineNumber, int BaudRate);
        void Disconnect();
        bool SetCommPassword(int CommKey);
        bool GetDeviceInfo(int dwMachineNumber, int dwInfo, ref int dwValue);
        bool SetDeviceInfo(int dwMachineNumber, int dwInfo, int dwValue);
        bool GetDeviceStatus(int dwMachineNumber, int dwStatus, ref int dwValue);
        bool GetSerialNumber(int dwMachineNumber, ref string dwSerialNumber);
        bool GetDeviceMAC(int dwMachineNumber, ref string sMAC);
        bool GetProductCode(int dwMachineNumber, out string lpszProductCode);
        bool GetVendor(ref string strVendor);
        bool GetDeviceIP(int dwMachineNumber, ref string IPAddr);
        bool SetDeviceIP(int dwMachineNumber, string IPAddr);
        bool GetSDKVersion(ref string strVersion);
        bool GetFirmwareVersion(int dwMachineNumber, ref string strVersion);
        bool RestartDevice(int dwMachineNumber);
        bool EnableDevice(int dwMachineNumber, bool bFlag);
        bool GetDeviceTime(int dwMachineNumber, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond);
        bool SetDeviceTime(int dwMachineNumber);
        bool SetDeviceTime2(int dwMachineNumber, int dwYear, int dwMonth, int dwDay, int dwHour, int dwMinute, int dwSecond);
        bool ReadAllUserID(int dwMachineNumber);
        bool GetAllUserInfo(int dwMachineNumber, ref int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled);
        bool SetUserInfo(int dwMachineNumber, int dwEnrollNumber, string Name, string Password, int Privilege, bool Enabled);
        bool SetUserInfoEx(int dwMachineNumber, int dwEnrollNumber, int VerifyStyle, ref byte Reserved);
        int get_CardNumber(int Index);
        void set_CardNumber(int Index, int pVal);
        bool SetUserTZStr(int dwMachineNumber, int dwEnrollNumber, string TZs);
        bool GetUserTZStr(int dwMachineNumber, int dwEnrollNumber, ref string TZs);
        bool SetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, string TmpData);
        bool GetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, ref string TmpData, ref int TmpLength);
        bool DeleteEnrollData(int dwMachineNumber, int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber);
        bool ClearAdministrators(int dwMachineNumber);
        bool ClearData(int dwMachineNumber, int DataFlag);
        bool ReadGeneralLogData(int dwMachineNumber);
        bool GetGeneralExtLogData(int dwMachineNumber, ref int dwEnrollNumber, ref int dwVerifyMode, ref int dwInOutMode, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond, ref int dwWorkCode, ref int dwReserved);
        bool ClearGLog(int dwMachineNumber);
        bool BackupData(string BackupFile);
        bool RestoreData(string FileName);
        bool UpdateFirmware(string FirmwareFile);
        bool SetTZInfo(int dwMachineNumber, int TZIndex, string TZ);
        bool FPTempConvertStr(string TmpData1, ref string TmpData2, ref int Size);
    }

    /// <summary>
    /// One simulated terminal: its users, templates, time zones and logs live in memory.
    /// </summary>
    public class CZKEMClass : CZKEM
    {
        private class User
        {
            public string Name, Password, TZ = string.Empty;
            public int Privilege, Card, Verify;
            public bool Enabled;
        }

        private bool connected;
        private int machineNumber = 1, stagedCard;
        private string ip = "127.0.0.1";
        private TimeSpan clockOffset = TimeSpan.Zero;
        private readonly Dictionary<int, int> info = new Dictionary<int, int>();
        private readonly Dictionary<int, string> zones = new Dictionary<int, string>();
        private readonly SortedDictionary<int, User> users = new SortedDictionary<int, User>();
        private readonly Dictionary<string, string> templates = new Dictionary<string, string>();
        private readonly List<int[]> logs = new List<int[]>();
        private IEnumerator<KeyValuePair<int, User>> userReader;
        private int logReader = -1;

        public bool Connect_Net(string IPAdd, int Port)
        {
            ip = IPAdd;
            return Open(1);
        }
        public bool Connect_Com(int ComPort, int MachineNumber, int BaudRate)
        {
            return Open(MachineNumber);
        }
        private bool Open(int number)
        {
            machineNumber = number;
            info[2] = number;
            return connected = true;
        }
        public void Disconnect() { connected = false; }
        public bool SetCommPassword(int CommKey) { return true; }

        public bool GetDeviceInfo(int dwMachineNumber, int dwInfo, ref int dwValue)
        {
            return connected && info.TryGetValue(dwInfo, out dwValue);
        }
        public bool SetDeviceInfo(int dwMachineNumber, int dwInfo, int dwValue)
        {
            info[dwInfo] = dwValue;
            return connected;
        }
        public bool GetDeviceStatus(int dwMachineNumber, int dwStatus, ref int dwValue)
        {
            // 2: users, 6: logs, 3: templates, as the terminals number their counts
            dwValue = dwStatus == 2 ? users.Count : dwStatus == 6 ? logs.Count : dwStatus == 3 ? templates.Count : 0;
            return connected;
        }
        public bool GetSerialNumber(int dwMachineNumber, ref string dwSerialNumber) { dwSerialNumber = "SIM" + machineNumber.ToString("D5"); return connected; }
        public bool GetDeviceMAC(int dwMachineNumber, ref string sMAC) { sMAC = "00:0A:5D:00:00:" + machineNumber.ToString("X2"); return connected; }
        public bool GetProductCode(int dwMachineNumber, out string lpszProductCode) { lpszProductCode = "R2"; return connected; }
        public bool GetVendor(ref string strVendor) { strVendor = "Rensa Bex"; return connected; }
        public bool GetDeviceIP(int dwMachineNumber, ref string IPAddr) { IPAddr = ip; return connected; }
        public bool SetDeviceIP(int dwMachineNumber, string IPAddr) { ip = IPAddr; return connected; }
        public bool GetSDKVersion(ref string strVersion) { strVersion = "6.2.5.0"; return true; }
        public bool GetFirmwareVersion(int dwMachineNumber, ref string strVersion) { strVersion = "Ver 6.60 Sim"; return connected; }
        public bool RestartDevice(int dwMachineNumber) { return connected; }
        public bool EnableDevice(int dwMachineNumber, bool bFlag) { return connected; }

        public bool GetDeviceTime(int dwMachineNumber, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond)
        {
            DateTime now = DateTime.Now + clockOffset;
            dwYear = now.Year; dwMonth = now.Month; dwDay = now.Day;
            dwHour = now.Hour; dwMinute = now.Minute; dwSecond = now.Second;
            return connected;
        }
        public bool SetDeviceTime(int dwMachineNumber)
        {
            clockOffset = TimeSpan.Zero;
            return connected;
        }
        public bool SetDeviceTime2(int dwMachineNumber, int dwYear, int dwMonth, int dwDay, int dwHour, int dwMinute, int dwSecond)
        {
            clockOffset = new DateTime(dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond) - DateTime.Now;
            return connected;
        }

        public bool ReadAllUserID(int dwMachineNumber)
        {
            userReader = users.GetEnumerator();
            return connected;
        }
        public bool GetAllUserInfo(int dwMachineNumber, ref int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled)
        {
            if (userReader == null || !userReader.MoveNext()) return false;
            User user = userReader.Current.Value;
            dwEnrollNumber = userReader.Current.Key;
            Name = user.Name; Password = user.Password; Privilege = user.Privilege; Enabled = user.Enabled;
            stagedCard = user.Card;
            return true;
        }
        public bool SetUserInfo(int dwMachineNumber, int dwEnrollNumber, string Name, string Password, int Privilege, bool Enabled)
        {
            if (!connected) return false;
            User user;
            if (!users.TryGetValue(dwEnrollNumber, out user)) users[dwEnrollNumber] = user = new User();
            user.Name = Name; user.Password = Password; user.Privilege = Privilege; user.Enabled = Enabled; user.Card = stagedCard;
            return true;
        }
        public bool SetUserInfoEx(int dwMachineNumber, int dwEnrollNumber, int VerifyStyle, ref byte Reserved)
        {
            User user;
            if (!users.TryGetValue(dwEnrollNumber, out user)) return false;
            user.Verify = VerifyStyle;
            return true;
        }
        public int get_CardNumber(int Index) { return stagedCard; }
        public void set_CardNumber(int Index, int pVal) { stagedCard = pVal; }
        public bool SetUserTZStr(int dwMachineNumber, int dwEnrollNumber, string TZs)
        {
            User user;
            if (!users.TryGetValue(dwEnrollNumber, out user)) return false;
            user.TZ = TZs;
            return true;
        }
        public bool GetUserTZStr(int dwMachineNumber, int dwEnrollNumber, ref string TZs)
        {
            User user;
            if (!users.TryGetValue(dwEnrollNumber, out user)) return false;
            TZs = user.TZ;
            return true;
        }

        public bool SetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, string TmpData)
        {
            if (!connected || !users.ContainsKey(dwEnrollNumber)) return false;
            templates[dwEnrollNumber + "/" + dwFingerIndex] = TmpData;
            return true;
        }
        public bool GetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, ref string TmpData, ref int TmpLength)
        {
            if (!templates.TryGetValue(dwEnrollNumber + "/" + dwFingerIndex, out TmpData)) return false;
            TmpLength = TmpData.Length;
            return true;
        }
        public bool DeleteEnrollData(int dwMachineNumber, int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            // Backup number 12 removes every template of the user
            int removed = 0;
            foreach (string key in new List<string>(templates.Keys))
            {
                if (key.StartsWith(dwEnrollNumber + "/") && (dwBackupNumber == 12 || key.Equals(dwEnrollNumber + "/" + dwBackupNumber)))
                {
                    templates.Remove(key);
                    removed++;
                }
            }
            return removed > 0;
        }
        public bool ClearAdministrators(int dwMachineNumber)
        {
            foreach (User user in users.Values) user.Privilege = 0;
            return connected;
        }
        public bool ClearData(int dwMachineNumber, int DataFlag)
        {
            // 2: fingerprint templates, 5: users
            if (DataFlag == 2) templates.Clear();
            else if (DataFlag == 5) users.Clear();
            else return false;
            return connected;
        }

        public bool ReadGeneralLogData(int dwMachineNumber)
        {
            logReader = 0;
            return connected;
        }
        public bool GetGeneralExtLogData(int dwMachineNumber, ref int dwEnrollNumber, ref int dwVerifyMode, ref int dwInOutMode, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond, ref int dwWorkCode, ref int dwReserved)
        {
            if (logReader < 0 || logReader >= logs.Count) return false;
            int[] log = logs[logReader++];
            dwEnrollNumber = log[0]; dwVerifyMode = log[1]; dwInOutMode = log[2];
            dwYear = log[3]; dwMonth = log[4]; dwDay = log[5]; dwHour = log[6]; dwMinute = log[7]; dwSecond = log[8];
            dwWorkCode = log[9]; dwReserved = 0;
            return true;
        }
        public bool ClearGLog(int dwMachineNumber)
        {
            logs.Clear();
            return connected;
        }

        /// <summary>
        /// Writes the terminal's data as tab-separated lines: U users, T templates, L logs.
        /// </summary>
        public bool BackupData(string BackupFile)
        {
            if (!connected) return false;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<int, User> user in users)
                lines.Add(string.Join("\t", "U", user.Key, user.Value.Name, user.Value.Password, user.Value.Privilege, user.Value.Enabled ? 1 : 0, user.Value.Card));
            foreach (KeyValuePair<string, string> template in templates)
                lines.Add(string.Join("\t", "T", template.Key.Replace("/", "\t"), template.Value));
            foreach (int[] log in logs)
                lines.Add("L\t" + string.Join("\t", log));
            File.WriteAllLines(BackupFile, lines.ToArray());
            return true;
        }
        public bool RestoreData(string FileName)
        {
            if (!connected || !File.Exists(FileName)) return false;
            users.Clear(); templates.Clear(); logs.Clear();
            foreach (string line in File.ReadAllLines(FileName))
            {
                string[] f = line.Split('\t');
                if (f[0].Equals("U"))
                {
                    User user = new User();
                    user.Name = f[2]; user.Password = f[3]; user.Privilege = int.Parse(f[4]); user.Enabled = f[5].Equals("1"); user.Card = int.Parse(f[6]);
                    users[int.Parse(f[1])] = user;
                }
                else if (f[0].Equals("T"))
                {
                    templates[f[1] + "/" + f[2]] = f[3];
                }
                else if (f[0].Equals("L"))
                {
                    logs.Add(Array.ConvertAll(line.Substring(2).Split('\t'), int.Parse));
                }
            }
            return true;
        }
        public bool UpdateFirmware(string FirmwareFile) { return connected && File.Exists(FirmwareFile); }
        public bool SetTZInfo(int dwMachineNumber, int TZIndex, string TZ)
        {
            zones[TZIndex] = TZ;
            return connected;
        }

        public bool FPTempConvertStr(string TmpData1, ref string TmpData2, ref int Size)
        {
            if (string.IsNullOrEmpty(TmpData1)) return false;
            TmpData2 = TmpData1;
            Size = TmpData1.Length;
            return true;
        }
    }
}
