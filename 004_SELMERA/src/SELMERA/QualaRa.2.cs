/*
 * Checks licenses in two ways: LicenseNetwork uses a license server through two client objects
 * built over plain BasicHttpBinding, and LicenseStandAlone wraps the exports of a native DLL.
 * LicenseNetwork's usual call order is the constructor, which reads this PC's identifier from the
 * registry; then LicenseInfo or SessionOpen, each of which connects on first use through
 * DoCommect; then StartHeartBeat; and finally SessionClose or Close. The heartbeat runs on its own
 * thread and shares iSession, svc and the volatile stop flag with the caller's thread.
 * LicenseStandAlone resolves every export once in its constructor, and each of its wrappers falls
 * back to a default value when the DLL did not load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Windows.Interop;

using System.ServiceModel;
using System.Threading;
using System.Windows.Threading;
using ServiceReference1;
using System.Threading.Tasks;
using System.Windows;
namespace SELMERA
{
    public class LicenseNetwork
    {
        /// <summary>
        /// This PC's identifier, read from the registry in the constructor. It is passed to both
        /// RegisterLocal2 and Open, and stays empty when the value is missing.
        /// </summary>
        String strGuidLocalPC = "";
        String strLicenseCode = "";
        public DateTime dtLimit;
        public Int16 CustomCode = 0;


        /// <summary>
        /// The Dispatcher handed to StartHeartBeat, which refuses to start without one.
        /// </summary>
        Dispatcher mainThread = null;


        /// <summary>
        /// thWorker is non-null while a heartbeat thread is running. _shouldStop is volatile so
        /// that the worker loop sees a write made by StopHeartBeat on another thread.
        /// </summary>
        Thread thWorker = null;
        volatile bool _shouldStop;
        public string _LicenseProduct = "";
        public string _LicenseUser1 = "";
        public string _LicenseUser2 = "";
        public string _LicenseUser3 = "";
        /// <summary>
        /// Filled from GetCount's iAvailable field, and reset to 0 by every LicenseInfo call.
        /// </summary>
        public int _LicenseCount = 0;
        public  int LicenseCount
        {
            get {
                return _LicenseCount;
            }
        }
        /// <summary>
        /// Filled from GetCount's iRemain field.
        /// </summary>
        public int _LicenseCountAvailable = 0;
        /// <summary>
        /// The total minus the remaining count. For example, a total of 10 with 3 remaining gives 7
        /// used.
        /// </summary>
        public int LicenseCountUsed
        {
            get
            {
                return _LicenseCount - _LicenseCountAvailable;
            }
        }

        public string LicenseUser1
        {
            get
            {
                return _LicenseUser1;
            }
        }
        public string LicenseUser2
        {
            get
            {
                return _LicenseUser2;
            }
        }

        String strServer = "";
        ServiceReference1.Service2Client svc;
        ServiceReference3.Service3Client svc3;
        /// <summary>
        /// 0 means no open session. Any non-zero value returned by Open is treated as an open
        /// session.
        /// </summary>
        Int64 iSession = 0;
        public string StatusText = "";

        /// <summary>
        /// Only stores its arguments and reads the registry; no server is contacted here. If the
        /// identifier is missing, a message box is shown and the server address is kept exactly as
        /// given, even when it is empty.
        /// </summary>
        public LicenseNetwork(String strLicenseCode_, String strServer_, string strUser, string strPass)
        {
            StatusText = "";
            strLicenseCode = strLicenseCode_;
            strServer = strServer_;

            // Opens the 32-bit registry view explicitly, so the same key is read whether the
            // process runs as 32-bit or 64-bit.
            RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey regConf = reg.OpenSubKey(@"SOFTWARE\alnovel");
            if (regConf != null) strGuidLocalPC = (String)regConf.GetValue("localTestBin1");

            if (regConf == null || String.IsNullOrEmpty(strGuidLocalPC))
            {
                System.Windows.MessageBox.Show("PC識別がありません");
            }
            else if (String.IsNullOrEmpty(strServer))
                strServer = "http://license-server.example/NetLicense/Service2.svc";

        }





        /// <summary>
        /// Blocks the finalizer thread until Close's task completes, so an open session has its
        /// heartbeat stopped and its server session closed before svc is dropped.
        /// </summary>
        ~LicenseNetwork()
        {
            Close().Wait();
            svc = null;
        }

        /// <summary>
        /// Stops the heartbeat before closing so the worker thread cannot send HeartBeat for a
        /// session that is being closed. iSession is reset even when there was no client.
        /// </summary>
        public async Task Close()
        {
            if (iSession != 0 && svc != null)
            {
                StopHeartBeat();
                await svc.CloseAsync(iSession);
            }
            iSession = 0;
        }
        /// <summary>
        /// Builds both clients on the thread pool and returns true. Constructing a client does not
        /// contact the server, so a false result comes only from construction itself, such as a
        /// server address that cannot be parsed. On failure only svc is cleared.
        /// </summary>
        public async Task<bool> DoCommect()
        {
            return await Task.Run(() =>
            {
                try
                {
                    BasicHttpBinding objBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    EndpointAddress objEndpoint = new EndpointAddress(strServer);
                    objBinding.OpenTimeout = new TimeSpan(0, 0, 30);
                    svc = new Service2Client(objBinding, objEndpoint);

                    // The second service's address is derived from the first one. For example,
                    // ".../Service2.svc" becomes ".../Service3.svc". An address that does not
                    // contain "Service2.svc" is used unchanged for both clients.
                    String str3 = strServer;
                    str3 = str3.Replace("Service2.svc", "Service3.svc");
                    BasicHttpBinding objBinding3 = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    EndpointAddress objEndpoint3 = new EndpointAddress(str3);
                    objBinding3.OpenTimeout = new TimeSpan(0, 0, 30);
                    svc3 = new ServiceReference3.Service3Client(objBinding3, objEndpoint3);
                    return true;
                }
                catch (Exception e)
                {
                    StatusText = "ライセンスサーバーに接続出来ません";
                    svc = null;
                    return false;
                }
            }
            );
        }
        /// <summary>
        /// Reflects only the local iSession value; the server is not asked.
        /// </summary>
        public bool IsSessionRunning()
        {
            return iSession != 0;
        }
        /// <summary>
        /// Clears every cached field first, so a failed call leaves defaults rather than stale
        /// data. It connects lazily, then awaits GetInfo and GetCount one after the other. Any
        /// exception from either call sets StatusText and returns false.
        /// </summary>
        public async Task<bool> LicenseInfo()
        {
            _LicenseProduct = "";
            _LicenseUser1 = "";
            _LicenseUser2 = "";
            _LicenseUser3 = "";
            _LicenseCount = 0;
            _LicenseCountAvailable = 0;
            dtLimit = DateTime.MinValue;
            CustomCode = 0;
            if (svc == null)
            {
                await DoCommect();
            }
            if (svc == null) return false;

            GetInfoResponse res1 = new GetInfoResponse();
            GetCountResponse res2 = new GetCountResponse();
            try
            {
                res1 = await svc.GetInfoAsync(new GetInfoRequest(strLicenseCode));
                res2 = await svc.GetCountAsync(new GetCountRequest(strLicenseCode));
            }
            catch
            {
                StatusText = "ライセンスサーバーに接続出来ません";
                return false;
            }
            // The fields are copied only after both calls have succeeded, so a partial reply never
            // overwrites the cleared values.
            _LicenseProduct = res1.strProduct;
            _LicenseUser1 = res1.strLicense1;
            _LicenseUser2 = res1.strLicense2;
            _LicenseUser3 = res1.strLicense3;
            dtLimit = res1.dayLimite;
            CustomCode = res1.sCustomCode;

            _LicenseCount = res2.iAvailable;
            _LicenseCountAvailable = res2.iRemain;
            return true;
        }
        /// <summary>
        /// Returns true immediately, without contacting the server, when a session is already open.
        /// Otherwise it connects if needed, registers this PC through the second service, and then
        /// opens the session. Open is a synchronous call, so it blocks the awaiting context. On an
        /// exception iSession stays 0 and the method returns false.
        /// </summary>
        public async Task<bool> SessionOpen()    // クライアントを追加
        {
            if (iSession == 0)
            {
                try
                {
                    if (svc == null)
                    {
                        await DoCommect();
                    }
                    if (svc == null) return false;
                    // Registration runs before Open. svc3 is set whenever svc is, because
                    // DoCommect assigns both clients before it returns true.
                    await svc3.RegisterLocal2Async(strGuidLocalPC, Environment.MachineName);
                    iSession = svc.Open("dmy", strLicenseCode, strGuidLocalPC);
                }
                catch (System.Exception e)
                {
                    StatusText = "ライセンスサーバーに接続出来ません";
                }
            }
            return (iSession != 0);
        }
        /// <summary>
        /// The same sequence as Close but without the svc null check; an open session implies that
        /// svc was set when Open ran.
        /// </summary>
        public async Task SessionClose()         // クライアントを削除
        {
            if (iSession != 0)
            {
                StopHeartBeat();
                await svc.CloseAsync(iSession);
            }
            iSession = 0;
        }
        /// <summary>
        /// True once the clients have been built. Whether the server is reachable is not checked.
        /// </summary>
        public bool IsActive()  // このクラスが正常に動作しているか
        {
            return (svc != null);
        }
        static readonly object lockObject = new object();
        /// <summary>
        /// Starts a worker only when a session is open, a client exists, no worker is already
        /// running and a Dispatcher is given. A repeated call while a worker is running does
        /// nothing. The interval is passed to DoWork as a boxed int through Thread.Start.
        /// </summary>
        public void StartHeartBeat(Dispatcher mainThread, int iIntervalMinute)
        {
            if (iSession != 0 && svc != null && thWorker == null && mainThread != null)
            {
                this.mainThread = mainThread;
                    thWorker = new Thread(DoWork);
                    thWorker.Start(iIntervalMinute);
            }
        }
        /// <summary>
        /// Sets the stop flag, then polls up to 50 times at 100 ms, waiting at most 5 seconds.
        /// After that it clears the thread reference and resets the flag whether or not the thread
        /// has exited.
        /// </summary>
        public void StopHeartBeat()
        {
            if (thWorker == null) return;
            _shouldStop = true;
            int nCount = 50;
            while (nCount>0 && thWorker.IsAlive)
            {
                Thread.Sleep(100);
                nCount--;
            }
            thWorker = null;
            _shouldStop = false;
        }
        /// <summary>
        /// Turns the interval into a count of 200 ms ticks. For example, 5 minutes gives 300000 /
        /// 200 = 1500 ticks, and the minimum of 1 minute gives 300 ticks. Sleeping in short steps
        /// lets a stop request take effect within about 200 ms instead of after a whole interval.
        /// Intervals above 35791 minutes overflow the int product 60000 * iMinutes.
        /// </summary>
        public void DoWork(Object param)
        {
            if (iSession == 0  || svc== null) return;
            Int32 iMinutes = (Int32)param;
            if (iMinutes < 1) iMinutes = 1;
            Int32 nLimit = 60000 * iMinutes;
            nLimit /= 200;
            Int32 nCount = 0;

            while (!_shouldStop)
            {
                Thread.Sleep(200);
                nCount++;
                if (nCount >= nLimit)
                {
                    try
                    {
                        // Checks the flag again right before the call, so a stop request made
                        // during the last sleep does not send one more beat. Exceptions from
                        // HeartBeat are discarded, the counter is reset and the loop goes on.
                        if (!_shouldStop)
                            svc.HeartBeat(iSession);
                    }
                    catch (System.Exception e)
                    {

                    }
                    nCount = 0;
                }
            }
        }

        /// <summary>
        /// Returns (false, empty array) when no client can be built or when the call throws. On
        /// success it returns (true, arRunningPC); that array can be null if the reply carries no
        /// array, because the member is optional in the data contract.
        /// </summary>
        public async Task<(bool, string[])> GetCurrentRunningPC()
        {
            (bool, string[]) ret = (false, new string[0]);
            if (svc3 == null)
            {
                await DoCommect();
            }
            if (svc3 == null) return ret;

            ServiceReference3.GetCurrentRunningPCRequest param =
    new ServiceReference3.GetCurrentRunningPCRequest(strLicenseCode);
            try
            {
                var res = await svc3.GetCurrentRunningPCAsync(param);
                ret =(true, res.arRunningPC);
            }
            catch (System.Exception e)
            {
            }



            return ret;
        }
    }
    /// <summary>
    /// The kernel32 imports below load the native DLL, look up its exports by name, and free it
    /// again.
    /// </summary>
    public class LicenseStandAlone
    {

        // DLLから関数のポインタを取得するためのメソッド
        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool FreeLibrary(
            IntPtr hModule);

        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern IntPtr GetProcAddress(
            IntPtr hModule,
            string lpProcName);

        /// <summary>
        /// Zero means the DLL did not load. Every wrapper below tests this value before it calls a
        /// delegate.
        /// </summary>
        IntPtr handle;


        /// <summary>
        /// Each delegate is bound in the constructor to the DLL export with the same name.
        /// </summary>
        fnIxveZoLoad pfnIxveZoLoad;
        fnIxveZoIsValid pfnIxveZoIsValid;
        fnIxveZoIs1StTime pfnIxveZoIs1StTime;
        fnIxveZoGetExpiration pfnIxveZoGetExpiration;
        fnIxveZoSetExpiration pfnIxveZoSetExpiration;
        fnIxveZoGetUser pfnIxveZoGetUser;
        fnIxveZoGetOptionBit pfnIxveZoGetOptionBit;
        fnIxveZoIsMatchProductCode pfnIxveZoIsMatchProductCode;
        fnIxveZoReadFile pfnIxveZoReadFile;
        fnIxveZoIsNetwork pfnIxveZoIsNetwork;
        fnIxveZoGetNetworkLicence pfnIxveZoGetNetworkLicence;
        fnIxveZoGetNetworkLicenceServer pfnIxveZoGetNetworkLicenceServer;
        fnIxveZoGetNetworkLicenceServerUser pfnIxveZoGetNetworkLicenceServerUser;
        fnIxveZoGetNetworkLicenceServerPass pfnIxveZoGetNetworkLicenceServerPass;
        fnIxveZoSave pfnIxveZoSave;
        fnIxveZoGetIsTrial pfnIxveZoGetIsTrial;
        fnIxveZoSetIsTrial pfnIxveZoSetIsTrial;
        fnIxveZoDelete pfnIxveZoDelete;


        /// <summary>
        /// Frees the library only if it was loaded, then zeroes the handle.
        /// </summary>
        ~LicenseStandAlone()
        {
            if (handle.ToInt64() != 0) FreeLibrary(handle);
            handle = System.IntPtr.Zero;
        }


        /// <summary>
        /// LoadLibrary with a bare file name follows the standard Windows DLL search order. On
        /// failure the constructor shows the current directory, returns, and leaves every delegate
        /// null. A missing export yields a zero pointer, and GetDelegateForFunctionPointer throws
        /// on a zero pointer, so in that case the constructor ends with an exception.
        /// </summary>
        public LicenseStandAlone()

        {
            handle = LoadLibrary("IxveZo.dll");
            if (handle.ToInt64() == 0)
            {
                String sDir = System.IO.Directory.GetCurrentDirectory();
                StatusText = String.Format("ＤＬＬがロードできません\nカレントディレクトリ = [{0}]", sDir);
                System.Windows.Forms.MessageBox.Show(StatusText);
                return;
            }
            IntPtr ptr;

            ptr = GetProcAddress(handle, "fnIxveZoLoad");
            pfnIxveZoLoad = (fnIxveZoLoad)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoLoad));
            ptr = GetProcAddress(handle, "fnIxveZoIsValid");
            pfnIxveZoIsValid = (fnIxveZoIsValid)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoIsValid));
            ptr = GetProcAddress(handle, "fnIxveZoIs1StTime");
            pfnIxveZoIs1StTime = (fnIxveZoIs1StTime)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoIs1StTime));
            ptr = GetProcAddress(handle, "fnIxveZoGetExpiration");
            pfnIxveZoGetExpiration = (fnIxveZoGetExpiration)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetExpiration));
            ptr = GetProcAddress(handle, "fnIxveZoSetExpiration");
            pfnIxveZoSetExpiration = (fnIxveZoSetExpiration)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoSetExpiration));
            ptr = GetProcAddress(handle, "fnIxveZoGetUser");
            pfnIxveZoGetUser = (fnIxveZoGetUser)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetUser));
            ptr = GetProcAddress(handle, "fnIxveZoGetUser");
            pfnIxveZoGetUser = (fnIxveZoGetUser)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetUser));
            ptr = GetProcAddress(handle, "fnIxveZoGetOptionBit");
            pfnIxveZoGetOptionBit = (fnIxveZoGetOptionBit)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetOptionBit));
            ptr = GetProcAddress(handle, "fnIxveZoIsMatchProductCode");
            pfnIxveZoIsMatchProductCode = (fnIxveZoIsMatchProductCode)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoIsMatchProductCode));
            ptr = GetProcAddress(handle, "fnIxveZoReadFile");
            pfnIxveZoReadFile = (fnIxveZoReadFile)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoReadFile));
            ptr = GetProcAddress(handle, "fnIxveZoIsNetwork");
            pfnIxveZoIsNetwork = (fnIxveZoIsNetwork)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoIsNetwork));
            ptr = GetProcAddress(handle, "fnIxveZoGetNetworkLicence");
            pfnIxveZoGetNetworkLicence = (fnIxveZoGetNetworkLicence)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetNetworkLicence));
            ptr = GetProcAddress(handle, "fnIxveZoGetNetworkLicenceServer");
            pfnIxveZoGetNetworkLicenceServer = (fnIxveZoGetNetworkLicenceServer)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetNetworkLicenceServer));
            ptr = GetProcAddress(handle, "fnIxveZoGetNetworkLicenceServerUser");
            pfnIxveZoGetNetworkLicenceServerUser = (fnIxveZoGetNetworkLicenceServerUser)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetNetworkLicenceServerUser));
            ptr = GetProcAddress(handle, "fnIxveZoGetNetworkLicenceServerPass");
            pfnIxveZoGetNetworkLicenceServerPass = (fnIxveZoGetNetworkLicenceServerPass)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetNetworkLicenceServerPass));
            ptr = GetProcAddress(handle, "fnIxveZoSave");
            pfnIxveZoSave = (fnIxveZoSave)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoSave));
            ptr = GetProcAddress(handle, "fnIxveZoGetIsTrial");
            pfnIxveZoGetIsTrial = (fnIxveZoGetIsTrial)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoGetIsTrial));
            ptr = GetProcAddress(handle, "fnIxveZoSetIsTrial");
            pfnIxveZoSetIsTrial =
                (fnIxveZoSetIsTrial)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoSetIsTrial));
            ptr = GetProcAddress(handle, "fnIxveZoDelete");
            pfnIxveZoDelete = (fnIxveZoDelete)Marshal.GetDelegateForFunctionPointer(
                    ptr, typeof(fnIxveZoDelete));

        }

        /// <summary>
        /// All exports use the StdCall convention. String parameters are passed as UTF-16 pointers,
        /// and the StringBuilder parameters are buffers that the native side writes into.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void fnIxveZoDelete(UInt16 usProduct);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int fnIxveZoGetExpiration();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoGetIsTrial();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoGetNetworkLicence([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder guidstrLicense);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoGetNetworkLicenceServer([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder textData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoGetNetworkLicenceServerPass([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder textData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoGetNetworkLicenceServerUser([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder textData);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate UInt32 fnIxveZoGetOptionBit();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoGetUser([MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder szUser);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoIs1StTime();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoIsMatchProductCode();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoIsNetwork();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoIsValid();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoLoad(UInt16 usProduct);


        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoReadFile([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate Int16 fnIxveZoSave();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void fnIxveZoSetExpiration(int yyyymmdd);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void fnIxveZoSetIsTrial(Int16 sTrial);


        /// <summary>
        /// True when the DLL loaded. It says nothing about whether the license itself is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return handle.ToInt64() != 0;
            }
        }
        /// <summary>
        /// Set by Load even when loading fails.
        /// </summary>
        UInt16 usProductCode = 0;
        public UInt16 ProductCode
        {
            get
            {
                return usProductCode;
            }
        }
        public string StatusText = "";
        /// <summary>
        /// True only when the native load and the product-code check both return non-zero. Because
        /// &amp;&amp; short-circuits, the product-code check runs only after a successful load.
        /// </summary>
        public bool Load(UInt16 usProductCode)
        {
            this.usProductCode = usProductCode;
            if (handle.ToInt64() != 0)
            {
                return 0 != pfnIxveZoLoad(usProductCode) && 0 != pfnIxveZoIsMatchProductCode();
            }
            return false;
        }

        public bool Save()
        {
            if (handle.ToInt64() != 0)
            {
                return 0 != pfnIxveZoSave();
            }
            return false;

        }

        public bool IsNetwork
        {
            get
            {
                if (handle.ToInt64() != 0)
                {
                    return 0 != pfnIxveZoIsNetwork();
                }
                return false;
            }
        }
        public bool IsLicenseValid
        {
            get
            {
                if (handle.ToInt64() != 0)
                {
                    return 0 != pfnIxveZoIsValid();
                }
                return false;
            }
        }
        public bool Is1StTime
        {
            get
            {
                if (handle.ToInt64() != 0)
                {
                    return 0 != pfnIxveZoIs1StTime();
                }
                return false;
            }
        }
        /// <summary>
        /// The native value is an integer of the form Y*10000 + M*100 + D, split apart with % 100
        /// and / 100. A return of 0 gives year 0, month 0 and day 0, which makes the DateTime
        /// constructor throw. When the DLL is not loaded, Today minus a negative 24 hours gives
        /// tomorrow's date.
        /// </summary>
        public System.DateTime ExpirationDate
        {
            get
            {
                if (handle.ToInt64() == 0) return DateTime.Today - new System.TimeSpan(-24, 0, 0);
                int sDateInt = pfnIxveZoGetExpiration();
                int d = sDateInt % 100;
                sDateInt /= 100;
                int m = sDateInt % 100;
                sDateInt /= 100;
                int y = sDateInt;
                return new System.DateTime(y, m, d);
            }
            set
            {
                if (handle.ToInt64() == 0) return;
                // Encodes the date the same way the getter decodes it, as Y*10000 + M*100 + D.
                pfnIxveZoSetExpiration(value.Year * 10000 + value.Month * 100 + value.Day);
            }

        }
        /// <summary>
        /// Provides a 512-character buffer for the native call to fill. The native function's
        /// return value is not consulted.
        /// </summary>
        public string User
        {
            get
            {
                if (handle.ToInt64() == 0) return "";
                StringBuilder szUser = new StringBuilder(512);
                pfnIxveZoGetUser(szUser);
                return szUser.ToString();
            }

        }
        /// <summary>
        /// Keeps only the low 16 bits of the 32-bit native value. For example, 0x00AB0005 gives 5.
        /// </summary>
        public UInt16 OptionBit
        {
            get
            {
                if (handle.ToInt64() == 0) return 0;
                uint optBit = pfnIxveZoGetOptionBit();
                return (UInt16)optBit;
            }
        }
        /// <summary>
        /// Always holds 16 entries, with index 0 being the least significant bit. For example, 5
        /// gives true, false, true and then false for the rest. All entries are false when the DLL
        /// is not loaded.
        /// </summary>
        public List<bool> OptionBitArray
        {
            get
            {
                UInt16 optBit = OptionBit;
                List<bool> ret = new List<bool>();
                for (int i = 0; i < 16; i++)
                {
                    ret.Add((optBit & 1) != 0);
                    optBit >>= 1;
                }
                return ret;
            }
        }
        /// <summary>
        /// Calls the native function again and takes bits 16 to 23. For example, 0x00AB0005 gives
        /// 0xAB. Bits above 23 are dropped.
        /// </summary>
        public UInt16 CustomCode
        {
            get
            {
                if (handle.ToInt64() == 0) return 0;
                uint optBit = pfnIxveZoGetOptionBit();
                return (UInt16)((optBit >> 16) & 0xFFU);
            }
        }

        public bool IsMatchProductCode
        {
            get
            {
                if (handle.ToInt64() != 0)
                {
                    return 0 != pfnIxveZoIsMatchProductCode();
                }
                return false;
            }
        }
        /// <summary>
        /// Does nothing when the DLL is not loaded. The product code is passed straight to the
        /// native call.
        /// </summary>
        public void DeleteLicense(UInt16 usProduct)
        {
            if (handle.ToInt64() != 0)
            {
                pfnIxveZoDelete(usProduct);
            }
        }
        /// <summary>
        /// The path is passed to the native side as a UTF-16 string. Any non-zero result counts as
        /// success.
        /// </summary>
        public bool ReadLicFile(string pszFileName)
        {
            if (handle.ToInt64() != 0)
            {
                return 0 != pfnIxveZoReadFile(pszFileName);
            }
            return false;
        }
        /// <summary>
        /// The setter sends 1 or 0 to the native side. The getter treats any non-zero result as
        /// true.
        /// </summary>
        public bool IsTrial
        {
            set
            {
                if (handle.ToInt64() == 0) return;
                pfnIxveZoSetIsTrial(value ? (Int16)1 : (Int16)0);
            }
            get
            {
                if (handle.ToInt64() == 0) return false;
                return 0 != pfnIxveZoGetIsTrial();
            }

        }
        /// <summary>
        /// Uses the same 512-character buffer pattern as User. This getter and the three server
        /// getters below all return an empty string when the DLL is not loaded.
        /// </summary>
        public string NetworkLicenceKey
        {
            get
            {
                if (handle.ToInt64() == 0) return "";
                StringBuilder license = new StringBuilder(512);
                pfnIxveZoGetNetworkLicence(license);
                return license.ToString();
            }
        }
        public string NetworkLicenceServer
        {
            get
            {
                if (handle.ToInt64() == 0) return "";
                StringBuilder text = new StringBuilder(512);
                pfnIxveZoGetNetworkLicenceServer(text);
                return text.ToString();
            }
        }
        public string NetworkLicenceServerUser
        {
            get
            {
                if (handle.ToInt64() == 0) return "";
                StringBuilder text = new StringBuilder(512);
                pfnIxveZoGetNetworkLicenceServerUser(text);
                return text.ToString();
            }
        }
        public string NetworkLicenceServerPass
        {
            get
            {
                if (handle.ToInt64() == 0) return "";
                StringBuilder text = new StringBuilder(512);
                pfnIxveZoGetNetworkLicenceServerPass(text);
                return text.ToString();
            }
        }
    }

}
