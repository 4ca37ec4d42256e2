/*
 * Runs a Windows service that listens on a loopback TCP port and serves license requests one
 * connection at a time on a single worker thread. Each request starts with a "Type" line and a
 * "Command" line. Handlers then read product-specific lines and reply with a return code and a
 * "Key: value" body closed by an "End: " line. Most handlers load a per-product plug-in assembly
 * through reflection, cache it in instanceInfo, and call its methods by name. Request handling and
 * EndService share protectKitIF, currentProductID and replyManager, and they take turns through
 * replyManagerEvent. Stopping works by sending a Quit command to the service's own listener, which
 * wakes the worker blocked in accept before the worker is joined.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RalneVia;
using Miranda.Utility.Log;

namespace PRIRORIOLicenseService
{
    /// <summary>
    /// Process entry point that hands a single LicenseService instance to the service control
    /// manager.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new LicenseService()
            };
            // Blocks until the service control manager stops the service; OnStart and OnStop are
            // called from inside this call.
            ServiceBase.Run(ServicesToRun);
        }
    }

    #region Installer

    /// <summary>
    /// Registers the service under "PRIRORIOLicenseService", running as LocalSystem.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Holds components created by the designer pattern; it stays null here because
        /// InitializeComponent never assigns it, so Dispose skips it.
        /// </summary>
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs under the LocalSystem account, so the username and password stay null. The
        /// installer registers the service under the name, display name and description shown.
        /// </summary>
        private void InitializeComponent()
        {

            this.serviceProcessInstaller = new ServiceProcessInstaller();
            this.serviceInstaller = new ServiceInstaller();

            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;

            this.serviceInstaller.Description = "PRIRORIOLicenseService";
            this.serviceInstaller.DisplayName = "PRIRORIOLicenseService";
            this.serviceInstaller.ServiceName = "PRIRORIOLicenseService";


            this.Installers.AddRange(new Installer[] {
            this.serviceProcessInstaller,
            this.serviceInstaller});
        }
    }

    #endregion Installer

    #region LicenseService

    /// <summary>
    /// Service object whose OnStart opens the listener and starts the worker thread, and whose
    /// OnStop shuts the worker down and disposes the loaded plug-in.
    /// </summary>
    public class LicenseService : ServiceBase
    {
        #region Class member

        private System.ComponentModel.IContainer components;

        private TcpListener listener;
        private Thread workerThread;
        /// <summary>
        /// Read only at the top of the DoWork loop. While the worker is blocked in AcceptTcpClient,
        /// setting it has no effect until a connection arrives, which is why EndService connects
        /// and sends Quit.
        /// </summary>
        private bool quitThreadFlag;
        /// <summary>
        /// Server-side channel reused for every accepted client; SetTcpClient switches it to the
        /// current connection. Every handler reads its extra request lines from this same object.
        /// </summary>
        private TcpRequestReply replyManager = new TcpRequestReply();
        /// <summary>
        /// Created signaled and auto-resetting, so it admits one holder at a time. DoWork holds it
        /// for a whole request and EndService holds it while disposing the plug-in.
        /// </summary>
        private static AutoResetEvent replyManagerEvent = new AutoResetEvent(true);
        /// <summary>
        /// Cache of assemblies already loaded per product ID, so a product's DLL is found here
        /// before LoadFrom is tried again. Entries are added only on a fully successful load and
        /// removed by ClearProtectKitInfo.
        /// </summary>
        private List<InstanceInfo> instanceInfo = new List<InstanceInfo>();
        /// <summary>
        /// Product whose plug-in instance is in protectKitIF. Empty means no instance is loaded,
        /// and Initialize compares against it to skip reloading.
        /// </summary>
        private string currentProductID = string.Empty;
        /// <summary>
        /// Plug-in instance of type IF{id}.ProtectKitIFComp. It has no static type here, so every
        /// call goes through GetType().GetMethod(...).Invoke.
        /// </summary>
        private object protectKitIF;

        #endregion Class member

        #region Class member(Client , Server)

        /// <summary>
        /// Loopback address and port, shared by the listener in StartService and by the client
        /// connection EndService uses to send Quit.
        /// </summary>
        public const string IP_ADDRESS = "127.0.0.1";
        public const int USEPORT = 50253;

        #endregion Class member(Client , Server)

        #region Class member(ProtectKit)

        /// <summary>
        /// Plug-in Initialize codes. -1 becomes PK_INITIALIZE_ERR, and 1 through 5 are shifted by
        /// 1000 to stay apart from this service's own codes. For example, 5 is reported as 1005.
        /// </summary>
        private const int PK_INIT_OTHER_ERR = -1;
        private const int PK_INIT_DDSCM_ERR = 1;
        private const int PK_INIT_INFOFILE_ERR = 5;
        private const int PK_INIT_ERR_ADDVAL = 1000;
        /// <summary>
        /// Format strings filled with the product ID. For "01" they give type
        /// IF01.ProtectKitIFComp, if01.dll, info01.dll and info01_base.dll.
        /// </summary>
        private const string PKIF_INSTANCE_TYPENAME = "IF{0}.ProtectKitIFComp";
        private const string PRODUCTINFO_DLL = "info{0}.dll";
        private const string PRODUCTINFO_BASE_DLL = "info{0}_base.dll";
        private const string PROTECTKITIF_DLL = "if{0}.dll";

        #endregion Class member(ProtectKit)

        #region Constructor

        public LicenseService()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region Event process

        /// <summary>
        /// Initializes logging first so that later failures, including those in StartService, can
        /// be logged.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Logs go to a "Log" folder under the license home, in a file named after the
            // application's product name. The two numeric arguments are passed through to
            // LogWriter unchanged.
            string logFilePath = Path.Combine(LicenseDefine.GetTALLETRALicenseHome(), "Log");
            string logFileName = Path.ChangeExtension(Application.ProductName, ".log");
            LogWriter.Initialize(logFilePath, logFileName, 1, 5);
            LogWriter.Log("TALLETRA License Service Start");

            // Unhandled exceptions in the current AppDomain, including those on the worker thread,
            // are logged through Application_UnhandledException.
            Thread.GetDomain().UnhandledException += new System.UnhandledExceptionEventHandler(Application_UnhandledException);

            StartService();
        }

        /// <summary>
        /// Stops the worker and disposes the plug-in before writing the final log line.
        /// </summary>
        protected override void OnStop()
        {
            EndService();
            LogWriter.Log("TALLETRA License Service End");
        }

        #endregion Event process

        #region UnhandledException process

        /// <summary>
        /// Logs message and stack trace only when the thrown object is an Exception. Anything else
        /// is ignored.
        /// </summary>
        public static void Application_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exceptionObject;

            if ((exceptionObject = e.ExceptionObject as Exception) != null)
                LogWriter.Error("Detected UnhandledException\r\n" + "ErrorInfo=>" + exceptionObject.Message + "\r\nStackTrace=>" + exceptionObject.StackTrace);
        }

        #endregion UnhandledException process

        #region Service

        #region Function : StartService

        /// <summary>
        /// A failure here, such as the port already being taken, is only logged. OnStart still
        /// returns normally, workerThread stays null, and EndService's null check then skips the
        /// shutdown exchange.
        /// </summary>
        public void StartService()
        {
            try
            {
                System.Net.IPAddress ipAddr = System.Net.IPAddress.Parse(IP_ADDRESS);
                listener = new TcpListener(ipAddr, USEPORT);
                listener.Start();

                // The listener is started before the worker thread, so AcceptTcpClient in DoWork
                // always sees a started listener.
                workerThread = new Thread(new ThreadStart(this.DoWork));
                workerThread.Start();
            }
            catch (Exception ex)
            {
                LogWriter.Error("JalleVia start exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                return;
            }
        }

        #endregion Function : StartService

        #region Function : EndService

        /// <summary>
        /// Shutdown runs in three stages. It first sends Quit over a fresh client connection to
        /// wake the worker blocked in accept, then joins the worker if the exchange succeeded, and
        /// finally disposes the plug-in under replyManagerEvent. Any nonzero ret from the exchange
        /// skips the join.
        /// </summary>
        public void EndService()
        {
            int ret = 0;

            #region Send QuitCommand

            // Without a live worker nothing is accepting on the port, so the Quit exchange is
            // skipped and ret stays 0.
            if (workerThread != null && workerThread.IsAlive)
            {
                ManualResetEvent endEvent = null;
                TcpRequestReply mngReqRep = new TcpRequestReply();
                // Initializes a separate client-side TcpRequestReply with the shared connect, send
                // and receive timeouts. Connecting happens only if initialization returned 0.
                ret = mngReqRep.InitializeClient(IP_ADDRESS, USEPORT, ref endEvent, LicenseDefine.CONNECT_TIMEOUT, LicenseDefine.SEND_TIMEOUT, LicenseDefine.RECV_TIMEOUT);

                if (ret == 0)
                    ret = mngReqRep.ConnectService();

                if (ret == 0)
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();
                        // The request body is a "Command: Quit" line followed by the "End: "
                        // terminator line.
                        sb.Append("Command: Quit\r\n");
                        sb.Append("End: \r\n");
                        ret = mngReqRep.SendRequest(sb.ToString());

                        if (ret != 0)
                        {
                            LogWriter.Error("Send Request Error (ret={0})", ret.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        ret = (int)Error.INTERNAL_ERR;
                        LogWriter.Error("EndService exception(Send request)\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                    }

                    // Closes the connection at once when sending failed, because the reply-reading
                    // block below is then skipped and would not close it.
                    if (ret != 0)
                    {
                        mngReqRep.Close();
                    }
                }

                if (ret == 0)
                {
                    string[] cmdStrList = null;

                    try
                    {
                        // The reply's first line must read "Type: Reply"; any other key or value
                        // yields a format error.
                        ret = RecvAndCheckData(mngReqRep, ref cmdStrList, "Type", "Reply");

                        if (ret != 0)
                        {
                            LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        ret = (int)Error.INTERNAL_ERR;
                        LogWriter.Error("EndService exception(Receive Reply)\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                    }

                    mngReqRep.Close();
                }
            }

            #endregion Send QuitCommand

            #region Wait End Server Process

            // Joins only after a successful Quit exchange. At that point the worker has set the
            // flag itself and will leave its loop, stop the listener and end. Setting the flag
            // here as well covers a worker that is between connections.
            if (ret == 0 && workerThread != null && workerThread.IsAlive)
            {
                quitThreadFlag = true;
                workerThread.Join();
                workerThread = null;
            }

            #endregion Wait End Server Process

            // When the join was skipped the worker may still be serving a request, so the plug-in
            // is disposed only while no request holds replyManagerEvent.
            replyManagerEvent.WaitOne();
            // The finally re-signals the event even if DisposeProtect throws, so a worker that is
            // still running is not left blocked.
            try
            {
                DisposeProtectIF();
            }
            finally
            {
                replyManagerEvent.Set();
            }
        }

        #endregion Function : EndService

        #region Function : Server Process

        /// <summary>
        /// Server loop run on workerThread. For each connection it reads Type and Command,
        /// dispatches to a handler that reads its own further lines, then sends one reply. Only one
        /// request is handled at a time.
        /// </summary>
        public void DoWork()
        {
            int ret = 0;
            TcpClient client = null;
            string[] cmdStrList = null;
            string type = string.Empty;
            string command = string.Empty;
            ManualResetEvent winEvent = null;

            // A failed server initialization is only logged. The loop below still runs.
            ret = replyManager.InitializeServer(ref winEvent, LicenseDefine.SEND_TIMEOUT, LicenseDefine.RECV_TIMEOUT);

            if (ret != 0)
            {
                LogWriter.Error("Server initialize error (ret={0})", ret.ToString());
            }

            // Builds a path string from the current environment path plus the x86 bin folders of
            // products 00, 01, 20 and 30, and applies it through SetEnvPath. A failure is only
            // logged.
            string envPath = LicenseDefine.GetEnvPath();
            envPath += ";" + LicenseDefine.GetBinX86FolderPath("00");
            envPath += ";" + LicenseDefine.GetBinX86FolderPath("01");
            envPath += ";" + LicenseDefine.GetBinX86FolderPath("20");
            envPath += ";" + LicenseDefine.GetBinX86FolderPath("30");

            if (!LicenseDefine.SetEnvPath(envPath))
            {
                LogWriter.Error("Set Path failed.(path={0})", envPath);
            }

            // The flag is tested only between connections. Quit, an exception, or EndService
            // setting it all take effect after the current request finishes.
            while (!quitThreadFlag)
            {
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception ex)
                {
                    LogWriter.Error("Accept to client error\r\n" + "ErrorInfo => " + ex.Message + "\r\nStackTrace => " + ex.StackTrace);
                }

                string bodyStr = string.Empty;
                // Takes the shared event before touching replyManager or the plug-in. The finally
                // below releases it after every request, including when the break path is taken.
                replyManagerEvent.WaitOne();

                try
                {
                    replyManager.SetTcpClient(ref client);
                    // The first line needs the key "Type" with any value, and the second the key
                    // "Command". For example, "Type: Request" then "Command: GetLicenseStatus",
                    // after which the handler reads "ProductID: 01".
                    ret = RecvAndCheckData(replyManager, ref cmdStrList, "Type", string.Empty);

                    if (ret == 0)
                        type = cmdStrList[1].Trim();

                    if (ret == 0)
                    {
                        ret = RecvAndCheckData(replyManager, ref cmdStrList, "Command", string.Empty);

                        if (ret == 0)
                            command = cmdStrList[1].Trim();
                    }

                    if (ret == 0)
                    {
                        // When the type is anything other than "Request", ret stays 0 and the
                        // reply body holds only the "End: " line.
                        if (type.Equals("Request"))
                        {
                            if (command.Equals("GetPcInfo"))
                            {
                                string pcID = string.Empty;
                                ret = this.GetPcInfo(ref pcID);

                                if (ret == 0)
                                    bodyStr += "PcID: " + pcID + "\r\n";
                            }
                            else if (command.Equals("SetLicenseCode"))
                            {
                                ret = this.SetLicenseCode();
                            }
                            else if (command.Equals("ReleaseLicenseCode"))
                            {
                                ret = this.ReleaseLicenseCode();
                            }
                            else if (command.Equals("GetLicenseStatus"))
                            {
                                int licenseStatus = 0;
                                int remainCount = -1;
                                int remainDays = -1;
                                int remainMonths = -1;
                                ret = this.GetLicenseStatus(ref licenseStatus, ref remainCount, ref remainDays, ref remainMonths);

                                if (ret == 0)
                                {
                                    bodyStr += "LicenseStatus: " + licenseStatus.ToString() + "\r\n";
                                    bodyStr += "RemainCount: " + remainCount.ToString() + "\r\n";
                                    bodyStr += "RemainDays: " + remainDays.ToString() + "\r\n";
                                    bodyStr += "RemainMonths: " + remainMonths.ToString() + "\r\n";
                                }
                            }
                            else if (command.Equals("UpdateProtectInfo"))
                            {
                                ret = this.UpdateProtectInfo();
                            }
                            else if (command.Equals("CheckLicenseExtended"))
                            {
                                string extended = bool.FalseString;
                                ret = this.CheckLicenseExtended(ref extended);

                                if (ret == 0)
                                    bodyStr += "Extended: " + extended + "\r\n";
                            }
                            else if (command.Equals("Quit"))
                            {
                                // The reply is still sent. The loop then ends at its next check
                                // because the flag is set.
                                quitThreadFlag = true;
                            }
                            else
                            {
                                ret = (int)Error.NOT_SUPPORT_COMMAND;
                            }
                        }
                    }

                    // Every reply body, even after an error, ends with the "End: " line. The
                    // status travels separately as SendReply's first argument.
                    bodyStr += "End: \r\n";

                    ret = replyManager.SendReply(ret, bodyStr);
                }
                catch (Exception ex)
                {
                    // Any exception, including one from a handler's Initialize call or from
                    // DisposeProtect, ends the server loop for good. After finally re-signals the
                    // event, the listener is stopped.
                    quitThreadFlag = true;
                    LogWriter.Error("Request and Reply exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                    break;
                }
                finally
                {
                    replyManagerEvent.Set();
                }
            }

            // Once stopped, the listener accepts no more connections.
            listener.Stop();
        }

        #endregion Function : Server Process

        #region Function : Common

        /// <summary>
        /// Reads one request line through RecvData and expects exactly two parts, a key and a
        /// value. A non-empty cmdStr must equal the trimmed key and a non-empty prmStr the trimmed
        /// value. Passing string.Empty skips that check, so ("Type", "") accepts any type value. It
        /// returns 0 or a transport or format error code.
        /// </summary>
        private int RecvAndCheckData(TcpRequestReply reqMng, ref string[] cmdStrList, string cmdStr, string prmStr)
        {
            int ret = 0;
            ret = reqMng.RecvData(ref cmdStrList);

            if (ret != 0)
                return ret;

            if (cmdStrList == null)
                return (int)Error.COMMUNICATION_FORMAT_ERR;

            if (2 != cmdStrList.Length)
                return (int)Error.COMMUNICATION_FORMAT_ERR;

            if (!string.IsNullOrEmpty(cmdStr) && !cmdStr.Equals(cmdStrList[0].Trim()))
                return (int)Error.COMMUNICATION_FORMAT_ERR;

            if (!string.IsNullOrEmpty(prmStr))
            {
                if (!prmStr.Equals(cmdStrList[1].Trim()))
                    ret = (int)Error.COMMUNICATION_FORMAT_ERR;
            }

            return ret;
        }

        /// <summary>
        /// Makes protectKitIF an initialized plug-in for productID. The same ID as currentProductID
        /// returns 0 at once without reloading. An empty ID while nothing is loaded also returns 0
        /// and leaves protectKitIF null, which handlers then report as INTERNAL_ERR.
        /// </summary>
        private int Initialize(string productID)
        {
            int ret = 0;

            if (currentProductID.Equals(productID))
                return ret;

            // The ID is built into file and folder names below, so anything that is not a plain
            // file-name part is rejected before any path is formed.
            if (!IsProductIDFileNamePart(productID))
            {
                ret = (int)Error.COMMUNICATION_FORMAT_ERR;
                LogWriter.Error("Communication format error (ret={0})", ret.ToString());
                return ret;
            }

            // The previous product's instance is disposed before switching. Exceptions from
            // DisposeProtect are not caught here and propagate to the caller.
            DisposeProtectIF();

            if (ret == 0)
                ret = LoadDynamicDll(productID);

            if (ret == 0)
            {
                // currentProductID is set before plug-in initialization. If initialization fails,
                // the block below clears it and drops the instance without calling DisposeProtect.
                currentProductID = productID;
                ret = InitializeProtectIF(productID);
            }

            if (ret != 0)
            {
                currentProductID = string.Empty;
                protectKitIF = null;
            }

            return ret;
        }

        /// <summary>
        /// Accepts IDs such as "01" and rejects null, any ID containing characters invalid in file
        /// names such as '\\' or '/', and the names "." and "..". The dot names are checked
        /// separately because they contain no invalid character.
        /// </summary>
        private static bool IsProductIDFileNamePart(string productID)
        {
            if (productID == null)
                return false;

            return productID.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && productID != "."
                && productID != "..";
        }

        /// <summary>
        /// Finds the product's assembly in instanceInfo, or loads bin folder\if{id}.dll with
        /// Assembly.LoadFrom. It then creates a new plug-in instance on every call. A newly loaded
        /// assembly is cached only when the instance was created. It returns FILE_LOAD_ERR,
        /// INITIALIZE_ERR or INTERNAL_ERR on failure.
        /// </summary>
        private int LoadDynamicDll(string productID)
        {
            int ret = 0;

            try
            {
                Assembly assembly = null;
                bool exist = false;

                for (int i = 0; i < instanceInfo.Count; i++)
                {
                    if (instanceInfo[i].ProductID.Equals(productID))
                    {
                        currentProductID = productID;
                        assembly = instanceInfo[i].Assembly;
                        exist = true;
                        break;
                    }
                }

                if (assembly == null)
                {
                    string libDir = LicenseDefine.GetBinX86FolderPath(productID);
                    string dllPath = Path.Combine(libDir, string.Format(PROTECTKITIF_DLL, productID));

                    if (File.Exists(dllPath))
                    {
                        // Removing an entry from instanceInfo does not unload the assembly, since
                        // assemblies cannot be unloaded from an AppDomain. A later call simply
                        // loads from the same path again.
                        assembly = Assembly.LoadFrom(dllPath);
                    }
                    else
                    {
                        ret = (int)Error.FILE_LOAD_ERR;
                        LogWriter.Error("File load error (file={0})", dllPath);
                    }
                }

                if (ret == 0 && assembly != null)
                {
                    string typeName = string.Format(PKIF_INSTANCE_TYPENAME, productID);
                    // CreateInstance returns null when the assembly has no type with this name,
                    // which is reported as INITIALIZE_ERR.
                    protectKitIF = assembly.CreateInstance(typeName);

                    if (protectKitIF == null)
                    {
                        ret = (int)Error.INITIALIZE_ERR;
                        LogWriter.Error("Protect initialize error (TypeName={0})", typeName);
                    }
                }

                // exist is true only for cache hits, so each product ID appears in the list at
                // most once.
                if (ret == 0 && !exist)
                {
                    InstanceInfo info = new InstanceInfo();
                    info.ProductID = productID;
                    info.Assembly = assembly;
                    instanceInfo.Add(info);
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Load dynamic dll exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            return ret;
        }

        /// <summary>
        /// Calls the plug-in's Initialize(string, string) with bare file names, if{id}.dll and
        /// info{id}.dll, not full paths. The result is mapped so that 0 stays success, -1 becomes
        /// PK_INITIALIZE_ERR, 1–5 become 1001–1005, and any other value passes through unchanged. A
        /// missing method or a non-int result throws and is reported as INTERNAL_ERR.
        /// </summary>
        private int InitializeProtectIF(string productID)
        {
            int ret = 0;

            string infoDll = string.Format(PRODUCTINFO_DLL, productID);
            string ifDll = string.Format(PROTECTKITIF_DLL, productID);

            try
            {
                Type t = protectKitIF.GetType();
                ret = (int)t.GetMethod("Initialize", new Type[] { typeof(string), typeof(string) })
                    .Invoke(protectKitIF, new object[] { ifDll, infoDll });

                if (PK_INIT_OTHER_ERR == ret)
                {
                    ret = (int)Error.PK_INITIALIZE_ERR;
                    LogWriter.Error("Protect initialize error (ifDll={0}, infoDll={1})", ifDll, infoDll);
                }
                else if (PK_INIT_DDSCM_ERR <= ret && PK_INIT_INFOFILE_ERR >= ret)
                {
                    ret += PK_INIT_ERR_ADDVAL;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Initialize I/F exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            return ret;
        }

        /// <summary>
        /// Calls the plug-in's parameterless DisposeProtect when an instance exists, then clears
        /// both the instance and currentProductID. Exceptions from DisposeProtect are not caught
        /// here.
        /// </summary>
        private void DisposeProtectIF()
        {
            if (protectKitIF != null)
            {
                protectKitIF.GetType().GetMethod("DisposeProtect").Invoke(protectKitIF, null);
            }

            currentProductID = string.Empty;
            protectKitIF = null;
        }

        #endregion Function : Common

        #region Function : Process

        /// <summary>
        /// Reads a "ProductID" line, then an "Expiration" line that must parse as 0 or 1. With 0 it
        /// calls QueryPcID and with 1 QueryNextPcID. A null or empty ID is an error whose code
        /// depends on which query was used. For example, "Expiration: 2" or "Expiration: x" gives
        /// COMMUNICATION_FORMAT_ERR before any plug-in is loaded.
        /// </summary>
        private int GetPcInfo(ref string pcID)
        {
            int ret = 0;
            string[] cmdStrList = null;
            string productID = string.Empty;
            int expiration = 0;
            string type = string.Empty;

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "ProductID", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            productID = cmdStrList[1].Trim();

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "Expiration", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            if (!int.TryParse(cmdStrList[1].Trim(), out expiration))
            {
                ret = (int)Error.COMMUNICATION_FORMAT_ERR;
                LogWriter.Error("Communication format error (ret={0})", ret.ToString());
                return ret;
            }

            if (expiration == 0)
            {
                type = "QueryPcID";
            }
            else if (1 == expiration)
            {
                type = "QueryNextPcID";
            }
            else
            {
                ret = (int)Error.COMMUNICATION_FORMAT_ERR;
                LogWriter.Error("Communication format error (ret={0})", ret.ToString());
                return ret;
            }

            LogWriter.Log("Request[{0}] Expiration={1}, ProductID={2}, MemoryInfo=[{3}]", "GetPcInfo", expiration.ToString(), productID, MemoryUtil.GetMemoryInfoString());

            // The plug-in is loaded only after all request lines have been read and validated, so
            // a malformed request never disposes the currently loaded product.
            ret = Initialize(productID);

            if (ret != 0)
            {
                LogWriter.Error("Initialize I/F error (ret={0})", ret.ToString());
                return ret;
            }

            try
            {
                if (protectKitIF != null)
                {
                    // The method name chosen above is invoked with no arguments, and its result is
                    // cast to string.
                    object response = protectKitIF.GetType().GetMethod(type).Invoke(protectKitIF, null);
                    pcID = (string)response;

                    if (string.IsNullOrEmpty(pcID))
                    {
                        if (expiration == 0)
                            ret = (int)Error.PK_GET_PCID_ERR;
                        else
                            ret = (int)Error.PK_GET_NEXTPCID_ERR;

                        LogWriter.Error("Get PcID error (ret={0})", ret.ToString());
                    }
                    else
                    {
                        LogWriter.Log("Response[{0}] PcID={1}, ProductID={2}, MemoryInfo=[{3}]", "GetPcInfo", pcID, productID, MemoryUtil.GetMemoryInfoString());
                    }
                }
                else
                {
                    ret = (int)Error.INTERNAL_ERR;
                    LogWriter.Error("No I/F error (ret={0})", ret.ToString());
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Get PcID exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            return ret;
        }

        /// <summary>
        /// Reads "ProductID", then "Expiration" (0 or 1), then "LicenseCode". With 0 it calls
        /// SetPassword and with 1 SetNextPassword, each taking the code. Only if that returns true
        /// is Finish called, and Finish must also return true. Each failing step has its own error
        /// code.
        /// </summary>
        private int SetLicenseCode()
        {
            int ret = 0;
            string[] cmdStrList = null;
            string productID = string.Empty;
            int expiration = 0;
            string type = string.Empty;
            string licenseCode = string.Empty;

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "ProductID", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            productID = cmdStrList[1].Trim();

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "Expiration", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            if (!int.TryParse(cmdStrList[1].Trim(), out expiration))
            {
                ret = (int)Error.COMMUNICATION_FORMAT_ERR;
                LogWriter.Error("Communication format error (ret={0})", ret.ToString());
                return ret;
            }

            if (expiration == 0)
            {
                type = "SetPassword";
            }
            else if (1 == expiration)
            {
                type = "SetNextPassword";
            }
            else
            {
                ret = (int)Error.COMMUNICATION_FORMAT_ERR;
                LogWriter.Error("Communication format error (ret={0})", ret.ToString());
                return ret;
            }

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "LicenseCode", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            licenseCode = cmdStrList[1].Trim();

            // The license code is written as "***" so that it never appears in the log.
            LogWriter.Log("Request[{0}] Expiration={1}, LicenseCode={2}, ProductID={3}, MemoryInfo=[{4}]", "SetLicenseCode", expiration.ToString(), "***", productID, MemoryUtil.GetMemoryInfoString());

            ret = Initialize(productID);

            if (ret != 0)
            {
                LogWriter.Error("Initialize I/F error (ret={0})", ret.ToString());
                return ret;
            }

            try
            {
                if (protectKitIF != null)
                {
                    Type t = protectKitIF.GetType();
                    object response = t.GetMethod(type, new Type[] { typeof(string) }).Invoke(protectKitIF, new object[] { licenseCode });

                    if (!(bool)response)
                    {
                        if (expiration == 0)
                            ret = (int)Error.PK_SET_PASSWORD_ERR;
                        else
                            ret = (int)Error.PK_SET_NEXTPASSWORD_ERR;

                        LogWriter.Error("Set LicenseCode error (ret={0})", ret.ToString());
                    }
                    else
                    {
                        // Finish runs only after a successful set. A false result is reported as
                        // PK_FINISH_ERR even though the set call itself succeeded.
                        response = t.GetMethod("Finish").Invoke(protectKitIF, null);

                        if (!(bool)response)
                        {
                            ret = (int)Error.PK_FINISH_ERR;
                            LogWriter.Error("Set LicenseCode error (ret={0})", ret.ToString());
                        }
                        else
                        {
                            LogWriter.Log("Response[{0}] Result={1}, ProductID={2}, MemoryInfo=[{3}]", "SetLicenseCode", response.ToString(), productID, MemoryUtil.GetMemoryInfoString());
                        }
                    }
                }
                else
                {
                    ret = (int)Error.INTERNAL_ERR;
                    LogWriter.Error("No I/F error (ret={0})", ret.ToString());
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Set LicenseCode exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            return ret;
        }

        /// <summary>
        /// Resets a product's license data without calling the plug-in. It copies info{id}_base.dll
        /// over info{id}.dll in the product's bin folder, then clears cached plug-in state. A
        /// missing base file gives PK_INFOFILE_ERR and nothing is copied.
        /// </summary>
        private int ReleaseLicenseCode()
        {
            int ret = 0;
            string[] cmdStrList = null;
            string productID = string.Empty;
            string productInfoDll = string.Empty;
            string productInfoBaseDll = string.Empty;

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "ProductID", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            productID = cmdStrList[1].Trim();

            LogWriter.Log("Request[{0}] ProductID={1}, MemoryInfo=[{2}]", "ReleaseLicenseCode", productID, MemoryUtil.GetMemoryInfoString());

            // Validated here as well as in Initialize, because this handler builds file paths from
            // the ID without calling Initialize.
            if (!IsProductIDFileNamePart(productID))
            {
                ret = (int)Error.COMMUNICATION_FORMAT_ERR;
                LogWriter.Error("Communication format error (ret={0})", ret.ToString());
                return ret;
            }

            productInfoBaseDll = Path.Combine(LicenseDefine.GetBinX86FolderPath(productID), string.Format(PRODUCTINFO_BASE_DLL, productID));
            productInfoDll = Path.Combine(LicenseDefine.GetBinX86FolderPath(productID), string.Format(PRODUCTINFO_DLL, productID));

            if (!File.Exists(productInfoBaseDll))
            {
                ret = (int)Error.PK_INFOFILE_ERR;
                LogWriter.Error("Release LicenseCode error (ret={0})", ret.ToString());
                return ret;
            }

            try
            {
                // The true argument overwrites an existing info{id}.dll. Any IO failure, such as a
                // locked file, becomes INTERNAL_ERR and skips the cleanup below.
                File.Copy(productInfoBaseDll, productInfoDll, true);
                LogWriter.Log("Response[{0}] ProductID={1}, MemoryInfo=[{2}]", "ReleaseLicenseCode", productID, MemoryUtil.GetMemoryInfoString());
            }
            catch (Exception ex)
            {
                LogWriter.Error("Release LicenseCode exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            // ClearProtectKitInfo acts on currentProductID, which is whichever product was loaded
            // last and not necessarily productID.
            if (ret == 0)
                ClearProtectKitInfo();

            return ret;
        }

        /// <summary>
        /// Calls QueryProtect, QueryRemainCount, QueryRemainDays and QueryRemainMonths in that
        /// order, each cast to int. If any of them throws, ret becomes INTERNAL_ERR. The outputs
        /// already assigned are then not sent, because DoWork writes the body only when ret is 0.
        /// </summary>
        private int GetLicenseStatus(ref int licenseStatus, ref int remainCount, ref int remainDays, ref int remainMonths)
        {
            int ret = 0;
            string[] cmdStrList = null;
            string productID = string.Empty;

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "ProductID", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            productID = cmdStrList[1].Trim();

            LogWriter.Log("Request[{0}] ProductID={1}, MemoryInfo=[{2}]", "GetLicenseStatus", productID, MemoryUtil.GetMemoryInfoString());

            ret = Initialize(productID);

            if (ret != 0)
            {
                LogWriter.Error("Initialize I/F error (ret={0})", ret.ToString());
                return ret;
            }

            try
            {
                if (protectKitIF != null)
                {
                    Type type = protectKitIF.GetType();

                    object response = type.GetMethod("QueryProtect").Invoke(protectKitIF, null);
                    licenseStatus = (int)response;

                    response = type.GetMethod("QueryRemainCount").Invoke(protectKitIF, null);
                    remainCount = (int)response;

                    response = type.GetMethod("QueryRemainDays").Invoke(protectKitIF, null);
                    remainDays = (int)response;

                    response = type.GetMethod("QueryRemainMonths").Invoke(protectKitIF, null);
                    remainMonths = (int)response;

                    LogWriter.Log("Response[{0}] LicenseStatus={1}, RemainCount={2}, RemainDays={3}, RemainMonths={4}, ProductID={5}, MemoryInfo=[{6}]",
                        "GetLicenseStatus", licenseStatus.ToString(), remainCount.ToString(), remainDays.ToString(), remainMonths.ToString(), productID, MemoryUtil.GetMemoryInfoString());
                }
                else
                {
                    ret = (int)Error.INTERNAL_ERR;
                    LogWriter.Error("No I/F error (ret={0})", ret.ToString());
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Get LicenseStatus exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            return ret;
        }

        /// <summary>
        /// Calls the plug-in's Finish and reports PK_FINISH_ERR when it returns false. The result
        /// is logged either way.
        /// </summary>
        private int UpdateProtectInfo()
        {
            int ret = 0;
            string[] cmdStrList = null;
            string productID = string.Empty;

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "ProductID", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            productID = cmdStrList[1].Trim();

            LogWriter.Log("Request[{0}] ProductID={1}, MemoryInfo=[{2}]", "UpdateProtectInfo", productID, MemoryUtil.GetMemoryInfoString());

            ret = Initialize(productID);

            if (ret != 0)
            {
                LogWriter.Error("Initialize I/F error (ret={0})", ret.ToString());
                return ret;
            }

            try
            {
                if (protectKitIF != null)
                {
                    object response = protectKitIF.GetType().GetMethod("Finish").Invoke(protectKitIF, null);

                    if (!(bool)response)
                    {
                        ret = (int)Error.PK_FINISH_ERR;
                        LogWriter.Error("Update ProtectInfo error (ret={0})", ret.ToString());
                    }

                    LogWriter.Log("Response[{0}] Result={1}, ProductID={2}, MemoryInfo=[{3}]", "UpdateProtectInfo", response.ToString(), productID, MemoryUtil.GetMemoryInfoString());
                }
                else
                {
                    ret = (int)Error.INTERNAL_ERR;
                    LogWriter.Error("No I/F error (ret={0})", ret.ToString());
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Update ProtectInfo exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            // On success the cached assembly entry and instance are dropped. The next request for
            // any product therefore goes through LoadFrom, CreateInstance and Initialize again.
            if (ret == 0)
                ClearProtectKitInfo();

            return ret;
        }

        /// <summary>
        /// Remove in current productID information from the list of information that has held.
        /// </summary>
        private void ClearProtectKitInfo()
        {
            //Remove in current productID information from the list
            for (int i = 0; i < instanceInfo.Count; i++)
            {
                // Removes at most one entry and stops at the first match, which holds because
                // LoadDynamicDll adds each product ID only once. If nothing matches,
                // DisposeProtectIF still runs.
                if (instanceInfo[i].ProductID.Equals(currentProductID))
                {
                    instanceInfo.RemoveAt(i);
                    break;
                }
            }

            DisposeProtectIF();
        }

        /// <summary>
        /// Reads a "ProductID" line, loads that product's plug-in, and returns the text form of
        /// QueryIsNextUnlocked. A bool result becomes "True" or "False", matching the
        /// bool.FalseString default that DoWork passes in.
        /// </summary>
        private int CheckLicenseExtended(ref string extended)
        {
            int ret = 0;
            string[] cmdStrList = null;
            string productID = string.Empty;

            ret = RecvAndCheckData(replyManager, ref cmdStrList, "ProductID", string.Empty);

            if (ret != 0)
            {
                LogWriter.Error("Receive data error (ret={0})", ret.ToString());
                return ret;
            }

            productID = cmdStrList[1].Trim();

            LogWriter.Log("Request[{0}] ProductID={1}, MemoryInfo=[{2}]", "CheckLicenseExtended", productID, MemoryUtil.GetMemoryInfoString());

            ret = Initialize(productID);

            if (ret != 0)
            {
                LogWriter.Error("Initialize I/F error (ret={0})", ret.ToString());
                return ret;
            }

            try
            {
                if (protectKitIF != null)
                {
                    object response = protectKitIF.GetType().GetMethod("QueryIsNextUnlocked").Invoke(protectKitIF, null);
                    // A null result would throw here, and that is reported as INTERNAL_ERR by the
                    // catch below.
                    extended = response.ToString();

                    LogWriter.Log("Response[{0}] Extended={1}, ProductID={2}, MemoryInfo=[{3}]", "CheckLicenseExtended", extended, productID, MemoryUtil.GetMemoryInfoString());
                }
                else
                {
                    ret = (int)Error.INTERNAL_ERR;
                    LogWriter.Error("No I/F error (ret={0})", ret.ToString());
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error("Check Extended exception\r\n" + "ErrorInfo=>" + ex.Message + "\r\nStackTrace=>" + ex.StackTrace);
                ret = (int)Error.INTERNAL_ERR;
            }

            return ret;
        }

        #endregion Function : Process

        #region InstanceInfo

        /// <summary>
        /// Cache entry pairing a product ID with the assembly loaded for it. Plug-in instances are
        /// not stored here and are recreated on each load.
        /// </summary>
        private class InstanceInfo
        {
            public string ProductID = string.Empty;
            public Assembly Assembly;
        }

        #endregion InstanceInfo

        #endregion Service

        #region IDisposable

        /// <summary>
        /// Disposes designer components, then the ServiceBase resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the ServiceBase.ServiceName that this instance reports to the service control
        /// manager.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            // 
            // LicenseService
            // 
            this.ServiceName = "Service1";
        }

        #endregion IDisposable
    }

    #endregion LicenseService
}
