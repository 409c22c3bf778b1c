/*
 * Exposes HTTP endpoints for online-ordering setup and products, attachment deletion, group
 * reservation status, month-end and day-end processing, accounting and ledger reports, and
 * cash-ups. Nearly every action forwards its arguments to a static method on a domain class and
 * returns that result unchanged. A few actions answer yes/no questions themselves by counting
 * matching rows through SBase.Utils.CountRows with a filter clause built here. Each body sits in a
 * try block that, on a caught exception, usually throws a new Exception carrying the caught
 * message and its inner exception, so callers see the base type rather than the original. None of
 * these actions reads or writes a field of the controller.
 */
using System;
using System.Web.Http;
using System.Collections.Generic;
using System.Web;
using System.Net.Http;
using BelraBex;
using WEBHOST.Attributes;
using Newtonsoft.Json;
using SPMS2CRS;
using DatabaseHandlers;

namespace WEBHOST
{
    public partial class WEBController : ApiController
    {
        /// <summary>
        /// Returns the product list from OnlineOrderingProducts; pImages is passed straight
        /// through, and pViewInactive defaults to false when the request omits it.
        /// </summary>
        [HttpGet]
        public List<OnlineOrderingProduct> LoadOnlineOrderingProducts(bool pImages, bool pViewInactive = false)
        {
            try
            {
                return OnlineOrderingProducts.LoadOnlineOrderingProducts(pImages, pViewInactive);
            }
            catch (ApplicationException ex)
            {
                // Only ApplicationException is caught here. The new Exception keeps its message
                // and inner exception but not the caught object itself or its stack trace. Any
                // other exception type leaves the action unwrapped. The same pattern repeats in
                // most actions below.
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Answers whether any online-ordering setup row exists, counting only rows whose
        /// OnlineOrderingSetupID is positive.
        /// </summary>
        [HttpGet]
        public bool CheckExistingOOSettings()
        {
            try
            {
                bool returnBool = false;
                // A count of one or more gives true; zero rows leave the default false.
                if (SBase.Utils.CountRows("OnlineOrderingSetup", " WHERE OnlineOrderingSetupID > 0") > 0)
                {
                    returnBool = true;
                }
                return returnBool;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Passes through the response struct from OnlineOrderingSetup.IsActiveOnline without
        /// inspecting it.
        /// </summary>
        [HttpGet]
        public Structs.ResponseStruct IsOnlineOrderingWebsiteActive()
        {
            try
            {
                return OnlineOrderingSetup.IsActiveOnline();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Unlike the actions above, this one catches every Exception, so failures of any type
        /// reach the caller rewrapped as a base Exception.
        /// </summary>
        [HttpGet]
        public List<OnlineOrderingProducts.OnlineOrderingCategory> LoadOnlineOrderingDisplaySequenceCategories()
        {
            try
            {
                return OnlineOrderingProducts.LoadOnlineOrderingDisplaySequenceCategories();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public List<OnlineOrderingProducts.OnlineOrderingCategory> LoadOnlineOrderingProductCategoriesDisplay()
        {
            try
            {
                return OnlineOrderingProducts.LoadOnlineOrderingProductCategoriesDisplay();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the categories selected for the given terminal; the terminal ID is not checked
        /// here.
        /// </summary>
        [HttpGet]
        public List<OnlineOrderingProduct.SelectedOnlineOrderCategories> GetOnlineOrderingSelectedCategories(int pTerminalID)
        {
            try
            {
                return OnlineOrderingProduct.GetOnlineOrderingSelectedCategories(pTerminalID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// POST action: the edited product model arrives in the request body, and the boolean
        /// result of the save is returned as is.
        /// </summary>
        [HttpPost]
        public bool SaveOnlineOrderingProductChange(OnlineOrderingProduct.EditedOnlineOrderingProductModel pProduct)
        {
            try
            {
                return OnlineOrderingProduct.SaveOnlineOrderingProductChange(pProduct);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// pDeactivate chooses the direction of the change and is forwarded with the product model;
        /// the boolean result comes back unchanged.
        /// </summary>
        [HttpPost]
        public bool DeactivateOnlineOrderingProduct(bool pDeactivate, OnlineOrderingProduct.EditedOnlineOrderingProductModel pProduct)
        {
            try
            {
                return OnlineOrderingProduct.DeactivateOnlineOrderingProduct(pDeactivate, pProduct);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Forwards to getSubCategoryItems, so the display-sequence list returned here is the one
        /// for the given sub-category ID.
        /// </summary>
        [HttpGet]
        public List<OnlineOrderingProducts.OnlineOrderingCategory> GetSubCategoryDisplaySequenceCategories(int pSubCategoryID)
        {
            try
            {
                return OnlineOrderingProducts.getSubCategoryItems(pSubCategoryID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the result of LoadOnlineOrderingProductCategories, not either of the
        /// display-sequence variants above.
        /// </summary>
        [HttpGet]
        public List<OnlineOrderingProducts.OnlineOrderingCategory> GetOnlineOrderingCategories()
        {
            try
            {
                return OnlineOrderingProducts.LoadOnlineOrderingProductCategories();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Modifiers for one product come back as SellingOptions rows from
        /// OnlineOrderingProduct.GetProductModifiers.
        /// </summary>
        [HttpGet]
        public List<SellingOptions> GetOnlineOrderingProductModifiers(int pProductID)
        {
            try
            {
                return OnlineOrderingProduct.GetProductModifiers(pProductID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Loads the terminals offered in the online-ordering setup screen through
        /// OnlineOrderingSetup.
        /// </summary>
        [HttpGet]
        public List<SdhTerminal> OnlineOrderingSetupTerminalLoad()
        {
            try
            {
                return OnlineOrderingSetup.OnlineOrderingSetupTerminalLoad();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Loads the stored online-ordering settings as an OnlineOrderingSetup object;
        /// CheckExistingOOSettings answers whether any such row exists.
        /// </summary>
        [HttpGet]
        public OnlineOrderingSetup LoadOnlineOrderingExistingSettings()
        {
            try
            {
                return OnlineOrderingSetup.LoadOnlineOrderingExistingSettings();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Delete receives the attachment ID, reservation ID, file name and acting user together,
        /// and its boolean result is returned unchanged. Although this action removes data, it is
        /// exposed as a GET.
        /// </summary>
        [HttpGet]
        public bool DeleteAttachment(int pAttachmentID, int pReservationID, string pFileName, int pActiveUserID)
        {
            try
            {
                return SdlAttachment.Delete(pAttachmentID, pReservationID, pFileName, pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// pIsActive is forwarded as the filter for the employee drop-down list.
        /// </summary>
        [HttpGet]
        public List<OnlineOrderingSetup.DisplayEmployeesDropDownModel> LoadEmployeesDropDown(bool pIsActive)
        {
            try
            {
                return OnlineOrderingSetup.LoadEmployeesDropDown(pIsActive);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Operating hours are loaded through OnlineOrderingSetup and returned as an
        /// OnlineOrderingOperatingHours object.
        /// </summary>
        [HttpGet]
        public OnlineOrderingOperatingHours LoadExistingOperatingHours()
        {
            try
            {
                return OnlineOrderingSetup.LoadExistingOperatingHours();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Forwards the reservation ID, the group reservation ID, the tentative flag and the
        /// status-changed flag to SdhGroupReservation.ChangeGroupTentative.
        /// </summary>
        [HttpGet]
        public bool ChangeGroupTentative(int pResID, int pGroupResID, bool pIsTentative, bool pStatusChanged)
        {
            try
            {
                return SdhGroupReservation.ChangeGroupTentative(pResID, pGroupResID, pIsTentative, pStatusChanged);

            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// pType selects which accounting view SdlMonthEnds builds for reconciliation pReconID. The
        /// same call feeds TrailBalanceReport, AccountingSummaryDeposits and
        /// AccountingSummaryExportPrintReport further down.
        /// </summary>
        [HttpGet]
        public Structs.AccountingExportStruct GetAcountingSummaryData(Enums.ReportAccountingType pType, int pReconID)
        {
            try
            {
                return SdlMonthEnds.GetAcountingSummaryData(pType, pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the account numbers that SdlAccount.GetDuplicateAccNumbers yields.
        /// </summary>
        [HttpGet]
        public List<string> GetDuplicateAccNumbers()
        {
            try
            {
                return SdlAccount.GetDuplicateAccNumbers();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// POST because the balances struct travels in the request body. It forwards to
        /// SdlAccountingExports.GetAccountingExportData, the same source AccountingSummaryDeposits
        /// uses for export history.
        /// </summary>
        [HttpPost]
        public Structs.AccountingExportStruct GetAcountingExportParamReportData(int pReconID, Structs.AccountingExportBalances pBalances, DateTime pDateExported)
        {
            try
            {
                return SdlAccountingExports.GetAccountingExportData(pReconID, pBalances, pDateExported);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// pFrom is forwarded unchanged to MonthEndAnalysisClass.loadMonthEnds.
        /// </summary>
        [HttpGet]
        public List<MonthEndAnalysisClass.MonthEndDataTableModel> loadMonthEnds(int pFrom)
        {
            try
            {
                return MonthEndAnalysisClass.loadMonthEnds(pFrom);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Opening and closing balances default to 0 when the request leaves them out.
        /// </summary>
        [HttpGet]
        public bool GenerateBalances(int pMonthEndID, decimal pOpenBalance=0, decimal pCloseBalance=0)
        {
            try
            {
                return MonthEndAnalysisClass.GenerateBalances(pMonthEndID, pOpenBalance, pCloseBalance);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Runs the month end for pMonthEndID; the date, the report-style flags, the filter and the
        /// acting user are forwarded as received.
        /// </summary>
        [HttpGet]
        public bool doMonthEnd(int pMonthEndID, DateTime pMonthEndDate, bool pDetailedRadioButton, Enums.MonthEndFilter pMonthEndFilter, bool pAccountSummaryButton, int pActiveUserID)
        {
            try
            {
                return MonthEndAnalysisClass.doMonthEnd(pMonthEndID, pMonthEndDate, pDetailedRadioButton, pMonthEndFilter, pAccountSummaryButton, pActiveUserID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// True once at least one month-end row has a GLDateCreated value; false when none do or
        /// the table is empty.
        /// </summary>
        [HttpGet]
        public bool AllowMonthEndPreCheck()
        {
            try
            {
                bool returnBool = false;
                if (SBase.Utils.CountRows("SdlMonthEnds", " WHERE GLDateCreated IS NOT NULL") > 0)
                {
                    returnBool = true;
                }
                return returnBool;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// The test is reversed here: true only when no month-end row has a MonthEndID, which
        /// includes an empty table.
        /// </summary>
        [HttpGet]
        public bool GenerateMonthEndCheck()
        {
            try
            {
                bool returnBool = false;
                if (SBase.Utils.CountRows("SdlMonthEnds", "WHERE MonthEndID IS NOT NULL") <= 0)
                {
                    returnBool = true;
                }
                return returnBool;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// True when any POS tab is still open and was created before the last day of the month
        /// that starts at pCompareMonthDate.
        /// </summary>
        [HttpGet]
        public bool AllowMontEndNotPreCheck(DateTime pCompareMonthDate)
        {
            try
            {
                bool returnBool = false;
                // AddMonths(1).AddDays(-1) gives the cutoff bound to @Date. For the 1st of a
                // 31-day month, adding a month reaches the 1st of the next month, and subtracting
                // a day gives the 31st. The comparison is strictly less than, and the time of day
                // in pCompareMonthDate carries into the cutoff.
                if (SBase.Utils.CountRows("SdPosTabs", pCompareMonthDate.AddMonths(1).AddDays(-1), "WHERE DateCreated < @Date AND Closed=" + DatabaseHandler.SQLBoolean(false), "@Date") > 0)
                {
                    returnBool = true;
                }
                return returnBool;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Both this action and the next forward the date and the preCheck flag to
        /// MonthEndAnalysisClass and return its response struct unchanged.
        /// </summary>
        [HttpGet]
        public Structs.ResponseStruct allowMonthEndPreCheckLoadData(DateTime pCompareMonthDate, bool preCheck)
        {
            try
            {
                return MonthEndAnalysisClass.allowMonthEndPreCheckLoadData(pCompareMonthDate, preCheck);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public Structs.ResponseStruct allowMonthEndNotPreCheckLoadData(DateTime pCompareMonthDate, bool preCheck)
        {
            try
            {
                return MonthEndAnalysisClass.allowMonthEndNotPreCheckLoadData(pCompareMonthDate, preCheck);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// getCurrentMonthEndDate, GetLastMonthEndDate and getLastDayEndDate each return the
        /// DateTime computed by their analysis class, with no adjustment here.
        /// </summary>
        [HttpGet]
        public DateTime getCurrentMonthEndDate()
        {
            try
            {
                return MonthEndAnalysisClass.getCurrentMonthEndDate();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns whatever MonthEndAnalysisClass.getMonthEndDateTime derives from pDate.
        /// </summary>
        [HttpGet]
        public DateTime getMonthEndDateTime(DateTime pDate)
        {
            try
            {
                return MonthEndAnalysisClass.getMonthEndDateTime(pDate);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Only the boolean result reaches the caller. pAccID is handed over as an out argument, so
        /// C# requires SdlMonthEnds to assign it and never lets it read the incoming value first.
        /// </summary>
        [HttpGet]
        public bool UnallocatedPaymentsOrExpensesExist(DateTime pMonthEndDate, string pAccID)
        {
            try
            {
                return SdlMonthEnds.UnallocatedPaymentsOrExpensesExist(pMonthEndDate, out pAccID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public DateTime GetLastMonthEndDate()
        {
            try
            {
                return MonthEndAnalysisClass.GetLastMonthEndDate();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// pFrom and pSpecialText go unchanged to DayEndAnalysisClass.loadDayEnds.
        /// </summary>
        [HttpGet]
        public List<DayEndAnalysisClass.DayEndDataTableModel> loadDayEnds(int pFrom, string pSpecialText)
        {
            try
            {
                return DayEndAnalysisClass.loadDayEnds(pFrom, pSpecialText);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public DateTime getLastDayEndDate()
        {
            try
            {
                return DayEndAnalysisClass.getLastDayEndDate();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// pUserID defaults to -1 when omitted, and that value is handed to
        /// Cashup.AnyOutstandingCashups as is.
        /// </summary>
        [HttpGet]
        public bool AnyOutstandingCashups(int pUserID=-1)
        {
            try
            {
                return Cashup.AnyOutstandingCashups(pUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// True when any POS tab at all is still open. Unlike DayEndClosePosTabs, this check has no
        /// date limit.
        /// </summary>
        [HttpGet]
        public bool ConsolidateCashupPosCheck()
        {
            try
            {
                return SBase.Utils.CountRows("SdPOSTabs", "WHERE Closed=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(false)) > 0;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Reads the user's first and last name through SdlCache rather than a direct query.
        /// </summary>
        [HttpGet]
        public string getFirstandLastNameFromCache(int pUserID)
        {
            try
            {
                return SdlCache.GetUserFirstLastName(pUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// pCashUpID is passed by ref, and object initializers run in order. doCashupChecked is
        /// therefore set first, and cashUpID then reads the ID as Cashup.doCashUp left it. This
        /// lets the caller learn an ID assigned during the cash-up.
        /// </summary>
        [HttpGet]
        public Cashup.cashupcheckModel doCashUpCheck(int pUserID, decimal ptotalCashOnHand, int pCashUpID)
        {
            try
            {
                return new Cashup.cashupcheckModel()
                {
                    doCashupChecked = Cashup.doCashUp(pUserID, ptotalCashOnHand, ref pCashUpID),
                    cashUpID = pCashUpID
                };
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the number from Cashup.getNewConsID. addConsolidatedID takes this kind of
        /// consolidated number together with a cash-up ID.
        /// </summary>
        [HttpGet]
        public int getNewConsolidatedCashupNumber()
        {
            try
            {
                return Cashup.getNewConsID();
            }
            catch (ApplicationException ex)
            {
                // Rethrows the caught ApplicationException itself rather than wrapping it in a new
                // Exception; the next action does the same.
                throw ex;
            }
        }
        /// <summary>
        /// Links cash-up pCashUpID to consolidated cash-up pConsCashUpID. addConsolidatedID returns
        /// nothing, so true means only that it finished without throwing.
        /// </summary>
        [HttpGet]
        public bool addConsolidatedID(int pConsCashUpID, int pCashUpID, int pActiveUserID)
        {
            try
            {
                Cashup.addConsolidatedID(pConsCashUpID, pCashUpID, pActiveUserID);
                return true;
            }
            catch (ApplicationException ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// True when any active reservation arriving on or before the cutoff matches one of two
        /// cases. Either its ReservationStatusID is 1 or lower and it is not a no-show, or it is a
        /// no-show whose status is neither 3 nor 4.
        /// </summary>
        [HttpGet]
        public bool DayEndhasProvisionalConfirmed(bool pIncludeAccom, DateTime pDate)
        {
            try
            {
                // With accommodation included, the cutoff is pDate as given, time included.
                // Otherwise it is the day before pDate with its time cleared to midnight.
                if (SBase.Utils.CountRows("SdReservations", pIncludeAccom ? pDate : pDate.AddDays(-1).Date,
                           " WHERE isActive = " + DatabaseHandler.SQLBoolean(true) + " AND ((ReservationStatusID <= " + 1 + "AND NoShow = " + DatabaseHandler.SQLBoolean(false) + ") OR (ReservationStatusID <> " + 3 + " AND ReservationStatusID <> " + 4 + " AND NoShow = " + DatabaseHandler.SQLBoolean(true) + ")) AND DateArrival <= @Date", "@Date") > 0)
                {
                    return true;
                }
                return false;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// True when any transaction up to now is unreconciled, not cancelled, not stock-updated
        /// and not POS-printed. The transaction must also be for a stock-item product whose product
        /// type has ProductTypeType 1 and whose category is not flagged IsMiniBar.
        /// </summary>
        [HttpGet]
        public bool DayEndhasUnprocessedSales()
        {
            try
            {
                // DateTime.Now is bound to @DateEffective, so the result depends on the server
                // clock at call time. The subqueries are correlated on T.ProductID and
                // T.CategoryID for each transaction row.
                if (SBase.Utils.CountRows("SdTransactions T", DateTime.Now, " WHERE T.SalesReconID IS NULL AND T.Cancel_TransactionID IS NULL AND T.DateEffective <= @DateEffective AND T.StockUpdated=" + DatabaseHandler.SQLBoolean(false) + " AND T.IsPOSPrinted=" + DatabaseHandler.SQLBoolean(false) + " AND (SELECT SdlProducts.StockItem FROM SdlProducts WHERE SdlProducts.ProductID = T.ProductID)=" + DatabaseHandler.SQLBoolean(true) + " AND (SELECT SdlProductTypes.IsMiniBar FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + 1 + " AND SdlProductTypes.ProductTypeID=T.CategoryID)=" + DatabaseHandler.SQLBoolean(false) + " AND T.ProductID IN (SELECT SdlProducts.ProductID FROM SdlProducts WHERE SdlProducts.ProductTypeID IN (SELECT SdlProductTypes.ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType=" + 1 + "))", "@DateEffective") > 0)
                {
                    return true;
                }
                return false;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns whatever SdlSequence.GetNextValue yields for pSequenceName.
        /// </summary>
        [HttpGet]
        public int GetnextValueSequence(string pSequenceName)
        {
            try
            {
                return SdlSequence.GetNextValue(pSequenceName);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// POST because pDEnd arrives in the request body; the remaining parameters bind from the
        /// query string.
        /// </summary>
        [HttpPost]
        public bool UpdateDayEndID(int pReconID, bool pIncludeAccomm, DateTime pReconDate, int pCreatedUserID, bool pDoClosingStock, int pActiveUserID, DayEndAnalysisClass.outputModel pDEnd)
        {
            try
            {
                // The day-end update runs before the activity log entry, so if logging throws, the
                // update has already been applied.
                SdlMonthEnds.UpdateDayEndID(pReconID, pIncludeAccomm, pReconDate, pCreatedUserID, pDoClosingStock);
                // The log wording about closing stock follows pDEnd.DoClosingStock, while the
                // update received pDoClosingStock. The accommodation date uses the same cutoff
                // rule as DayEndhasProvisionalConfirmed: pReconDate itself when accommodation is
                // included, otherwise the day before. It is formatted as a day number and full
                // month name.
                SdlActivityLog.AddActivity("User performed day end #" + pReconID + (pDEnd.DoClosingStock ? " with a closing stock." : " without a closing stock.") + " Accommodation up to the " + (pIncludeAccomm ? pReconDate.ToString("dd MMMM") : pReconDate.AddDays(-1).ToString("dd MMMM")) + " was included in the day end.", Enums.ActivityCategory.DayEnd, -1, pActiveUserID);
                return true;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// True when any active reservation has ReservationStatusID 4; no date is involved.
        /// </summary>
        [HttpGet]
        public bool DayEndhasActiveOut()
        {
            try
            {
                return SBase.Utils.CountRows("SdReservations", " WHERE isActive = " + DatabaseHandler.SQLBoolean(true) + " AND ReservationStatusID = " + 4) > 0;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// True when any open POS tab was created on or before pDate, time of day included.
        /// </summary>
        [HttpGet]
        public bool DayEndClosePosTabs(DateTime pDate)
        {
            try
            {
                return SBase.Utils.CountRows("SdPosTabs", pDate, "WHERE Closed=" + DatabaseHandler.SQLBoolean(false) + " AND DateCreated <= @Date", "@Date") > 0;
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public bool DayEndGenTransButton(int pActiveUserID)
        {
            try
            {
                return DayEndAnalysisClass.DayEndGenTransButton(pActiveUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns raw deposit-ledger data for the reconciliation. DepositLedgerPrintReport feeds
        /// the same data into DayEndAnalysisClass to build the printable model.
        /// </summary>
        [HttpGet]
        public Structs.AccountingReconStruct GetDepositLedgerReportData(int pReconID)
        {
            try
            {
                return SdlMonthEnds.GetDepositLedgerReportData(pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Fetches summary data with SdlMonthEnds.GetAcountingSummaryData. It then hands that data,
        /// with the same recon ID and accounting type, to DayEndAnalysisClass to build the
        /// trial-balance model.
        /// </summary>
        [HttpGet]
        public DayEndAnalysisClass.TrailBalanceModel TrailBalanceReport(int pReconID, Enums.ReportAccountingType AccountingType)
        {
            try
            {
                return DayEndAnalysisClass.TrailBalanceReport(SdlMonthEnds.GetAcountingSummaryData(AccountingType, pReconID), pReconID, AccountingType);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// The row in the request body is forwarded with the recon ID and accounting type to obtain
        /// its sub-rows.
        /// </summary>
        [HttpPost]
        public List<DayEndAnalysisClass.TrailBalanceRow> TrailBalancePrintReportSubItems(DayEndAnalysisClass.TrailBalanceRow pItem, int pReconID, Enums.ReportAccountingType AccountingType)
        {
            try
            {
                return DayEndAnalysisClass.TrailBalancePrintReportSubItems(pItem, pReconID, AccountingType);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// The data source depends on AccountingType. ExportHistory rebuilds the data from export
        /// records using pBalances and pDateExported. Any other type reads the month-end summary,
        /// and pBalances and pDateExported are then not used.
        /// </summary>
        [HttpPost]
        public List<DayEndAnalysisClass.AccountingSummaryDepositsModel> AccountingSummaryDeposits(DayEndAnalysisClass.AccountingSummaryDepositsReportType pReportType, Enums.ReportAccountingType AccountingType, int pReconID, Structs.AccountingExportBalances pBalances, DateTime pDateExported)
        {
            try
            {
                Structs.AccountingExportStruct myData;
                if (AccountingType==Enums.ReportAccountingType.ExportHistory)
                {
                    myData = SdlAccountingExports.GetAccountingExportData(pReconID, pBalances, pDateExported);
                }
                else
                {
                    myData=SdlMonthEnds.GetAcountingSummaryData(AccountingType, pReconID);
                }
                // The same recon ID and accounting type travel on to DayEndAnalysisClass together
                // with pReportType.
                return DayEndAnalysisClass.AccountingSummaryDeposits(myData, pReportType, AccountingType, pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Follows the same two steps as TrailBalanceReport: summary data from SdlMonthEnds, then
        /// the printable export model from DayEndAnalysisClass.
        /// </summary>
        [HttpGet]
        public DayEndAnalysisClass.AccountingSummaryExportModel AccountingSummaryExportPrintReport(int pReconID, Enums.ReportAccountingType AccountingType)
        {
            try
            {
                return DayEndAnalysisClass.AccountingSummaryExportPrintReport(SdlMonthEnds.GetAcountingSummaryData(AccountingType, pReconID), pReconID, AccountingType);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpPost]
        public List<DayEndAnalysisClass.AccountingSummaryExportRow> AccountingSummaryExportPrintReportSubItems(DayEndAnalysisClass.AccountingSummaryExportRow pItem, int pReconID, Enums.ReportAccountingType AccountingType)
        {
            try
            {
                return DayEndAnalysisClass.AccountingSummaryExportPrintReportSubItems(pItem, pReconID, AccountingType);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Debtor-ledger data from SdlMonthEnds becomes the printable model in DayEndAnalysisClass.
        /// The guest and deposit ledger actions below follow the same two steps.
        /// </summary>
        [HttpGet]
        public DayEndAnalysisClass.DebtorLedgerModel DebtorprintReport(int pReconID)
        {
            try
            {
                return DayEndAnalysisClass.DebtorprintReport(SdlMonthEnds.GetDebtorLedgerReportData(pReconID), pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the sub-rows for one debtor-ledger row, identified by the posted row and
        /// pReconID.
        /// </summary>
        [HttpPost]
        public List<DayEndAnalysisClass.DebtorLedgerRow> DebtorLedgerPrintReportSubItems(DayEndAnalysisClass.DebtorLedgerRow pItem, int pReconID)
        {
            try
            {
                return DayEndAnalysisClass.DebtorLedgerPrintReportSubItems(pItem, pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public DayEndAnalysisClass.GuestLedgerModel GuestLedgerPrintReport(int pReconID)
        {
            try
            {
                return DayEndAnalysisClass.GuestLedgerPrintReport(SdlMonthEnds.GetGuestLedgerReportData(pReconID), pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpPost]
        public List<DayEndAnalysisClass.GuestLedgerRow> GuestLedgerPrintReportSubItems(DayEndAnalysisClass.GuestLedgerRow pItem, int pReconID)
        {
            try
            {
                return DayEndAnalysisClass.GuestLedgerPrintReportSubItems(pItem, pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public DayEndAnalysisClass.DepositLedgerModel DepositLedgerPrintReport(int pReconID)
        {
            try
            {
                return DayEndAnalysisClass.DepositLedgerPrintReport(SdlMonthEnds.GetDepositLedgerReportData(pReconID), pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpPost]
        public List<DayEndAnalysisClass.DepositLedgerRow> DepositLedgerprintReportSubItems(DayEndAnalysisClass.DepositLedgerRow pItem, int pReconID)
        {
            try
            {
                return DayEndAnalysisClass.DepositLedgerPrintReportSubItems(pItem, pReconID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Uses a different overload of Cashup.doCashUp than doCashUpCheck does: this one takes
        /// only the user and returns a response struct.
        /// </summary>
        [HttpGet]
        public Structs.ResponseStruct doCashUp(int pUserID)
        {
            try
            {
                return Cashup.doCashUp(pUserID);
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// POST so that pUsers, the list of user IDs, can travel in the body; the other parameters
        /// bind from the query string.
        /// </summary>
        [HttpPost]
        public List<CashupManagement.ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers)
        {
            try
            {
                return CashupManagement.loadPerUserCashUp(pUserID, pUserDesc, pDate, pUsers);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Returns the detail rows for the single cash-up identified by pcashUpID.
        /// </summary>
        [HttpGet]
        public List<CashupManagement.CashUpManagementDetailedModel> loadDetailedCashUpManagement(int pcashUpID)
        {
            try
            {
                return CashupManagement.loadDetailedCashUpManagement(pcashUpID);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// Forwards to CashupManagement.loadCashupUsers, while LoadCashUpUsers and
        /// loadCashupSearchUserComboBox below read from Cashup instead.
        /// </summary>
        [HttpGet]
        public List<CashupManagement.SearchUserComboModel> loadCashupManagementUsers()
        {
            try
            {
                return CashupManagement.loadCashupUsers();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public List<Cashup.CashOnHandModel> PopulateCashOnHand()
        {
            try
            {
                return Cashup.PopulateCashOnHand();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        /// <summary>
        /// The whole action is written on one line. It catches every Exception type and rewraps it
        /// the same way as the actions that catch Exception.
        /// </summary>
        [HttpGet] public bool CashupButtonEnabled(int pUserID) { try { return Cashup.CashupButtonEnabled(pUserID); } catch (Exception ex) { throw new Exception(ex.Message, ex.InnerException); } }
        [HttpGet]
        public List<Cashup.UsersModel> LoadCashUpUsers()
        {
            try
            {
                return Cashup.LoadCashUpUsers();
            }
            catch (ApplicationException ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        [HttpGet]
        public List<Cashup.SearchUserComboModel> loadCashupSearchUserComboBox()
        {
            try
            {
                return Cashup.loadCashupSearchUserComboBox();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
    }
}
