/*
 * Checks whether the product may run, using a stand-alone license record and, when that record
 * names a license server, a network session. The constructor works out a range of product codes
 * from the one it is given. LoadLicense searches that range and copies the license details into
 * change-notifying properties. CheckIn calls LoadLicense, opens the server session and its
 * heartbeat, and enforces the expiry date. CheckOut and Finish release the session, and
 * ShowAboutBox reloads everything after the dialog enters a new license.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ServiceModel;
using System.Windows;

namespace SELMERA
{
    public class QualaRa
    {
        /// <summary>
        /// Only passed through to the about dialog; nothing else here branches on it.
        /// </summary>
        public enum EPkgType
        {
            None,
            Ark_Civil,
            Ark_Navis
        };

        #region Fields
        /// <summary>
        /// Created in the constructor and set to null by Finish, after which LoadLicense returns
        /// false and CheckOut returns at once.
        /// </summary>
        private LicenseStandAlone lic;
        /// <summary>
        /// Null means a stand-alone license or nothing loaded yet. LoadLicense creates it only
        /// while it is null, so callers that change server data must clear it first.
        /// </summary>
        private LicenseNetwork netLic;
        private EPkgType ePkgType = EPkgType.None;

        /// <summary>
        /// These starting values are all replaced in the constructor.
        /// </summary>
        private UInt16 us1stProductCode = 0;
        private UInt16 usProductCode = 0;
        private UInt16 usProductCodeAll = 3001;
        private UInt16 usProductCodeMax = 3098;
        private UInt16 usProductCodeMin = 3019;
        /// <summary>
        /// Holds the code whose Load succeeded, or the first code of the range when none did.
        /// </summary>
        private UInt16 usProductCodeActive = (UInt16)0;
        private TimeSpan? tsTrialSpan = null;

        private string strMessage = "";

        private string StatusMessage_ = "";
        private bool IsLicenseEnable_ = false;
        private string LicenseUser0_; 
        private string LicenseUser1_;
        private DateTime License有効期限_;
        private Int32 Licenseカスタムコード_;
        private bool IsNetworkLicense_;
        private string NetworkLicenseCode_;
        private string NetworkLicenseServer_;
        private string NetworkLicenseServerUser_;
        private string NetworkLicenseServerPass_;
        private Int32 NetworkLicense数_;
        private Int32 NetworkLicense残数_;
        /// <summary>
        /// Filled only on the stand-alone path of LoadLicense; a network license leaves the
        /// previous value in place.
        /// </summary>
        List<Boolean> OptionBit;
        #endregion

        public QualaRa(
            UInt16 usProductCode,
            EPkgType ePkgType,
            TimeSpan? tsTrialSpan)
        {
            // Integer division keeps the hundreds, e.g. 3015 / 100 * 100 = 3000. That gives All =
            // 3001, Max = 3025, Min = 3019 and first = 3001.
            UInt16 usFuncBase = (UInt16)((UInt16)(usProductCode / 100) * 100);

            usProductCodeAll = (UInt16)(usFuncBase + 1);
            usProductCodeMax = (UInt16)(usProductCode + 10);
            // Caps the top of the search at base + 98. For example, 3095 + 10 = 3105 is cut back
            // to 3098.
            if (usProductCodeMax > (UInt16)(usFuncBase + 98)) usProductCodeMax = (UInt16)(usFuncBase + 98);
            usProductCodeMin = (UInt16)(usFuncBase + 19);
            us1stProductCode = (UInt16)(usFuncBase + 1);
            usProductCodeActive = (UInt16)0;

            this.usProductCode = usProductCode;
            this.ePkgType = ePkgType;
            this.tsTrialSpan = tsTrialSpan;
            lic = new LicenseStandAlone();
            // Keeps the stand-alone record's error so StatusMessage shows it before any CheckIn.
            if (!lic.IsValid) StatusMessage = lic.StatusText;
        }

        /// <summary>
        /// Returns true only when a license loads, any required server session is open, and the
        /// expiry date is today or later. The outcome is also left in IsLicenseEnable and
        /// StatusMessage.
        /// </summary>
        public async Task<bool> CheckIn()
        {
            StatusMessage = "";
            IsLicenseEnable = false;
            if (!lic.IsValid)
            {
                StatusMessage = lic.StatusText;
                return false;
            }

            // An already running session returns at once, so the expiry check below is skipped on
            // repeat calls.
            if (netLic != null && netLic.IsSessionRunning())
            {
                IsLicenseEnable = true;
                return true;
            }

            if (!await LoadLicense())
            {
                // On the very first run with a trial length, writes today + span as the expiry,
                // saves it, and reloads the code LoadLicense fell back to.
                if (tsTrialSpan != null && lic.Is1StTime)
                {
                    lic.ExpirationDate = DateTime.Today + (TimeSpan)tsTrialSpan;
                    lic.Save();
                    lic.Load(usProductCode);
                }
            }
            // LoadLicense sets StatusMessage whenever it fails, so a failed load ends here with
            // false. This includes the call that has just written the trial date.
            if (!String.IsNullOrEmpty(StatusMessage)) return false;

            // If netLic exists but IsActive is false, no branch sets IsLicenseEnable, so the call
            // returns false.
            if (netLic == null)
            {
                IsLicenseEnable = true;
            }
            else if (netLic.IsActive() && !netLic.IsSessionRunning())
            {
                if (await netLic.SessionOpen())
                {
                    IsLicenseEnable = true;
                    // Dispatcher.CurrentDispatcher belongs to the thread that resumed after the
                    // await. A thread without a running dispatcher loop would not pump the
                    // heartbeat, so call this from the UI thread.
                    netLic.StartHeartBeat( System.Windows.Threading.Dispatcher.CurrentDispatcher, 9 );
                }
                else
                {
                    IsLicenseEnable = false;
                    StatusMessage = netLic.StatusText;
                    // Falls back to a fixed message when the server gives no text, so the early
                    // return in later checks can still detect failure.
                    if( String.IsNullOrEmpty( StatusMessage ) )StatusMessage = "ライセンスエラー(ライセンス数オーバー等)";
                }
            }
            if (IsLicenseEnable)
            {
                // The comparison is inclusive: an expiry date equal to today still counts as
                // valid.
                IsLicenseEnable = License有効期限 >= DateTime.Today;
                if (!IsLicenseEnable)
                {
                    StatusMessage = "ライセンス期限切れ";
                    // Releases the session that may have just been opened, so an expired license
                    // does not keep a server seat.
                    await CheckOut();
                }
            }
            return IsLicenseEnable;
        }

        /// <summary>
        /// Closes the server session and then the connection, in that order. A stand-alone license
        /// has nothing to release.
        /// </summary>
        public async Task CheckOut()
        {
            if (lic == null || !lic.IsValid) return;
            if (netLic != null)
            {
                await netLic.SessionClose();
                await netLic.Close();
            }
        }

        public async Task<bool> ShowAboutBox(IntPtr parentHwnd)
        {
            // Shows the stand-alone record's error if there is one, and loads the license only
            // when there is none.
            StatusMessage = lic.StatusText;
            if (String.IsNullOrEmpty(StatusMessage))
            {
                await LoadLicense();
            }

            // The dialog receives the search range worked out in the constructor.
            QualaRaDlg dlg = new QualaRaDlg(usProductCode, ePkgType, StatusMessage, usProductCodeMin, usProductCodeMax, usProductCodeAll);
            await dlg.Initialize();

            //modal
            new System.Windows.Interop.WindowInteropHelper(dlg).Owner = parentHwnd;
            // The cast treats a null dialog result as an exception, not as false.
            bool fRc = (bool)dlg.ShowDialog();
            if (fRc && dlg.fNewLicense)
            {
                bool isSessionRunning = netLic != null && netLic.IsSessionRunning();
                if (isSessionRunning)
                {
                    await CheckOut();
                }
                // Clearing netLic forces LoadLicense to build a new client from the newly entered
                // server details.
                netLic = null;
                if (await LoadLicense())
                {
                    if (isSessionRunning)
                    {
                        // Checks back in only if a session was running before, so a user who was
                        // not checked in stays out.
                        await CheckIn();
                    }
                }
            }
            return fRc;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. The two fields are cleared only
        /// after CheckOut finishes.
        /// </summary>
        public async void Finish()
        {
            await CheckOut();
            netLic = null;
            lic = null;
        }

        /// <summary>
        /// Tries the all-products code first, then steps down from the range maximum to the first
        /// code, and stops at the first code that loads. For 3015 the order is 3001, then 3025,
        /// 3024, and so on down to 3001.
        /// </summary>
        private async Task<bool> LoadLicense()
        {
            if (lic == null) return false;

            IsNetworkLicense = false;
            bool fValid = false;

            usProductCodeActive = 0;
            fValid = lic.Load(usProductCodeAll);
            if (fValid) usProductCodeActive = usProductCodeAll;
            // usProductCode is reset here even when the all-products code matched. In that case
            // the loop does not run and the field keeps the maximum.
            usProductCode = usProductCodeMax;
            // Break skips the decrement, so usProductCode stays on the matching code. A full miss
            // leaves it one below the first code, which the next block corrects.
            for (; !fValid && usProductCode >= us1stProductCode; usProductCode--)
            {
                fValid = lic.Load(usProductCode);
                if (fValid)
                {
                    usProductCodeActive = usProductCode;
                    break;
                }
            }

            if (!fValid)
            {
                usProductCode = us1stProductCode;
                usProductCodeActive = us1stProductCode;
                // Reloads the first code so lic holds that code's state, even though fValid stays
                // false.
                lic.Load(usProductCodeActive);
            }

            if (fValid)
            {
                IsNetworkLicense = lic.IsNetwork;
                if (IsNetworkLicense)
                {
                    NetworkLicenseCode = lic.NetworkLicenceKey;
                    NetworkLicenseServer = lic.NetworkLicenceServer;
                    NetworkLicenseServerUser = lic.NetworkLicenceServerUser;
                    NetworkLicenseServerPass = lic.NetworkLicenceServerPass;
                    // An existing client is reused, so changed server fields take effect only
                    // after netLic is cleared.
                    if (netLic == null)
                    {
                        netLic = new LicenseNetwork(NetworkLicenseCode, NetworkLicenseServer, NetworkLicenseServerUser, NetworkLicenseServerPass);
                        strMessage = netLic.StatusText;
                    }

                    if (await netLic.LicenseInfo())
                    {
                        NetworkLicense数 = netLic.LicenseCount;
                        // Remaining seats are total minus used, e.g. 10 seats with 3 in use gives
                        // 7.
                        NetworkLicense残数 = netLic.LicenseCount - netLic.LicenseCountUsed;
                        LicenseUser0 = netLic.LicenseUser1;
                        LicenseUser1 = netLic.LicenseUser2;
                        Licenseカスタムコード = netLic.CustomCode;
                        License有効期限 = netLic.dtLimit;
                    }
                    else
                    {
                        // A failed server query turns the whole load into a failure, and its text
                        // becomes the status.
                        fValid = false;
                        StatusMessage = netLic.StatusText;
                    }
                }
                else
                {
                    LicenseUser0 = lic.User;
                    // The option bits come only from the stand-alone record.
                    OptionBit = lic.OptionBitArray;
                    Licenseカスタムコード = lic.CustomCode;
                    License有効期限 = lic.ExpirationDate;
                }
            }
            else
            {
                // MinValue makes the expiry check in CheckIn fail for any date.
                License有効期限 = DateTime.MinValue;
                StatusMessage = "ライセンス未設定";
            }
            return fValid;
        }

        #region INotifyPropertyChanged members

        /// <summary>Implements INotifyPropertyChanged.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>Raises PropertyChanged event.</summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null reference.
            var clone = PropertyChanged;
            if (clone != null) clone(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region properties
        public string StatusMessage
        {
            get { return StatusMessage_; }
            // This setter and the others below raise PropertyChanged only when the value actually
            // changes, so assigning the same value again notifies nobody.
            private set 
            { 
                if(StatusMessage_!=value)
                {
                    StatusMessage_ = value;
                    RaisePropertyChanged("StatusMessage");
                }
            }
        }
        public bool IsLicenseEnable
        {
            get { return IsLicenseEnable_; }
            private set
            {
                if (IsLicenseEnable_ != value)
                {
                    IsLicenseEnable_ = value;
                    RaisePropertyChanged("IsLicenseEnable");
                }
            }
        }
        public string LicenseUser0
        {
            get { return LicenseUser0_; }
            set
            {
                if (LicenseUser0_ != value)
                {
                    LicenseUser0_ = value;
                    RaisePropertyChanged("LicenseUser0");
                }
            }
        }
        public string LicenseUser1
        {
            get { return LicenseUser1_; }
            set 
            {
                if (LicenseUser1_ != value)
                {
                    LicenseUser1_ = value;
                    RaisePropertyChanged("LicenseUser1");
                }
            }
        }
        public DateTime License有効期限
        {
            get { return License有効期限_; }
            set
            {
                if (License有効期限_ != value)
                {
                    License有効期限_ = value;
                    RaisePropertyChanged("License有効期限");
                }
            }
        }

        public Int32 Licenseカスタムコード
        {
            get { return Licenseカスタムコード_; }
            set
            {
                if (Licenseカスタムコード_ != value)
                {
                    Licenseカスタムコード_ = value;
                    RaisePropertyChanged("Licenseカスタムコード");
                }
            }
        }

        public bool IsNetworkLicense
        {
            get { return IsNetworkLicense_; }
            set
            {
                if (IsNetworkLicense_ != value)
                {
                    IsNetworkLicense_ = value;
                    RaisePropertyChanged("IsNetworkLicense");
                }
            }
        }
        public string NetworkLicenseCode
        {
            get { return NetworkLicenseCode_; }
            set
            {
                if (NetworkLicenseCode_ != value)
                {
                    NetworkLicenseCode_ = value;
                    RaisePropertyChanged("NetworkLicenseCode");
                }
            }
        }
        public string NetworkLicenseServer
        {
            get { return NetworkLicenseServer_; }
            set
            {
                if (NetworkLicenseServer_ != value)
                {
                    NetworkLicenseServer_ = value;
                    RaisePropertyChanged("NetworkLicenseServer");
                }
            }
        }
        public string NetworkLicenseServerUser
        {
            get { return NetworkLicenseServerUser_; }
            set
            {
                if (NetworkLicenseServerUser_ != value)
                {
                    NetworkLicenseServerUser_ = value;
                    RaisePropertyChanged("NetworkLicenseServerUser");
                }
            }
        }
        public string NetworkLicenseServerPass
        {
            get { return NetworkLicenseServerPass_; }
            set
            {
                if (NetworkLicenseServerPass_ != value)
                {
                    NetworkLicenseServerPass_ = value;
                    RaisePropertyChanged("NetworkLicenseServerPass");
                }
            }
        }
        public Int32 NetworkLicense数
        {
            get { return NetworkLicense数_; }
            set
            {
                if (NetworkLicense数_ != value)
                {
                    NetworkLicense数_ = value;
                    RaisePropertyChanged("NetworkLicense数");
                }
            }
        }
        public Int32 NetworkLicense残数
        {
            get { return NetworkLicense残数_; }
            set
            {
                if (NetworkLicense残数_ != value)
                {
                    NetworkLicense残数_ = value;
                    RaisePropertyChanged("NetworkLicense残数");
                }
            }
        }

        /// <summary>
        /// Each getter returns false while no stand-alone license has been loaded. Otherwise it
        /// indexes the list directly, so the list needs at least 16 entries for all of these
        /// getters to work.
        /// </summary>
        public Boolean LicenseOptionBit0 { get { return OptionBit != null && OptionBit[0]; } }
        public Boolean LicenseOptionBit1 { get { return OptionBit != null && OptionBit[1]; } }
        public Boolean LicenseOptionBit2 { get { return OptionBit != null && OptionBit[2]; } }
        public Boolean LicenseOptionBit3 { get { return OptionBit != null && OptionBit[3]; } }
        public Boolean LicenseOptionBit4 { get { return OptionBit != null && OptionBit[4]; } }
        public Boolean LicenseOptionBit5 { get { return OptionBit != null && OptionBit[5]; } }
        public Boolean LicenseOptionBit6 { get { return OptionBit != null && OptionBit[6]; } }
        public Boolean LicenseOptionBit7 { get { return OptionBit != null && OptionBit[7]; } }
        public Boolean LicenseOptionBit8 { get { return OptionBit != null && OptionBit[8]; } }
        public Boolean LicenseOptionBit9 { get { return OptionBit != null && OptionBit[9]; } }
        public Boolean LicenseOptionBit10 { get { return OptionBit != null && OptionBit[10]; } }
        public Boolean LicenseOptionBit11 { get { return OptionBit != null && OptionBit[11]; } }
        public Boolean LicenseOptionBit12 { get { return OptionBit != null && OptionBit[12]; } }
        public Boolean LicenseOptionBit13 { get { return OptionBit != null && OptionBit[13]; } }
        public Boolean LicenseOptionBit14 { get { return OptionBit != null && OptionBit[14]; } }
        public Boolean LicenseOptionBit15 { get { return OptionBit != null && OptionBit[15]; } }
        #endregion
    }
}
