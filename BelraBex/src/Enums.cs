using System;

namespace BelraBex.Enums
{
    /// <summary>
    /// Kind of accounting summary. A close-and-post export is sent with AccountingType 3.
    /// </summary>
    public enum ReportAccountingType
    {
        DayEnd = 1,
        MonthEnd = 2,
        CloseAndPost = 3,
        ExportHistory = 4
    }

    public enum HTMLDocType
    {
        DepositInvoice,
        ProFormaInvoice,
        CasualProFormaInvoice,
        Quotation,
        TaxInvoice,
        CasualTaxInvoice,
        Waitlist
    }

    /// <summary>
    /// When room charges are posted: never, as they happen, or at day end.
    /// </summary>
    public enum AutomateTransConsts
    {
        None,
        Always,
        DayEnd
    }

    public enum Environment
    {
        Local,
        Debug,
        Demo,
        Beta,
        Live
    }

    /// <summary>
    /// Skin1 is stored as ReserSkin = 1.
    /// </summary>
    public enum SkinTypes
    {
        Skin1 = 1
    }

    /// <summary>
    /// Same numbers as the stored BackupSetting column: -1 none, 1, 2 and 3 for the periods.
    /// </summary>
    public enum BackupSetting
    {
        None = -1,
        SevenDays = 1,
        FourteenDays = 2,
        ThirtyDays = 3
    }

    /// <summary>
    /// SdlProductTypes.ProductTypeType; rooms (accommodation) are 0, other sales (extras) 1,
    /// conference rooms 2.
    /// </summary>
    public enum ProductTypeType
    {
        Room = 0,
        Extras = 1,
        Conference = 2
    }

    /// <summary>
    /// Applications a venue may run, as the bits of SdVenues.MayRun.
    /// </summary>
    [Flags]
    public enum ShAppTypes
    {
    }

    public enum LevyAmountTypes
    {
        Percentage
    }

    public enum DevicetypeConst
    {
        GoA,
        EGuest
    }

    /// <summary>
    /// SdReservations.ReservationStatusID values. The reports leave out Cancelled (5), which is
    /// also where quotes sit.
    /// </summary>
    public enum ResStatus
    {
        Provisional = 0,
        Confirmed = 1,
        InHouse = 2,
        CheckedOut = 3,
        Occupied = 4,
        ActiveOut = Occupied,
        Cancelled = 5
    }

    public enum ActivityCategory
    {
        Housekeeping,
        DayEnd,
        UI, ChannelOptions, Input, Internet,
        Default
    }

    public enum TransactionTypes
    {
        Income
    }

    public enum AccountCategories
    {
        Health
    }

    /// <summary>
    /// SdVenues.AccountingSystemType; no system is -1, as a NULL column loads.
    /// </summary>
    public enum AccSystems
    {
        None = -1
    }

    public enum KeyCardProviders
    {
        Ving = 2
    }

    /// <summary>
    /// SdlProductTypes.ProductTypeType; accommodation is 0.
    /// </summary>
    public enum ProductTypeEnum
    {
        Accom = 0
    }
}
