// Stand-in for the vendor's device-backed protection kit plug-in of product 01 (if01.dll).
// The real kit can't be had here. This one keeps the licence check in force: it accepts no
// licence code, reports the product as protected with nothing remaining, and never unlocked.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace IF01
{
    public class ProtectKitIFComp
    {
        private const int PK_INIT_INFOFILE_ERR = 5;
        private const int PK_STS_PROTECTED = 1;

        /// <summary>
        /// 0, or 5 when the info file is not beside this plug-in.
        /// </summary>
        public int Initialize(string ifDll, string infoDll)
        {
            string dir = Path.GetDirectoryName(typeof(ProtectKitIFComp).Assembly.Location);
            return File.Exists(Path.Combine(dir, infoDll)) ? 0 : PK_INIT_INFOFILE_ERR;
        }

        public bool Finish()
        {
            return true;
        }

        public void DisposeProtect()
        {
        }

        public string QueryPcID()
        {
            return Hash(Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion);
        }

        public string QueryNextPcID()
        {
            return Hash("next|" + QueryPcID());
        }

        public int QueryProtect()
        {
            return PK_STS_PROTECTED;
        }

        public int QueryRemainCount()
        {
            return 0;
        }

        public int QueryRemainDays()
        {
            return 0;
        }

        public int QueryRemainMonths()
        {
            return 0;
        }

        public bool SetPassword(string password)
        {
            return false;
        }

        public bool SetNextPassword(string password)
        {
            return false;
        }

        public bool QueryIsNextUnlocked()
        {
            return false;
        }

        private static string Hash(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
            }
        }
    }
}
