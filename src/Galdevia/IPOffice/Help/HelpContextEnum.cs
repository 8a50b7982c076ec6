/*
 * Gives every help topic that can be passed to the HelpContextEnum overload of
 * IMainFormHelp.ProvideHelp a name bound to an explicit int. Members are grouped by area in the
 * listing, but their numbers are not in order: they jump between the range 2 to 10, the 4000s to
 * 9000s, the 11800s to 13000s, the 15000s to 25000s, the 32000s and a few values above 60000.
 * Several names share one number and are then indistinguishable at run time. The enum has no Flags
 * attribute and its values are not separate bits, so combining members with | yields an unrelated
 * number, e.g. CFG_OPSLINE | CFG_OPSUNIT is 11823 | 11824 = 11839, which no member carries.
 */
namespace Galdevia.IPOffice.Help
{
    /// <summary>
    /// The underlying type is int, so each member casts to exactly the number written beside it. C#
    /// also allows any int to be cast in, so (HelpContextEnum)1 type-checks even though no member
    /// is 1; Enum.IsDefined is what separates listed values from others. Where two names share a
    /// value, ToString and Enum.GetName return only one of them, and a switch can hold a case for
    /// only one.
    /// </summary>
    public enum HelpContextEnum : int
    {
        /// <summary>
        /// Zero makes this the default: a field, array slot or default(HelpContextEnum) that was
        /// never assigned reads as CFG_OVERVIEW, not as an empty or missing topic.
        /// </summary>
        CFG_OVERVIEW = 0,
        /// <summary>
        /// 128 is far from the 11800 range used by the names that follow, so a member's group
        /// cannot be inferred from its number.
        /// </summary>
        CFG_GENERALLOGIN = 128,
        CFG_LOGINHELP = 11800,
        /// <summary>
        /// The CFG_OPS names run 11820 to 11837 in step with the listing. After that, 11841 is
        /// listed before 11838, and 11839 and 11840 are unused, so any code that walks these
        /// numerically will meet gaps.
        /// </summary>
        CFG_OPERATOR = 11820,
        CFG_OPSBOOTP = 11821,
        CFG_OPSSYSTEM = 11822,
        CFG_OPSLINE = 11823,
        CFG_OPSUNIT = 11824,
        CFG_OPSEXTN = 11825,
        CFG_OPSUSER = 11826,
        CFG_OPSHGRP = 11827,
        CFG_OPSSCOD = 11828,
        CFG_OPSSERV = 11829,
        CFG_OPSRAS = 11830,
        CFG_OPSICR = 11831,
        CFG_OPSWAN = 11832,
        CFG_OPSDIR = 11833,
        CFG_OPSTPROF = 11834,
        CFG_OPSFPROF = 11835,
        CFG_OPSIPR = 11836,
        CFG_OPSLCR = 11837,
        CFG_OPSLICENCE = 11841,
        CFG_OPSACCOUNTCODE = 11838,

        /// <summary>
        /// CFG_SYSTEM is 24518, while the system names around it use 11941 to 11945 and 13000 to
        /// 13002.
        /// </summary>
        CFG_SYSTEM = 24518,
        CFG_DHCPSYSTEM = 11941,
        CFG_VMAILSYSTEM = 11942,
        CFG_TELESYSTEM = 11943,
        CFG_GATEKEEPERSYSTEM = 11944,
        CFG_LDAPSYSTEM = 11945,
        /// <summary>
        /// The DNS and LAN names start a separate run at 13000, not the 11946 that would follow the
        /// names above.
        /// </summary>
        CFG_DNSSYSTEM = 13000,
        CFG_LAN1SYSTEM = 13001,
        CFG_LAN2SYSTEM = 13002,
        /// <summary>
        /// 11844 is the only unit value. The extension names below use 11853 to 11855, 32007 and 7,
        /// so the extension names are spread over three distinct ranges.
        /// </summary>
        CFG_UNIT = 11844,
        CFG_EXTNDS = 11854,
        /// <summary>
        /// 32007 is also the value of CFG_EXTNANALOG further down. The two names compare equal and
        /// convert to the same int.
        /// </summary>
        CFG_EXTNALOG = 32007,
        CFG_EXTNVOIP = 11853,
        /// <summary>
        /// 7 belongs to the small range 2 to 10, which is split between this block (7 to 10) and
        /// CFG_LINERENUMBER and its neighbours (2 to 6).
        /// </summary>
        CFG_EXTNIPDECT = 7,
        CFG_EXTNSIP = 11855,
        CFG_LINE = 11846,
        CFG_LINESCOD = 11847,
        CFG_ISDNLINE = 11848,
        CFG_VPNLINE = 11849,
        /// <summary>
        /// 24493 lies outside the 11846 to 11859 run used by the other line names.
        /// </summary>
        CFG_VONLINESC = 24493,
        CFG_S0LINE = 11850,
        CFG_LINECUSTOM = 11851,
        CFG_LINEVOIP = 11852,
        /// <summary>
        /// 11859 follows 11852 in the listing; 11853 to 11855 are used by the extension names
        /// above, and 11856 to 11858 are unused.
        /// </summary>
        CFG_LINE_VPN_SC = 11859,
        /// <summary>
        /// The user names run without gaps from 11860 to 11869. The user topics that follow,
        /// however, use 25000, 8 to 10 and 32008 to 32010.
        /// </summary>
        CFG_USER = 11860,
        CFG_VMAILUSER = 11861,
        CFG_DNDUSER = 11862,
        CFG_SCODUSER = 11863,
        CFG_SRCNUMUSER = 11864,
        CFG_TELEUSER = 11865,
        CFG_FORWUSER = 11866,
        CFG_DINUSER = 11867,
        CFG_VOICERECORDINGUSER = 11868,
        CFG_DIGITALTELEPHONY = 11869,
        CFG_COVERAGE = 25000,
        CFG_TWINNING = 8,
        CFG_T3OPTIONS = 9,
        CFG_T3PERSONALDIRECTORY = 10,
        CFG_MENUPROGRAMMINGUSER = 32008,
        CFG_USERPMOPTIONS = 32009,
        CFG_HGMEMBERSHIPUSER = 32010,
        /// <summary>
        /// The hunt group names run from 11870 to 11876. The last two group entries then jump to
        /// 80100 and 6002, and 11877 is unused.
        /// </summary>
        CFG_HGRP = 11870,
        CFG_VMAILHGRP = 11871,
        CFG_FBACKHGRP = 11872,
        CFG_QINGHGRP = 11873,
        CFG_EXTNLISTHGRP = 11874,
        CFG_ANNHGRP = 11875,
        CFG_VOICERECORDINGHGRP = 11876,
        CFG_OVERFLOWHGRP = 80100,
        CFG_SIPHGRP = 6002,
        /// <summary>
        /// The short code and DLCI names take 11880 and 11881. The service names start again at
        /// 11885, and 11882 to 11884 are unused.
        /// </summary>
        CFG_SHORTCODE = 11880,
        CFG_DLCI = 11881,
        CFG_SERV = 11885,
        CFG_BWSERV = 11886,
        CFG_IPSERV = 11887,
        CFG_AUTOSERV = 11888,
        CFG_QUOTASERV = 11889,
        CFG_FBACKSERV = 11890,
        CFG_PPPSERV = 11891,
        CFG_DINSERV = 11892,
        /// <summary>
        /// 80104 is separate from the 11885 to 11892 run of the other service names. It sits near
        /// 80100 and 80101, which are used elsewhere in the listing.
        /// </summary>
        CFG_DIALINSERV = 80104,
        CFG_RAS = 11895,
        CFG_PPPRAS = 11896,
        CFG_INCALLROUTE = 11900,
        CFG_WANPORT = 11905,
        CFG_FRRWANPORT = 11906,
        CFG_ADVANCEDWANPORT = 11907,
        /// <summary>
        /// 18100 is separate from the 11905 to 11907 run of the other WAN port names.
        /// </summary>
        CFG_DLCIWANPORT = 18100,
        CFG_DIRECTORY = 11910,
        CFG_TIMEPROFILE = 11915,
        CFG_FPROF = 11920,
        CFG_CUSTOMFPROF = 11921,
        CFG_IPROUTE = 11925,
        CFG_TIMEENTRY = 11926,
        CFG_FIREWALLENTRY = 11927,
        CFG_PPP = 11928,
        CFG_LCR = 11929,
        /// <summary>
        /// 11933 is listed before 11930 to 11932, so the file order of this group differs from its
        /// numeric order.
        /// </summary>
        CFG_LICENCE = 11933,
        CFG_ACCOUNTCODE = 11930,
        CFG_BOOTP = 11931,
        CFG_VOICERECORDINGACCCODE = 11932,

        /// <summary>
        /// The names from here to CFG_OPPASSWORD use 12000 to 12013, except that CFG_FILENAME is
        /// 32020 and 12002 and 12003 are unused.
        /// </summary>
        CFG_TREEVIEW = 12000,
        CFG_DIRFORM = 12001,
        /// <summary>
        /// 32020 is shared with CFG_UPGSELECTIPO, so the two names compare equal.
        /// </summary>
        CFG_FILENAME = 32020,
        CFG_PASSWORD = 12004,
        CFG_PWORD = 12005,
        CFG_PREFERENCES = 12006,
        CFG_REBOOT = 12007,
        CFG_BACKUP = 12008,
        CFG_RESTORE = 12009,
        CFG_CHANGEWORKDIR = 12010,
        CFG_SENDCONFIG = 12011,
        CFG_ERASECONFIG = 12012,
        CFG_OPPASSWORD = 12013,

        /// <summary>
        /// This group and the following ones use 15000 to 15003, 15005 to 15010, 15012 and 15014;
        /// 15004, 15011 and 15013 are unused.
        /// </summary>
        CFG_UST1LINE = 15000,
        CFG_UST1LINEEDIT = 15001,
        CFG_UST1TIMERS = 15002,
        CFG_UST1ADVANCED = 15003,

        CFG_USPRILINE = 15005,
        CFG_USPRILINEEDIT = 15006,
        CFG_USPRITNS = 15007,
        CFG_USPRISPECIAL = 15008,
        CFG_USPRICALLBYCALL = 15009,
        CFG_USPRIADVANCED = 15010,

        CFG_ANALOGLINE = 15012,

        CFG_ANALOGTAB = 15014,



        // Unit Upgrade Wizard  // System Upgrade Wizard   
        CFG_UPGRADEWIZ = 16000,
        /// <summary>
        /// The upgrade names continue from 16000 through 16005, with 16003 unused.
        /// </summary>
        CFG_REBASEEXTN = 16001,
        CFG_EXPORTCONFIG = 16002,
        CFG_MSNDDICONFIG = 16004,
        CFG_LCRMAINALT = 16005,
        /// <summary>
        /// 91 and 92 are small values, unlike CFG_LCRMAINALT (16005) in the same group.
        /// </summary>
        CFG_LCRALT1 = 91,
        CFG_LCRALT2 = 92,
        /// <summary>
        /// The E911 names are listed as 17002, 17000, 17001. 17001 is shared with
        /// SM_QUICKMODE_EXTN_RENUMBER.
        /// </summary>
        CFG_E911SYSTEM = 17002,
        CFG_E911ADJUNCT = 17000,
        CFG_E911ZONE = 17001,

        /// <summary>
        /// The names from here through CFG_E1R2MFCTIMERS take 18000 to 18005 with no gaps.
        /// </summary>
        CFG_E1R2LINEMAIN = 18000,
        CFG_E1R2LINEFORMTAB = 18001,
        CFG_E1R2CHANEDITFORM = 18002,
        CFG_E1R2CHANTIMERS = 18003,
        CFG_E1R2ADVANCEDTAB = 18004,
        CFG_E1R2MFCTIMERS = 18005,

        /// <summary>
        /// After 25142, the names run without gaps from 25147 to 25166; 25143 to 25146 are unused.
        /// </summary>
        CFG_SNMPSYSTEMHELP = 25142,
        CFG_WIRELESSHELP = 25147,
        CFG_WIRELESSSSIDHELP = 25148,
        CFG_WIRELESSSECURITYHELP = 25149,
        CFG_RESTRICTIONSHELP = 25150,
        CFG_RESTRICTIONS2HELP = 25151,
        CFG_RESTRICTIONSSHORTCODESHELP = 25152,
        CFG_LOGICALLANHELP = 25153,
        CFG_TUNNELSELECTIONHELP = 25154,
        CFG_L2TPHELP = 25155,
        CFG_L2TPCONFIGHELP = 25156,
        CFG_L2TPL2TPHELP = 25157,
        CFG_L2TPPPPHELP = 25158,
        CFG_IPSECHELP = 25159,
        CFG_IPSECMAINHELP = 25160,
        CFG_IPSECIKEHELP = 25161,
        CFG_IPSECPOLICIESHELP = 25162,
        CFG_AAHELP = 25163,
        CFG_AAAAHELP = 25164,
        CFG_AAACTIONSHELP = 25165,
        CFG_SOGSYSTEMHELP = 25166,


        /// <summary>
        /// This value and the four below fill 2 to 6, which together with 7 to 10 above covers
        /// every number from 2 to 10; 0 is CFG_OVERVIEW, and 1 is not used.
        /// </summary>
        CFG_LINERENUMBER = 2,

        CFG_CDRSYSTEMHELP = 3,
        CFG_LINEADMM = 4,
        CFG_LINEADMMVOIP = 5,
        CFG_LINEADMMEXTENSIONS = 6,
        /// <summary>
        /// The names from here to CFG_RIGHTSMEMBERSHIPUSERRIGHTS take 32001 to 32019 in listing
        /// order. 32007 within this run is a shared value.
        /// </summary>
        CFG_TWINNINGSYSTEM = 32001,
        CFG_BRILINE = 32002,
        CFG_BRILINESC = 32003,
        CFG_BRILINECHANNELS = 32004,
        CFG_UST1LINESC = 32005,
        CFG_SOLINECHAN = 32006,
        /// <summary>
        /// Equal to CFG_EXTNALOG; either name produces 32007.
        /// </summary>
        CFG_EXTNANALOG = 32007,
        CFG_USERUSERRIGHTS = 32011,
        CFG_SCUSERRIGHTS = 32012,
        CFG_TELEPHONYUSERRIGHTS = 32013,
        CFG_FWDUSERRIGHTS = 32014,
        CFG_DIGITALTELEPHONYUSERRIGHTS = 32015,
        CFG_MENUPROUSERRIGHTS = 32016,
        CFG_PMUSERRIGHTS = 32017,
        CFG_TWINNINGUSERRIGHTS = 32018,
        CFG_RIGHTSMEMBERSHIPUSERRIGHTS = 32019,
        /// <summary>
        /// 5021 and 5023 sit outside the 32011 to 32019 run of the other user rights names, and
        /// 5022 is unused.
        /// </summary>
        CFG_VOICEMAILUSERRIGHTS = 5021,
        CFG_FORWARDINGUSERRIGHTS = 5023,
        /// <summary>
        /// Equal to CFG_FILENAME (32020).
        /// </summary>
        CFG_UPGSELECTIPO = 32020,
        CFG_EXPORT = 32023,
        CFG_IMPORT = 32025,
        /// <summary>
        /// All three CREATECONFIGWIZARD names are 32022, so a page, daughter card or locale request
        /// all reach ProvideHelp as one identical value.
        /// </summary>
        CFG_CREATECONFIGWIZARD_PAGE = 32022,
        CFG_CREATECONFIGWIZARD_DAUGHTER_CARD = 32022,
        CFG_CREATECONFIGWIZARD_LOCALE = 32022,
        CFG_AUDITTRAIL = 32024,
        CFG_TFTPLOG = 32026,
        CFG_TESTDIFFS = 32027,
        /// <summary>
        /// 12250 falls between the 12000s and the 12500 of CFG_SYS_TEL_PARK_N_PAGE.
        /// </summary>
        CFG_ARS = 12250,
        CFG_AUTH = 32040,
        CFG_USERRIGHTSOVERVIEW = 32041,

        /// <summary>
        /// The SIP names use 22201, 22202, 12200 to 12204 (12203 is unused) and 61100.
        /// </summary>
        CFG_SIP_URI_DESC = 22201,
        CFG_SIP_LINE_APPEAR = 22202,
        CFG_SIPLINEEDIT = 12200,
        CFG_SIPURIEDIT = 12201,

        CFG_SIPUSER = 12202,
        CFG_ANNUSER = 12204,
        CFG_SIPLINE_TRANSPORT = 61100,

        CFG_UPDATESERVICE = 4001,
        CFG_SYSVCM = 4002,
        /// <summary>
        /// 32103 sits among members numbered in the 4000s, so grouping in the listing does not
        /// match the numbers here.
        /// </summary>
        SEC_LOAD_AND_SAVE_SECURITY_SETINGS = 32103,
        CFG_SESLINEEDIT = 4101,
        CFG_INCALLROUTE_DEST = 4102,
        /// <summary>
        /// 11901 is one above CFG_INCALLROUTE, while CFG_INCALLROUTE_DEST on the line before is
        /// 4102.
        /// </summary>
        CFG_INCALLROUTE_VOICERECORDING = 11901,
        /// <summary>
        /// The preference names run from 4103 to 4108. CFG_AUTH_REC continues the sequence at 4109.
        /// </summary>
        CFG_PREF_PREF = 4103,
        CFG_PREF_DIRS = 4104,
        CFG_PREF_VISUAL = 4105,
        CFG_PREF_DISC = 4106,
        CFG_PREF_VALID = 4107,
        CFG_PREF_SEC = 4108,
        CFG_AUTH_REC = 4109,

        CFG_SYS_SMTP = 4201,

        /// <summary>
        /// 80101 is listed between 4201 and 4202, but it is not part of that run.
        /// </summary>
        CFG_SYS_CODEC = 80101,

        /// <summary>
        /// From here through CFG_USR_TEL_TUI the values run without gaps from 4202 to 4225.
        /// </summary>
        CFG_SYS_EVENTS_CONFIG = 4202,
        CFG_SYS_EVENTS_ALARMS = 4203,
        CFG_SYS_TEL_TEL = 4204,
        CFG_SYS_TEL_TONES = 4205,
        CFG_USER_TEL_CALL = 4206,
        CFG_USER_TEL_SUPER = 4207,
        CFG_USER_TEL_MULTI = 4208,
        CFG_FWALL_NAT = 4209,
        CFG_SYS_LAN_LAN = 4210,
        CFG_SYS_LAN_GATE = 4211,
        CFG_SYS_LAN_STUN = 4212,
        CFG_SYS_LAN_POOLS = 4213,
        CFG_SYS_SBCC = 4214,
        CFG_RIGHTS_TEL_CALL = 4215,
        CFG_RIGHTS_TEL_SUPER = 4216,
        CFG_RIGHTS_TEL_MULTI = 4217,

        CFG_EMBEDDED_FILE_MAN = 4218,
        CFG_HG_ADD_MEMBERS = 4219,
        CFG_PRINT_BUTTON_LABELS = 4220,
        CFG_LRQ = 4221,

        CFG_SYS_TEL_SM = 4222,
        CFG_SYS_TEL_RTONES = 4223,
        CFG_SYS_TEL_TUI = 4224,
        CFG_USR_TEL_TUI = 4225,

        /// <summary>
        /// 4250 to 4252 form their own run. CFG_SYS_TEL_PARK_N_PAGE then jumps to 12500.
        /// </summary>
        CFG_SYS_DIALER = 4250,
        CFG_SYS_ACCS = 4251,
        CFG_SYS_TAB_ACS = 4252,
        CFG_SYS_TEL_PARK_N_PAGE = 12500,
        /// <summary>
        /// The names from here to CFG_EXTNSIP_T38Fax take 5001 to 5019 without gaps, including
        /// Using_Sending at 5003 despite its different naming pattern.
        /// </summary>
        CFG_HTTPSYSTEM = 5001,
        CFG_SIPSYSTEMHELP = 5002,
        Using_Sending = 5003,
        CFG_SYS_TEL_CALL_LOG = 5004,
        CFG_SYS_LAN_SIP = 5005,
        CFG_USER_DIR = 5006,
        CFG_USER_TEL_CALLLOG = 5007,
        CFG_USER_MENU_HG = 5008,
        CFG_USER_MENU_SAGE = 5009,

        CFG_SIPLINE_VoIP = 5010,
        CFG_LINEADMMVOI_VoIP = 5011,
        CFG_SESLINE_VoIP = 5012,
        CFG_VPNLINE_NONSCNVoIP = 5013,
        CFG_VPNLINE_SCNVoIP = 5014,
        CFG_EXTNVOIP_VoIP = 5015,
        CFG_EXTNSIP_VoIP = 5016,
        CFG_RIGHTS_TEL_CALL_LOG = 5017,
        CFG_LINE_T38Fax = 5018,

        CFG_EXTNSIP_T38Fax = 5019,

        /// <summary>
        /// 6001 is one below CFG_SIPHGRP (6002) in the hunt group block.
        /// </summary>
        CFG_EXTNSIP_CREDENTIALS = 6001,

        /// <summary>
        /// 9345 and 9346 are also MADN_SCA and MADN_MCA, so these names and those compare equal;
        /// 9347 is used only here.
        /// </summary>
        CFG_LINED100 = 9345,
        CFG_LINED100_VoIP = 9346,
        CFG_EXTND100 = 9347,


        /// <summary>
        /// The Sc_features names run without gaps from 9000 to 9136, which is 137 members in
        /// listing order.
        /// </summary>
        Sc_features_Acquire_Call = 9000,
        Sc_features_AOC_Previous_Call = 9001,
        Sc_features_AOC_Reset_Total = 9002,
        Sc_features_AOC_Total = 9003,
        Sc_features_Auto_Attendant = 9004,
        Sc_features_Break_Out = 9005,
        Sc_features_busy = 9006,
        Sc_features_busyonheld = 9007,
        Sc_features_callintrude = 9008,
        Sc_features_calllisten = 9009,
        Sc_features_callpickupany = 9010,
        Sc_features_callpickupextn = 9011,
        Sc_features_callpickupgroup = 9012,
        Sc_features_callpickupline = 9013,
        Sc_features_callpickupmembers = 9014,
        Sc_features_Callpickupuser = 9015,
        Sc_features_callqueue = 9016,
        Sc_features_callrecord = 9017,
        Sc_features_callsteal = 9018,
        Sc_features_callwaitingon = 9019,
        Sc_features_callwaitingoff = 9020,
        Sc_features_callwaitingsuspend = 9021,
        Sc_features_cancelallforwarding = 9022,
        Sc_features_cancelringbackwhenfree1 = 9023,
        Sc_features_channelmonitor = 9024,
        Sc_features_Change_Login_Code = 9025,
        Sc_features_Clear_After_Call_Work = 9026,
        Sc_features_clearcall = 9027,
        Sc_features_clearcw = 9028,
        Sc_features_clearhuntgroupnightservice = 9029,
        Sc_features_clearhuntgroupoutofservice = 9030,
        Sc_features_clearquota = 9031,
        Sc_features_conferenceadd = 9032,
        Sc_features_conferencemeetme = 9033,
        Sc_features_cw = 9034,
        Sc_features_dial = 9035,
        Sc_features_dial3k1 = 9036,
        Sc_features_dial56k = 9037,
        Sc_features_dial64k = 9038,
        Sc_features_dialcw = 9039,
        Sc_features_dialdirect = 9040,
        Sc_features_dial_direct_hot_line = 9041,
        Sc_features_dialemergency = 9042,
        Sc_features_dialextn = 9043,
        Sc_features_Dial_Fax = 9044,
        Sc_features_dialinclusion = 9045,
        Sc_features_dialpaging = 9046,
        Sc_features_dialphysicalnumberbyextension = 9047,
        Sc_features_dialphysicalnumberbyid = 9048,
        Sc_features_dialspeech = 9049,
        Sc_features_dialv110 = 9050,
        Sc_features_dialv120 = 9051,
        Sc_features_dialvideo = 9052,
        Sc_features_Disable_ARS_Form = 9053,
        Sc_features_Disable_Internal_Forwards = 9054,
        Sc_features_Disable_Internal_Forward_Unconditional = 9055,
        Sc_features_Disable_Internal_Forward_Busy_or_No_Answer = 9056,
        Sc_features_displaymsg = 9057,
        Sc_features_donotdisturbexceptionadd = 9058,
        Sc_features_donotdisturbexceptiondelete = 9059,
        Sc_features_donotdisturbon = 9060,
        Sc_features_donotdisturboff = 9061,
        Sc_features_Enable_ARS_Form = 9062,
        Sc_features_Enable_Internal_Forwards = 9063,
        Sc_features_Enable_Internal_Forward_Unconditional = 9064,
        Sc_features_Enable_Internal_Forward_Busy_or_No_Answer = 9065,
        Sc_features_extnlogin = 9066,
        Sc_features_extnlogout = 9067,
        Sc_features_flashhook = 9068,
        Sc_features_Short_Code_FNE = 9069,
        Sc_features_followmehere = 9070,
        Sc_features_followmeherecancel = 9071,
        Sc_features_followmeto = 9072,
        Sc_features_forwardhuntgroupcallson = 9073,
        Sc_features_forwardhuntgroupcallsoff = 9074,
        Sc_features_forwardnumber = 9075,
        Sc_features_forwardonbusynumber = 9076,
        Sc_features_forwardonbusyon = 9077,
        Sc_features_forwardonbusyoff = 9078,
        Sc_features_forwardonnoansweron = 9079,
        Sc_features_forwardonnoansweroff = 9080,
        Sc_features_forwardunconditionalon = 9081,
        Sc_features_forwardunconditionaloff = 9082,
        Sc_features_Group_Listen_Off = 9083,
        Sc_features_Group_Listen_On = 9084,
        Sc_features_headsettoggle = 9085,
        Sc_features_holdcall = 9086,
        Sc_features_holdcw = 9087,
        Sc_features_holdmusic = 9088,
        Sc_features_huntgroupdisable = 9089,
        Sc_features_huntgroupenable = 9090,
        Sc_features_Last_Number_Redial = 9091,
        Sc_features_MCID_Activate = 9092,
        Sc_features_Mobile_Twinned_Call_Pickup = 9093,
        Sc_features_offhookstation = 9094,
        Sc_features_Outgoing_Call_Bar_Off = 9095,
        Sc_features_Outgoing_Call_Bar_On = 9096,
        Sc_features_parkcall = 9097,
        Sc_features_Private_Call = 9098,
        Sc_features_Private_Call_Off = 9099,
        Sc_features_Private_Call_On = 9100,
        Sc_features_prioritycall = 9101,
        Sc_features_Record_Message = 9102,
        Sc_features_relayon = 9103,
        Sc_features_relayoff = 9104,
        Sc_features_relaypulse = 9105,
        Sc_features_resumecall = 9106,
        Sc_features_retrievecall = 9107,
        Sc_features_ringbackwhenfree2 = 9108,
        Sc_features_secondarydialtone = 9109,
        Sc_features_setabsenttext = 9110,
        Sc_features_set_Account_Code = 9111,
        Sc_features_set_Authorization_Code = 9112,
        Sc_features_sethuntgroupnightservice = 9113,
        Sc_features_sethuntgroupoutofservice = 9114,
        Sc_features_setinsidecallseq = 9115,
        Sc_features_Set_Mobile_Twinning_Number = 9116,
        Sc_features_Set_Mobile_Twinning_On = 9117,
        Sc_features_Set_Mobile_Twinning_Off = 9118,
        Sc_features_setnoanswertime = 9119,
        Sc_features_setoutsidecallseq = 9120,
        Sc_features_setringbackseq = 9121,
        Sc_features_setwrapuptime = 9122,
        Sc_features_Shut_Down_Embedded_Voicemail = 9123,
        Sc_features_suspendcall = 9124,
        Sc_features_suspendcw = 9125,
        Sc_features_startaftercallwork = 9126,
        Sc_features_togglecalls = 9127,
        Sc_features_ridecall = 9128,
        Sc_features_voicemailcollect = 9129,
        Sc_features_voicemailnode = 9130,
        Sc_features_voicemailon = 9131,
        Sc_features_voicemailoff = 9132,
        Sc_features_voicemailringbackon = 9133,
        Sc_features_voicemailringbackoff = 9134,
        Sc_features_Set_Fallback_Twinning_On = 9135,
        Sc_features_Set_Fallback_Twinning_Off = 9136,

        /// <summary>
        /// This block runs without gaps from 9200 to 9344, 145 members mixing Emulations_,
        /// Advanced_, Button_ and unprefixed names. Its values never repeat those of the
        /// Sc_features block: Sc_features_callsteal is 9018, while Advanced_callsteal is 9207 and
        /// Advanced_Call_Steal is 9232.
        /// </summary>
        Emulations_abbreviateddial = 9200,
        Emulations_abbreviateddialpause = 9201,
        Emulations_abbreviateddialprogram = 9202,
        Emulations_abbreviateddialstop = 9203,
        Emulations_accountcodeentry = 9204,
        Emulations_acdagentstatistics = 9205,
        Emulations_acdstrokecount = 9206,
        Advanced_callsteal = 9207,
        Emulations_adspecialfunctions = 9208,
        Emulations_adspecialfunctionmark = 9209,
        Emulations_adspecialfunctionwait = 9210,
        Emulations_adsuppress = 9211,
        Emulations_Call_Work = 9212,
        Emulations_appearance = 9213,
        Emulations_automaticcallback = 9214,
        Emulations_automaticintercom = 9215,
        Advanced_Break_Out = 9216,
        Button_Bridge = 9217,
        Advanced_busy = 9218,
        Advanced_busyonheld = 9219,
        Emulations_callforwardingall = 9220,
        Advanced_callintrude = 9221,
        Advanced_Call_List = 9222,
        Advanced_calllisten = 9223,
        Emulations_callpark = 9224,
        Emulations_callparktootherextension = 9225,
        Emulations_callpickup = 9226,
        Advanced_callpickupany = 9227,
        Advanced_callpickupgroup = 9228,
        Advanced_callpickupmembers = 9229,
        Advanced_callqueue = 9230,
        Advanced_callrecord = 9231,
        Advanced_Call_Steal = 9232,
        Advanced_callwaitingoff = 9233,
        Advanced_callwaitingon = 9234,
        Advanced_callwaitingsuspend = 9235,
        Advanced_cancelallforwarding = 9236,
        Emulations_cancelleavewordcalling = 9237,
        Advanced_cancelringbackwhenfree1 = 9238,
        Advanced_channelmonitor = 9239,
        Advanced_clearcall = 9240,
        Advanced_clearcw = 9241,
        Advanced_clearhuntgroupnightservice = 9242,
        Advanced_clearhuntgroupoutofservice = 9243,
        Advanced_clearquota = 9244,
        Advanced_conferenceadd = 9245,
        Advanced_conferencemeetme = 9246,
        Emulations_consult = 9247,
        Button_Coverage = 9248,
        Button_Dial = 9249,
        Advanced_dial3k1 = 9250,
        Advanced_dial56k = 9251,
        Advanced_dial64k = 9252,
        Advanced_dialcw = 9253,
        Advanced_dialdirect = 9254,
        Advanced_dialemergency = 9255,
        Advanced_dialinclusion = 9256,
        Emulations_dialintercom = 9257,
        Advanced_dialpaging = 9258,
        Advanced_dialphysicalnumberbyextension = 9259,
        Advanced_dialphysicalnumberbyid = 9260,
        Advanced_dialspeech = 9261,
        Advanced_dialv110 = 9262,
        Advanced_dialv120 = 9263,
        Advanced_displaymsg = 9264,
        Advanced_dialvideo = 9265,
        Emulations_directedcallpickup = 9266,
        Emulations_directory2 = 9267,
        Advanced_donotdisturbexceptionadd = 9268,
        Advanced_donotdisturbexceptiondelete = 9269,
        Advanced_donotdisturboff = 9270,
        Advanced_donotdisturbon = 9271,
        Emulations_drop = 9272,
        Advanced_extnlogin = 9273,
        Advanced_extnlogout = 9274,
        Advanced_flashhook = 9275,
        Advanced_followmehere = 9276,
        Advanced_followmeherecancel = 9277,
        Advanced_followmeto = 9278,
        Advanced_forwardhuntgroupcallsoff = 9279,
        Advanced_forwardhuntgroupcallson = 9280,
        Advanced_forwardnumber = 9281,
        Advanced_forwardonbusynumber = 9282,
        Advanced_forwardonbusyoff = 9283,
        Advanced_forwardonbusyon = 9284,
        Advanced_forwardonnoansweroff = 9285,
        Advanced_forwardonnoansweron = 9286,
        Advanced_forwardunconditionaloff = 9287,
        Advanced_forwardunconditionalon = 9288,
        Button_Group = 9289,
        Group_Listen_On = 9290,
        Emulations_grouppaging = 9291,
        Emulations_headsettoggle = 9292,
        Advanced_holdcall = 9293,
        Advanced_holdcw = 9294,
        Advanced_holdmusic = 9295,
        Advanced_huntgroupenable = 9296,
        Advanced_huntgroupdisable = 9297,
        Emulations_inspect = 9298,
        Emulations_internalauto_answer = 9299,
        Emulations_leavewordcalling = 9300,
        Button_Line = 9301,
        Emulations_manualexclusion = 9302,
        Advanced_MCID_Activate = 9303,
        Advanced_offhookstation = 9304,
        Button_Park = 9305,
        Advanced_parkcall = 9306,
        Advanced_prioritycall = 9307,
        Emulations_prioritycalling = 9308,
        Emulations_Private_Call = 9309,
        Advanced_relayoff = 9310,
        Advanced_relayon = 9311,
        Advanced_relaypulse = 9312,
        Advanced_resumecall = 9313,
        Advanced_retrievecall = 9314,
        Advanced_ringbackwhenfree2 = 9315,
        Emulations_ringeroff = 9316,
        Emulations_self_administer = 9317,
        Emulations_sendallcalls = 9318,
        Advanced_setabsenttext = 9319,
        Button_Set_Account_Code = 9320,
        Advanced_sethuntgroupnightservice = 9321,
        Advanced_sethuntgroupoutofservice = 9322,
        Advanced_setinsidecallseq = 9323,
        Set_Night_Service_Group = 9324,
        Set_Out_of_Service_Group = 9325,
        Advanced_setnoanswertime = 9326,
        Advanced_setoutsidecallseq = 9327,
        Advanced_setringbackseq = 9328,
        Advanced_setwrapuptime = 9329,
        Emulations_storednumberview = 9330,
        Advanced_suspendcall = 9331,
        Advanced_suspendcw = 9332,
        Emulations_timeofday = 9333,
        Emulations_timer = 9334,
        Advanced_togglecalls = 9335,
        Emulations_Twinning = 9336,
        Advanced_ridecall = 9337,
        Button_User = 9338,
        Emulations_Visual_Voice = 9339,
        Advanced_voicemailcollect = 9340,
        Advanced_voicemailoff = 9341,
        Advanced_voicemailon = 9342,
        Advanced_voicemailringbackoff = 9343,
        Advanced_voicemailringbackon = 9344,





        /// <summary>
        /// MADN_SCA and MADN_MCA continue directly after 9344, but their values 9345 and 9346 equal
        /// CFG_LINED100 and CFG_LINED100_VoIP. Code that loops from 9200 upward would therefore
        /// reach those names as well.
        /// </summary>
        MADN_SCA = 9345,
        MADN_MCA = 9346,








        // Manager
        SM_PE_WELCOME_PAGE = 6040,
        /// <summary>
        /// The SM_PE values run from 6040 to 6250, mostly in steps of 10, with 6071 to 6074 and
        /// 6141 to 6145 between. 6060 is listed before 6050.
        /// </summary>
        SM_PE_SYSTEM_INVENTORY = 6060,
        SM_PE_SYSTEM_SETUP = 6050,
        SM_PE_LIST_MANAGEMENT = 6070,
        SM_PE_ALLOWED_LIST = 6071,
        SM_PE_DISALLOWED_LIST = 6072,
        SM_PE_EMERGENCY_LIST = 6073,
        SM_PE_ACCOUNT_CODES = 6074,
        SM_PE_SPEED_DIAL_SETUP = 6080,
        SM_PE_LICENSE_MANAGEMENT = 6090,
        /// <summary>
        /// 6100 is shared with CFG_BRANCH_PLDS_LICENCE.
        /// </summary>
        SM_PE_USER_SETUP = 6100,
        SM_PE_BUTTON_PROGRAMMING = 6110,
        SM_PE_USER_ADVANCED_SETTINGS = 6120,
        SM_PE_GROUP_MANAGEMENT = 6130,
        SM_PE_TRUNKS_MAIN_PAGE = 6140,
        SM_PE_TRUNKS_ANALOG_SETUP = 6141,
        SM_PE_TRUNKS_BRI_SETUP = 6142,
        SM_PE_TRUNKS_PRI_ETSI_SETUP = 6143,
        SM_PE_TRUNKS_PRI_NONETSI_SETUP = 6144,
        SM_PE_TRUNKS_T1_SETUP = 6145,
        SM_PE_TRUNK_ANALOG_ADVANCE_SETUP = 6150,
        SM_PE_TRUNK_PRI_ADVANCE_SETUP = 6160,
        SM_PE_TRUNK_PRI_CHANNEL_SETUP = 6170,
        SM_PE_TRUNK_PRI_ATANDT_SPECIFIC_SETUP = 6180,
        SM_PE_TRUNKS_T1_ADVANCED_SETUP = 6190,
        SM_PE_TRUNKS_T1_ADVANCED_CHANNEL_SETUP = 6200,
        SM_PE_SIP_TRUNK_ADMINISTRATION = 6210,
        SM_PE_SIP_TRUNK_ADMINISTRATION_ADVANCE_SETUP = 6220,
        SM_PE_AUXILIARY_EQUIPMENT = 6230,
        SM_PE_AUTO_ATTENDANT_SETUP = 6240,
        SM_PE_ADVANCED_PARAMETERS = 6250,


        /// <summary>
        /// 4120 falls outside the 4101 to 4109 run of the preference and authentication names.
        /// </summary>
        SM_PE_OFFLINE_CONFIGURATION = 4120,
        /// <summary>
        /// Equal to SM_PE_USER_SETUP, which is 6100.
        /// </summary>
        CFG_BRANCH_PLDS_LICENCE = 6100,

        /// <summary>
        /// The names from here to CFG_BRANCH_SMLINE_T38FAX take 60100 to 60102.
        /// </summary>
        CFG_BRANCH_SESSION_MANAGER_LINE = 60100,
        CFG_BRANCH_SMLINE_VOIP = 60101,
        CFG_BRANCH_SMLINE_T38FAX = 60102,

        /// <summary>
        /// 61101 and 61102 follow CFG_SIPLINE_TRANSPORT (61100). SCN_NETWORK_VIEWER on the line
        /// below is 8003 instead.
        /// </summary>
        SCN_NEW_SERVICE_USER = 61101,
        SCN_SEND_MULTIPLE_CONFIGURATION = 61102,
        SCN_NETWORK_VIEWER = 8003,


        //quick mode
        SM_QUICKMODE_TRUNK_BRI_ADVANCE_SETUP = 7010,


        /// <summary>
        /// The quick mode names use 7010 to 7050 in steps of 10. SM_QUICKMODE_EXTN_RENUMBER is the
        /// exception at 17001, which it shares with CFG_E911ZONE.
        /// </summary>
        SM_QUICKMODE_DND_EXCEPTIONS = 7020,
        SM_QUICKMODE_OUTBOUND_CALL_HANDLING = 7030,
        SM_QUICKMODE_ARS_SELECTOR_TABLE = 7040,
        SM_QUICKMODE_DIAL_NUMBER_TABLE = 7050,
        SM_QUICKMODE_EXTN_RENUMBER = 17001,


        /// <summary>
        /// The SSL names are listed as 8101, 8102, 8105, 8103, and 8104 is unused.
        /// </summary>
        SSL_CFG_SERV = 8101,
        SSL_CFG_SESSIONSERV = 8102,
        SSL_CFG_NAPTSERV = 8105,
        SSL_CFG_FBACKSERV = 8103,

        /// <summary>
        /// 8002 is listed before 8001. Together with 8003 (SCN_NETWORK_VIEWER), these three values
        /// are contiguous.
        /// </summary>
        BE_INITIAL_INST = 8002,
        ABG_INITIAL_INST = 8001,

        CFG_EXPORT_RECORDS = 62999,

        /// <summary>
        /// The location and VoIP names use 9402, 9403, 9405 and 9406 (9404 is unused), plus 9500 to
        /// 9502 and 9521 to 9522.
        /// </summary>
        CFG_LOCATION = 9402,
        CFG_LOCATION_ADDRESS = 9403,
        CFG_IPOLINE = 9500,
        CFG_IPOLINESCOD = 9501,
        CFG_IPOLINEVOIP = 9502,
        CFG_SYS_VOIP_SEC = 9405,
        CFG_SYS_VOIP_ACCESS_LIST = 9406,
        CFG_SIPLINE_ADVANCED = 9521,
        CFG_SIPLINE_ENGG = 9522,
        /// <summary>
        /// 11878 lies between the hunt group range (ending at 11876) and CFG_SHORTCODE (11880).
        /// </summary>
        CFG_USER_SELF_ADMIN = 11878,
        /// <summary>
        /// 6101 is one above the shared value 6100.
        /// </summary>
        CFG_ENTERPRISE_LICENCE = 6101,
        /// <summary>
        /// This is the last member and has no trailing comma, so a member added after it needs a
        /// comma on this line.
        /// </summary>
        ADVANCED_GENERATEWEBLMID = 1010
    }
}
