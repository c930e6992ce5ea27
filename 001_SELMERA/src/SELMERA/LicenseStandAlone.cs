/*
 * Wraps the native library IxveZo.dll, loaded from the current directory. The constructor loads it
 * with LoadLibrary and binds each export to a delegate through GetProcAddress, and the finalizer
 * frees the module. Every member that calls into the library first checks that the module handle
 * is nonzero; otherwise it returns a fallback value or does nothing, so callers can test IsValid
 * once instead of catching failures. Load passes a product code to the library, and the other
 * members then read or change the expiry, user, option bits, trial flag and network-licence
 * settings through their exports. Int16 results from the library count as true when nonzero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace SELMERA {
    public class LicenseStandAlone {
        #region import DLL
        /// <summary>
        /// Kernel32 entry points used to load the library at run time and look up its exports by
        /// name; SetLastError lets the constructor read the Win32 error code after a failed load.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern IntPtr LoadLibrary(string lpFileName);
        [DllImport("kernel32", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Ansi)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
        #endregion
        #region private
        /// <summary>
        /// Module handle from LoadLibrary; zero means the load failed, and in that case every
        /// delegate below stays null, which is why each wrapper tests the handle before calling
        /// one.
        /// </summary>
        IntPtr handle;
        /// <summary>
        /// One delegate per export, assigned in the constructor only when the handle is nonzero.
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
        /// Last product code given to Load, stored even when the library is not loaded.
        /// </summary>
        UInt16 usProductCode = 0;
        #endregion

        #region import DLL Function
        /// <summary>
        /// Signatures the exports are marshalled through; StringBuilder parameters marked LPWStr
        /// receive wide-character text written by the library.
        /// </summary>
        public delegate Int16 fnIxveZoLoad(UInt16 usProduct);
        public delegate Int16 fnIxveZoIsValid();
        public delegate Int16 fnIxveZoIs1StTime();
        public delegate int fnIxveZoGetExpiration();
        /// <summary>
        /// Dates cross the boundary as one int laid out as year * 10000 + month * 100 + day.
        /// </summary>
        public delegate void fnIxveZoSetExpiration(int yyyymmdd);
        public delegate Int16 fnIxveZoGetUser([MarshalAs(UnmanagedType.LPWStr)] StringBuilder szUser);
        public delegate uint fnIxveZoGetOptionBit();
        public delegate Int16 fnIxveZoIsMatchProductCode();
        public delegate Int16 fnIxveZoReadFile([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
        public delegate Int16 fnIxveZoIsNetwork();
        public delegate Int16 fnIxveZoGetNetworkLicence([MarshalAs(UnmanagedType.LPWStr)] StringBuilder guidstrLicense);
        public delegate Int16 fnIxveZoGetNetworkLicenceServer([MarshalAs(UnmanagedType.LPWStr)] StringBuilder textData);
        public delegate Int16 fnIxveZoGetNetworkLicenceServerUser([MarshalAs(UnmanagedType.LPWStr)] StringBuilder textData);
        public delegate Int16 fnIxveZoGetNetworkLicenceServerPass([MarshalAs(UnmanagedType.LPWStr)] StringBuilder textData);
        public delegate Int16 fnIxveZoSave();
        public delegate Int16 fnIxveZoGetIsTrial();
        public delegate void fnIxveZoSetIsTrial(Int16 sTrial);
        public delegate void fnIxveZoDelete(UInt16 usProduct);
        #endregion

        /// <summary>
        /// Frees the module only if it was loaded, then clears the handle.
        /// </summary>
        ~LicenseStandAlone() {
            if(handle.ToInt64() != 0)
                FreeLibrary(handle);
            handle = IntPtr.Zero;
        }
        public string StatusText = "";

        /// <summary>
        /// On a failed load it shows a message box containing the current directory and leaves
        /// every delegate null; the object stays usable, but each wrapper returns its fallback.
        /// </summary>
        public LicenseStandAlone() {
            string cwd = Directory.GetCurrentDirectory();
            // The path is built from the process's current directory, not the executable's folder,
            // so whether the load succeeds depends on where the process was started.
            handle = LoadLibrary (Path.Combine (Directory.GetCurrentDirectory (), "IxveZo.dll"));
            if (handle.ToInt64() == 0) {
                int iError = Marshal.GetLastWin32Error();
                StatusText = string.Format("ＤＬＬがロードできません\nカレントディレクトリ = [{0}]", cwd);
                MessageBox.Show(StatusText);
            } else {
                IntPtr funcaddr;
                // A missing export gives a zero address, which GetDelegateForFunctionPointer
                // rejects with an exception, so the library must export every name looked up here.
                funcaddr = GetProcAddress(handle, "fnIxveZoLoad");
                pfnIxveZoLoad = (fnIxveZoLoad)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoLoad));
                funcaddr = GetProcAddress(handle, "fnIxveZoIsValid");
                pfnIxveZoIsValid = (fnIxveZoIsValid)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoIsValid));
                funcaddr = GetProcAddress(handle, "fnIxveZoIs1StTime");
                pfnIxveZoIs1StTime = (fnIxveZoIs1StTime)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoIs1StTime));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetExpiration");
                pfnIxveZoGetExpiration = (fnIxveZoGetExpiration)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetExpiration));
                funcaddr = GetProcAddress(handle, "fnIxveZoSetExpiration");
                pfnIxveZoSetExpiration = (fnIxveZoSetExpiration)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoSetExpiration));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetUser");
                pfnIxveZoGetUser = (fnIxveZoGetUser)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetUser));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetUser");
                pfnIxveZoGetUser = (fnIxveZoGetUser)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetUser));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetOptionBit");
                pfnIxveZoGetOptionBit = (fnIxveZoGetOptionBit)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetOptionBit));
                funcaddr = GetProcAddress(handle, "fnIxveZoIsMatchProductCode");
                pfnIxveZoIsMatchProductCode = (fnIxveZoIsMatchProductCode)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoIsMatchProductCode));
                funcaddr = GetProcAddress(handle, "fnIxveZoReadFile");
                pfnIxveZoReadFile = (fnIxveZoReadFile)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoReadFile));
                funcaddr = GetProcAddress(handle, "fnIxveZoIsNetwork");
                pfnIxveZoIsNetwork = (fnIxveZoIsNetwork)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoIsNetwork));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetNetworkLicence");
                pfnIxveZoGetNetworkLicence = (fnIxveZoGetNetworkLicence)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetNetworkLicence));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetNetworkLicenceServer");
                pfnIxveZoGetNetworkLicenceServer = (fnIxveZoGetNetworkLicenceServer)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetNetworkLicenceServer));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetNetworkLicenceServerUser");
                pfnIxveZoGetNetworkLicenceServerUser = (fnIxveZoGetNetworkLicenceServerUser)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetNetworkLicenceServerUser));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetNetworkLicenceServerPass");
                pfnIxveZoGetNetworkLicenceServerPass = (fnIxveZoGetNetworkLicenceServerPass)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetNetworkLicenceServerPass));
                funcaddr = GetProcAddress(handle, "fnIxveZoSave");
                pfnIxveZoSave = (fnIxveZoSave)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoSave));
                funcaddr = GetProcAddress(handle, "fnIxveZoGetIsTrial");
                pfnIxveZoGetIsTrial = (fnIxveZoGetIsTrial)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoGetIsTrial));
                funcaddr = GetProcAddress(handle, "fnIxveZoSetIsTrial");
                pfnIxveZoSetIsTrial = (fnIxveZoSetIsTrial)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoSetIsTrial));
                funcaddr = GetProcAddress(handle, "fnIxveZoDelete");
                pfnIxveZoDelete = (fnIxveZoDelete)Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(fnIxveZoDelete));
            }
        }

        /// <summary>
        /// Reports only whether the library loaded, not whether a licence is valid; IsLicenseValid
        /// asks the library about that.
        /// </summary>
        public bool IsValid {
            get {
                return (handle.ToInt64() != 0);
            }
        }
        public UInt16 ProductCode {
            get {
                return usProductCode;
            }
        }
        /// <summary>
        /// Stores the product code first, then returns true only when the library's load and
        /// product-match calls both return nonzero; false when the library is not loaded.
        /// </summary>
        public bool Load(UInt16 usProductCode) {
            this.usProductCode = usProductCode;
            if (handle.ToInt64() == 0)
                return false;
            int iRes = pfnIxveZoLoad(usProductCode);
            int iRes2 = pfnIxveZoIsMatchProductCode();
            if (handle.ToInt64() != 0)
                return (pfnIxveZoLoad(usProductCode) != 0) && (pfnIxveZoIsMatchProductCode() != 0);
            else
                return false;
        }
        public bool Save() {
            if (handle.ToInt64() != 0)
                return (pfnIxveZoSave() != 0);
            else
                return false;
        }
        public bool IsNetwork {
            get {
                if (handle.ToInt64() != 0)
                    return (pfnIxveZoIsNetwork() != 0);
                else
                    return false;
            }

        }
        public bool IsLicenseValid {
            get {
                if (handle.ToInt64() != 0)
                    return (pfnIxveZoIsValid() != 0);
                else
                    return false;
            }
        }
        public bool Is1StTime {
            get {
                if (handle.ToInt64() != 0)
                    return (pfnIxveZoIs1StTime() != 0);
                else
                    return false;
            }
        }
        /// <summary>
        /// Without the library, it returns tomorrow: subtracting a negative one-day span from
        /// DateTime.Today adds a day.
        /// </summary>
        public DateTime ExpirationDate {
            get {
                if (handle.ToInt64() == 0) {
                    return DateTime.Today - (new TimeSpan(-1, 0, 0, 0));
                } else {
                    // Splits the packed int with repeated % 100 and / 100: the last two decimal
                    // digits give the day, the next two the month, and the rest the year. Parts
                    // that do not form a real date make the DateTime constructor throw; a value of
                    // 0, for instance, gives a year, month and day of 0.
                    int iValue = pfnIxveZoGetExpiration();
                    int iDay = iValue % 100;
                    iValue = iValue / 100;
                    int iMonth = iValue % 100;
                    iValue = iValue / 100;
                    int iYear = iValue;
                    return new DateTime(iYear, iMonth, iDay);
                }
            }
            set {
                if (handle.ToInt64() == 0)
                    return;
                // Packs the date back into the same form, year * 10000 + month * 100 + day; the
                // time of day is dropped.
                pfnIxveZoSetExpiration(value.Year * 10000 + value.Month * 100 + value.Day);
            }
        }
        public string User {
            get {
                if (handle.ToInt64() == 0)
                    return "";
                // The library fills a fresh 512-character buffer; the status code it returns is
                // ignored.
                StringBuilder sbText = new StringBuilder(512);
                pfnIxveZoGetUser(sbText);
                return sbText.ToString();
            }
        }
        public UInt16 OptionBit {
            get {
                if (handle.ToInt64() == 0)
                    return 0;
                // Only the low 16 bits of the 32-bit result are kept here; bits 16 to 23 of the
                // same result are read separately by CustomCode.
                UInt32 uiRes = pfnIxveZoGetOptionBit();
                return (UInt16)uiRes;
            }
        }
        public List<bool> OptionBitArray {
            get {
                // Expands the 16 option bits least significant first, so index 0 is bit 0. For
                // 0x0005 the list starts true, false, true, followed by 13 false entries.
                UInt16 usTemp = OptionBit;
                List<bool> lstRes = new List<bool>();
                for (int i = 0; i < 16; i++) {
                    lstRes.Add((usTemp & 0x0001) != 0);
                    usTemp >>= 1;
                }
                return lstRes;
            }

        }
        public UInt16 CustomCode {
            get {
                if (handle.ToInt64() == 0)
                    return 0;
                // Calls the same export as OptionBit and keeps bits 16 to 23: for a result of
                // 0x00120003 it returns 0x12, while OptionBit returns 0x0003. Bits 24 to 31 are
                // dropped by both.
                UInt32 uiRes = pfnIxveZoGetOptionBit();
                return (UInt16)((uiRes >> 16) & 0x000000FF);
            }
        }
        public bool IsMatchProductCode {
            get {
                if (handle.ToInt64() != 0)
                    return (pfnIxveZoIsMatchProductCode() != 0);
                else
                    return false;
            }
        }
        /// <summary>
        /// Takes its own product code argument instead of the one stored by Load.
        /// </summary>
        public void DeleteLicense(UInt16 usProduct) {
            if (handle.ToInt64() != 0)
                pfnIxveZoDelete(usProduct);

        }
        /// <summary>
        /// Hands the path to the library as a wide string and returns true on a nonzero status.
        /// </summary>
        public bool ReadLicFile(string pszFileName) {
            if (handle.ToInt64() != 0)
                return (pfnIxveZoReadFile(pszFileName) != 0);
            else
                return false;
        }
        public bool IsTrial {
            get {
                if (handle.ToInt64() == 0)
                    return false;
                else
                    return pfnIxveZoGetIsTrial() != 0;
            }
            set {
                if (handle.ToInt64() == 0)
                    return;
                // The flag crosses as a 16-bit 1 or 0.
                pfnIxveZoSetIsTrial((short)(value ? 1 : 0));
            }
        }
        /// <summary>
        /// Each Network property follows the User pattern: a fresh 512-character buffer per read,
        /// filled by its export with the status ignored, and an empty string when the library is
        /// not loaded.
        /// </summary>
        public string NetworkLicenceKey {
            get {
                if (handle.ToInt64() == 0)
                    return "";
                StringBuilder sbText = new StringBuilder(512);
                pfnIxveZoGetNetworkLicence(sbText);
                return sbText.ToString();
            }
        }
        public string NetworkLicenceServer {
            get {
                if (handle.ToInt64() == 0)
                    return "";
                StringBuilder sbText = new StringBuilder(512);
                pfnIxveZoGetNetworkLicenceServer(sbText);
                return sbText.ToString();
            }
        }
        public string NetworkLicenceServerUser {
            get {
                if (handle.ToInt64() == 0)
                    return "";
                StringBuilder sbText = new StringBuilder(512);
                pfnIxveZoGetNetworkLicenceServerUser(sbText);
                return sbText.ToString();
            }
        }
        public string NetworkLicenceServerPass {
            get {
                if (handle.ToInt64() == 0)
                    return "";
                StringBuilder sbText = new StringBuilder(512);
                pfnIxveZoGetNetworkLicenceServerPass(sbText);
                return sbText.ToString();
            }
        }
    }

}
