/*
 * Central store of values shared across the application: file extensions, file names, file-dialog
 * filters, URLs, folder names, permit feature keys, date formats, exit and error codes and
 * command-line switches. It holds no logic, so callers combine these values themselves, for
 * example passing a filter to a file dialog or an extension to a path check. Members are either
 * compile-time constants or static fields, and that difference decides where they can be used.
 */
namespace Chartplanner
{
  public static class Defines
  {
    /// <summary>
    /// As a const, this value is copied into each referencing assembly at compile time, so changing
    /// it takes effect only after those callers are rebuilt.
    /// </summary>
    public const int SupportedCatalogDbVersion = 6;

    /// <summary>
    /// These members are static fields, not constants, so they are read at run time and cannot
    /// appear where C# requires a constant, such as case labels or attribute arguments.
    /// </summary>
    public static string SoftwareUpdatesUnknown = "unknown";
    public static string SoftwareUpToDate = "up to date";
    public static string LocalSoftwareUpdatePath = "ChartplannerReleases";
    public static string DatasetLockPath = "locks";
    public static string PermitsPath = "Permits";
    public static int MaximumNumberOfNtmWeeksToSyncViaOnline = 8;
    /// <summary>
    /// The two service addresses differ only in scheme: the deprecated one uses http, the default
    /// one https.
    /// </summary>
    public static string DeprecatedDatemadirectWcfRestService = "http://sync.vendor.example/SyncWcfService/rest";
    public static string DefaultDatemadirectWcfRestService = "https://sync.vendor.example/SyncWcfService/rest";
    /// <summary>
    /// Composite format string: string.Format(IndexListFileName, "abc") fills the {0} placeholder
    /// and gives "IndexList-abc.json".
    /// </summary>
    public static string IndexListFileName = "IndexList-{0}.json";

    #region EXTENSIONS

    /// <summary>
    /// Extensions keep their leading dot, the same form Path.GetExtension returns, e.g. ".ntm" for
    /// "x.ntm".
    /// </summary>
    public const string EXT_backup = ".backup";
    public const string APPLICATIONNAME = "Chartplanner";
    public const string EXT_ChartplannerLicense = ".cplf";
    public const string EXT_ChartplannerUpdate = ".cpupdate";
    public const string EXT_CP3ORDER = ".cp3ord";
    public const string EXT_Dof = ".dof";
    /// <summary>
    /// Differs from EXT_Dof only by a trailing underscore, so an exact comparison with
    /// Path.GetExtension tells the two apart, while a StartsWith or Contains check on ".dof"
    /// matches both.
    /// </summary>
    public const string EXT_DofMarked = ".dof_";
    public const string EXT_Ntm = ".ntm";
    /// <summary>
    /// Spans two dots: Path.GetExtension returns only ".0" for a name ending in ".ntm.0", so this
    /// value matches only through a test on the whole name, such as EndsWith.
    /// </summary>
    public const string EXT_NtmZero = ".ntm.0";
    public const string EXT_grb = ".grb";
    public const string EXT_jpg = ".jpg";
    public const string EXT_kml = ".kml";
    public const string EXT_kmz = ".kmz";
    public const string EXT_ncp = ".ncp";
    public const string EXT_pdf = ".pdf";
    public const string EXT_Pmt = ".pmt";
    public const string EXT_Ord = ".ord";
    public const string EXT_png = ".png";
    public const string EXT_sql = ".sql";
    public const string EXT_txt = ".txt";
    public const string EXT_xml = ".xml";
    public const string EXT_zip = ".zip";
    public const string EXT_rtz = ".rtz";
    public const string EXT_rou = ".rou";
    public const string EXT_rt3 = ".rt3";
    public const string EXT_rtu = ".rtu";
    public const string EXT_rtx = ".rtx";
    public const string EXT_csv = ".csv";
    public const string EXT_bod = ".bod";
    public const string EXT_xlsx = ".xlsx";
    /// <summary>
    /// Also spans two dots; Path.GetExtension on "a.7z.001" yields ".001".
    /// </summary>
    public const string EXT_7zipPartsStart = ".7z.001";

    #endregion

    #region FILES

    /// <summary>
    /// Entries without a drive or leading separator are relative names; FILE_ManageEncConfig, for
    /// instance, points into a ManageEnc subfolder.
    /// </summary>
    public const string FILE_ADP = "ADP Permits";
    /// <summary>
    /// A search pattern with a wildcard, unlike the plain names around it, in the form
    /// Directory.GetFiles accepts.
    /// </summary>
    public const string FILE_AllKml = "*.kml";
    public const string FILE_CpLicense = "CpLicenseFile.cplf";
    public const string FILE_CpLicense_PublicKey = "license.pk";
    /// <summary>
    /// The verbatim string keeps the backslash as a Windows path separator.
    /// </summary>
    public const string FILE_EncViewerSettingsXml = @"settings\EncViewerSettings.xml";
    public const string FILE_EncxLicense = @"EncxLicense.bin";
    public const string FILE_eNP = "e-NP_Permits";
    public const string FILE_ManageEncConfig = @"ManageEnc\manageenc.config";
    public const string FILE_Manual = "ChartplannerManual.pdf";
    public const string FILE_MedicCertificate = "Medic Certificate.pdf";
    public const string FILE_MedicDestructionForm = "Medic Destruction Form.pdf";
    public const string FILE_MedicItems = "Medic Items.pdf";
    public const string FILE_MedicItemsExcel = "Medic Items.xlsx";
    public const string FILE_NtmOutfit = @"Ntmoutfit.dof";
    public const string FILE_NtmUpdate = @"ntmupdate.dof";
    public const string FILE_PortProMainFile = "Port Pro.xlsm";
    public const string File_Plugin = "plugins.xml";
    public const string FILE_SubscribedServices = "Subscribed Services.pdf";
    public const string FILE_SynchronizeWeeklyNtm = @"SynchronizeWeeklyNtm.dof";
    public const string FILE_TandP_Kml = "tenp.kml";
    public const string FILE_TandP_Xml = "tenp.xml";
    public const string File_WeeklyXml = "weekly.xml";
    public const string File_DiagnosticsArchive = "DiagnosticsFile.7z";
    public const string File_DiagnosticsZipArchive = "DiagnosticsFile.zip";
    public const string File_DiagnosticsText = "Diagnostics.txt";
    public const string File_LogFile = "chartplanner.log";
    public const string File_SquirrelSetupLog = "SquirrelSetup.log";
    public const string File_SencLog = "SencLog.log";
    public const string File_UserConfig = "user.config";

    #endregion

    #region FILE FILTERS

    /// <summary>
    /// Filters use the file-dialog format of display text and pattern in pairs separated by '|';
    /// several patterns inside one pair are joined with ';'.
    /// </summary>
    public const string Filter_Dof = "Dof file (.dof)|*.dof";
    public const string Filter_Ord = "Ord file (.ord)|*.ord";
    public const string Filter_Pdf = "PDF file (.pdf)|*.pdf";
    public const string Filter_Xlsx = "Excel file (.xlsx)|*.xlsx";
    public const string Filter_ChartPlannerDof = "Chartplanner file (*.dof)|*.dof|Text file (*.txt)|*.txt";
    public const string Filter_Jpeg = "JPEG file (*.jpg)|*.jpg|PNG file (*.png)|*.png" ;
    public const string Filter_Order = "Order files (*.dof)|*.dof|All files (*.*)|*.*";
    /// <summary>
    /// The first pair gathers eight route extensions into one entry; *.route appears only in its
    /// own later entry, not in that combined one.
    /// </summary>
    public const string Filter_RouteFiles = "Route files (*.rtz, *.rou, *.rt3, *.rtu, *.rtx, *.txt, *.csv, *.bod)|*.rtz;*.rou;*.rt3;*.rtu;*.rtx;*.txt;*.csv;*.bod|RTZ (*.rtz)|*.rtz|Admiralty e-Navigator (*.rtx)|*.rtx|Furuno (*.txt)|*.txt|Maris ECDIS (*.rou, *.rtu)|*.rou;*.rtu|Transas Navi-Sailor (*.rt3)|*.rt3|Jrc Route files (*.csv)|*.csv|BOD (*.bod)|*.bod|Kelvin Hughes Manta Route File (*.route)|*.route|All Files (*.*)|*.*";
    /// <summary>
    /// Three entries share the *.rtz pattern and differ only in their RTZ version text, so only the
    /// dialog's selected filter index can tell them apart.
    /// </summary>
    public const string Filter_RouteFilesExport = "RTZ version 1.2 (*.rtz)|*.rtz|RTZ version 1.1 (*.rtz)|*.rtz|RTZ version 1.0 (*.rtz)|*.rtz|Admiralty e-Navigator (*.rtx)|*.rtx|Furuno (*.txt)|*.txt|Maris ECDIS v3 (*.rou)|*.rou|Maris ECDIS v4 (*.rtu)|*.rtu|Transas Navi-Sailor (*.rt3)|*.rt3|Microsoft Office Excel-worksheet (*.xml)|*.xml|Tab-separated values (*.tsv)|*.tsv|BOD (*.bod)|*.bod";
    /// <summary>
    /// Holds three {0} placeholders and must pass through string.Format first; with ".cpupdate"
    /// each one becomes *.cpupdate. The *.ntm* pattern also matches names ending in .ntm.0.
    /// </summary>
    public const string Filter_SupportedFormats = "All supported formats|*.dof;*.ord;*.pmt;*.ncp;*{0};*.kml;*.kmz;*.ntm*;*.txt;*.xml;*.grb;*.cplf;*.rtz;*.rou;*.rt3;*.rtu;*.rtx;*.txt;*.csv;*.bod;|Chartplanner Files (*.dof)|*.dof|Caim order files (*.ord)|*.ord|Permit files (*.pmt, *.ncp)|*.pmt;*.ncp|Update files (*{0})|*{0}|Kml files (*.kmz, *.kml)|*.kmz;*.kml|Ntm Files(*.ntm)|*.ntm*|Text files (*.txt)|*.txt|ChartCo PassageManager (*.xml)|*.xml|Grib files (*.grb)|*.grb|License file (*.cplf)|*.cplf|All files (*.*)|*.*";

    #endregion

    #region CONTACT

    public const string MAIL_Digital = "digital@vendor.example";

    #endregion

    #region EXECUTABLES

    /// <summary>
    /// The leading backslash lets this be concatenated to a folder path; passed to Path.Combine it
    /// would count as rooted, and the folder would be dropped.
    /// </summary>
    public const string EXECUTABLE_TeamViewer = "\\TeamViewerQS-idcqghsz92.exe";

    #endregion

    #region URLS

    public const string URL_UnlicencedCatalogUpdateUkho = "https://files.vendor.example/Chartplanner/CpCatalogAvcs.cpupdate";
    public const string URL_UnlicencedCatalogUpdatePrimar = "https://files.vendor.example/Chartplanner/CpCatalogPrimar.cpupdate";

    #endregion

    #region FOLDERS

    public const string FOLDER_Compliance = "Compliance";
    public const string FOLDER_Documents = "Documents";
    public const string FOLDER_EnpPublications = "PUBLICATION";
    public const string FOLDER_Medic = "Medic";
    /// <summary>
    /// A wildcard pattern rather than a folder name: "20*" matches any directory name that begins
    /// with 20, e.g. in Directory.GetDirectories.
    /// </summary>
    public const string FOLDER_NtmFolder = "20*";
    public const string FOLDER_PortPro = "Port Pro";
    public const string FOLDER_Senc = "SENC";
    /// <summary>
    /// Uses a forward slash, which Windows path APIs accept as well as the backslash used in the
    /// FILES entries.
    /// </summary>
    public const string FOLDER_SencLog = @"SENC/LogENC";

    #endregion

    #region PERMIT FEATURES

    /// <summary>
    /// Feature keys are all lower case, some with spaces or hyphens, so a case-sensitive comparison
    /// matches only text in exactly this form.
    /// </summary>
    public const string FEATURE_Adp = "adp";
    public const string FEATURE_ARCS = "arcs";
    public const string FEATURE_DBookshelf = "d-bookshelf";
    public const string FEATURE_DLog = "d-log";
    public const string FEATURE_Enp = "e-np";
    public const string FEATURE_ElectronicNauticalCharts = "electronic nautical charts";
    public const string FEATURE_DigitalNtm = "digital ntm";
    public const string FEATURE_FleetManager = "fleetmanager";
    public const string FEATURE_Medic = "medic";
    public const string FEATURE_PortPro = "port pro";

    #endregion

    #region FORMATS

    /// <summary>
    /// Custom DateTime formats: MM is the month, mm the minutes and HH the 24-hour hour, so
    /// 14:07:09 renders as 14:07 with FORMAT_DateTime and as 14:07:09 with FORMAT_DateTimeSeconds.
    /// </summary>
    public const string FORMAT_Date = "yyyy-MM-dd";
    public const string FORMAT_DateTime = "yyyy-MM-dd HH:mm";
    public const string FORMAT_DateTimeSeconds = "yyyy-MM-dd HH:mm:ss";
    /// <summary>
    /// T and Z are not format specifiers here and are copied literally; the pattern does not
    /// convert to UTC, so the trailing Z is correct only if the DateTime is already UTC.
    /// </summary>
    public const string FORMAT_ZeroDateTime = "yyyy-MM-ddTHH:mm:ssZ";

    #endregion

    #region MISCELLANEOUS

    public const int WaitHoursAfterAutomaticDownload = 6;
    /// <summary>
    /// These exit values 1, 2 and 3 are the same numbers as ERROR_CODE,
    /// ERROR_ARGUMENT_EXCEPTION_CODE and UNHANDLED_EXCEPTION_CODE below, so a bare exit value does
    /// not show which set produced it.
    /// </summary>
    public const int ExitCodeWhenExceptionInAppStartup = 1;
    public const int ExitCodeWhenDispatcherUnhandledException = 2;
    public const int ExitCodeWhenRestartRequired = 3;
    /// <summary>
    /// %5c is the URL encoding of a backslash, so the path query value decodes to Products\ARCS.
    /// </summary>
    public const string DalmefenDirectArcsDownloadPage = @"https://www.vendordirect.example/Download.aspx?path=Products%5cARCS";

    #endregion

    #region ERROR CODES

    /// <summary>
    /// Zero means success and each failure has its own positive value, following the usual process
    /// exit-code convention.
    /// </summary>
    public const int SUCCESS_CODE = 0;

    public const int ERROR_CODE = 1;
    public const int ERROR_ARGUMENT_EXCEPTION_CODE = 2;
    public const int UNHANDLED_EXCEPTION_CODE = 3;
    public const int ERROR_NO_ACTIVE_SUBSCRIPTION_CODE = 4;
    public const int ERROR_NO_TARGET_SPECIFIED = 5;
    public const int ERROR_NO_DATASET_PROVIDED_CODE = 6;
    public const int ERROR_INVALID_TARGET_DIR = 7;

    #endregion

    #region COMMANDLINE PARAMETERS

    /// <summary>
    /// "/LogFCE" mixes cases while the other switches are lower case, so an ordinal comparison
    /// treats "/logfce" as a different switch.
    /// </summary>
    public static string CommandLineParamLogFirstChanceExceptions = "/LogFCE";
    public static string CommandLineParamDumpDatabase = "/Dump";
    public static string CommandLineParamSilentCatalogUpdate = "/silent-catalogupdate";
    public static string CommandLineParamSilentDataSetUpdate = "/silent-datasetupdate";
    public static string CommandLineParamSilentDataSetUpdateTargetDir = "/silent-targetdir";

    #endregion

    public static string RevertToFleetManagersLicense = "revert to Fleet Managers license";
  }
}
