/*
 * Talks to a network licence service. The constructor reads this PC's identifier from the
 * registry, and DoCommect creates the two service clients; LicenseInfo, SessionOpen and
 * GetCurrentRunningPC each call DoCommect lazily when their client is still null. SessionOpen
 * registers the PC and stores a nonzero session number in iSession, which StartHeartBeat, Close
 * and SessionClose all check. While a session is open, a background thread started by
 * StartHeartBeat pings the server at a fixed interval until StopHeartBeat raises a volatile flag.
 * Service exceptions are caught, and several methods record a message in StatusText and return
 * false.
 */
using Microsoft.Win32;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace SELMERA {
    public class LicenseNetwork {
        #region properties
        static object lockObject = new Object();
        /// <summary>
        /// PC identifier read in the constructor and sent to the server when a session is opened;
        /// stays null if the registry value is missing.
        /// </summary>
        private string strGuidLocalPC = null;
        /// <summary>
        /// Licence code given by the caller, used as the key for every info, count, session and
        /// running-PC request.
        /// </summary>
        private string strLicenseCode = null;
        /// <summary>
        /// These public fields are filled by LicenseInfo and reset to empty or zero at the start of
        /// each call, so a failed call leaves them cleared.
        /// </summary>
        public string _LicenseProduct = "";
        public string _LicenseUser1 = "";
        public string _LicenseUser2 = "";
        public string _LicenseUser3 = "";
        /// <summary>
        /// Holds the server's iAvailable, while _LicenseCountAvailable holds iRemain;
        /// LicenseCountUsed subtracts the second from the first.
        /// </summary>
        public int _LicenseCount = 0;
        public int _LicenseCountAvailable = 0;
        public DateTime dtLimit = DateTime.MinValue;
        public short CustomCode = 0;
        /// <summary>
        /// Server session number; 0 means no session is open, and every session and heartbeat
        /// method tests it against 0.
        /// </summary>
        private long iSession = 0;

        Dispatcher mainThread = null;
        private Thread thWorker = null;

        /// <summary>
        /// Stop flag shared between StopHeartBeat on the caller's thread and the DoWork loop;
        /// volatile so the worker sees the change without a lock.
        /// </summary>
        private volatile bool _shouldStop = false;

        /// <summary>
        /// Last error message, set when connecting, reading info or opening a session fails; only
        /// the constructor clears it.
        /// </summary>
        public string StatusText = "";
        string strServer = null;
        ServiceReference1.Service2Client? svc = null;
        ServiceReference3.Service3Client? svc3 = null;
        #endregion

        #region constructor/destructor
        /// <summary>
        /// When the registry key or value is missing, shows a message box and returns before the
        /// default server address is filled in, leaving strGuidLocalPC null.
        /// </summary>
        public LicenseNetwork (string strLicenseCode_, string strServer_, string strUser, string strPass) {
            StatusText = "";
            strLicenseCode = strLicenseCode_;
            strServer = strServer_;
            // Opens HKLM through the 32-bit registry view, so a 64-bit process reads the same
            // location a 32-bit process would.
            RegistryKey b64 = RegistryKey.OpenBaseKey (RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey? rk = b64.OpenSubKey (@"SOFTWARE\alnovel");
            if (rk != null)
                strGuidLocalPC = (string?)rk.GetValue ("localTestBin1");
            if (rk == null || string.IsNullOrEmpty (strGuidLocalPC)) {
                MessageBox.Show ("PC識別がありません");
                return;
            }
            // An empty server argument falls back to a fixed default endpoint.
            if (string.IsNullOrEmpty (strServer))
                strServer = @"http://192.168.2.47/GalvivoArkNetLicense/Service2.svc";
        }
        ~LicenseNetwork () {
            Close ().Wait ();
            svc = null;
        }
        /// <summary>
        /// Stops the heartbeat thread before closing the server session, so no heartbeat goes out
        /// for a closed session; iSession is reset to 0 even when there was no client.
        /// </summary>
        public async Task Close () {
            if (iSession != 0 && svc != null) {
                StopHeartBeat ();
                await svc.CloseAsync (iSession);
            }
            iSession = 0;
        }
        /// <summary>
        /// Creates both service clients on a thread-pool thread; on an exception it clears svc,
        /// sets StatusText and yields false. Callers check the client field afterwards rather than
        /// the returned flag.
        /// </summary>
        public async Task<bool> DoCommect () {
            return await Task.Run (() => {
                try {
                    svc = new ServiceReference1.Service2Client ();
                    svc3 = new ServiceReference3.Service3Client ();
                    return true;
                } catch(Exception) {
                    StatusText = "ライセンスサーバーに接続出来ません";
                    svc = null;
                    return false;
                }
            });
        }
        #endregion

        public bool IsSessionRunning () {
            return iSession != 0;
        }

        /// <summary>
        /// Sends the info request and then the count request; if either throws, it returns false
        /// with the fields already reset, and no field is set from a partial result.
        /// </summary>
        public async Task<bool> LicenseInfo () {
            _LicenseProduct = "";
            _LicenseUser1 = "";
            _LicenseUser2 = "";
            _LicenseUser3 = "";
            _LicenseCount = 0;
            _LicenseCountAvailable = 0;
            dtLimit = DateTime.MinValue;
            CustomCode = 0;

            if (svc == null) {
                await DoCommect ();
            }
            if (svc == null)
                return false;

            ServiceReference1.GetInfoResponse res1 = new ServiceReference1.GetInfoResponse ();
            ServiceReference1.GetCountResponse res2 = new ServiceReference1.GetCountResponse ();
            try {
                res1 = await svc.GetInfoAsync (new ServiceReference1.GetInfoRequest (strLicenseCode));
                res2 = await svc.GetCountAsync (new ServiceReference1.GetCountRequest (strLicenseCode));
            } catch (Exception) {
                StatusText = "ライセンスサーバーに接続出来ません";
                return false;
            }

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

        //Session Control
        public async Task<bool> SessionOpen () {
            // With a session already open, it does nothing and reports true. Otherwise it
            // registers this PC with the second service before asking the first for a session; an
            // exception from either step leaves iSession at 0 and the result false.
            if (iSession == 0) {
                try {
                    if (svc == null) {
                        await DoCommect ();
                    }
                    if (svc == null)
                        return false;

                    await svc3.RegisterLocal2Async (strGuidLocalPC, Environment.MachineName);
                    iSession = svc.Open ("dmy", strLicenseCode, strGuidLocalPC);
                } catch (Exception) {
                    StatusText = "ライセンスサーバーに接続出来ません";
                }
            }
            return iSession != 0;
        }
        public async Task SessionClose () {
            if (iSession != 0) {
                StopHeartBeat ();
                await svc!.CloseAsync (iSession);
            }
            iSession = 0;
        }

        //utility
        public bool IsActive () {
            return (svc != null);
        }

        // heart beat
        public void StartHeartBeat (Dispatcher mainThread, int iIntervalMinute) {
            // Starts only with an open session, a client, a dispatcher and no running worker;
            // otherwise it returns silently. The interval in minutes reaches DoWork as the thread
            // parameter.
            if (iSession == 0 || svc == null || thWorker != null || mainThread == null)
                return;
            this.mainThread = mainThread;
            thWorker = new Thread (DoWork);
            thWorker.Start (iIntervalMinute);
        }
        /// <summary>
        /// Polls every 100 ms up to 50 times, so it waits at most about 5 seconds for DoWork to see
        /// the flag, then drops the thread reference and resets the flag so a later StartHeartBeat
        /// can run.
        /// </summary>
        public void StopHeartBeat () {
            if (thWorker == null)
                return;
            _shouldStop = true;
            int iLoopCount = 50;
            while (iLoopCount > 0 && thWorker.IsAlive) {
                Thread.Sleep (100);
                iLoopCount--;
            }
            thWorker = null;
            _shouldStop = false;
        }
        public void DoWork (object? param) {
            if (iSession == 0 || svc == null)
                return;

            // The boxed int passed to Thread.Start; values below 1 are raised to 1 minute.
            int iParam = (int)param;
            if (iParam < 1)
                iParam = 1;
            // Converts minutes into a count of 200 ms sleeps; for 5 minutes, 60000 * 5 / 200 =
            // 1500 ticks. Sleeping in short steps lets the loop notice _shouldStop within about
            // 200 ms. Intervals above 35791 minutes overflow the int product.
            int iLoop = 60 * 1000;
            iLoop *= iParam;
            iLoop /= 200;
            int iC = 0;
            while (_shouldStop == false) {
                Thread.Sleep (200);
                if (++iC >= iLoop) {
                    try {
                        // Rechecked so no heartbeat is sent once a stop was requested during the
                        // sleep; any exception is ignored and the count restarts.
                        if (_shouldStop == false)
                            svc.HeartBeat (iSession);
                    } catch (Exception) {
                    }
                    iC = 0;
                }
            }
        }

        #region oldInfo functions
        public int LicenseCount {
            get {
                return _LicenseCount;
            }
        }
        /// <summary>
        /// For example, 10 licences with 7 remaining gives 3 used.
        /// </summary>
        public int LicenseCountUsed {
            get {
                return _LicenseCount - _LicenseCountAvailable;

            }
        }
        public string LicenseUser1 {
            get {
                return _LicenseUser1;
            }
        }
        public string LicenseUser2 {
            get {
                return _LicenseUser2;
            }
        }
        #endregion
        #region GetRunningPC
        // SelectPC
        public async Task<(bool bResult, string[] arRunningDevices)> GetCurrentRunningPC () {
            (bool bResult, string[] arPC) ret = (false, new string[0]);
            // Returns (false, empty array) when no client can be made or the call throws; on
            // success it returns true with the server's array, which may be null since arRunningPC
            // is nullable.
            if (svc3 == null) {
                await DoCommect ();
            }
            if (svc3 == null)
                return ret;

            ServiceReference3.GetCurrentRunningPCRequest param = new ServiceReference3.GetCurrentRunningPCRequest (strLicenseCode);
            try {
                var res = await svc3.GetCurrentRunningPCAsync (param);
                ret = (true, res.arRunningPC);
            } catch (Exception) {
            }
            return ret;
        }
        #endregion
    }
}
