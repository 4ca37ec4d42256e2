/*
 * Reads and writes one registry value named by Key, SubKey and Name. Reads from HKEY_LOCAL_MACHINE
 * go through native calls that select the 64-bit or 32-bit registry view from Is64Bit, while other
 * hives use the managed RegistryKey API. Both read paths throw when the key or value is missing,
 * and writes always open or create the subkey through the managed API.
 */
using Microsoft.Win32;
using System;
using System.Security.Permissions;
using System.Text;

namespace RalneVia
{
    /// <summary>
    /// Callers set the properties first and then call a Get or Set method. The defaults are
    /// HKEY_CURRENT_USER with an empty subkey and name.
    /// </summary>
    public class RegistryInfo
    {
        /// <summary>
        /// キー
        /// </summary>
        public RegistryKey Key { get; set; } = Registry.CurrentUser;
        /// <summary>
        /// サブキー
        /// </summary>
        public string SubKey { get; set; } = string.Empty;
        /// <summary>
        /// 値名
        /// </summary>
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// アプリが64bit
        /// </summary>
        public bool Is64Bit { get; set; }

        /// <summary>
        /// レジストリから指定値を取得する。
        /// </summary>
        /// <returns></returns>
        public string GetRegistryValue()
        {
            // RegistryKey has no == overload, so this is a reference test and only the
            // Registry.LocalMachine instance itself takes the native path.
            if (Registry.LocalMachine == this.Key)
            {
                // Convert.ToString turns the returned StringBuilder into its text, and a numeric
                // value into its decimal string.
                return Convert.ToString(this.GetLocalMachineValue6432());
            }
            else
            {
                return Convert.ToString(this.GetValue());
            }
        }
        /// <summary>
        /// キー、サブキー、当該サブキーに含まれる値名からその値を取得する
        /// </summary>
        /// <returns></returns>
        private object GetValue()
        {
            object value = null;
            using (RegistryKey key = this.Key.OpenSubKey(this.SubKey))
            {
                if (key == null)
                {
                    // A missing subkey surfaces as ArgumentException and a missing value as
                    // NullReferenceException; GetRegistryValue passes both on to its caller.
                    throw new ArgumentException();
                }
                value = key.GetValue(this.Name);
                if (value == null)
                {
                    throw new NullReferenceException();
                }
            }
            return value;
        }
        /// <summary>
        /// HKEY_LOCAL_MACHINEキー下の値を32/64bitアプリを判別して取得する（WOW6432ノードに参照される問題に対応）
        /// ※ほんとは.NET4のRegistryKey.OpenBaseKeyで64ビットを指定して開けばよいのだが、.NET4がインストールされてない環境では動かなくなってしまうのでこの処理
        /// 　※ところがこれで取得すると上記のアプリの64bit判別が不正になることが判明したので修正
        /// </summary>
        /// <returns></returns>
        private object GetLocalMachineValue6432()
        {
            // The handle stays zero unless the open succeeds, which lets the finally block skip
            // closing it.
            IntPtr hKey = IntPtr.Zero;
            object value = null;

            try
            {
                int rtn = 0;
                // KEY_EXECUTE gives read access, and the WOW64 flag picks the registry view, so a
                // 32-bit process can reach 64-bit keys and the reverse.
                RegistryWin32.REGSAM acsFlgs = RegistryWin32.REGSAM.KEY_EXECUTE;
                if (this.Is64Bit)
                {
                    acsFlgs = acsFlgs | RegistryWin32.REGSAM.KEY_WOW64_64KEY;
                }
                else
                {
                    acsFlgs = acsFlgs | RegistryWin32.REGSAM.KEY_WOW64_32KEY;
                }
                // A non-zero return is a Win32 error code and is turned into ArgumentException.
                rtn = RegistryWin32.RegOpenKeyEx(RegistryWin32.HKEY_LOCAL_MACHINE, this.SubKey, 0, acsFlgs, out hKey);
                if (rtn != 0)
                {
                    throw new ArgumentException();
                }

                // size goes in as the buffer size and comes back as the stored data's size in
                // bytes.
                uint size = 1024;
                uint type;
                StringBuilder sbValue = new StringBuilder((int)size);
                rtn = RegistryWin32.RegQueryValueEx(hKey, this.Name, 0, out type, sbValue, ref size);
                if (rtn != 0)
                {
                    throw new ArgumentException();
                }

                // 文字列型（REG_SZ, REG_EXPAND_SZ）
                if ((1 == type) || (2 == type))
                {
                    value = sbValue;
                }
                // 数値型
                else
                {
                    // The second query reuses the size reported by the first. The integer is read
                    // from the first four bytes in machine byte order.
                    byte[] sbValueDword = new byte[size];
                    rtn = RegistryWin32.RegQueryValueEx(hKey, this.Name, 0, out type, sbValueDword, ref size);
                    if (rtn != 0)
                    {
                        throw new ArgumentException();
                    }
                    value = BitConverter.ToInt32(sbValueDword, 0);
                }
            }
            finally
            {
                // 必ずキー解放
                if (IntPtr.Zero != hKey)
                {
                    // Runs on success and on any exception thrown after a successful open.
                    RegistryWin32.RegCloseKey(hKey);
                }
            }

            return value;
        }
        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <param name="val">値</param>
        public void SetDwordValue(int val)
        {
            this.SetValue(val);
        }
        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <param name="val">値</param>
        public void SetStringValue(string val)
        {
            this.SetValue(val);
        }
        /// <summary>
        /// 対象サブキー配下の対象キーに値を設定する
        /// </summary>
        /// <param name="val">値</param>
        private void SetValue(object val)
        {
            // CreateSubKey opens the subkey for writing, creating it if absent. The managed
            // SetValue stores an int as REG_DWORD and a string as REG_SZ, and Is64Bit plays no
            // part here.
            using (RegistryKey key = this.Key.CreateSubKey(this.SubKey))
            {
                key.SetValue(this.Name, val);
            }
        }
    }
}
