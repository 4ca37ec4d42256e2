/*
 * Collects license registration data from a mail body made of "title: value" lines and checks it.
 * ImportBody routes each value by its title into the inherited user, company, product and serial
 * members or into PcCode. CheckLicenseInfo then requires Product, SerialNo and PcCode to be lists
 * of equal length with no empty entry, and uses GetMaxIndex to find the longest list.
 */
using RalneVia;
using System;
using System.Collections.Generic;
using System.IO;

namespace RalneVia.RecvMail
{
    /// <summary>
    /// 各種処理で使う情報を保持するクラス
    /// </summary>
    public class ActivateInfo : RecvMailInfoBase
    {
        /// <summary>
        /// PCコード
        /// </summary>
        public List<string> PcCode { get; set; }

        /// <summary>
        /// ライセンスコード
        /// </summary>
        public List<string> LicenseCode { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActivateInfo()
        {
            // Both lists start empty, so ImportBody can call Add without null checks.
            this.PcCode = new List<string>();
            this.LicenseCode = new List<string>();
        }

        /// <summary>
        /// ライセンス登録情報を変換する。
        /// </summary>
        /// <param name="mailBody">メール本文</param>
        public void ImportBody(string mailBody)
        {
            using (StringReader reader = new StringReader(mailBody))
            {
                // Peek returns -1 only at the end of the text, so ReadLine inside the loop always
                // yields a line.
                while (reader.Peek() > -1)
                {
                    // Both the ASCII colon and the full-width colon separate a title from its
                    // value. A line with neither gives one element and is skipped.
                    string[] strArray = reader.ReadLine().Split(new char[] { ':', '：' });
                    if (strArray.Length >= 2)
                    {
                        string title = strArray[0].Trim();
                        string text = strArray[1].Trim();
                        // Titles are tested in this order and only the first matching category is
                        // used. A title that matches none is ignored.
                        if (LicenseDefine.IsUserTitle(title))
                        {
                            // ユーザー情報
                            this.SelectTitle = title;
                            this.User = text;
                            // The language is derived from the same user line, so it follows
                            // whichever user title appeared last.
                            this.Lang = LicenseDefine.GetLangTypeFromUserTitle(title);
                        }
                        else if (LicenseDefine.IsCompanyTitle(title))
                        {
                            // 会社情報
                            this.Company = text;
                        }
                        else if (LicenseDefine.IsProductTitle(title))
                        {
                            // プロダクト名
                            this.Product.Add(text);
                        }
                        else if (LicenseDefine.IsSerialNumberTitle(title))
                        {
                            // シリアル情報
                            this.SerialNo.Add(text);

                            // シリアル情報に保管されている文字から、
                            // 試用シリアルかフルシリアルか判別する。
                            this.SerialType.Add(LicenseDefine.GetSerialNoType(text));
                        }
                        else if (LicenseDefine.IsPcCodeTitle(title))
                        {
                            // PCコード
                            this.PcCode.Add(text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 入力情報のチェックを行う。
        /// </summary>
        /// <returns></returns>
        public bool CheckLicenseInfo()
        {
            // 各種チェックを行う

            int maxIndex = this.GetMaxIndex();
            // Example: Product 2, SerialNo 2, PcCode 1 gives maxIndex 1 and maxCount 2, so the
            // PcCode count fails below. With all three lists empty, maxCount is 0, the loop does
            // not run and the result is true.
            int maxCount = maxIndex + 1;

            if (this.Product.Count != maxCount
                || this.SerialNo.Count != maxCount
                || this.PcCode.Count != maxCount)
            {
                // 設定数がデータ数を超えている
                return false;
            }

            for (int i = 0; i <= maxIndex; i++)
            {
                // Entries are paired by index, so the i-th product, serial and PC code form one
                // registration. A title line with a blank value fails here.
                if (string.IsNullOrEmpty(this.Product[i]) ||
                    string.IsNullOrEmpty(this.SerialNo[i]) ||
                    string.IsNullOrEmpty(this.PcCode[i]))
                {
                    // 値が入っていない
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Product, SerialNo, PcCodeの中で最大のデータ数から1を引いた値を返す
        /// </summary>
        /// <returns></returns>
        public int GetMaxIndex()
        {
            // Returns -1 when all three lists are empty.
            return Math.Max(Math.Max(this.Product.Count, this.SerialNo.Count), this.PcCode.Count) - 1;
        }
    }
}
