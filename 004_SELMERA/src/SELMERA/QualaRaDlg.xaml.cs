/*
 * A WPF dialog that shows the license held by a license object: user names, expiry, custom code,
 * option bits and, for a network license, server details and seat counts. The window is its own
 * DataContext, so XAML bindings read the properties here and refresh when they raise
 * PropertyChanged. The caller builds the dialog, which sets a wait cursor, then awaits Initialize,
 * which loads a license and fills the display through ShowLicInfo; Window_Loaded restores the
 * cursor. Four nested ICommand classes hold a back reference to the dialog and share its license
 * object, product-code fields and fNewLicense flag. Loading a license file sets that flag, and OK
 * then replaces the stored licenses with the loaded one.
 */
using System.Windows;
using System.Xml;
using System.Windows.Data;
using System.ComponentModel;
using System.ServiceModel.Configuration;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Linq;
using System.Reflection;
using Application = System.Windows.Application;
using System.Threading.Tasks;

namespace SELMERA
{
    /// <summary>
    /// QualaRaDlg.xaml の相互作用ロジック
    /// </summary>
    public partial class QualaRaDlg : Window, INotifyPropertyChanged
    {
        #region 定数

        //constants for property names
        private const string propertyNameTitle = "Title";
        private const string propertyNameDescription = "Description";
        private const string propertyNameProduct = "Product";
        private const string propertyNameCopyright = "Copyright";
        private const string propertyNameCompany = "Company";
        private const string xPathRoot = "ApplicationInfo/";
        private const string xPathTitle = xPathRoot + "Title";
        private const string xPathVersion = xPathRoot + "Version";
        private const string xPathDescription = xPathRoot + "Description";
        private const string xPathProduct = xPathRoot + "Product";
        private const string xPathCopyright = xPathRoot + "Copyright";
        private const string xPathCompany = xPathRoot + "Company";
        private const string xPathLink = xPathRoot + "Link";
        private const string xPathLinkUri = xPathRoot + "Link/@Uri";
        #endregion

        /// <summary>
        /// Backing fields for the bound license properties, all written by ShowLicInfo from the
        /// stand-alone license and, for a network license, from the server reply.
        /// </summary>
        private string LicenseUser0_;
        private string LicenseUser1_;
        private string License有効期限_;
        private int Licenseカスタムコード_;
        private bool IsNetworkLicense_;
        private string NetworkLicenseCode_;
        private string NetworkLicenseServer_;
        private string NetworkLicenseServerUser_;
        private string NetworkLicenseServerPass_;
        private string NetworkLicenseCount_;
        /// <summary>
        /// Option flags from the license; the LicenseOptionBit0..15 getters read fixed indexes from
        /// this list.
        /// </summary>
        private List<bool> OptionBit_;

        /// <summary>
        /// Set once in the constructor from the package type; ProductTitle and LinkUri choose their
        /// values from these flags, Civil checked first.
        /// </summary>
        public bool IsArkCivil { get; set; } = false;
        public bool IsArkNavis { get; set; } = false;

        /// <summary>
        /// Cursor active before the constructor switched to the wait cursor; Window_Loaded puts it
        /// back.
        /// </summary>
        private System.Windows.Forms.Cursor svCursor = null;

        /// <summary>
        /// Product codes for license lookups: the "All" code is always tried first, Max down to Min
        /// is the range the file command scans, and Active records which code actually loaded (0
        /// until a load succeeds). The constructor overwrites every one of these initial values
        /// except Active.
        /// </summary>
        ushort usProductCode    = 3021;
        ushort usProductCodeAll = 3001;
        ushort usProductCodeMax = 3098;
        ushort usProductCodeMin = 3098;
        ushort usProductCodeActive = 0;

        /// <summary>
        /// Created in Initialize and shared by every command, so Initialize must run before any
        /// command that touches it executes.
        /// </summary>
        LicenseStandAlone lic = null;

        /// <summary>
        /// Lazily filled cache of the "aboutProvider" resource document; see ResourceXmlDocument.
        /// </summary>
        private XmlDocument xmlDoc = null;
        private string ProductTitle_ = "（仮称）属性設定ツール";
        private string Version_      =  "2015";
        private string Description_  = "";
        private string Product_      =  "Revit Assist Tools";
        private string Copyright_    = "";
        private string Company_      =  "サンプル商会";

        /// <summary>
        /// Status message shown to the user; ShowLicInfo treats an empty value as "no problem found
        /// so far" and only then goes on to query the server or check the expiry.
        /// </summary>
        private string ライセンス情報_ = "";

        /// <summary>
        /// Panel switches: the license panel starts visible and the running-PC panel hidden until
        /// the view command opens it.
        /// </summary>
        private bool VisibleLicenseInfo_ = true;
        private bool VisibleRunningPC_ = false;

        private List<string> ListRunningPC_ = new List<string>();

        /// <summary>
        /// Set only after a license file loads and matches; cCmdOK reads it to decide whether to
        /// save and return true.
        /// </summary>
        public bool fNewLicense = false;

        #region コンストラクタ
        /// <summary>
        /// Stores the product codes and package type, then creates the commands before setting
        /// DataContext. The commands must exist before ShowLicInfo runs, because the
        /// IsNetworkLicense setter calls CmdViewRunningPC.RaiseCanExecuteChanged.
        /// </summary>
        public QualaRaDlg(
            ushort usProductCode,QualaRa.EPkgType ePkgType,
            string strInitialStatusText,
            ushort usProductCodeMin, ushort usProductCodeMax, ushort usProductCodeAll)
        {
            // Caller-supplied text shown until ShowLicInfo clears and recomputes the message.
            ライセンス情報 = strInitialStatusText;
            IsArkCivil = ( ePkgType == QualaRa.EPkgType.Ark_Civil );
            IsArkNavis = ( ePkgType == QualaRa.EPkgType.Ark_Navis );
            // Saves the current cursor and shows the wait cursor for the time spent building the
            // window; Window_Loaded undoes this.
            svCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            this.usProductCode = usProductCode;
            this.usProductCodeAll = usProductCodeAll;
            this.usProductCodeMin = usProductCodeMin;
            this.usProductCodeMax = usProductCodeMax;
            
            // Builds the XAML tree; the command properties are assigned afterwards, so bindings
            // pick them up once DataContext is set.
            InitializeComponent();

            CmdOpenLicenseFile = new cCmdOpenLicenseFile(this);
            CmdOK = new cCmdOK(this);
            CmdViewRunningPC = new cCmdViewRunningPC(this);
            CmdCopyRunningPC = new cCmdCopyRunningPC(this);
            // Setting DataContext last makes every binding evaluate once against fully initialised
            // commands.
            this.DataContext = this;
        }
        #endregion


        #region イベント通知
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local so a handler removed between the null check and the call
        /// cannot cause a null invocation.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Tries the all-products code first and the dialog's own code second; if neither loads,
        /// usProductCodeActive stays 0 and ShowLicInfo still runs on whatever the license object
        /// holds.
        /// </summary>
        public async Task Initialize()
        {
            lic = new LicenseStandAlone();
            if (lic.Load(usProductCodeAll))
            {
                usProductCodeActive = usProductCodeAll;
            }
            else
            {
                if (lic.Load(usProductCode))
                {
                    usProductCodeActive = usProductCode;
                }
            }
            // Awaited so that any network query completes before Initialize's task finishes.
            await ShowLicInfo(lic);
        }

        /// <summary>
        /// Copies the license fields into the bound properties, then, for a network license,
        /// overrides users, custom code and expiry with the server's answer, and finally turns the
        /// expiry into display text or a status message.
        /// </summary>
        public async Task ShowLicInfo(LicenseStandAlone lic)
        { 
            // Placeholder only; the license's expiry always replaces it before use.
            DateTime dt有効 = DateTime.Today;
            // Cleared first so a stand-alone license shows no seat counts left over from an
            // earlier call.
            NetworkLicenseCount = "";

            LicenseUser0 = lic.User;
            LicenseUser1 = "";
            OptionBit = lic.OptionBitArray;
            Licenseカスタムコード = lic.CustomCode;
            IsNetworkLicense = lic.IsNetwork;
            dt有効 = lic.ExpirationDate;

            // Reset so the checks below decide the message from this license alone.
            ライセンス情報 = "";
            if (IsNetworkLicense)
            {
                NetworkLicenseCode = lic.NetworkLicenceKey;
                NetworkLicenseServer = lic.NetworkLicenceServer;
                NetworkLicenseServerUser = lic.NetworkLicenceServerUser;
                NetworkLicenseServerPass = lic.NetworkLicenceServerPass;

                // Connects using the server settings stored in the license file.
                LicenseNetwork netLic = new LicenseNetwork(NetworkLicenseCode, NetworkLicenseServer, NetworkLicenseServerUser, NetworkLicenseServerPass);
                // Any status text from the network object becomes the message; only when that text
                // is empty is the server queried.
                if (string.IsNullOrEmpty(ライセンス情報))
                    ライセンス情報 = netLic.StatusText;
                if (string.IsNullOrEmpty(ライセンス情報))
                {
                    await netLic.LicenseInfo();
                    if (netLic.IsActive())
                    {
                    }
                    else
                    {
                    }

                    // Example: a server reporting 5 allowed and 2 used gives "許容数=5 使用数=2".
                    NetworkLicenseCount = string.Format("許容数={0} 使用数={1}", netLic.LicenseCount, netLic.LicenseCountUsed);

                    // The server's values replace the ones read from the local file, so the dialog
                    // shows what the server reports.
                    LicenseUser0 = netLic.LicenseUser1;
                    LicenseUser1 = netLic.LicenseUser2;
                    Licenseカスタムコード = netLic.CustomCode;
                    dt有効 = netLic.dtLimit;

                }
                // Close runs whether or not the server was queried.
                await netLic.Close();
            }

            // The expiry is only judged when no earlier message was set.
            if (string.IsNullOrEmpty(ライセンス情報))
            {
                // An expiry before the early cutoff counts as unset; one at or after the far
                // cutoff is shown as unlimited; otherwise it is shown as yyyy/MM/dd. Example: an
                // expiry of yesterday shows its date and also sets the expired message, while
                // today's date is not yet expired because the check is strictly earlier than
                // today.
                if (dt有効 > new DateTime(2000, 1, 1))
                {
                    if (dt有効 < new DateTime(2099, 1, 1))
                        License有効期限 = dt有効.ToString("yyyy/MM/dd");
                    else
                        License有効期限 = "<無期限>";

                    if (dt有効 < DateTime.Today)
                        ライセンス情報 = "ライセンス期限切れ";
                }
                else
                {
                    ライセンス情報 = "ライセンス未設定";
                }
            }
        }

        /// <summary>
        /// Hands the link's absolute URI to the shell so the default browser opens it; marking the
        /// event handled stops the window from also trying to navigate.
        /// </summary>
        private void hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString))
            {
                string webAddress = e.Uri.AbsoluteUri;
                System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo(webAddress) );
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hides the running-PC panel; the setter also notifies InVisibleRunningPC, which switches
        /// the license panel back.
        /// </summary>
        private void BackToLicenseInfo_Click(object sender, RoutedEventArgs e)
        {
            VisibleRunningPC = false;
        }


        #region プロパティ
        /// <summary>
        /// The getter derives the title from the package flags alone; the setter stores and
        /// notifies, but what the getter returns does not depend on the stored value.
        /// </summary>
        public string ProductTitle
        { 
            get 
            {
                if( IsArkCivil )
                    return "ARK CIVIL";
                else
                if( IsArkNavis )
                    return "ARK NAVIS";
                else
                    return "属性設定ツール";
            }
            set
            {
                if (ProductTitle_ != value)
                {
                    ProductTitle_ = value;
                    RaisePropertyChanged("ProductTitle");
                }
            }
        }

        public string Version
        {
            get
            {
                return Version_;
            }
            set
            {
                if (Version_ != value)
                {
                    Version_ = value;
                    RaisePropertyChanged("Version");
                }
            }
        }

        public string Description 
        { 
            get
            {
                return Description_;
            }
            set
            {
                if (Description_ != value)
                {
                    Description_ = value;
                    RaisePropertyChanged(propertyNameDescription);
                }
            }
        }

        public string Product
        {
            get
            {
                return Product_;
            }
            set
            {
                if (Product_ != value)
                {
                    Product_ = value;
                    RaisePropertyChanged(propertyNameProduct);
                }
            }
        }

        public string Copyright 
        { 
            get
            {
                return Copyright_;
            }
            set
            {
                if (Copyright_ != value)
                {
                    Copyright_ = value;
                    RaisePropertyChanged(propertyNameCopyright);
                }
            }
        }

        public string Company 
        { 
            get
            {
                return Company_;
            }
            set
            {
                if (Company_ != value)
                {
                    Company_ = value;
                    RaisePropertyChanged(propertyNameCompany);
                }
            }
        }

        #endregion

        #region Link

        /// <summary>
        /// Text of the Link element from the resource document, or empty when that document or node
        /// is not found.
        /// </summary>
        public string LinkText
        {
            get
            {
                return GetLogicalResourceString(xPathLink);
            }
        }

        /// <summary>
        /// Returns a fixed address chosen by the package flags.
        /// </summary>
        public string LinkUri
        {
            get
            {
                if( IsArkCivil )
                    return "https://www.product.example/other/product/ark_civil/index.html";
                else
                if( IsArkNavis )
                    return "https://www.product.example/other/product/ark_civil/index.html";
                else
                    return "https://www.product.example/";
            }
        }
        #endregion


        #region 
        /// <summary>
        /// Bound status message; see the note on its backing field for how an empty value is
        /// treated.
        /// </summary>
        public string ライセンス情報
        {
            get { return ライセンス情報_; }
            set
            {
                if (ライセンス情報_ != value)
                {
                    ライセンス情報_ = value;
                    RaisePropertyChanged("ライセンス情報");
                }
            }
        }
        #endregion

        #region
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
        #endregion

        #region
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
        #endregion

        #region
        public string License有効期限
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
        #endregion

        #region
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
        #endregion

        #region
        /// <summary>
        /// Besides notifying, refreshes the view command's enabled state, because that command's
        /// CanExecute returns this value.
        /// </summary>
        public bool IsNetworkLicense
        {
            get { return IsNetworkLicense_; }
            set
            {
                if (IsNetworkLicense_ != value)
                {
                    IsNetworkLicense_ = value;
                    RaisePropertyChanged("IsNetworkLicense");
                    CmdViewRunningPC.RaiseCanExecuteChanged();
                }
            }
        }
        #endregion

        #region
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
        #endregion

        #region
        /// <summary>
        /// Also notifies LicenseServer, which is computed from this value and has no setter of its
        /// own.
        /// </summary>
        public string NetworkLicenseServer
        {
            get { return NetworkLicenseServer_; }
            set
            {
                if (NetworkLicenseServer_ != value)
                {
                    NetworkLicenseServer_ = value;
                    RaisePropertyChanged("NetworkLicenseServer");
                    RaisePropertyChanged("LicenseServer");
                }
            }
        }
        #endregion

        #region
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
        #endregion

        #region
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
        #endregion

        #region
        public string NetworkLicenseCount
        {
            get { return NetworkLicenseCount_; }
            set
            {
                if (NetworkLicenseCount_ != value)
                {
                    NetworkLicenseCount_ = value;
                    RaisePropertyChanged("NetworkLicenseCount");
                }
            }
        }
        #endregion
        #region
        public string LicenseServer
        {
            get
            {
                string StrLicenseServer = "";
                try
                {
                    var uri = new Uri(NetworkLicenseServer);
                    StrLicenseServer = uri.Authority;
                }
                catch
                {
                }
                return StrLicenseServer;
            }
        }

        #endregion


        #region
        /// <summary>
        /// Has no equality check, so every assignment notifies all sixteen derived bit properties,
        /// even when the same list is set again.
        /// </summary>
        public List<bool> OptionBit
        {
            get { return OptionBit_; }
            set
            {
                {
                    OptionBit_ = value;
                    RaisePropertyChanged("LicenseOptionBit0");
                    RaisePropertyChanged("LicenseOptionBit1");
                    RaisePropertyChanged("LicenseOptionBit2");
                    RaisePropertyChanged("LicenseOptionBit3");
                    RaisePropertyChanged("LicenseOptionBit4");
                    RaisePropertyChanged("LicenseOptionBit5");
                    RaisePropertyChanged("LicenseOptionBit6");
                    RaisePropertyChanged("LicenseOptionBit7");
                    RaisePropertyChanged("LicenseOptionBit8");
                    RaisePropertyChanged("LicenseOptionBit9");
                    RaisePropertyChanged("LicenseOptionBit10");
                    RaisePropertyChanged("LicenseOptionBit11");
                    RaisePropertyChanged("LicenseOptionBit12");
                    RaisePropertyChanged("LicenseOptionBit13");
                    RaisePropertyChanged("LicenseOptionBit14");
                    RaisePropertyChanged("LicenseOptionBit15");
                }
            }
        }

        /// <summary>
        /// Each bit getter returns false while no list is set, otherwise the entry at its fixed
        /// index.
        /// </summary>
        public bool LicenseOptionBit0
        {
            get { return OptionBit != null && OptionBit[ 0]; }
        }
        public bool LicenseOptionBit1
        {
            get { return OptionBit != null && OptionBit[ 1]; }
        }
        public bool LicenseOptionBit2
        {
            get { return OptionBit != null && OptionBit[ 2]; }
        }
        public bool LicenseOptionBit3
        {
            get { return OptionBit != null && OptionBit[ 3]; }
        }
        public bool LicenseOptionBit4
        {
            get { return OptionBit != null && OptionBit[ 4]; }
        }
        public bool LicenseOptionBit5
        {
            get { return OptionBit != null && OptionBit[ 5]; }
        }
        public bool LicenseOptionBit6
        {
            get { return OptionBit != null && OptionBit[ 6]; }
        }
        public bool LicenseOptionBit7
        {
            get { return OptionBit != null && OptionBit[ 7]; }
        }
        public bool LicenseOptionBit8
        {
            get { return OptionBit != null && OptionBit[ 8]; }
        }
        public bool LicenseOptionBit9
        {
            get { return OptionBit != null && OptionBit[ 9]; }
        }
        public bool LicenseOptionBit10
        {
            get { return OptionBit != null && OptionBit[10]; }
        }
        public bool LicenseOptionBit11
        {
            get { return OptionBit != null && OptionBit[11]; }
        }
        public bool LicenseOptionBit12
        {
            get { return OptionBit != null && OptionBit[12]; }
        }
        public bool LicenseOptionBit13
        {
            get { return OptionBit != null && OptionBit[13]; }
        }
        public bool LicenseOptionBit14
        {
            get { return OptionBit != null && OptionBit[14]; }
        }
        public bool LicenseOptionBit15
        {
            get { return OptionBit != null && OptionBit[15]; }
        }
        #endregion

        #region リソースファイルの取得処理

        /// <summary>
        /// Reads the first assembly attribute of type T, fetches its public instance property by
        /// name through reflection, and falls back to the resource XML when the result is empty.
        /// The fallback compares with string.Empty, so a property value that is not a string
        /// (giving null from the "as" cast) does not fall back.
        /// </summary>
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {
            string returnValue = string.Empty;

            object[] attributes = Assembly.GetExecutingAssembly()
                                          .GetCustomAttributes(typeof(T), false);

            if (attributes.Length > 0)
            {
                T assemblyAttribute = (T)attributes[0];
                PropertyInfo pi =
                    (assemblyAttribute.GetType()).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (pi != null)
                {
                    returnValue = pi.GetValue(attributes[0], null) as string;
                }
            }

            // is attribute string empty?
            // then it hasn't been set through the assemblyinfo 
            // so let's read it from the resource dictionary
            if (returnValue == string.Empty)
            {
                returnValue = GetLogicalResourceString(xpathQuery);
            }
            return returnValue;
        }

        /// <summary>
        /// ResourceFileからXMLドキュメントを返す
        /// </summary>
        /// <value>ResourceFileのXMLドキュメント</value>
        protected virtual XmlDocument ResourceXmlDocument
        {
            get
            {
                // Looks the provider up on first use and caches its document; if the resource is
                // not found, xmlDoc stays null and the lookup is repeated on the next call.
                if (null == xmlDoc)
                {
                    // the xmlDataProvider resource should be defined in a resource dictionary somewhere
                    // go look for it...
                    XmlDataProvider xmlObj = TryFindResource("aboutProvider") as XmlDataProvider;
                    if (null != xmlObj)
                    {
                        xmlDoc = xmlObj.Document;
                    }
                }
                return xmlDoc;
            }
        }

        ///<summary>
        /// 論理リソースの文字列を返します
        ///</summary>
        ///<value>論理リソースの文字列</value>
        protected virtual string GetLogicalResourceString(string xpathQuery)
        {
            string returnValue = string.Empty;
            XmlDocument doc = ResourceXmlDocument;
            if (null != doc)
            {
                XmlNode node = doc.SelectSingleNode(xpathQuery);
                if (null != node)
                {
                    if (node is XmlAttribute)
                    {
                        returnValue = node.Value;
                    }
                    else
                    {
                        returnValue = node.InnerText;
                    }
                }
            }
            return returnValue;
        }
        #endregion


        #region プロパティ
        /// <summary>
        /// Bound visibility of the license panel; Window_Loaded sets it true again.
        /// </summary>
        public bool VisibleLicenseInfo
        {
            get { return VisibleLicenseInfo_; }
            set
            {
                if (VisibleLicenseInfo_ != value)
                {
                    VisibleLicenseInfo_ = value;
                    RaisePropertyChanged("VisibleLicenseInfo");
                }
            }
        }

        /// <summary>
        /// Notifies InVisibleRunningPC too, since that property is its negation and has no backing
        /// field.
        /// </summary>
        public bool VisibleRunningPC
        {
            get { return VisibleRunningPC_; }
            set
            {
                if (VisibleRunningPC_ != value)
                {
                    VisibleRunningPC_ = value;
                    RaisePropertyChanged("VisibleRunningPC");
                    RaisePropertyChanged("InVisibleRunningPC");
                }
            }
        }
        /// <summary>
        /// Inverse view for bindings; setting it writes the negated value through VisibleRunningPC,
        /// so both notifications still fire.
        /// </summary>
        public bool InVisibleRunningPC
        {
            get { return !VisibleRunningPC; }
            set { VisibleRunningPC = !value; }
        }

        /// <summary>
        /// RunningPC
        /// </summary>
        public List<string> ListRunningPC
        {
            // Starts as an empty list, which keeps the copy command disabled until the view
            // command fills it.
            get { return ListRunningPC_; }
            set
            {
                if (ListRunningPC_ != value)
                {
                    ListRunningPC_ = value;
                    RaisePropertyChanged("ListRunningPC");
                }
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// Restores the cursor saved by the constructor and clears it so a later Loaded event does
        /// not restore a stale cursor.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            VisibleLicenseInfo = true;
            if (svCursor != null) System.Windows.Forms.Cursor.Current = svCursor;
            svCursor = null;
        }
        #endregion

        #region コマンド

        public cCmdOpenLicenseFile CmdOpenLicenseFile { get; private set; }

        /// <summary>
        /// Lets the user choose a license file and tries to load it, first under the all-products
        /// code and then under each code from Max down to Min; it is always enabled.
        /// </summary>
        public class cCmdOpenLicenseFile : ICommand
        {
            private QualaRaDlg pThis;
            public cCmdOpenLicenseFile(QualaRaDlg pThis)
            {
                this.pThis = pThis;
            }
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // WinForms file dialog filtered to .acf files, with an "all files" option.
                System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.RestoreDirectory = true;
                ofd.Filter = "ライセンスファイル(*.acf)|*.acf|すべてのファイル(*.*)|*.*";
                ofd.AddExtension = true;
                ofd.DefaultExt = ".acf";
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Kept so a failed load can return the dialog to the product code it had
                    // before.
                    ushort usSave = pThis.usProductCode;
                    bool fLoad = false;
                    // Resets the license object to the all-products code, then reads the file; the
                    // load only counts when the file also matches that product code.
                    pThis.lic.Load(pThis.usProductCodeAll);
                    fLoad = (pThis.lic.ReadLicFile(ofd.FileName) && pThis.lic.IsMatchProductCode);

                    if (fLoad)
                    {
                        pThis.usProductCodeActive = pThis.usProductCodeAll;
                    }
                    else
                    {
                        // Scans downward and stops at the first code that matches. Example: with
                        // Max 5 and Min 3 it tries 5, then 4, then 3, and leaves usProductCode at
                        // the matching code.
                        pThis.usProductCode = pThis.usProductCodeMax;
                        while (fLoad == false && pThis.usProductCode >= pThis.usProductCodeMin)
                        {
                            pThis.lic.Load(pThis.usProductCode);
                            fLoad = (pThis.lic.ReadLicFile(ofd.FileName) && pThis.lic.IsMatchProductCode);
                            if (fLoad)
                            {
                                pThis.usProductCodeActive = pThis.usProductCode;
                                break;
                            }

                            // When the loop ends without a match, usProductCode sits one below
                            // Min; the failure branch below restores it.
                            pThis.usProductCode--;
                        }
                    }

                    if (fLoad)
                    {
                        // Refreshes the display from the newly read license and marks it as new so
                        // OK will save it.
                        pThis.ShowLicInfo(pThis.lic);
                        pThis.fNewLicense = true;
                    }
                    else
                    {
                        // Reloads the previously stored license for the saved code, so the object
                        // no longer holds the rejected file.
                        pThis.usProductCode = usSave;
                        pThis.lic.Load(pThis.usProductCode);
                        System.Windows.MessageBox.Show("有効なライセンスファイルではありません");
                    }
                }
            }
            #region ICommand Members

            public event EventHandler CanExecuteChanged;
            public void RaiseCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }

            #endregion
        }
        #endregion

        public cCmdOK CmdOK { get; private set; }

        /// <summary>
        /// On OK with a newly loaded license, removes the stored licenses for the all-products code
        /// and every code from Min to Max, saves the loaded one and returns true; otherwise returns
        /// false without touching storage. Setting DialogResult closes a window shown with
        /// ShowDialog.
        /// </summary>
        public class cCmdOK : ICommand
        {
            private QualaRaDlg pThis;
            public cCmdOK(QualaRaDlg pThis)
            {
                this.pThis = pThis;
            }
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                if (pThis.fNewLicense)
                {
                    pThis.lic.DeleteLicense(pThis.usProductCodeAll);
                    // Inclusive range, so both Min and Max are deleted; with Min equal to Max a
                    // single code is removed.
                    for (ushort usProductCode = pThis.usProductCodeMin; usProductCode <= pThis.usProductCodeMax; usProductCode++)
                    {
                        pThis.lic.DeleteLicense(usProductCode);
                    }
                    // Save runs after all deletes, so the loaded license is the one left stored.
                    pThis.lic.Save();
                    pThis.DialogResult = true;
                }
                else
                {
                    pThis.DialogResult = false;
                }
            }
            #region ICommand Members

            public event EventHandler CanExecuteChanged;
            public void RaiseCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }

            #endregion
        }

        #region Commands
        /// <summary>
        /// RunningPC表示Command
        /// </summary>
        public cCmdViewRunningPC CmdViewRunningPC { get; private set; }

        /// <summary>
        /// Queries the license server for the PCs currently using seats and shows them in the
        /// running-PC panel; it is enabled only for a network license.
        /// </summary>
        public class cCmdViewRunningPC : ICommand
        {
            private QualaRaDlg pThis;
            public cCmdViewRunningPC(QualaRaDlg pThis)
            {
                this.pThis = pThis;
            }
            public bool CanExecute(object parameter)
            {
                return pThis.IsNetworkLicense;
            }

            /// <summary>
            /// Shows a placeholder entry and switches panels before the query, so the user sees the
            /// panel while the server answers.
            /// </summary>
            public async void Execute(object parameter)
            {
                if (pThis.IsNetworkLicense)
                {
                    pThis.ListRunningPC = new List<string> { "<問合せ中...>" };
                    pThis.VisibleRunningPC = true;
                    // Connection settings come from the license object itself, not from the bound
                    // display properties.
                    string NetworkLicenseCode = pThis.lic.NetworkLicenceKey;
                    string NetworkLicenseServer = pThis.lic.NetworkLicenceServer;
                    string NetworkLicenseServerUser = pThis.lic.NetworkLicenceServerUser;
                    string NetworkLicenseServerPass = pThis.lic.NetworkLicenceServerPass;

                    LicenseNetwork netLic = new LicenseNetwork(NetworkLicenseCode, NetworkLicenseServer, NetworkLicenseServerUser, NetworkLicenseServerPass);

                    // Item2 of the returned tuple holds the PC names shown; Item1 is not used
                    // here.
                    var runningPc = await netLic.GetCurrentRunningPC();
                    await netLic.Close();

                    pThis.ListRunningPC = runningPc.Item2.ToList();
                    // An empty answer is replaced by a placeholder entry, so the list shown is
                    // never empty.
                    if (!pThis.ListRunningPC.Any())
                        pThis.ListRunningPC = new List<string> { "<なし>" };

                    // The list changed, so the copy command re-checks whether it has anything to
                    // copy.
                    pThis.CmdCopyRunningPC.RaiseCanExecuteChanged();
                }
            }

            #region ICommand Members

            public event EventHandler CanExecuteChanged;
            public void RaiseCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }

            #endregion
        }

        /// <summary>
        /// COPY表示Command
        /// </summary>
        public cCmdCopyRunningPC CmdCopyRunningPC { get; private set; }

        /// <summary>
        /// Copies the running-PC list to the clipboard, one entry per line; enabled whenever the
        /// list has at least one entry.
        /// </summary>
        public class cCmdCopyRunningPC : ICommand
        {
            private QualaRaDlg pThis;
            public cCmdCopyRunningPC(QualaRaDlg pThis)
            {
                this.pThis = pThis;
            }
            public bool CanExecute(object parameter)
            {
                // Reads the current list on each call; the view command raises CanExecuteChanged
                // after replacing the list so this is re-evaluated.
                return pThis.ListRunningPC.Any();
            }

            public void Execute(object parameter)
            {
                // Example: entries "PC-A" and "PC-B" become "PC-A\nPC-B"; placeholder entries are
                // copied like any other.
                var strRunningPC = String.Join("\n", pThis.ListRunningPC);
                System.Windows.Clipboard.SetText(strRunningPC);
            }

            #region ICommand Members

            public event EventHandler CanExecuteChanged;
            public void RaiseCanExecuteChanged()
            {
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }
            #endregion
        }

        #endregion


    }
}
