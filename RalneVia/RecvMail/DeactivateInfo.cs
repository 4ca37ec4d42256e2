/*
 * Parses the body of a deactivation-code mail into parallel lists and checks that they line up.
 * ImportBody reads "title: value" lines, recognizes titles through LicenseDefine, and fills the
 * base-class fields plus DeactCode. CheckLicenseInfo then requires Product, SerialNo and DeactCode
 * to have equal lengths with no empty entry, using GetMaxIndex for the last shared index.
 * ImportBody must run before the check. Entries are matched by position, so the nth product,
 * serial and code form one set; LicenseCode is created here but never filled.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RalneVia.RecvMail
{
    /// <summary>
    /// 稼動停止コードメール内容の解析クラス
    /// </summary>
    public class DeactivateInfo : RecvMailInfoBase
    {
        public List<string> DeactCode { get; set; }
        public List<string> LicenseCode { get; set; }

        public DeactivateInfo()
        {
            DeactCode = new List<string>();
            LicenseCode = new List<string>();
        }

        public void ImportBody(string mailBody)
        {
            // A null mailBody makes the StringReader constructor throw ArgumentNullException.
            using (StringReader stringReader = new StringReader(mailBody))
            {
                while (stringReader.Peek() > -1)
                {
                    // Both the ASCII and the full-width colon count as separators, and only the
                    // first two parts are used, so "Serial: AB:CD" yields "AB"; a line with no
                    // colon gives one part and is skipped.
                    string[] strArray = stringReader.ReadLine().Split(new char[] { ':', '：' });
                    if (strArray.Length >= 2)
                    {
                        string title = strArray[0].Trim();
                        string value = strArray[1].Trim();
                        if (LicenseDefine.IsUserTitle(title))
                        {
                            // A later user line overwrites User, SelectTitle and Lang, so the last
                            // matching title decides the language.
                            SelectTitle = title;
                            User = value;
                            Lang = LicenseDefine.GetLangTypeFromUserTitle(title);
                        }
                        else if (LicenseDefine.IsCompanyTitle(title))
                        {
                            Company = value;
                        }
                        else if (LicenseDefine.IsProductTitle(title))
                        {
                            Product.Add(value);
                        }
                        else if (LicenseDefine.IsSerialNumberTitle(title))
                        {
                            // SerialNo and SerialType grow together, so the same index refers to
                            // one serial in both lists.
                            SerialNo.Add(value);
                            SerialType.Add(LicenseDefine.GetSerialNoType(value));
                        }
                        else if (LicenseDefine.IsDeactivateTitle(title))
                        {
                            DeactCode.Add(value);
                        }
                    }
                }
            }
        }

        public bool CheckLicenseInfo()
        {
            // With 2 products, 2 serials and 1 code, maxIndex is 1 and maxCount is 2, and
            // DeactCode.Count 1 fails the check; with all lists empty, maxCount is 0, every count
            // matches, the loop never runs and the result is true.
            int maxIndex = GetMaxIndex();
            int maxCount = maxIndex + 1;
            if (Product.Count != maxCount ||
                SerialNo.Count != maxCount ||
                DeactCode.Count != maxCount)
            {
                return false;
            }
            for (int i = 0; i <= maxIndex; i++)
            {
                if ((string.IsNullOrEmpty(Product[i]) || string.IsNullOrEmpty(SerialNo[i]) || string.IsNullOrEmpty(DeactCode[i])))
                {
                    return false;
                }
            }
            return true;
        }
        public int GetMaxIndex()
        {
            // The largest of the three counts minus one, or -1 when all three lists are empty.
            return Math.Max(Math.Max(Product.Count, SerialNo.Count), DeactCode.Count) - 1;
        }
    }
}
