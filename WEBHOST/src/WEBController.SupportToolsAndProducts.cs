/*
 * Exposes a set of HTTP GET actions on the partial WEBController. Each action binds its arguments
 * from the request, hands them to one call in the BelraBex business layer, or in a few cases to
 * SBase utilities or the database handler, and returns the result as the response body. Every
 * action has the same shape: a try around the delegated call, and a catch that rewraps a failure
 * as a plain Exception. Several actions pack a bool outcome and the message text from an out or
 * ref parameter into a ResponseStruct. Two actions run stored procedures directly through a
 * disposable database handler. These actions keep no state of their own in the controller; shared
 * lists come from SdlCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace WEBHOST
{
    public partial class WEBController : ApiController
    {
        /// <summary>
        /// Returns the decimal that SdhProducts reports as the product's balance over all storage
        /// areas. Like every simple parameter of these GET actions, pProductID is bound from the
        /// query string.
        /// </summary>
        [HttpGet]
        public decimal GetProductBalanceInAllStorageAreas(int pProductID)
        {
            // The try covers only the single delegated call, so an ApplicationException raised
            // anywhere beneath it is caught here and rewrapped below.
            try
            {
                return BelraBex.SdhProducts.GetCurrentBalanceInAllStorageAreas(pProductID);
            }
            catch (ApplicationException ex)
            {
                // The new Exception takes the ApplicationException's message and its inner
                // exception, but not the ApplicationException itself, so its type and stack trace
                // are not carried forward. Exceptions of any other type skip this catch and
                // propagate unchanged. Every action below except IsRoomOnline uses this same
                // catch.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Goes through SdhProduct (singular), whereas the balance lookup above goes through
        /// SdhProducts. The decimal the callee returns is sent as is.
        /// </summary>
        [HttpGet]
        public decimal GetProductLastPrice(int pProductID)
        {
            try
            {
                return BelraBex.SdhProduct.GetProductLastPrice(pProductID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The four flags are forwarded in the same order to
        /// SdhProducts.LoadDeletedProductsListStruct. This action applies no filtering of its own,
        /// so which rows each flag selects is decided entirely there.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.DeletedProductsList> LoadDeletedProductsListStruct(bool pProduct, bool pCategory, bool pSubCategory, bool pIsSmallerUnits)
        {
            try
            {
                return BelraBex.SdhProducts.LoadDeletedProductsListStruct(pProduct, pCategory, pSubCategory, pIsSmallerUnits);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Category, sub-category, smaller-unit flag and search text are passed through unchanged.
        /// Any trimming, empty-text or wildcard handling of pSearchStr is therefore done by
        /// SdhProducts, not here.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.ProductsList> LoadProductsListStruct(int pCategoryID, int pSubCategoryID, bool pShowSmallerUnits, string pSearchStr)
        {
            try
            {
                return BelraBex.SdhProducts.LoadProductsListStruct(pCategoryID, pSubCategoryID, pShowSmallerUnits, pSearchStr);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Reports whether an export may be made for the given report accounting type and export
        /// ID, together with the explanatory text the month-end check produces.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.ResponseStruct CanExport(BelraBex.Enums.ReportAccountingType pReportAccountingType, int pExportID)
        {
            try
            {
                // The struct starts with Result false and an empty message. MessageText is then
                // filled through the out parameter, and Result takes the call's return value,
                // which is assigned after the call completes. For example, a false return with a
                // reason written to the out text reaches the client as Result false plus that
                // reason.
                BelraBex.Structs.ResponseStruct _response = new BelraBex.Structs.ResponseStruct { Result = false, MessageText = "" };
                _response.Result = BelraBex.SdlMonthEnds.CanExport(pReportAccountingType, pExportID, out _response.MessageText);
                return _response;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pFrom is forwarded unchanged; which exports it selects is decided by
        /// loadAccountsExported.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.AccountingExportData> loadAccountsExported(int pFrom)
        {
            try
            {
                return BelraBex.SdlAccountingExports.loadAccountsExported(pFrom);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Runs the export for one accounting export ID and returns DoExport's bool.
        /// </summary>
        [HttpGet]
        public bool PostToPastel(int pAccountingExportID)
        {
            try
            {
                // A new SdlPastelSageExport is built for this export ID, used for one DoExport
                // call, and then dropped when the request ends. Any work its constructor does also
                // runs inside the try.
                BelraBex.SdlPastelSageExport _export = new BelraBex.SdlPastelSageExport(pAccountingExportID);
                return _export.DoExport();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Validates the GL codes of one export and returns the outcome and message in a
        /// ResponseStruct.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.ResponseStruct ValidateGLCodes(int pExportID)
        {
            try
            {
                BelraBex.Structs.ResponseStruct _response = new BelraBex.Structs.ResponseStruct { Result = false, MessageText = "" };
                // Unlike CanExport, the message goes by ref, so the callee receives the empty text
                // set by the initializer. C# requires a ref argument to be definitely assigned
                // before the call, which the initializer guarantees. Result then holds the
                // validation outcome.
                _response.Result = BelraBex.SdlAccountingExports.ValidateGLCodes(ref _response.MessageText, pExportID);
                return _response;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Takes no arguments; the decision and any stored change it makes lie entirely inside
        /// SdlAccountingExports.SkipAccountingExport.
        /// </summary>
        [HttpGet]
        public bool SkipAccountingExport()
        {
            try
            {
                return BelraBex.SdlAccountingExports.SkipAccountingExport();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// [FromUri] makes Web API build the AccountingExportBalances object from query-string
        /// values. Without it, a complex type would be read from the request body, which a GET
        /// request normally does not carry. pReconID and pDateExported bind from the query string
        /// as simple types.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.AccountingExportStruct GetAccountingExportData(int pReconID, [FromUri] BelraBex.Structs.AccountingExportBalances pBalances, DateTime pDateExported)
        {
            try
            {
                return BelraBex.SdlAccountingExports.GetAccountingExportData(pReconID, pBalances, pDateExported);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the int count the callee produces for the export date;
        /// CountCheckedInReservations further down has the same shape.
        /// </summary>
        [HttpGet]
        public int CountNoshowReservations(DateTime pExportDate)
        {
            try
            {
                return BelraBex.SdlAccountingExports.CountNoshowReservations(pExportDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns an int from SdlAccountingExports, whereas the similar CheckPastelIDsOnProducts
        /// below returns a bool.
        /// </summary>
        [HttpGet]
        public int CheckZeroIDsOnProducts()
        {
            try
            {
                return BelraBex.SdlAccountingExports.CheckZeroIDsOnProducts();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the export date and returns the callee's count unchanged.
        /// </summary>
        [HttpGet]
        public int CountCheckedInReservations(DateTime pExportDate)
        {
            try
            {
                return BelraBex.SdlAccountingExports.CountCheckedInReservations(pExportDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Takes no input and returns SdlAccountingExports' bool directly.
        /// </summary>
        [HttpGet]
        public bool CheckPastelIDsOnProducts()
        {
            try
            {
                return BelraBex.SdlAccountingExports.CheckPastelIDsOnProducts();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Uses the same out-parameter packing as CanExport, with no inputs: the ResponseStruct
        /// carries ValidateAccountData's bool and the text it writes out.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.ResponseStruct ValidateAccountData()
        {
            try
            {
                BelraBex.Structs.ResponseStruct _response = new BelraBex.Structs.ResponseStruct { Result = false, MessageText = "" };
                _response.Result = BelraBex.SdlAccountingExports.ValidateAccountData(out _response.MessageText);
                return _response;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The action name differs from the callee: this calls SdlAccountingExports.Create with the
        /// date and the acting user's ID, and returns its bool.
        /// </summary>
        [HttpGet]
        public bool CreateAccountingExport(DateTime pCreateDate, int pActiveUserID)
        {
            try
            {
                return BelraBex.SdlAccountingExports.Create(pCreateDate, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Despite its name, this action calls SdlAccountingExports.Close rather than a save
        /// method. The export date and user ID pass through unchanged.
        /// </summary>
        [HttpGet]
        public bool SaveAccountingExport(DateTime pExportDate, int pActiveUserID)
        {
            try
            {
                return BelraBex.SdlAccountingExports.Close(pExportDate, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the strings SdlAccount.GetInValidPastelAccounts yields for the reconciliation
        /// ID; pIsDayEnd is forwarded as is.
        /// </summary>
        [HttpGet]
        public List<string> GetInValidPastelAccounts(int pReconID, bool pIsDayEnd)
        {
            try
            {
                return BelraBex.SdlAccount.GetInValidPastelAccounts(pReconID, pIsDayEnd);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Hands the invoice date and acting user to SdhReservation.InvoiceAllHistory and returns
        /// its bool.
        /// </summary>
        [HttpGet]
        public bool InvoiceAllHistoryTransactions(DateTime pInvDate, int pActiveUserID)
        {
            try
            {
                return BelraBex.SdhReservation.InvoiceAllHistory(pInvDate, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Same arguments as the action above, but sent to InvoiceAllHistoryCancellationFees; the
        /// two calls are independent, and this controller does not order them.
        /// </summary>
        [HttpGet]
        public bool InvoiceAllHistoryCancellationFees(DateTime pInvDate, int pActiveUserID)
        {
            try
            {
                return BelraBex.SdhReservation.InvoiceAllHistoryCancellationFees(pInvDate, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the start date, end date and user ID, in that order, to SemperSupport and
        /// returns its bool.
        /// </summary>
        [HttpGet]
        public bool VerifyCommisions(DateTime pStartDate, DateTime pEndDate, int pActiveUser)
        {
            try
            {
                return BelraBex.SemperSupport.VerifyCommisions(pStartDate, pEndDate, pActiveUser);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Passes a single date; which records are cleared relative to it is decided inside
        /// SemperSupport.ClearHistory.
        /// </summary>
        [HttpGet]
        public bool ClearHistory(DateTime pHistoryDate)
        {
            try
            {
                return BelraBex.SemperSupport.ClearHistory(pHistoryDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// This is the first of a group of reversal actions: day end, month end, stock close, GL
        /// recon and, further down, accounting close. None takes arguments, so each acts on
        /// whatever SemperSupport treats as the last record of its kind, and each returns the int
        /// it produces.
        /// </summary>
        [HttpGet]
        public int ReverseLastDayEnd()
        {
            try
            {
                return BelraBex.SemperSupport.ReverseLastDayEnd();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SemperSupport's int for reversing the last month end.
        /// </summary>
        [HttpGet]
        public int ReverseLastMonthEnd()
        {
            try
            {
                return BelraBex.SemperSupport.ReverseLastMonthEnd();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SemperSupport's int for reversing the last stock close.
        /// </summary>
        [HttpGet]
        public int ReverseLastStockClose()
        {
            try
            {
                return BelraBex.SemperSupport.ReverseLastStockClose();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SemperSupport's int for reversing the last GL recon.
        /// </summary>
        [HttpGet]
        public int ReverseLastGLRecon()
        {
            try
            {
                return BelraBex.SemperSupport.ReverseLastGLRecon();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Unlike most actions here, this runs a stored procedure directly through the database
        /// handler instead of through BelraBex.
        /// </summary>
        [HttpGet]
        public int ClearProducts()
        {
            try
            {
                // _count is declared outside the using block so that its value can still be
                // returned after the handler has been disposed.
                int _count;
                // The using block disposes the database handler when the block ends, including
                // when ExecuteNonQuery throws.
                using (global::DatabaseHandlers.DatabaseInterface.IDatabase _db = global::DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    // The steps run in this order: the named command is created, then its timeout
                    // and type are set, and only then is it executed. SetCommandType with
                    // StoredProcedure makes the name be treated as a procedure rather than as SQL
                    // text.
                    _db.CreateCommand("DeleteProducts");
                    // A timeout of 0 is passed; on an ADO.NET command that value means no time
                    // limit.
                    _db.SetCommandTimeout(0);
                    _db.SetCommandType(System.Data.CommandType.StoredProcedure);
                    // The int from ExecuteNonQuery is what the client receives, unchanged.
                    _count = _db.ExecuteNonQuery();
                }
                return _count;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Follows the same create, configure, execute and dispose sequence as ClearProducts, but
        /// runs the FixRates procedure; the action name and the procedure name differ.
        /// </summary>
        [HttpGet]
        public int CheckRates()
        {
            try
            {
                int _count;
                using (global::DatabaseHandlers.DatabaseInterface.IDatabase _db = global::DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
                {
                    _db.CreateCommand("FixRates");
                    _db.SetCommandTimeout(0);
                    _db.SetCommandType(System.Data.CommandType.StoredProcedure);
                    _count = _db.ExecuteNonQuery();
                }
                return _count;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The action name differs from the callee: this delegates to
        /// SdlAccountingExports.RecalcBalances and returns its bool.
        /// </summary>
        [HttpGet]
        public bool RecalcAccountingBalances()
        {
            try
            {
                return BelraBex.SdlAccountingExports.RecalcBalances();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SemperSupport's bool for the last close.
        /// </summary>
        [HttpGet]
        public bool LastCloseHasExportDate()
        {
            try
            {
                return BelraBex.SemperSupport.LastCloseHasExportDate();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Part of the reversal group near ReverseLastDayEnd: it takes no arguments and returns the
        /// int from SemperSupport.ReverseLastAccountingClose.
        /// </summary>
        [HttpGet]
        public int ReverseLastAccountingClose()
        {
            try
            {
                return BelraBex.SemperSupport.ReverseLastAccountingClose();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the bool from SemperSupport.ClearStock unchanged.
        /// </summary>
        [HttpGet]
        public bool ClearStock()
        {
            try
            {
                return BelraBex.SemperSupport.ClearStock();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// ClearMBO returns nothing, so this action always answers true once the call completes. A
        /// failure reaches the client only as an exception, never as false.
        /// </summary>
        [HttpGet]
        public bool ClearMBO()
        {
            try
            {
                BelraBex.SdlAccountingExports.ClearMBO();
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards all seven arguments, in order, to SdhTransaction.createRefund. pTerminalID is a
        /// string while the other identifiers are ints, and the callee's bool becomes the response.
        /// </summary>
        [HttpGet]
        public bool CreateRefund(int pResID, int pAccountID, decimal pAmount, int pRefundTypeID, int pActiveUserID, string pTerminalID, int pConfID)
        {
            try
            {
                return BelraBex.SdhTransaction.createRefund(pResID, pAccountID, pAmount, pRefundTypeID, pActiveUserID, pTerminalID, pConfID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Takes the same arguments as CreateRefund except the refund type.
        /// </summary>
        [HttpGet]
        public bool CreateCancellationFee(int pResID, int pAccountID, decimal pAmount, int pActiveUserID, string pTerminalID, int pConfID)
        {
            try
            {
                // CreateCancellationFee returns nothing, so true is sent whenever no exception
                // occurs.
                BelraBex.SdhTransaction.CreateCancellationFee(pResID, pAccountID, pAmount, pActiveUserID, pTerminalID, pConfID);
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pShowProcessed is forwarded; the list shape comes from SdhReservation.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.RefundReservations> GetRefundReservations(bool pShowProcessed)
        {
            try
            {
                return BelraBex.SdhReservation.GetRefundReservations(pShowProcessed);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the refund transactions SdhTransaction lists for one reservation.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.RefundTransactions> GetRefundTransactions(int pResID)
        {
            try
            {
                return BelraBex.SdhTransaction.GetRefundTransactions(pResID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the decimal SdhTransaction computes as the refund balance for the reservation.
        /// </summary>
        [HttpGet]
        public decimal GetRefundReservationBalance(int pResID)
        {
            try
            {
                return BelraBex.SdhTransaction.GetRefundReservationBalance(pResID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Pairs with FixTransactions below: the count can be read first. This controller does not
        /// require one call before the other.
        /// </summary>
        [HttpGet]
        public int CountTransactionsToFix()
        {
            try
            {
                return BelraBex.SdhTransaction.CountTransactionsToFix();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Passes the acting user's ID to SdhTransaction.FixTransactions and returns its bool.
        /// </summary>
        [HttpGet]
        public bool FixTransactions(int pActiveUserID)
        {
            try
            {
                return BelraBex.SdhTransaction.FixTransactions(pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the start date and end date in that order; the range rules, such as whether the
        /// year is ignored, are up to SdlContact.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.BirthdaysStruct> GetBirthdays(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return BelraBex.SdlContact.GetBirthdays(pStartDate, pEndDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Mirrors GetBirthdays with the same date range, but calls SdlContact.GetAnniversaries.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.AnniversariesStruct> GetAnniversaries(DateTime pStartDate, DateTime pEndDate)
        {
            try
            {
                return BelraBex.SdlContact.GetAnniversaries(pStartDate, pEndDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdhReservation's bool for the reservation ID.
        /// </summary>
        [HttpGet]
        public bool CheckRefund(int pResID)
        {
            try
            {
                return BelraBex.SdhReservation.CheckRefund(pResID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pFutureChecked is forwarded unchanged to SdhReservation.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.CancelledReservations> GetCancelledReservationStruct(bool pFutureChecked)
        {
            try
            {
                return BelraBex.SdhReservation.GetCancelledReservationStruct(pFutureChecked);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// UpdateRestoredID returns nothing, so true is sent whenever no exception occurs.
        /// </summary>
        [HttpGet]
        public bool UpdateRestoredID(int pResID, int pRestoredID)
        {
            try
            {
                BelraBex.SdhReservation.UpdateRestoredID(pResID, pRestoredID);
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Goes through SdlCache.ActiveVenue, so the counts come from the venue object currently
        /// held in the cache. The start time and end time arrive as strings and are forwarded
        /// without parsing here, and pIgnoreResID is passed along unchanged.
        /// </summary>
        [HttpGet]
        public List<int> CountReservationsOnAllProducts(DateTime pDateArrival, DateTime pDateDeparture, string pStartTime, string pEndTime, int pIgnoreResID)
        {
            try
            {
                return BelraBex.SdlCache.ActiveVenue.CountReservationsOnAllProducts(pDateArrival, pDateDeparture, pStartTime, pEndTime, pIgnoreResID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Checks the support agreement on the cached active venue and returns the outcome with its
        /// text.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.ResponseStruct CheckSupportAgreement()
        {
            try
            {
                // _messageText is initialised so the variable has a value before the out call,
                // even though the call overwrites it.
                string _messageText = "";
                BelraBex.Structs.ResponseStruct _return = new BelraBex.Structs.ResponseStruct { Result = false, MessageText = "" };
                // Both branches copy _messageText into MessageText and set Result to the call's
                // return value, so the outcome is the same as assigning the call result directly.
                // For example, a false return sends Result false together with the text the check
                // produced.
                if (BelraBex.SdlCache.ActiveVenue.CheckSupportAgreement(out _messageText))
                {
                    _return.Result = true;
                    _return.MessageText = _messageText;
                }
                else
                {
                    _return.Result = false;
                    _return.MessageText = _messageText;
                }
                return _return;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// The three arguments are forwarded in order to SdhReservation.NoShowsReservations.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.NoShowReservations> LoadNoShowReservations(bool pByArrivalDate, bool pByBalance, DateTime pArrivalDate)
        {
            try
            {
                // ToList enumerates the returned sequence into a List before the action returns.
                // If the sequence is evaluated lazily, its work runs here inside the try, and any
                // ApplicationException it raises is rewrapped.
                return BelraBex.SdhReservation.NoShowsReservations(pByArrivalDate, pByBalance, pArrivalDate).ToList<BelraBex.Structs.NoShowReservations>();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Like LoadNoShowReservations, this enumerates the callee's sequence into a List inside
        /// the try.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.ReadyForCheckInReservations> loadReadyForCheckInReservations(DateTime pArrivalDate, bool pCheckAllGuests)
        {
            try
            {
                return BelraBex.SdhReservation.loadReadyForCheckInReservations(pArrivalDate, pCheckAllGuests).ToList<BelraBex.Structs.ReadyForCheckInReservations>();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Takes only the departure date and enumerates the callee's sequence into a List inside
        /// the try.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.ReadyForCheckOutReservations> loadReadyForCheckOutReservations(DateTime pDepartureDate)
        {
            try
            {
                return BelraBex.SdhReservation.loadReadyForCheckOutReservations(pDepartureDate).ToList<BelraBex.Structs.ReadyForCheckOutReservations>();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdhProductStatus.MayDeactivate's bool for the status ID.
        /// </summary>
        [HttpGet]
        public bool MayDeactivateProductStatus(int pProductStatusID)
        {
            try
            {
                return BelraBex.SdhProductStatus.MayDeactivate(pProductStatusID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the list that SdlCache exposes; no new list is built here, so the client sees
        /// the cache's contents at the time of the request.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdlContactType> LoadAllContactTypes()
        {
            try
            {
                return BelraBex.SdlCache.LuContactTypes;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Passes the product ID and date to Recipes.LoadRecipeProductsContainingProduct and
        /// returns the SdhProduct list it yields.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdhProduct> LoadRecipeProductsContainingProduct(int pProductID, DateTime pForDate)
        {
            try
            {
                return BelraBex.Recipes.LoadRecipeProductsContainingProduct(pProductID, pForDate);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Retrieves guest reviews through SdlContact and reports the outcome and message.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.ResponseStruct RetrieveBDCGuestReviews()
        {
            // Unlike the other ResponseStruct actions, _return is created outside the try with the
            // parameterless constructor. Both fields are set in either branch before it is
            // returned, so its starting values are never sent.
            BelraBex.Structs.ResponseStruct _return = new BelraBex.Structs.ResponseStruct();
            // _messageText starts empty and is overwritten through the out parameter.
            string _messageText = "";
            try
            {
                if (BelraBex.SdlContact.RetrieveBDCGuestReviews(out _messageText))
                {
                    _return.Result = true;
                    _return.MessageText = _messageText;
                }
                else
                {
                    _return.Result = false;
                    _return.MessageText = _messageText;
                }
                return _return;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdlSharedDatabase.SyncDatabaseInfo's bool unchanged.
        /// </summary>
        [HttpGet]
        public bool SyncDatabaseInfo()
        {
            try
            {
                return BelraBex.SdlSharedDatabase.SyncDatabaseInfo();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Makes a database backup for the venue through SBase.Utils.
        /// </summary>
        [HttpGet]
        public bool DataBaseBackup(string pBackPath, string pBackFile, int pVenueID)
        {
            try
            {
                // The path and file name are passed by ref, so the utility may change them. Only
                // the bool result is returned, though, so any changed path or file name stays
                // inside this method.
                return SBase.Utils.DataBaseBackup(pVenueID, false, ref pBackPath, ref pBackFile);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns SdhProduct's bool for the product type ID.
        /// </summary>
        [HttpGet]
        public bool CheckProductsOnProductType(int pProductTypeID)
        {
            try
            {
                return BelraBex.SdhProduct.CheckProductsOnProductType(pProductTypeID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Reads through SdlCache.PMS2WEB for the venue and product.
        /// </summary>
        [HttpGet]
        public bool IsRoomOnline(int pVenueID, int pProductID)
        {
            try
            {
                return BelraBex.SdlCache.PMS2WEB.IsRoomOnline(pVenueID, pProductID);
            }
            catch (Exception ex)
            {
                // This is the one action whose catch takes every Exception, not only
                // ApplicationException. Any failure therefore comes back rewrapped with its
                // message and inner exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the bool from SBase.Utils.IsConnectedToInternet.
        /// </summary>
        [HttpGet]
        public bool IsConnectedToInternet()
        {
            try
            {
                return SBase.Utils.IsConnectedToInternet();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the list member of the cached bank-account-type lookup rather than the lookup
        /// object itself.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdlLookupElement> GetLookupBankAccountTypes()
        {
            try
            {
                return BelraBex.SdlCache.LuLookupBankAccountTypes.list;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the currency list the interface class supplies as ComboStruct items.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.ComboStruct> GetZapperCurrencies()
        {
            try
            {
                return BelraBex.SolberexZapperInterFace.getZapperCurrencies();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached terminal list from SdlCache without building a new list.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdhTerminal> LoadAllTerminals()
        {
            try
            {
                return BelraBex.SdlCache.Terminals;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the printer names SdhTerminals yields, as plain strings.
        /// </summary>
        [HttpGet]
        public List<string> loadTerminalPrinters()
        {
            try
            {
                return BelraBex.SdhTerminals.loadTerminalPrinters();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the POS revenue items from SdhPosTerminals.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.POSItem> LoadPOSRevenues()
        {
            try
            {
                return BelraBex.SdhPosTerminals.LoadPOSRevenues();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the int count SdhPosTerminals gives for the terminal ID.
        /// </summary>
        [HttpGet]
        public int CountTerminalsInDB(int pTerminalID)
        {
            try
            {
                return BelraBex.SdhPosTerminals.CountTerminalsInDB(pTerminalID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Unlike the other ResponseStruct actions, this one returns a struct built entirely by the
        /// callee; it is not assembled here from an out parameter.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.ResponseStruct CountTerminalsInfoInDB(int pPosTerminalID, string pTerminalName, string pTerminalNo)
        {
            try
            {
                return BelraBex.SdhPosTerminals.CountTerminalsInfoInDB(pPosTerminalID, pTerminalName, pTerminalNo);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the cached storage-area list from SdlCache.
        /// </summary>
        [HttpGet]
        public List<BelraBex.StorageArea> LoadAllStorageAreas()
        {
            try
            {
                return BelraBex.SdlCache.StorageAreas;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Both flags are fixed to false, so this action gives clients no way to choose other
        /// values.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdhProductType> GetProductTypes()
        {
            try
            {
                return BelraBex.SdhProductTypes.GetProductTypes(false, false);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds a product from the type ID and product ID. Any loading the constructor does runs
        /// inside the try, so ApplicationExceptions from it are rewrapped.
        /// </summary>
        [HttpGet]
        public BelraBex.SdhProduct LoadProduct1(int pProductTypeID, int pProductID)
        {
            try
            {
                return new BelraBex.SdhProduct(pProductTypeID, pProductID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns a new SdhProductType from its parameterless constructor, carrying whatever
        /// defaults that constructor sets. GetProductType below reads an existing type by ID
        /// instead.
        /// </summary>
        [HttpGet]
        public BelraBex.SdhProductType LoadProductType()
        {
            try
            {
                return new BelraBex.SdhProductType();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Looks the type up in SdlCache by ID rather than constructing a new one.
        /// </summary>
        [HttpGet]
        public BelraBex.SdhProductType GetProductType(int pTypeID)
        {
            try
            {
                return BelraBex.SdlCache.GetProductType(pTypeID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the bool from SdhProductTypes.Reload.
        /// </summary>
        [HttpGet]
        public bool ReloadProductTypes()
        {
            try
            {
                return BelraBex.SdhProductTypes.Reload();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the product list from SdhProducts.LoadAll.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdhProduct> LoadAllProducts()
        {
            try
            {
                return BelraBex.SdhProducts.LoadAll();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the sub-category list from SubCategories.LoadAll.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SubCategory> LoadAllSubCategories()
        {
            try
            {
                return BelraBex.SubCategories.LoadAll();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the RevenueDetails struct SdhTransaction builds for the revenue ID.
        /// </summary>
        [HttpGet]
        public BelraBex.Structs.RevenueDetails GetRevenueDetails(int pRevenueID)
        {
            try
            {
                return BelraBex.SdhTransaction.GetRevenueDetails(pRevenueID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the tax IDs SdhTaxes links to the levy ID.
        /// </summary>
        [HttpGet]
        public List<int> GetLevyTaxIDs(int pLevyID)
        {
            try
            {
                return BelraBex.SdhTaxes.GetLevyTaxIDs(pLevyID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Pairs with SetProductSequence below: this reads the current display sequences, and that
        /// action changes one product's position.
        /// </summary>
        [HttpGet]
        public List<BelraBex.Structs.ProductDisplaySequence> GetProductDisplaySequences()
        {
            try
            {
                return BelraBex.SdhProduct.GetProductDisplaySequences();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Forwards the product ID and index to SdhProduct.SetProductSequence; any range checks on
        /// pIndex happen there.
        /// </summary>
        [HttpGet]
        public bool SetProductSequence(int pProductID, int pIndex)
        {
            try
            {
                return BelraBex.SdhProduct.SetProductSequence(pProductID, pIndex);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns a new SdlPaymentType from its parameterless constructor.
        /// </summary>
        [HttpGet]
        public BelraBex.SdlPaymentType LoadPaymentType()
        {
            try
            {
                return new BelraBex.SdlPaymentType();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns a new SdlMealCategory from its parameterless constructor, whereas
        /// LoadAllMealCategory below returns the cached list.
        /// </summary>
        [HttpGet]
        public BelraBex.SdlMealCategory LoadMealCategory()
        {
            try
            {
                return new BelraBex.SdlMealCategory();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Returns the meal-category list held in SdlCache.
        /// </summary>
        [HttpGet]
        public List<BelraBex.SdlMealCategory> LoadAllMealCategory()
        {
            try
            {
                return BelraBex.SdlCache.MealCategories;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
    }
}
