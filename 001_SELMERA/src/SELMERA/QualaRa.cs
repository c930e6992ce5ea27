/*
 * Tracks the license state of one product and exposes it through properties that raise
 * PropertyChanged. The constructor works out a product-code range. LoadLicense searches the stored
 * standalone license for the first valid code in that range; when that license is a network one,
 * it builds a LicenseNetwork and copies its counts, users and limit into the properties. CheckIn
 * validates the license, opens a network session with a heartbeat when needed and checks expiry,
 * while CheckOut and Finish close the session. ShowAboutBox shows QualaRaDlg and reloads after a
 * new license is entered, and all of these methods share lic and netLic.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.ServiceModel;
using System.Threading.Tasks;
using ServiceReference1;
using ServiceReference3;

using System.Collections.Generic;
using System.ComponentModel;

namespace SELMERA
{
    public class QualaRa
    {
        public enum EPkgType
        {
            None,
            Ark_Civil,
            Ark_Navis,
        };

        LicenseStandAlone lic = null;
        LicenseNetwork netLic = null;

        /// <summary>
        /// The constructor replaces these defaults, and us1stProductCode and usProductCodeAll
        /// always end up equal, at the hundreds base plus one.
        /// </summary>
        ushort us1stProductCode = 0;
        ushort usProductCode = 0;
        ushort usProductCodeAll = 3001;
        ushort usProductCodeMax = 3098;
        ushort usProductCodeMin = 3019;
        ushort usProductCodeActive = 0;
        TimeSpan? tsTrialSpan = null;

        string strMessage = "";

        EPkgType ePkgType = EPkgType.None;

        string StatusMessage_ = "";
        public string StatusMessage
        {
            get { return StatusMessage_; }
            private set
            {
                if (StatusMessage_ != value)
                {
                    StatusMessage_ = value;
                    RaisePropertyChanged("StatusMessage");
                }
            }
        }

        bool IsLicenseEnable_ = false;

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

        string LicenseUser0_ = "";
        string LicenseUser1_ = "";
        DateTime License有効期限_;
        int Licenseカスタムコード_;

        bool IsNetworkLicense_ = false;
        string NetworkLicenseCode_ = "";
        string NetworkLicenseServer_ = "";
        string NetworkLicenseServerUser_ = "";
        string NetworkLicenseServerPass_ = "";
        int NetworkLicense数_ = 0;
        int NetworkLicense残数_ = 0;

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

        public int Licenseカスタムコード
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

        public int NetworkLicense数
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

        public int NetworkLicense残数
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
        /// Only the standalone branch of LoadLicense assigns this list. It stays null, so every bit
        /// reads false, until such a license loads, and it keeps its last value after a network
        /// license loads.
        /// </summary>
        List<bool> OptionBit = null;

        /// <summary>
        /// Each getter gives false while OptionBit is null; otherwise it indexes the list directly,
        /// so a list shorter than the index throws ArgumentOutOfRangeException.
        /// </summary>
        public bool LicenseOptionBit0 { get { return OptionBit != null && OptionBit[0]; } }
        public bool LicenseOptionBit1 { get { return OptionBit != null && OptionBit[1]; } }
        public bool LicenseOptionBit2 { get { return OptionBit != null && OptionBit[2]; } }
        public bool LicenseOptionBit3 { get { return OptionBit != null && OptionBit[3]; } }
        public bool LicenseOptionBit4 { get { return OptionBit != null && OptionBit[4]; } }
        public bool LicenseOptionBit5 { get { return OptionBit != null && OptionBit[5]; } }
        public bool LicenseOptionBit6 { get { return OptionBit != null && OptionBit[6]; } }
        public bool LicenseOptionBit7 { get { return OptionBit != null && OptionBit[7]; } }
        public bool LicenseOptionBit8 { get { return OptionBit != null && OptionBit[8]; } }
        public bool LicenseOptionBit9 { get { return OptionBit != null && OptionBit[9]; } }
        public bool LicenseOptionBit10 { get { return OptionBit != null && OptionBit[10]; } }
        public bool LicenseOptionBit11 { get { return OptionBit != null && OptionBit[11]; } }
        public bool LicenseOptionBit12 { get { return OptionBit != null && OptionBit[12]; } }
        public bool LicenseOptionBit13 { get { return OptionBit != null && OptionBit[13]; } }
        public bool LicenseOptionBit14 { get { return OptionBit != null && OptionBit[14]; } }
        public bool LicenseOptionBit15 { get { return OptionBit != null && OptionBit[15]; } }


        public QualaRa(ushort usProductCode, EPkgType ePkgType, TimeSpan? tsTrialSpan)
        {
            // Integer division truncates to the hundreds base; for 3015 this gives us = 3000, All
            // and 1st = 3001, Max = 3025 and Min = 3019.
            ushort us = (ushort)(usProductCode / 100 * 100);
            usProductCodeAll = (ushort)(us + 1);
            usProductCodeMax = (ushort)(usProductCode + 10);
            // Max is capped at the base plus 98, so for 3095 the value 3105 is cut to 3098 and the
            // range stays inside the same hundred.
            if (usProductCodeMax > us + 98) usProductCodeMax = (ushort)(us + 98);
            usProductCodeMin = (ushort)(us + 19);
            us1stProductCode = (ushort)(us + 1);
            usProductCodeActive = 0;

            this.usProductCode = usProductCode;
            this.ePkgType = ePkgType;
            this.tsTrialSpan = tsTrialSpan;

            // Every other method reads this standalone license object; an invalid one only sets
            // StatusMessage here, which makes CheckIn return false later.
            lic = new LicenseStandAlone();
            if (!lic.IsValid) StatusMessage = lic.StatusText;
        }

        async public Task<bool> CheckIn()
        {
            // Both outputs are reset first, so a failed run never keeps the previous call's
            // success or message.
            StatusMessage = "";
            IsLicenseEnable = false;
            if (!lic.IsValid)
            {
                StatusMessage = lic.StatusText;
                return false;
            }

            // A session that is already running counts as checked in and returns before the expiry
            // test below.
            if (netLic!=null && netLic.IsSessionRunning())
            {
                IsLicenseEnable = true;
                return true;
            }

            // LoadLicense may create netLic and set StatusMessage. The trial branch runs only when
            // a trial span was given and lic reports a first run.
            if (!await LoadLicense())
            {
                if (tsTrialSpan != null)
                {
                    if (lic.Is1StTime)
                    {
                        // The expiry becomes today plus the span and is saved. The reload uses
                        // usProductCode, which a failed LoadLicense leaves at us1stProductCode.
                        lic.ExpirationDate = DateTime.Today + (TimeSpan)tsTrialSpan;
                        lic.Save();
                        lic.Load(usProductCode);
                    }
                }
            }

            // Any message set so far, whether by LoadLicense or the trial path, ends the check
            // with false.
            if (!String.IsNullOrEmpty(StatusMessage)) return false;


            // No network object means a standalone license, which is enabled at once; a network
            // object that is not active leaves the license disabled.
            if (netLic == null)
            {
                IsLicenseEnable = true;
            }
            else if (netLic.IsActive())
            {
                if (!netLic.IsSessionRunning())
                {
                    if (await netLic.SessionOpen())
                    {
                        IsLicenseEnable = true;
                        // The heartbeat is bound to the calling thread's dispatcher, and
                        // Dispatcher.CurrentDispatcher creates one if that thread has none.
                        netLic.StartHeartBeat(Dispatcher.CurrentDispatcher, 9);
                    }
                    else
                    {
                        IsLicenseEnable = false;
                        StatusMessage = netLic.StatusText;
                        // Falls back to a fixed text when the network object gave no status text.
                        if (String.IsNullOrEmpty(StatusMessage)) StatusMessage = "ライセンスエラー(ライセンス数オーバー等)";
                    }
                }
            }

            if (IsLicenseEnable)
            {
                // The comparison is inclusive, so an expiry of today still passes. A past date
                // disables the license and releases any network session through CheckOut.
                IsLicenseEnable = (License有効期限 >= DateTime.Today);
                if (!IsLicenseEnable)
                {
                    StatusMessage = "ライセンス期限切れ";
                    await CheckOut();
                }
            }


            return IsLicenseEnable;
        }



        //通常終了時
        async public Task CheckOut()
        {
            // Nothing is released when Finish has dropped lic or when lic never became valid.
            if (lic == null || !lic.IsValid) return;
            if (netLic != null)
            {
                // The session is closed before the network object itself.
                await netLic.SessionClose();
                await netLic.Close();
            }
        }

        async public Task<bool> ShowAboutBox(nint parentHwnd)
        {
            // The dialog receives lic's status text. The license is loaded only when that text is
            // empty, and LoadLicense can replace StatusMessage before it is passed on.
            StatusMessage = lic.StatusText;

            if (String.IsNullOrEmpty(StatusMessage))
            {
                await LoadLicense();
            }

            var dlg = new QualaRaDlg(usProductCode, ePkgType, StatusMessage,
                usProductCodeMin, usProductCodeMax, usProductCodeAll);
            // Initialize is awaited before the owner is set and the modal dialog is shown.
            await dlg.Initialize();

            // Setting the native owner ties the WPF dialog to the caller's window handle.
            new WindowInteropHelper(dlg).Owner = parentHwnd;

            bool fRc = dlg.ShowDialog() == true;

            if (fRc && dlg.fNewLicense)
            {

                // Whether a session was running is recorded before checkout, so a fresh check-in
                // happens only in that case.
                bool isSessionRunning = (netLic != null && netLic.IsSessionRunning());

                if (isSessionRunning)
                {
                    await CheckOut();
                }
                // Clearing netLic makes LoadLicense build a LicenseNetwork from the newly entered
                // key instead of reusing the old one.
                netLic = null;

                if (await LoadLicense())  //new license file
                {
                    if (isSessionRunning)
                    {
                        await CheckIn();
                    }
                }
            }
            return (fRc);
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or catch its exceptions. lic and
        /// netLic are cleared only after CheckOut finishes, and afterwards CheckIn and ShowAboutBox
        /// would dereference a null lic.
        /// </summary>
        async public void Finish()
        {
            await CheckOut();
            netLic = null;
            lic = null;
        }




        async Task<bool> LoadLicense()
        {
            if (lic == null) return false;

            IsNetworkLicense = false;


            bool fValid = false;

            // usProductCodeAll is tried first. If it loads, usProductCode is still set to Max
            // below and the loop is skipped.
            usProductCodeActive = 0;
            fValid = lic.Load(usProductCodeAll);
            if (fValid) usProductCodeActive = usProductCodeAll;

            usProductCode = usProductCodeMax;
            // The search runs downward from Max to us1stProductCode inclusive and stops at the
            // first code lic accepts; with base 3000 and Max 3025 it tries 3025, 3024 … 3001.
            while (!fValid && !(usProductCode < us1stProductCode))
            {
                fValid = lic.Load(usProductCode);
                if (fValid)
                {
                    usProductCodeActive = usProductCode;
                    break;
                }
                --usProductCode;
            }
            // When no code loads, lic is reloaded with the first code and the result is ignored;
            // the failure branch below then sets the limit to DateTime.MinValue.
            if (!fValid)
            {
                usProductCode = us1stProductCode;
                usProductCodeActive = us1stProductCode;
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
                    // An existing netLic is reused, so after a key change it has to be set to null
                    // first, as ShowAboutBox does.
                    if (netLic == null)
                    {
                        netLic = new LicenseNetwork(NetworkLicenseCode, NetworkLicenseServer, NetworkLicenseServerUser, NetworkLicenseServerPass);
                        strMessage = netLic.StatusText;
                    }

                    // A failed info query turns the whole load into a failure and takes the
                    // network object's status text.
                    if (await netLic.LicenseInfo())
                    {
                        NetworkLicense数 = netLic.LicenseCount;
                        // Remaining seats are the total minus those in use; for example, 10 seats
                        // with 7 in use gives 3.
                        NetworkLicense残数 = netLic.LicenseCount - netLic.LicenseCountUsed;
                        LicenseUser0 = netLic.LicenseUser1;
                        LicenseUser1 = netLic.LicenseUser2;
                        Licenseカスタムコード = netLic.CustomCode;
                        License有効期限 = netLic.dtLimit;
                    }
                    else
                    {
                        fValid = false;
                        StatusMessage = netLic.StatusText;
                    }
                }
                else
                {
                    LicenseUser0 = lic.User;
                    OptionBit = lic.OptionBitArray;
                    Licenseカスタムコード = lic.CustomCode;
                    License有効期限 = lic.ExpirationDate;
                }
            }
            else
            {
                // DateTime.MinValue makes sure the expiry test in CheckIn fails.
                License有効期限 = DateTime.MinValue;
                StatusMessage = "ライセンス未設定";
            }

            return fValid;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate first avoids a null call if the last handler unsubscribes
            // between the check and the invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
