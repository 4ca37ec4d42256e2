/*
 * Holds the fields shared by parsed license mails: user, company, language, and parallel product,
 * serial and serial-kind lists that start out empty. CheckUserAndCompany requires both names to be
 * non-empty, and GetSerialType reduces the list of serial kinds to a single kind.
 */
using System.Collections.Generic;

namespace RalneVia.RecvMail
{
    public class RecvMailInfoBase
    {
        public string SelectTitle { get; set; }
        public string User { get; set; }
        public string Company { get; set; }
        public LangType Lang { get; set; }
        public List<string> Product { get; set; }
        public List<string> SerialNo { get; set; }
        public List<SerialNoType> SerialType { get; set; }
        public RecvMailInfoBase()
        {
            Product = new List<string>();
            SerialNo = new List<string>();
            SerialType = new List<SerialNoType>();
        }
        public bool CheckUserAndCompany()
        {
            if ( string.IsNullOrEmpty(User) || string.IsNullOrEmpty(Company) )
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the first PROMOTE or MCRUSE in list order, so [SALE, MCRUSE, PROMOTE] gives
        /// MCRUSE; an empty list, or one holding only SALE or UNKNOWN, gives SALE.
        /// </summary>
        public SerialNoType GetSerialType()
        {
            foreach (SerialNoType serialType in SerialType)
            {
                if (SerialNoType.PROMOTE == serialType)
                {
                    return SerialNoType.PROMOTE;
                }
                else if (SerialNoType.MCRUSE == serialType)
                {
                    return SerialNoType.MCRUSE;
                }
            }
            return SerialNoType.SALE;
        }
    }
}
