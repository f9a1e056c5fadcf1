/*
 * Defines shared value sets for devices, boards, sensors, software, update images, log levels,
 * warranty and extranet roles, with no behaviour. Some members have explicit numbers and others
 * count on from the previous member, and several names share one value. The same name can carry
 * different numbers in different enums, so convert between them by name and never by cast.
 */
using GARRALIA.SharedClasses.Enums;
using System;

namespace GARRALIA.SharedClasses
{
    #region Calibration specific enums

    /// <summary>
    /// Sinutest is 0, so an unset field holds it.
    /// </summary>
    public enum MeasuringDeviceType
    {
        Sinutest,
        Multimeter,
        Probe
    }

    #endregion

}

namespace GARRALIA.SharedClasses.Enums
{

    /// <summary>
    /// System is imported here as well, and System has its own Environment type, so code that
    /// imports both namespaces must qualify this name. PROD (0) is the default.
    /// </summary>
    public enum Environment
    {
        PROD = 0,
        TEST,
        DEV
    }

    public enum GARRALIA2xxDeviceType
    {
        GARRALIA200,
        GARRALIA270,
        GARRALIA_LUBE_EXPERT,
        GARRALIA2xx_MK1,
        GARRALIA2xx_MK2
    }

    /// <summary>
    /// Its only member is 0, so default and TANKTEST_MODE are the same value.
    /// </summary>
    public enum GARRALIA340DeviceMode
    {
        TANKTEST_MODE
    }

    /// <summary>
    /// Values count up from 0, so a kHz band sits two above its tenth: Band0kHz is 2, Band10kHz is
    /// 3, and Band200kHz is 2 + 200/10 = 22. The contact-sensor bands and BanddBA are 23 to 26.
    /// </summary>
    public enum GARRALIA170Band
    {
        BandInternal38k4Hz = 0,
        BandExternal38k4Hz,
        Band0kHz,
        Band10kHz,
        Band20kHz,
        Band30kHz,
        Band40kHz,
        Band50kHz,
        Band60kHz,
        Band70kHz,
        Band80kHz,
        Band90kHz,
        Band100kHz,
        Band110kHz,
        Band120kHz,
        Band130kHz,
        Band140kHz,
        Band150kHz,
        Band160kHz,
        Band170kHz,
        Band180kHz,
        Band190kHz,
        Band200kHz,
        BandContactSensor0kHzSlowMec,
        BandContactSensor0kHzMec,
        BandContactSensor38k4Hz,
        BanddBA
    }

    /// <summary>
    /// The numbers have gaps and don't follow name order: UAS4 is 13 and UAS3 is 17. Casting any
    /// other integer gives an unnamed value whose ToString is just the digits.
    /// </summary>
    public enum SoftwareId
    {
        UNKNOWN = 0,
        UPDATER = 4,
        DATADUMP = 5,
        SHERLOG = 7,
        TANKTESTREP = 8,
        UAS2 = 10,
        UASLITE = 11,
        DEVICECONTROLLER = 12,
        UAS4 = 13,
        UAS3 = 17,            
        RAPSODYBOX = 29
    }

    /// <summary>
    /// MiveDor aliases DATADUMP at 1 and counting resumes from it, so UAS is 2 and UAS2 is 9, while
    /// SoftwareId.UAS2 is 10.
    /// </summary>
    public enum SoftwareCode
    {
        CALIB = 0,
        DATADUMP,
        MiveDor = DATADUMP,
        UAS,
        UPDATE,
        VIRTUAL,
        DEVICE2XX,
        SHERLOG,
        TANKTESTREP,
        TOOLMANAGEMENT,
        UAS2,
        UASLITE,
        RAPSODYBOX,
        GARRALIA340MAINBOARDTEST,
        UAS3,
        CONMONSENSETOOL,
        STATIONSUITE,
        APPLICATION_GARRALIA340_BTONE
    }

    /// <summary>
    /// PROG, SERVER_IMAGE and STARTUPMOD are all 6, LIB and SO are 7, and DB and Database are 9.
    /// Counting goes on to SDTUP at 10 and UNKNOWN at 11, so the default is SOFTWARE.
    /// </summary>
    public enum UpdateImageType
    {
        SOFTWARE=0,
        KERNEL,
        FPGA,
        FIRMWARE,
        WEBSERVICE,
        UBOOT,
        PROG,
        SERVER_IMAGE = PROG,
        STARTUPMOD = PROG,
        LIB,
        SO = LIB,
        TAR,
        DB,        
        Database = DB,
        SDTUP,
        UNKNOWN
    }

    /// <summary>
    /// Undefined is 8, not 0, so the default is GARRALIA270. Values follow declaration order.
    /// </summary>
    public enum DeviceType
    {
        GARRALIA270 = 0,
        BLOK,
        GARRALIA200,
        KMUS,
        GARRALIA270MK2,
        BLOKMK2,
        GARRALIA200MK2,
        KMUSMK2,
        Undefined,
        GARRALIA340,
        SDTLUBExpert,
        LUBEChecker,
        LEAKChecker,
        TIGHTChecker,
        TRAPChecker,
        TKSU10,
        TSONIC1,
        TSONIC9,
        HATCHecker,
        ULTRAChecker,
        RAPsodyBox,
        LEAKCheckerDORDANOR,
        TSONIC1DORDANOR,
        TLGU10,
        SONAVU,
        VIGILANT
    }

    /// <summary>
    /// The numbers are explicit and unrelated to DeviceType order. Only UNKNOWN is 0.
    /// </summary>
    public enum DevicePrefix
    {
        UNKNOWN = 0,

        GARRALIA270 = 270,
        GARRALIA270A = 273,
        KMUS = 274,
        KMUSA = 275,
        BLOK = 502,
        BLOKA = 503,
        GARRALIA200 = 504,
        GARRALIA200A = 505,

        GARRALIA270MK2 = 280,
        GARRALIA270MK2A = 281,
        KMUSMK2 = 282,
        KMUSMK2A = 283,
        BLOKMK2 = 527,
        BLOKMK2A = 528,
        GARRALIA200MK2 = 529,
        GARRALIA200MK2A = 530,
        SDTLUBExpert = 531,
        GARRALIA340 = 284,

        LUBEChecker = 549,
        LEAKChecker = 550,
        TIGHTChecker = 551,
        TRAPChecker = 552,
        TKSU10 = 554,
        TSONIC1 = 543,
        TSONIC9 = 545,
        HATCHecker = 555,
        ULTRAChecker = 557,
        RapsodyBox = 430,
        LEAKCheckerDORDANOR= 562,
        TSONIC1DORDANOR = 563, 
        TLGU10 =556 ,
        
    }


    /// <summary>
    /// GARRALIA200 and BLOK share 508, and GARRALIA200MK2, BLOKMK2 and LUBEXPERT share 525, so
    /// ToString on such a value gives just one of those names. No member is 0.
    /// </summary>
    public enum PcbPrefix
    {
        GARRALIA270 = 271,
        GARRALIA270_ATEX = 272,
        GARRALIA270MK2 = 276,
        GARRALIA270MK2_ATEX = 277,

        GARRALIA200_ATEX = 501,
        BLOK_ATEX = 501,
        GARRALIA200_PSEUDO_NOT_ATEX = 507,
        BLOK_PSEUDO_NOT_ATEX = 507,
        GARRALIA200 = 508,
        BLOK = 508,
        GARRALIA200MK2 = 525,
        BLOKMK2 = 525,
        LUBEXPERT = 525,
        GARRALIA200MK2_ATEX = 526,
        BLOKMK2_ATEX = 526
    }

    /// <summary>
    /// BLOK is 5 and BLOKATEX is 4. Counting restarts at GARRALIA200MK2 = 6 and runs to VIGILANT at
    /// 26, and 3 has no name.
    /// </summary>
    public enum PcbType
    {
        UNKNOWN = 0,

        GARRALIA270 = 1,
        GARRALIA270ATEX,
        BLOK = 5,
        BLOKATEX = 4,

        GARRALIA200MK2 = 6,
        GARRALIA200MK2ATEX,
        GARRALIA270MK2,
        GARRALIA270MK2ATEX,
        GARRALIA340,
        GARRALIA340ATEX,
        TSONIC1,
        TSONIC9,
        CHECKER,
        RAPSODYBOX,
        CONMONSenseRSC001,
        CONMONSenseRSC002,
        CONMONSenseRSC003,
        CONMONSenseRSV001,
        CONMONSenseRSV002,
        CONMONSenseRSV003,
        CONMONSenseRSV011,
        CONMONSenseRSV012,
        CONMONSenseRSV013,
        SONAVU,
        VIGILANT
    }

    /// <summary>
    /// CONMONSenseRSC001 is 1 here but 16 in PcbType.
    /// </summary>
    public enum SensorType
    {
        UNKNOWN = 0,
        CONMONSenseRSC001,
        CONMONSenseRSC002,
        CONMONSenseRSC003,
        CONMONSenseRSV001,
        CONMONSenseRSV002,
        CONMONSenseRSV003,
        CONMONSenseRSV011,
        CONMONSenseRSV012,
        CONMONSenseRSV013,
        CONMONSense
    }

    /// <summary>
    /// No member is 0. RSV011 (564) lies between RSC001 and RSC002 in value.
    /// </summary>
    public enum SensorPrefix
    {

        
        CONMONSenseRSC001 = 561,
        CONMONSenseRSC002 = 565,
        CONMONSenseRSC003 = 566,
        CONMONSenseRSV001 = 569,
        CONMONSenseRSV002 = 570,
        CONMONSenseRSV003 = 571,
        CONMONSenseRSV011 = 564,
        CONMONSenseRSV012 = 567,
        CONMONSenseRSV013 = 568
    }

    public enum DeviceFamilyType
    {
        NoDevice,
        GARRALIA2xx,
        GARRALIA340,
        RAPSODYBOX,
        CHECKER,
        TSONIC1,
        TSONIC9,
        SONAVU,
        VIGILANT,
        SINUTEST,
        CONMONSense
    }

    /// <summary>
    /// The order is not severity: Verbose and Success come after Error, so a check such as level
    /// &gt;= Warning also lets them through.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Prompt,
        Warning,
        Error,
        Verbose,
        Success
    }

    /// <summary>
    /// Starts at 1, so the default 0 matches no status, not even LW_UNDEFINED. LW_OUT is 5.
    /// </summary>
    public enum LifetimeWarrantyStatus
    {
        /// <summary>
        /// No registration in life time warranty has been requested
        /// </summary>
        LW_UNDEFINED = 1,
        /// <summary>
        /// Lifetime warranty is enabled for 12 months
        /// </summary>
        LW_12M,
        /// <summary>
        ///  Lifetime warranty is enabled for 14 months
        /// </summary>
        LW_14M,
        /// <summary>
        ///  Lifetime warranty is enabled for 18 months
        /// </summary>
        LW_18M,
        /// <summary>
        /// Lifetime warranty is not enabled
        /// </summary>
        LW_OUT
    }

    /// <summary>
    /// Groups run 1 to 8, then customer jumps to 99, and 0 has no name.
    /// </summary>
    public enum ExtranetUserGroup
    {
        garralia_admin = 1,
        garralia_repair,
        garralia_backoffice,
        dealer_admin,
        dealer_backoffice,
        agent_admin,
        agent_backoffice,
        agent_calibration,
        customer = 99
    }

    public enum ExtranetCompanyRole
    {
        GARRALIA = 1,
        Dealer = 2,
        Agent = 3,
        Customer = 4
    }


}
