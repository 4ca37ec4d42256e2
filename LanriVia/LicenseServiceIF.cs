/*
 * A client for a license service on the local machine, over TCP. Each public method packs its
 * inputs into a parameter dictionary and calls SendCommand. SendCommand opens a new
 * TcpRequestReply, writes a text request of "Key: value" lines that ends with an "End:" line, then
 * reads reply records in a fixed order. RecvAndCheckData checks the name and value of each record.
 * Values come back as strings in replyData, and the public methods parse them into their ref
 * outputs. No state is kept between calls, and results are int codes from PRIRORIOLicense.MCRLC_R
 * or Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RalneVia;

namespace LanriVia
{
    public class LicenseServiceIF
    {
        /// <summary>
        /// Only the loopback address is used, so the license service must listen on this machine at
        /// USEPORT.
        /// </summary>
        public const string  IP_ADDRESS = "127.0.0.1";
        public const int USEPORT = 50253;

        public LicenseServiceIF()
        {
        }

        // Controller
        public int GetPcInfo(string productID, bool expiration, ref string pcInfo)
        {
            // The Expiration flag is sent as "1" or "0". pcInfo is overwritten only when a value
            // came back, so after a failed call the caller's string is left as it was.
            Dictionary<string, string> prmData = new Dictionary<string, string>();
            List<string> replyData = new List<string>();

            if (expiration)
                prmData.Add("Expiration", "1");
            else
                prmData.Add("Expiration", "0");

            int result = SendCommand(productID, "GetPcInfo", prmData, ref replyData);
            if(replyData.Count >= 1)
                pcInfo = replyData[0];

            return result;
        }

        /// <summary>
        /// Only the result code of SetLicenseCode matters, because SendCommand adds no reply values
        /// for this command.
        /// </summary>
        public int SetLicenseCode(string productID, bool expiration, string licenseCode)
        {
            Dictionary<string, string> prmData = new Dictionary<string, string>();
            List<string> replyData = new List<string>();

            if (expiration)
                prmData.Add("Expiration", "1");
            else
                prmData.Add("Expiration", "0");
            prmData.Add("LicenseCode", licenseCode);

            return SendCommand(productID, "SetLicenseCode", prmData, ref replyData);
        }

        /// <summary>
        /// ReleaseLicenseCode and UpdateProtectInfo send only the Command, ProductID and End lines,
        /// and return the status code from the service.
        /// </summary>
        public int ReleaseLicenseCode(string productID)
        {
            List<string> replyData = new List<string>();

            return SendCommand(productID, "ReleaseLicenseCode", ref replyData);
        }

        public int GetLicenseStatus(string productID,
                                    ref int licenseStatus, ref int remainCount,
                                    ref int remainDays, ref int remainMonths)
        {
            List<string> replyData = new List<string>();

            int result = SendCommand(productID, "GetLicenseStatus", ref replyData);

            // When the call is not Normal, none of the four ref outputs is touched.
            if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                return result;

            // Each field is parsed only if it is present. A field that is present but not numeric
            // sets its output to a fallback (CheckFailed or -1) and marks the result Fail, but the
            // later fields are still parsed.
            if (1 <= replyData.Count && false == Int32.TryParse(replyData[0], out licenseStatus))
            {
                licenseStatus = (int)PRIRORIOLicense.MCRLC_LicenseStatus.CheckFailed;
                result = (int)PRIRORIOLicense.MCRLC_R.Fail;
            }

            if (2 <= replyData.Count && false == Int32.TryParse(replyData[1], out remainCount))
            {
                remainCount = -1;
                result = (int)PRIRORIOLicense.MCRLC_R.Fail;
            }

            if (3 <= replyData.Count && false == Int32.TryParse(replyData[2], out remainDays))
            {
                remainDays = -1;
                result = (int)PRIRORIOLicense.MCRLC_R.Fail;
            }

            // Fewer than four values is a Fail even though the earlier outputs were set. For
            // example, with the values "1", "5" and "30", licenseStatus is 1, remainCount is 5,
            // remainDays is 30, remainMonths is unchanged, and the call returns Fail.
            if (4 <= replyData.Count)
            {
                if (false == Int32.TryParse(replyData[3], out remainMonths))
                {
                    remainMonths = -1;
                    result = (int)PRIRORIOLicense.MCRLC_R.Fail;
                }
            }
            else
                result = (int)PRIRORIOLicense.MCRLC_R.Fail;

            return result;
        }

        public int UpdateProtectInfo(string productID)
        {
            List<string> replyData = new List<string>();

            return SendCommand(productID, "UpdateProtectInfo", ref replyData);
        }

        // Externe service
        public int CheckLicenseExtended(string productID, ref bool extended)
        {
            List<string> replyData = new List<string>();

            // The result is not checked before parsing. replyData only gets a value after the
            // Extended record passes its checks, so on failure extended keeps its value.
            // Boolean.TryParse accepts "True" or "False" in any case, and "1" gives false with
            // Fail.
            int result = SendCommand(productID, "CheckLicenseExtended", ref replyData);

            if (1 <= replyData.Count && false == Boolean.TryParse(replyData[0], out extended))
            {
                extended = false;
                result = (int)PRIRORIOLicense.MCRLC_R.Fail;
            }

            return result;
        }

        // Send cmd
        private int SendCommand(string productID, string command, ref List<string> replyData)
        {
            // This overload is for commands with no extra parameters: the empty dictionary means
            // no lines are added between ProductID and End.
            Dictionary<string, string> prmData = new Dictionary<string, string>();

            return SendCommand(productID, command, prmData, ref replyData);
        }

        private int SendCommand(string productID, string command,
                                Dictionary<string, string> data, ref List<string> replyData)
        {
            // requestEvent is filled by InitializeClient through ref and is not read again in this
            // method.
            ManualResetEvent requestEvent = null;
            int result = (int)PRIRORIOLicense.MCRLC_R.Normal;
            TcpRequestReply tcpRequestReply = new TcpRequestReply();

            // Each call opens its own connection to the local service and closes it before
            // returning, with LicenseDefine's connect, send and receive timeouts.
            result = tcpRequestReply.InitializeClient(
                                              LicenseServiceIF.IP_ADDRESS, LicenseServiceIF.USEPORT, 
                                              ref requestEvent, 
                                              LicenseDefine.CONNECT_TIMEOUT,
                                              LicenseDefine.SEND_TIMEOUT,
                                              LicenseDefine.RECV_TIMEOUT);
            if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                return result;

            result = tcpRequestReply.ConnectService();
            if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                return result;

            try
            {
                // For example, GetPcInfo for the product "P1" with expiration set produces
                // "Command: GetPcInfo", "ProductID: P1", "Expiration: 1" and "End: ", each ending
                // in PRIRORIOLicense.vbNewLine.
                string cmdStr = string.Empty;
                cmdStr = "Command: " + command + PRIRORIOLicense.vbNewLine;
                cmdStr = cmdStr + "ProductID: " + productID + PRIRORIOLicense.vbNewLine;

                string keyStr = string.Empty;
                // ElementAt walks the dictionary from its start on each pass, and the value is
                // then looked up again by its key.
                for (int i = 0; i < data.Count; i++)
                {
                    keyStr = data.ElementAt(i).Key;
                    cmdStr = cmdStr + keyStr + ": " + data[keyStr] + PRIRORIOLicense.vbNewLine;
                }

                // End
                cmdStr += "End: " + PRIRORIOLicense.vbNewLine;

                // Send command.
                result = tcpRequestReply.SendRequest(cmdStr);
            }
            catch(Exception)
            {
                // Any exception while the request is built or sent becomes Error.INTERNAL_ERR, and
                // the check below closes the connection before returning.
                result = (int)Error.INTERNAL_ERR;
            }

            if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
            {
                tcpRequestReply.Close();
                return result;
            }

            // Recv reply.
            string[] cmdStrList = null;
            // The first record must be named Type with the value Reply, and the next must be named
            // Status with any value. Every return inside this try still runs the finally, so the
            // connection is closed on each of these paths.
            try
            {
                result = RecvAndCheckData(tcpRequestReply,
                                          ref cmdStrList, "Type", "Reply");
                if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                    return result;

                result = RecvAndCheckData(tcpRequestReply,
                                          ref cmdStrList, "Status", string.Empty);
                if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                    return result;

                int funcRet = (int)PRIRORIOLicense.MCRLC_R.Normal;
                // The Status value must parse as an int. A status other than Normal is handed back
                // to the caller as it is, and no further records are read.
                if (false == Int32.TryParse(cmdStrList[1].Trim(), out funcRet))
                    return (int)PRIRORIOLicense.MCRLC_R.InternalError;

                if(funcRet != (int)PRIRORIOLicense.MCRLC_R.Normal)
                    return funcRet;

                // Further records are read only when the command equals one of these
                // PRIRORIOLicense constants. Any other command returns Normal with replyData
                // empty.
                if (command.Equals(PRIRORIOLicense.msCMD_GETPCINFO))
                {
                    result = RecvAndCheckData(tcpRequestReply,
                                              ref cmdStrList, "PcID", string.Empty);
                    if (result == (int)PRIRORIOLicense.MCRLC_R.Normal)
                        replyData.Add(cmdStrList[1].Trim());
                }
                else if (command.Equals(PRIRORIOLicense.msCMD_SETLICENSECODE))
                {
                    result = (int)PRIRORIOLicense.MCRLC_R.Normal;
                }
                else if (command.Equals(PRIRORIOLicense.msCMD_RELEASELICENSECODE))
                {
                    result = (int)PRIRORIOLicense.MCRLC_R.Normal;
                }
                else if (command.Equals(PRIRORIOLicense.msCMD_GETLICENSESTATUS))
                {
                    // Records are read in the order LicenseStatus, RemainCount, RemainDays,
                    // RemainMonths, which is the order GetLicenseStatus expects at indexes 0 to 3.
                    // A failure partway through returns with only the values read so far in
                    // replyData.
                    result = RecvAndCheckData(tcpRequestReply,
                                              ref cmdStrList, "LicenseStatus", string.Empty);
                    if(result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                        return result;
                    replyData.Add(cmdStrList[1].Trim());

                    result = RecvAndCheckData(tcpRequestReply,
                                              ref cmdStrList, "RemainCount", string.Empty);
                    if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                        return result;
                    replyData.Add(cmdStrList[1].Trim());

                    result = RecvAndCheckData(tcpRequestReply,
                                              ref cmdStrList, "RemainDays", string.Empty);
                    if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                        return result;
                    replyData.Add(cmdStrList[1].Trim());

                    result = RecvAndCheckData(tcpRequestReply, 
                                              ref cmdStrList, "RemainMonths", string.Empty);
                    if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                        return result;
                    replyData.Add(cmdStrList[1].Trim());
                }
                else if (command.Equals(PRIRORIOLicense.msCMD_UPDATEPROTECTINFO))
                {
                    result = (int)PRIRORIOLicense.MCRLC_R.Normal;
                }
                else if (command.Equals(PRIRORIOLicense.msCMD_CHECKLICENSEEXTENDED))
                {
                    result = RecvAndCheckData(tcpRequestReply,
                                              ref cmdStrList, "Extended", string.Empty);
                    if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                        return result;
                    replyData.Add(cmdStrList[1].Trim());
                }
            }
            catch(Exception)
            {
                // An exception while receiving or parsing becomes Error.INTERNAL_ERR, and the
                // finally still closes the connection.
                result = (int)Error.INTERNAL_ERR;
            }
            finally
            {
                tcpRequestReply.Close();
            }

            return result;
        }

        /// <summary>
        /// Reads one record and requires exactly two fields. The trimmed first field must equal
        /// cmdStr and the trimmed second field must equal prmStr, using a case-sensitive
        /// comparison, and each check is skipped when its expected text is null or empty. With
        /// "Type" and "Reply", the fields [" Type", "Reply "] pass, but ["Type", "reply"] gives
        /// UseIFDataErr.
        /// </summary>
        private int RecvAndCheckData(TcpRequestReply reqMng,
                                     ref string[] cmdStrList, string cmdStr, string prmStr)
        {
            int result = (int)PRIRORIOLicense.MCRLC_R.Normal;

            result = reqMng.RecvData(ref cmdStrList);
            if (result != (int)PRIRORIOLicense.MCRLC_R.Normal)
                return result;

            if (cmdStrList == null)
                return (int)PRIRORIOLicense.MCRLC_R.UseIFDataErr;

            // A null record or any record whose length is not two counts as malformed, and this
            // check protects the [0] and [1] indexes used here and by the caller.
            if (2 != cmdStrList.Length)
                return (int)PRIRORIOLicense.MCRLC_R.UseIFDataErr;

            if (false == string.IsNullOrEmpty(cmdStr))
            {
                if (false == cmdStr.Equals(cmdStrList[0].Trim()))
                    return (int)PRIRORIOLicense.MCRLC_R.UseIFDataErr;
            }

            if (false == string.IsNullOrEmpty(prmStr))
            {
                if (false == prmStr.Equals(cmdStrList[1].Trim()))
                    return (int)PRIRORIOLicense.MCRLC_R.UseIFDataErr;
            }

            return result;
        }
    }
}
