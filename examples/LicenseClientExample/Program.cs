/*
 * Calls each licence service method once for the product ID given as the first argument, or 01
 * when none is given. Each return code is printed beside the values the call filled in through
 * ref.
 */
using System;
using LanriVia;

// Calls the six LicenseServiceIF methods against the running licence service.
// Usage: mono LicenseClientExample.exe <productID>
class Program
{
    static void Main(string[] args)
    {
        string productID = args.Length > 0 ? args[0] : "01";
        LicenseServiceIF service = new LicenseServiceIF();

        string pcInfo = string.Empty;
        Console.WriteLine("GetPcInfo            = {0}  PcID={1}", service.GetPcInfo(productID, false, ref pcInfo), pcInfo);
        // Cleared again so that the second line shows only what the next-PC query wrote.
        pcInfo = string.Empty;
        Console.WriteLine("GetPcInfo(next)      = {0}  PcID={1}", service.GetPcInfo(productID, true, ref pcInfo), pcInfo);
        Console.WriteLine("SetLicenseCode       = {0}", service.SetLicenseCode(productID, false, "EXAMPLE-CODE"));

        // ref arguments must be assigned before the call, so all four start at 0.
        int status = 0, count = 0, days = 0, months = 0;
        Console.WriteLine("GetLicenseStatus     = {0}  Status={1} RemainCount={2} RemainDays={3} RemainMonths={4}",
            service.GetLicenseStatus(productID, ref status, ref count, ref days, ref months), status, count, days, months);
        Console.WriteLine("UpdateProtectInfo    = {0}", service.UpdateProtectInfo(productID));

        bool extended = false;
        Console.WriteLine("CheckLicenseExtended = {0}  Extended={1}", service.CheckLicenseExtended(productID, ref extended), extended);
        // The licence code set earlier is released last.
        Console.WriteLine("ReleaseLicenseCode   = {0}", service.ReleaseLicenseCode(productID));
    }
}
