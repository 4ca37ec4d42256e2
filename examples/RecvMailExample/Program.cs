/*
 * Reads a saved mail body from a file and parses it as an activation or a deactivation mail,
 * chosen by the first argument. Both parsers share the RecvMailInfoBase members printed after the
 * branch. Each branch prints its own code list and keeps the result of its licence check. Returns
 * 2 for wrong arguments and 0 otherwise, whatever the checks report.
 */
using System;
using System.IO;
using RalneVia.RecvMail;

// Parses a received licence mail saved as a text file.
// Usage: mono RecvMailExample.exe activate|deactivate <mail.txt>
class Program
{
    static int Main(string[] args)
    {
        // Exactly two arguments are needed, and the first must be one of the two mode words.
        if (args.Length != 2 || (args[0] != "activate" && args[0] != "deactivate"))
        {
            Console.Error.WriteLine("usage: RecvMailExample.exe activate|deactivate <mail.txt>");
            return 2;
        }
        string body = File.ReadAllText(args[1]);
        RecvMailInfoBase info;
        bool licenseInfoOk;
        if (args[0] == "activate")
        {
            ActivateInfo activate = new ActivateInfo();
            activate.ImportBody(body);
            // The check is made here, right after parsing, and printed later with the shared
            // fields.
            licenseInfoOk = activate.CheckLicenseInfo();
            Console.WriteLine("PcCode             : {0}", string.Join(", ", activate.PcCode));
            info = activate;
        }
        else
        {
            DeactivateInfo deactivate = new DeactivateInfo();
            deactivate.ImportBody(body);
            licenseInfoOk = deactivate.CheckLicenseInfo();
            Console.WriteLine("DeactCode          : {0}", string.Join(", ", deactivate.DeactCode));
            info = deactivate;
        }
        Console.WriteLine("Lang               : {0}", info.Lang);
        Console.WriteLine("User               : {0}", info.User);
        Console.WriteLine("Company            : {0}", info.Company);
        Console.WriteLine("Product            : {0}", string.Join(", ", info.Product));
        Console.WriteLine("SerialNo           : {0}", string.Join(", ", info.SerialNo));
        Console.WriteLine("CheckUserAndCompany: {0}", info.CheckUserAndCompany());
        Console.WriteLine("CheckLicenseInfo   : {0}", licenseInfoOk);
        Console.WriteLine("GetSerialType      : {0}", info.GetSerialType());
        return 0;
    }
}
