/*
 * Turns the cached active venue into flat structs for callers and writes single venue settings
 * back to the SdVenues row for mVenueID. The two static readers copy fields from
 * SdlCache.ActiveVenueFromDB instead of querying the database themselves. Each setter follows one
 * pattern: assign the in-memory field, run an UPDATE for just that column, then put this instance
 * back into SdlCache.ActiveVenue so later cache reads see the change. The support-status methods
 * start a background download that refreshes mVenueSupport later, then read the stored value at
 * once. Failures are written to the log and rethrown wrapped with a short message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Net;
using System.Text;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        #region Methods
        /// <summary>
        /// Copies every value from the cached SdlCache.ActiveVenueFromDB object into a new
        /// ActiveVenueInfoStruct. VenueID is the only field taken from the argument; the rest come
        /// from the cached venue. AllowGOAWebservice and AllowEGuest are not venue fields: they
        /// come from Devices.MayExecuteApp for the GoA and EGuest device types.
        /// ShareContactDatabase is the result of a method call on the venue, not a stored field.
        /// </summary>
        public static ActiveVenueInfoStruct GetActiveVenueInfoFromDB(int pVenueID)
        {
            SdlVenueInfo mVenueInfo = SdlCache.ActiveVenueFromDB;

            return new ActiveVenueInfoStruct
            {
                VenueID = pVenueID,
                AccountID = mVenueInfo.AccountID,
                Name = mVenueInfo.Name,
                Child1Text = mVenueInfo.Child1Text,
                Child2Text = mVenueInfo.Child2Text,
                Child3Text = mVenueInfo.Child3Text,
                ContactText1 = mVenueInfo.ContactText1,
                ContactText2 = mVenueInfo.ContactText2,
                ReservationText1 = mVenueInfo.ReservationText1,
                ReservationText2 = mVenueInfo.ReservationText2,
                ReservationText3 = mVenueInfo.ReservationText3,
                ReservationText4 = mVenueInfo.ReservationText4,
                DefaultTitleID = mVenueInfo.DefaultTitleID,
                CMSTimeArrive = mVenueInfo.CMSTimeArrive,
                CMSTimeDepart = mVenueInfo.CMSTimeDepart,
                TimeArrive = mVenueInfo.TimeArrive,
                TimeDepart = mVenueInfo.TimeDepart,
                CurrencySymbol = mVenueInfo.CurrencySymbol,
                CurrencyNumber = mVenueInfo.CurrencyNumber,
                ActivateForeignCurrency = mVenueInfo.ActivateForeignCurrency,
                ForeignCurrencyID = mVenueInfo.ForeignCurrencyID,
                TentativeText = mVenueInfo.TentativeText,
                DefaultRateNameID = mVenueInfo.DefaultRateNameID,
                DefaultReservationRateNameID = mVenueInfo.DefaultReservationRateNameID,
                DefaultConferenceReservationRateNameID = mVenueInfo.DefaultConferenceRateNameID,
                ContactDatabaseName = mVenueInfo.ContactDatabaseName,
                PromptReason = mVenueInfo.PromptReason,
                SurveyActive = mVenueInfo.SurveyActive,
                SurveyManualControl = mVenueInfo.SurveyManualControl,
                ConfDepositPercentage = mVenueInfo.ConfDepositPercentage,
                DepositPercentage = mVenueInfo.DepositPercentage,
                AccountingSystem = mVenueInfo.AccountingSystem,
                ManageByInvoiceControl = mVenueInfo.ManageByInvoiceControl,
                BOSinCMS = mVenueInfo.BOSinCMS,
                ServerNo = mVenueInfo.ServerNo,
                ESDActive = mVenueInfo.ESDActive,
                VenueType = mVenueInfo.VenueType,
                AllowInvoiceCancel = mVenueInfo.AllowInvoiceCancel,
                AllowTransReverseAny = mVenueInfo.AllowTransReverseAny,
                AllowTransEditAny = mVenueInfo.AllowTransEditAny,
                CommAutomate = mVenueInfo.CommAutomate,
                ActiveOutsInPOS = mVenueInfo.ActiveOutsInPOS,
                SingleGroupContact = mVenueInfo.SingleGroupContact,
                PayNowID = mVenueInfo.PayNowID,
                IDPrefix = mVenueInfo.IDPrefix,
                ReplicateOptionsMaster = mVenueInfo.ReplicateOptionsMaster,
                ReplicateOptionsSlave1 = mVenueInfo.ReplicateOptionsSlave1,
                ReplicateOptionsSlave2 = mVenueInfo.ReplicateOptionsSlave2,
                DefaultCMSCalenderView = mVenueInfo.DefaultCMSCalenderView,
                CalendarDisplay = mVenueInfo.CalendarDisplay,
                ForceDayEndDays = mVenueInfo.ForceDayEndDays,
                ForceCashupsBeforeDayEnd = mVenueInfo.ForceCashupsBeforeDayEnd,
                PermitInHouseCheckedOutOnly = mVenueInfo.PermitInHouseCheckedOutOnly,
                PermitActiveOutDayEnd = mVenueInfo.PermitActiveOutDayEnd,
                AutomateTrans = mVenueInfo.AutomateTrans,
                AllowSMSWebservice = mVenueInfo.AllowSMSWebservice,
                AllowGOAWebservice = Devices.MayExecuteApp((int)Enums.DevicetypeConst.GoA),
                AllowEGuest = Devices.MayExecuteApp((int)Enums.DevicetypeConst.EGuest),
                ShareContactDatabase = mVenueInfo.ShareContactDatabase(),
                InterfaceUserID = mVenueInfo.InterfaceUserID,
                VATRegNo = mVenueInfo.VATRegNo,
                AutoCancelReservations = mVenueInfo.AutoCancelReservations,
                CancelReservationWithPayments = mVenueInfo.CancelReservationWithPayments,
                ForceDepositPayment = mVenueInfo.ForceDepositPayment,
                EnforceBussinessSource = mVenueInfo.EnforceBussinessSource,
                PayGateCompanyID = mVenueInfo.PayGateCompanyID,
                PayGatePassword = mVenueInfo.PayGatePassword,
                SaveCancelAsNoShow = mVenueInfo.SaveCancelAsNoShow,
                ForceTaxSelection = mVenueInfo.ForceTaxSelection,
                AllocateSupervisorPaymentsToWaiter = mVenueInfo.AllocateSupervisorPaymentsToWaiter,
                DefaultCountryID = mVenueInfo.DefaultCountryID,
                EmployeeDoNotify = mVenueInfo.EmployeeDoNotify,
                EmployeeNotifyID = mVenueInfo.EmployeeNotifyID,
                PromptCashup = mVenueInfo.PromptCashup,
                KeyCardProvider = mVenueInfo.KeyCardProvider,
                PreventNonZeroCutCard = mVenueInfo.PreventNonZeroCutCard,

                BirthdayMessage = mVenueInfo.BirthdayMessage,
                BirthdayEmailSubject = mVenueInfo.BirthdayEmailSubject,
                AnniversaryMessage = mVenueInfo.AnniversaryMessage,
                AnniversaryEmailSubject = mVenueInfo.AnniversaryEmailSubject,
                EnforceReason = mVenueInfo.EnforceReason,
                EnforceReservationText1 = mVenueInfo.EnforceReservationText1,
                EnforceReservationText2 = mVenueInfo.EnforceReservationText2,
                EnforceReservationText3 = mVenueInfo.EnforceReservationText3,
                EnforceReservationText4 = mVenueInfo.EnforceReservationText4,
                PastelDebtorControlAccount = mVenueInfo.PastelDebtorControlAccount,
                PostSummaryTotals = mVenueInfo.PostSummaryTotals,
                CRSActive = mVenueInfo.CRSActive,
                CheckInEmailSubject = mVenueInfo.CheckInEmailSubject,
                CheckInEmailSMSBody = mVenueInfo.CheckInEmailSMSBody,
                PreOrderProductsOnCheckInApp = mVenueInfo.PreOrderProductsOnCheckInApp,
                PreCheckInMessage = mVenueInfo.PreCheckInMessage,
                EnforcePhotoMessage = mVenueInfo.EnforcePhotoMessage,
                EnforceImageMessage = mVenueInfo.EnforceImageMessage,
                PhotoButtonText = mVenueInfo.PhotoButtonText,
                AttachPhotoButtonText = mVenueInfo.AttachPhotoButtonText,
                WebSite = mVenueInfo.WebSite
            };
        }

        /// <summary>
        /// Builds the deposit and security-deposit settings from the cached active venue. An ID
        /// below 1, such as 0 or -5, returns a default struct with no fields filled and never reads
        /// the cache. Any failure while reading the cache is logged and rethrown with the requested
        /// VenueID in the message.
        /// </summary>
        public static Structs.VenueDepositDetails GetVenueDepositDetails(int pVenueID)
        {
            Structs.VenueDepositDetails pDepposit = new Structs.VenueDepositDetails();

            // Guard: IDs below 1 get the empty default struct instead of cached values.
            if (pVenueID < 1)
            {
                return pDepposit;
            }

            try
            {
                SdlVenueInfo mVenueInfo = SdlCache.ActiveVenueFromDB;

                pDepposit = new Structs.VenueDepositDetails
                {
                    DepositPercentage = mVenueInfo.DepositPercentage,
                    DepositDue = mVenueInfo.DepositDue,
                    ForceDeposit = mVenueInfo.ForceDeposit,
                    ForceDepositPayment = mVenueInfo.ForceDepositPayment,
                    ConfDepositPercentage = mVenueInfo.ConfDepositPercentage,
                    DepositDateType = mVenueInfo.DepositDateType,
                    DepositAccType = mVenueInfo.mDepositAccType,
                    DepositLessComm = mVenueInfo.DepositLessComm,
                    DepositMessage = mVenueInfo.DepositMessage,
                    DepositHeader = mVenueInfo.DepositHeader,
                    DepositBanking = mVenueInfo.DepositBanking,
                    DepositCancel = mVenueInfo.DepositCancel,
                    DepositAccomOnly = mVenueInfo.DepositAccomOnly,
                    ConfDepositAccomConfOnly = mVenueInfo.ConfDepositAccomConfOnly,
                    ConfDepositDue = mVenueInfo.ConfDepositDue,
                    DepositPackage = mVenueInfo.DepositPackage,
                    PastelDepositCode = mVenueInfo.PastelDepositCode,
                    PastelDepositDescription = mVenueInfo.PastelDepositDescription,
                    SecurityDeposit = mVenueInfo.SecurityDeposit,
                    SecurityDepositAmount = mVenueInfo.SecurityDepositAmount,
                    DepositFormat = mVenueInfo.DepositFormat,
                    WordDepositTemplate = mVenueInfo.WordDepositTemplate,
                    SecurityDepositCollectMethod = mVenueInfo.SecurityDepositCollectMethod,
                    SecurityDepositCollectWhen = mVenueInfo.SecurityDepositCollectWhen,
                    SecurityDepositCollectNumDays = mVenueInfo.SecurityDepositCollectNumDays,
                    SecurityDepositReturnMethod = mVenueInfo.SecurityDepositReturnMethod,
                    SecurityDepositReturnWhen = mVenueInfo.SecurityDepositReturnWhen
                };
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                // The original exception becomes the inner exception, so callers still have the
                // full cause.
                throw new Exception("Could not load deposit details for VenueID=" + pVenueID.ToString(), ex);
            }

            return pDepposit;
        }

        /// <summary>
        /// Passes true to the shared doSave routine for the given venue ID. Save calls the same
        /// routine with false and the current mVenueID.
        /// </summary>
        public bool Create(int pVenueID)
        {
            return doSave(pVenueID, true);
        }

        /// <summary>
        /// Returns false only when getVenueSupport reports a nonzero status; the caller's message
        /// then starts with the fixed "functionality unavailable" text, followed by any text from
        /// the stored support value. When support is fine but the stored value still has text after
        /// the status code, the result is true and pMessage carries that text unchanged.
        /// </summary>
        public bool CheckSupportAgreement(out string pMessage)
        {
            bool mResult = true;
            string mMessage = "";
            pMessage = "";

            if (getVenueSupport(out mMessage) == false)
            {
                if (mMessage.Length > 0)
                {
                    mMessage = "Functionality unavailable, Please contact the Lordalia support office for more details.\n\n" + mMessage;
                }
                else
                {
                    mMessage = "Functionality unavailable, Please contact the Lordalia support office for more details.";
                }

                mResult = false;
            }

            // Runs on both paths, so an informational message is passed back even when the result
            // is true.
            if (mMessage.Length > 0)
            {
                pMessage = mMessage;
            }

            return mResult;
        }

        /// <summary>
        /// Reads the stored support string as a two-digit status code, a separator, and message
        /// text from index 3 onward. For example, "00 Paid up" gives true with message "Paid up",
        /// and "02 Suspended" gives false with "Suspended". The refresh started on the first line
        /// runs on its own thread, so this call uses the value already held in mVenueSupport.
        /// </summary>
        private bool getVenueSupport(out string message)
        {
            //Start a thread to refresh the venue support field
            UpdateVenueSupport();

            message = "";

            //Field is new, migtht not have been refreshed yet,
            //return true
            mVenueSupport = mVenueSupport.Trim();
            if (mVenueSupport.Length > 0)
            {
                if (mVenueSupport.Length > 3)
                {
                    message = mVenueSupport.Substring(3, mVenueSupport.Length - 3);
                }

                // Only status 00 counts as supported; any other two-digit code, such as 01 or 02,
                // makes the check fail.
                return Convert.ToInt32(mVenueSupport.Substring(0, 2)) == 0;
            }

            return true;
        }

        /// <summary>
        /// Uses the same status layout as getVenueSupport, but reports true only for status code 2.
        /// For example, "02 Account on hold" returns true with message "Account on hold", while
        /// "00" or "01 ..." returns false. It also starts a background refresh first and reads the
        /// current stored value.
        /// </summary>
        public bool IsVenueSuspended(out string message)
        {
            UpdateVenueSupport();

            message = "";
            mVenueSupport = mVenueSupport.Trim();
            bool retVal = false;

            if (mVenueSupport.Length > 0)
            {
                if (mVenueSupport.Length > 3)
                {
                    message = mVenueSupport.Substring(3, mVenueSupport.Length - 3);
                }

                // A first two characters that are not a number, such as "xx", are caught here and
                // treated as not suspended.
                try
                {
                    retVal = (Convert.ToInt32(mVenueSupport.Substring(0, 2)) == 2);
                }
                catch
                {
                    retVal = false;
                }
            }
            else
            {
                // An empty or all-space support value means not suspended, and the message stays
                // empty.
                return false;
            }

            return retVal;
        }

        public void SetForexDate(DateTime pForexDate)
        {
            if (SdlCache.ActiveVenue == null) { return; }
            string sql = "";

            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    sql = "UPDATE SdVenues "
                        + "SET ForexDate=@ForexDate "
                        + "WHERE VenueID=" + mVenueID.ToString();

                    db.CreateCommand(sql, null);
                    db.AddParameter("@ForexDate", DbType.DateTime, pForexDate.Date, ParameterDirection.Input);
                    db.ExecuteNonQuery();

                    //Make a bew copy of the attached venue info
                    if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                // Database errors are logged, then rethrown with a fixed message and the original
                // as the inner exception.
                throw new Exception("Could not change the Forex Date", ex);
            }
        }

        /// <summary>
        /// Reads ForexDate for this venue and returns its date part. Today's date is returned when
        /// no venue is active, when the query returns no row, or when the column is NULL. Database
        /// errors are logged and rethrown.
        /// </summary>
        public DateTime GetForexDate()
        {
            DateTime returnValue = DateTime.Today;
            if (SdlCache.ActiveVenue == null) { return returnValue; }

            try
            {
                string sql = "SELECT ForexDate FROM SdVenues"
                    + " WHERE VenueID=" + mVenueID.ToString();


                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            returnValue = reader.IsDBNull(0) ? DateTime.Today : reader.GetDateTime(0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not load the Forex Date", ex);
            }

            // .Date drops any time of day, so a stored 14:30 value comes back as midnight of that
            // date.
            return returnValue.Date;
        }

        /// <summary>
        /// Sets the venue's general default rate name and saves it to the RateNameID column. It
        /// does nothing when no venue is active. The field is set before the UPDATE runs, so after
        /// a database error the in-memory value already holds the new ID while the exception goes
        /// to the caller.
        /// </summary>
        public void SetDefaultRate(int pRateNameID)
        {
            if (SdlCache.ActiveVenue == null) { return; }

            string sql = "";

            try
            {
                mDefaultRateNameID = pRateNameID;

                sql = "UPDATE SdVenues "
                    + "SET RateNameID=" + Utils.SQLSetIdStr(mDefaultRateNameID)
                    + " WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the default rate", ex);
            }
        }

        /// <summary>
        /// Saves a new default rate for either conference or accommodation bookings, after the
        /// checks in doDefaultReservationRateChecks pass. A failed check returns the checker's
        /// response unchanged, with its caption and message. With no active venue, or when the
        /// UPDATE changes no rows, the result is false with empty texts. Otherwise Result is true
        /// and ID echoes pRateNameID.
        /// </summary>
        public Structs.ResponseStruct SetDefaultReservationRate(int pRateNameID, bool pIsConference)
        {
            bool mResult = false;

            if (SdlCache.ActiveVenue != null)
            {
                // Runs the validation before any field or row changes, so a rejected rate leaves
                // both memory and database unchanged.
                Structs.ResponseStruct pResponse = doDefaultReservationRateChecks(pRateNameID, pIsConference);
                if (pResponse.Result == false)
                {
                    return pResponse;
                }

                string sql = "";

                try
                {
                    // pIsConference picks both the field assigned here and the column written
                    // below: Conference_RateNameID or Reservation_RateNameID.
                    if (pIsConference)
                    {
                        mDefaultConferenceRateNameID = pRateNameID;
                    }
                    else
                    {
                        mDefaultReservationRateNameID = pRateNameID;
                    }

                    sql = "UPDATE SdVenues SET";

                    if (pIsConference)
                    {
                        sql = sql + " Conference_RateNameID=" + Utils.SQLSetIdStr(mDefaultConferenceRateNameID);
                    }
                    else
                    {
                        sql = sql + " Reservation_RateNameID=" + Utils.SQLSetIdStr(mDefaultReservationRateNameID);
                    }

                    sql = sql
                        + " WHERE VenueID=" + mVenueID.ToString();

                    using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        db.CreateCommand(sql, null);
                        // Success means the UPDATE changed at least one row; zero rows for this
                        // VenueID gives Result false without an exception.
                        mResult = db.ExecuteNonQuery() > 0;
                    }

                    //Make a bew copy of the attached venue info
                    if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.Exception);
                    throw new Exception("Could not change the " + (pIsConference ? "Conference" : "Accommodation") + " default rate", ex);
                }
            }

            return new Structs.ResponseStruct
            {
                ID = pRateNameID,
                Result = mResult,
                CaptionText = string.Empty,
                MessageText = string.Empty
            };
        }

        /// <summary>
        /// Checks a candidate default rate in order and returns at the first failure, with a
        /// caption and message from SdlResources. The steps are: an active venue is required; a
        /// conference default may not equal the current reservation default; a matching month rate
        /// that is inactive is rejected; this month's rate table for the ID must have values;
        /// product types must be loaded; and a rate value must exist for the first active product
        /// type of the requested kind.
        /// </summary>
        public Structs.ResponseStruct doDefaultReservationRateChecks(int pRateNameID, bool pIsConference)
        {
            bool mResult = true;
            bool mFound = false;
            SdhMonthRates mMonthRates = null;
            Structs.ResponseStruct result = new Structs.ResponseStruct();

            result.ID = pRateNameID;
            result.Result = true;
            result.CaptionText = string.Empty;
            result.MessageText = string.Empty;

            if (SdlCache.ActiveVenue == null)
            {
                result.Result = false;
                result.CaptionText = "";
                result.MessageText = "";
                return result;
            }

            // Applies only to conference rates: picking the ID already used as the reservation
            // default is rejected.
            if (pIsConference && SdlCache.ActiveVenue.DefaultReservationRateNameID == pRateNameID)
            {
                result.Result = false;
                result.CaptionText = SdlResources.getValue("strPack");
                result.MessageText = "\"Conference Default Rate\" cannot be the same as \"Reservation Default Rate\" !";
                return result;
            }

            if (SdlCache.RateNames != null)
            {
                foreach (SdhRateName rn in SdlCache.RateNames)
                {
                    // Only month-rate names are checked. An ID that matches no month rate passes
                    // this step and goes on to the rate-table check.
                    if (rn.IsMonthRate)
                    {
                        if (rn.RateNameID == pRateNameID)
                        {
                            if (rn.IsActive == false)
                            {
                                result.Result = false;
                                result.CaptionText = SdlResources.getValue("strRate");
                                result.MessageText = SdlResources.getValue("strFirstActRate");
                                return result;
                            }
                            // Stops at the first month rate with this ID; it was active, so no
                            // more names need checking.
                            break;
                        }
                    }
                }
            }
        
            // Loads rate values for the current calendar month and year only, for example today's
            // month in today's year, for the candidate rate.
            mMonthRates = new SdhMonthRates(DateTime.Today.Month, DateTime.Today.Year, pRateNameID);

            if (mMonthRates.mRateVals == null || mMonthRates.mRateVals.Count <= 0)
            {
                result.Result = false;
                result.CaptionText = SdlResources.getValue("strDefaultRate");
                result.MessageText = SdlResources.getValue("strResDefRateTable") + "\n\n" + SdlResources.getValue("strCorrReSelect");
                return result;
            }

            // An empty or unloaded product type cache fails with the same rate-table message as an
            // empty rate table.
            if (SdlCache.ProductTypes == null || SdlCache.ProductTypes.Count <= 0)
            {
                result.Result = false;
                result.CaptionText = SdlResources.getValue("strDefaultRate");
                result.MessageText = SdlResources.getValue("strResDefRateTable") + "\n\n" + SdlResources.getValue("strCorrReSelect");
                return result;
            }

            // Both branches of the inner check break out of this loop, so only the first active
            // product type that is conference (or accommodation) is tested. With active
            // accommodation types 5 then 7 and rate values only for type 5, type 5 matches and the
            // check passes. If no active type of that kind exists, mResult stays true and the
            // check passes.
            foreach (SdhProductType pt in SdlCache.ProductTypes)
            {
                if (pt.IsActive)
                {
                    // pIsConference chooses which flag a product type needs: IsConference for
                    // conference rates, IsAccommodation for reservation rates.
                    if (pIsConference ? pt.IsConference : pt.IsAccommodation)
                    {
                        mFound = false;
                        for (int i = 0; i < mMonthRates.mRateVals.Count; i++)
                        {
                            if (mMonthRates.mRateVals[i].mProductTypeID == pt.ProductTypeID)
                            {
                                mFound = true;
                                mResult = true;
                                break;
                            }
                        }

                        // The first qualifying product type had no rate value in this month's
                        // table, so the rate is rejected.
                        if (mFound == false)
                        {
                            mResult = false;
                            break;
                        }
                        else if (mResult)
                        {
                            break;
                        }
                    }
                }
            }

            if (mResult == false)
            {
                result.Result = false;
                result.CaptionText = SdlResources.getValue("strDefaultRate");
                result.MessageText = SdlResources.getValue("strResDefRateTable") + "\n\n" + SdlResources.getValue("strCorrReSelect");
                return result;
            }

            return result;
        }

        /// <summary>
        /// Saves whether CRS is active and refreshes the cache. Unlike the rate and forex setters,
        /// it does not first check for an active venue. The field changes before the UPDATE, and
        /// database errors are logged and rethrown.
        /// </summary>
        public void UpdateCRSActive(bool pIsActive)
        {

            string sql = "";

            try
            {
                mCRSActive = pIsActive;

                sql = "UPDATE SdVenues "
                    + "SET CRSActive=" + DatabaseHandler.SQLBoolean(mCRSActive) + " "
                    + "WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the CRS setting", ex);
            }
        }

        /// <summary>
        /// Saves the CRS timer speed in the CRSTimerSpeed column, formatted by Utils.SQLSetIdStr,
        /// then refreshes the cache. Errors are wrapped with the same CRS-setting message that the
        /// other two CRS setters use.
        /// </summary>
        public void UpdateCRSTimer(int timerSpeed)
        {

            string sql = "";

            try
            {
                mCRSTimerSpeed = timerSpeed;

                sql = "UPDATE SdVenues "
                    + "SET CRSTimerSpeed=" + Utils.SQLSetIdStr(mCRSTimerSpeed) + " "
                    + "WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the CRS setting", ex);
            }
        }

        /// <summary>
        /// Saves the CRS address. The text is formatted by Tables.SQLString, which is given the
        /// SdVenues table and CRSAddress column names. Then the cache is refreshed.
        /// </summary>
        public void UpdateCRSAddress(string pUrl)
        {
            string sql = "";

            try
            {
                mCRSAddress = pUrl;

                sql = "UPDATE SdVenues "
                    + "SET CRSAddress=" + Tables.SQLString("SdVenues", "CRSAddress", mCRSAddress, true) + " "
                    + "WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the CRS setting", ex);
            }
        }

        /// <summary>
        /// Saves the export path as a parameter with spaces trimmed. The in-memory mExportPath
        /// keeps the untrimmed argument. A null argument fails at Trim; that error is logged and
        /// rethrown as the export-path exception.
        /// </summary>
        public void UpdateExportPath(string exportPath)
        {
            string sql = "";

            try
            {
                mExportPath = exportPath;

                sql = "UPDATE SdVenues "
                    + "SET ExportPath = @ExportPath "
                    + "WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.AddParameter("@ExportPath", DbType.String, mExportPath.Trim(), ParameterDirection.Input);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the export path", ex);
            }
        }

        /// <summary>
        /// Writes the integer port number straight into the SrvPortNo column and refreshes the
        /// cache. No range check is made, so values such as 0 or negative numbers are stored as
        /// given.
        /// </summary>
        public void UpdatePortNo(int portNumber)
        {
            string sql = "";

            try
            {
                mSrvPortNo = portNumber;

                sql = "UPDATE SdVenues "
                    + "SET SrvPortNo=" + mSrvPortNo.ToString() + " "
                    + "WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the port number", ex);
            }
        }

        /// <summary>
        /// Starts a thread that requests this venue's support status from a remote service and
        /// returns at once without waiting. The query string carries the venue ID and the current
        /// local time. The ASCII response is trimmed and passed to the string overload, which saves
        /// it to the database and the cache. Any download or save error on that thread is
        /// swallowed, so mVenueSupport stays as it was.
        /// </summary>
        public void UpdateVenueSupport()
        {
            Thread threadVenueSupport = new Thread(() =>
                {
                    try
                    {
                        string pUrl = "https://www.venue-support.example/download/ShVerify.asp?pLink=" + mVenueID.ToString() + "&pDateTime=" + DateTime.Now.ToString();
                        WebClient TextFile = new WebClient();
                        UpdateVenueSupport(Encoding.ASCII.GetString(TextFile.DownloadData(pUrl)).Trim());
                    }
                    catch { }
                }
            );
            // Because the thread runs on its own, callers such as getVenueSupport read
            // mVenueSupport before this refresh has finished.
            threadVenueSupport.Start();
        }

        /// <summary>
        /// Stores a support status string such as "00 message" in mVenueSupport and in the
        /// VenueSupport column, then refreshes the cache. The background refresh calls this method
        /// from its own thread.
        /// </summary>
        public void UpdateVenueSupport(string venueSupport)
        {
            string sql = "";

            try
            {
                // Setting the field first means status checks see the new value even when the
                // database write that follows fails.
                mVenueSupport = venueSupport;

                sql = "UPDATE SdVenues "
                    + "SET VenueSupport=" + Utils.SQLString(mVenueSupport, true) + " "
                    + "WHERE VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(sql, null);
                    db.ExecuteNonQuery();
                }

                //Make a bew copy of the attached venue info
                if (SdlCache.ActiveVenue != null) { SdlCache.ActiveVenue = this; }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Exception);
                throw new Exception("Could not change the venue support", ex);
            }
        }

        /// <summary>
        /// Saves the current state through doSave, using this instance's mVenueID and a false flag,
        /// unlike Create, which passes the flag as true.
        /// </summary>
        public bool Save()
        {
            return doSave(this.mVenueID, false);
        }
        #endregion
    }
}
