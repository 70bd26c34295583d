namespace CaldeZo.GarnoVan.Droid
{
    public partial class Resource
    {
        public partial class Animation
        {
            public const int push_up_in_dialog = 0x7f040000;
        }

        public partial class Color
        {
            public const int GrayColorScheme = 0x7f050000;
            public const int RedColorScheme = 0x7f050001;
            public const int HtmlDark = 0x7f050002;
            public const int HtmlLight = 0x7f050003;
        }

        public partial class Drawable
        {
            public const int CloudServiceHighlighted = 0x7f020000;
            public const int HexActive = 0x7f020001;
            public const int HexActivePressed = 0x7f020002;
            public const int HexInactive = 0x7f020003;
            public const int HexInactivePressed = 0x7f020004;
            public const int Home = 0x7f020005;
            public const int HomeActive = 0x7f020006;
            public const int Logout = 0x7f020007;
            public const int LogoutPressed = 0x7f020008;
            public const int MyDropboxActive = 0x7f020009;
            public const int MyDropboxActivePressed = 0x7f02000a;
            public const int MyDropboxDisabled = 0x7f02000b;
            public const int MyDropboxDisabledPressed = 0x7f02000c;
            public const int Service = 0x7f02000d;
            public const int ServiceActive = 0x7f02000e;
            public const int VDIActive = 0x7f02000f;
            public const int VDIActivePressed = 0x7f020010;
            public const int VDIDisabled = 0x7f020011;
            public const int VDIDisabledPressed = 0x7f020012;
            public const int VPSActive = 0x7f020013;
            public const int VPSActivePressed = 0x7f020014;
            public const int VPSDisabled = 0x7f020015;
            public const int VPSDisabledPressed = 0x7f020016;
            public const int icon = 0x7f020017;
        }

        public partial class Id
        {
            public const int pbLoad = 0x7f070000;
            public const int wbCloudService = 0x7f070001;
            public const int tvHeader = 0x7f070002;
            public const int refresher = 0x7f070003;
            public const int btnCloudExchange = 0x7f070004;
            public const int btnVirtualServer = 0x7f070005;
            public const int btnVirtualDesktop = 0x7f070006;
            public const int btnCloudStorage = 0x7f070007;
            public const int btnMarketPlace = 0x7f070008;
            public const int tvMessage = 0x7f070009;
            public const int btnAppStore = 0x7f07000a;
            public const int btnWebLink = 0x7f07000b;
            public const int closeDialog = 0x7f07000c;
            public const int btnMarketplace = 0x7f07000d;
            public const int btnCloudService = 0x7f07000e;
            public const int btnUserInformation = 0x7f07000f;
            public const int btnLogout = 0x7f070010;
            public const int tvLogout = 0x7f070011;
            public const int etUsername = 0x7f070012;
            public const int etPassword = 0x7f070013;
            public const int chkRemember = 0x7f070014;
            public const int btnLogin = 0x7f070015;
            public const int progressBar = 0x7f070016;
            public const int tvVersion = 0x7f070017;
            public const int btnYes = 0x7f070018;
            public const int btnNo = 0x7f070019;
            public const int tvUsername = 0x7f07001a;
            public const int tvFirstName = 0x7f07001b;
            public const int tvLastName = 0x7f07001c;
            public const int tvAddress = 0x7f07001d;
            public const int tvZipCode = 0x7f07001e;
            public const int tvCity = 0x7f07001f;
            public const int tvEmail = 0x7f070020;
            public const int tvPhone = 0x7f070021;
            public const int tvMobile = 0x7f070022;
        }

        public partial class Layout
        {
            public const int CloudService = 0x7f030000;
            public const int CloudServiceList = 0x7f030001;
            public const int DialogCloudStorageWarning = 0x7f030002;
            public const int DialogLogin = 0x7f030003;
            public const int DialogServiceNotInstalledWarning = 0x7f030004;
            public const int Footer = 0x7f030005;
            public const int Login = 0x7f030006;
            public const int LogoutWarning = 0x7f030007;
            public const int UserInformation = 0x7f030008;
        }

        public partial class String
        {
            public const int app_name = 0x7f060000;
            public const int RememberMe = 0x7f060001;
            public const int Login = 0x7f060002;
            public const int Marketplace = 0x7f060003;
            public const int Version = 0x7f060004;
            public const int Close = 0x7f060005;
            public const int Logout = 0x7f060006;
            public const int Yes = 0x7f060007;
            public const int No = 0x7f060008;
            public const int AppStore = 0x7f060009;
            public const int WebLink = 0x7f06000a;
            public const int InternetNotAvailable = 0x7f06000b;
            public const int NoUserNameOrPassword = 0x7f06000c;
            public const int UserLoginEndpointNotAvailable = 0x7f06000d;
            public const int OpenAppErrorMessage = 0x7f06000e;
            public const int NoServiceLinkUrl = 0x7f06000f;
            public const int UserInformationHeader = 0x7f060010;
            public const int CloudServiceListHeader = 0x7f060011;
            public const int AccountSuspended = 0x7f060012;
            public const int UnknownResultCode = 0x7f060013;
            public const int ServiceNotInstalledWarning = 0x7f060014;
            public const int CloudStorageWarning = 0x7f060015;
            public const int LogoutWarning = 0x7f060016;
        }
    }
}
