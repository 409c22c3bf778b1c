/*
 * Runs venue-scoped database lookups and saves for the partial SdlVenueInfo class: which 24-hour
 * rooms are free over a date range (in three result shapes), the venue type, POS settings, void
 * reasons, the check-in and eGuest field setup, the venue's foreign currency and its eGuest text.
 * The room queries use the instance's VenueID, while the static POS and environment methods read
 * SdlCache.ActiveVenue, so that cache must be filled before they are called. The currency methods
 * work on SdlCache.Currencies and SdlCache.CurrencyCodes and reload SdhCurrencies after inserting.
 * Each query method opens and disposes its own handler via DatabaseHandler.GetDatabaseHandler(""),
 * builds its SQL by string concatenation, and on any failure logs the exception through
 * Utils.WriteLog and rethrows it wrapped in a plain Exception that carries a message.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using CurrencyCodes;
using DatabaseHandlers;
using SBase;

namespace BelraBex
{
	public partial class SdlVenueInfo
	{

        /// <summary>
        /// Value-type bag of per-venue settings; assigning or passing it copies every field, so
        /// changes to a copy never reach the source. Besides plain ints, strings and bools it holds
        /// Enums.AutomateTransConsts, a long and two floats.
        /// </summary>
        public struct ActiveVenueInfoStruct
        {
            public int VenueID;
            public int			 		AccountID;
            public string				Name;
            public string				Child1Text;
            public string				Child2Text;
            public string				Child3Text;
            public string				ContactText1;
            public string				ContactText2;
            public string				ReservationText1;
            public string				ReservationText2;
            public string				ReservationText3;
            public string				ReservationText4;
            public string				CMSTimeArrive;
            public string				CMSTimeDepart;
            public string				TimeArrive;
            public string				TimeDepart;
            public string				TentativeText;
            public int			        DefaultTitleID;
            public int			        DefaultRateNameID;
            public int			        DefaultReservationRateNameID;
            public int			        DefaultConferenceReservationRateNameID;
            public string				ContactDatabaseName;
            public bool					PromptReason;
            public bool					SurveyActive;
            public bool					SurveyManualControl;
            /// <summary>
            /// Both deposit percentages are floats, so any money calculation done with them is
            /// limited to float precision.
            /// </summary>
            public float				ConfDepositPercentage;
            public float				DepositPercentage;
            public int AccountingSystem;
            public bool	                ManageByInvoiceControl;
            public bool					BOSinCMS;
            public int	                ServerNo;	
            public bool					ESDActive;	
            public string	            VenueType;
            public bool					AllowInvoiceCancel;
            public bool					AllowTransReverseAny;
            public bool					AllowTransEditAny;
            public bool					CommAutomate;
            public bool					ActiveOutsInPOS;
            public bool					SingleGroupContact;
            public int					PayNowID;
            public int			        IDPrefix;
            public bool					AllowSMSWebservice;
            public bool					AllowGOAWebservice;
            public bool                 AllowEGuest;
            public int                  ReplicateOptionsMaster;
            public int                  ReplicateOptionsSlave1;
            public int                  ReplicateOptionsSlave2;
            public int                  DefaultCMSCalenderView;
            public string               CalendarDisplay;
            public int					ForceDayEndDays;
            public bool					ForceCashupsBeforeDayEnd;
            public bool					PermitInHouseCheckedOutOnly;
            public bool					PermitActiveOutDayEnd;
            public int					InterfaceUserID;
            public string				VATRegNo;
            public bool					AutoCancelReservations;
            public bool					ShareContactDatabase;
            public bool CancelReservationWithPayments;
            public bool ForceDepositPayment;
            public bool EnforceBussinessSource;
            public long PayGateCompanyID;
            public string PayGatePassword;
            public bool SaveCancelAsNoShow;
            public bool ForceTaxSelection;
            public bool AllocateSupervisorPaymentsToWaiter;
            public int DefaultCountryID;
            public bool EmployeeDoNotify;
            public int EmployeeNotifyID;
            public bool PromptCashup;
            public int KeyCardProvider;
            public bool PreventNonZeroCutCard;
            /// <summary>
            /// Typed with the project's Enums.AutomateTransConsts rather than an int, so storing a
            /// raw number here needs a cast.
            /// </summary>
            public Enums.AutomateTransConsts AutomateTrans;
            public string BirthdayMessage;
            public string BirthdayEmailSubject;
            public string AnniversaryMessage;
            public string AnniversaryEmailSubject;
            public bool	EnforceReason;
            public bool	EnforceReservationText1;
            public bool	EnforceReservationText2;
            public bool	EnforceReservationText3;
            public bool	EnforceReservationText4;
            public string PastelDebtorControlAccount;
            public bool PostSummaryTotals;
            public bool CRSActive;
            public string CheckInEmailSubject;
            public string CheckInEmailSMSBody;
            public int CurrencyNumber;
            public string CurrencySymbol;
            public bool ActivateForeignCurrency;
            public int ForeignCurrencyID;
            public bool PreOrderProductsOnCheckInApp;
            public string PreCheckInMessage;
            public string EnforcePhotoMessage;
            public string EnforceImageMessage;
            public string WebSite;
            public string PhotoButtonText;
            public string AttachPhotoButtonText;
        }

        /// <summary>
        /// Small subset of venue settings filled by LoadPosVenueDetails; when no venue row is
        /// found, a caller gets the default value: VenueId 0, PromptReason false and null strings.
        /// </summary>
        public struct PosVenueDetails
        {
            public int VenueId;
            public bool PromptReason;
            public string Child1Text;
            public string Child2Text;
            public string Child3Text;
        }


        /// <summary>
        /// Returns active, non-hidden products of this venue whose product type is an active
        /// 24-hour room type and that have no blocking reservation in the range. A reservation
        /// blocks when it is active, 24-hour, not a conference, not temp storage and not a no-show,
        /// and DateDepart &gt; start date and DateArrival &lt;= end date minus one day. Example:
        /// start 10th, end 12th gives the bounds 10th and 11th, so a stay leaving on the 10th does
        /// not block, a stay arriving on the 11th does, and one arriving on the 12th does not.
        /// </summary>
        public List<Structs.AllAvailableWizardRooms> GetAvailableWizardRooms(DateTime pStartDate, DateTime pEndDate)
        {
            var lProductID = 0;
            var availroom = new List<Structs.AllAvailableWizardRooms>();
            
            try
            {
                // Accumulator for the current group, keyed on ProductID. ProductID -1 is the
                // sentinel for "nothing gathered yet", which is why the flush tests below check >
                // 0.
                Structs.AllAvailableWizardRooms availroomCount;
                availroomCount.Count = 0;
                availroomCount.Rooms = "";
                availroomCount.Description = "";
                availroomCount.ProductID = -1;
                availroomCount.ProductTypeID = -1;

                // VenueID and the booleans are joined into the text, and only the two dates are
                // bound as parameters. Rows come back sorted by ProductTypeID, but groups are
                // split on ProductID.
                string command =
                    "SELECT ProductID,Name,Description,ProductTypeID FROM SdlProducts WHERE VenueID = " + VenueID +
                    " AND IsActive = " + DatabaseHandler.SQLBoolean(true) + " AND IsHidden = " +
                    DatabaseHandler.SQLBoolean(false) + " AND ProductID NOT IN (SELECT ProductID FROM SdReservations WHERE DateDepart > @DateDepart AND DateArrival <= @DateArrival AND VenueID = " +
                    VenueID + " AND SdReservations.Is24Hours=" +
                    DatabaseHandler.SQLBoolean(true) + " AND TempStorage = " + DatabaseHandler.SQLBoolean(false) +
                    " AND NoShow = " + DatabaseHandler.SQLBoolean(false) + " AND IsActive = " +
                    DatabaseHandler.SQLBoolean(true) + " AND IsConference = " + DatabaseHandler.SQLBoolean(false) +
                    ") AND ProductTypeID IN (SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " +
                    (int) Enums.ProductTypeType.Room + " AND VenueID = " + VenueID + " AND Is24Hours=" +
                    DatabaseHandler.SQLBoolean(true) + " AND IsActive = " + DatabaseHandler.SQLBoolean(true) + ") ORDER BY ProductTypeID";

                using (var session = DatabaseHandler.GetDatabaseHandler( ""))
                {
                    session.CreateCommand(command);
                    session.AddParameter( "@DateDepart", System.Data.DbType.DateTime, pStartDate.Date, System.Data.ParameterDirection.Input);
                    // The time is dropped and one day is taken off the end, so a reservation
                    // arriving on the end date itself is not treated as a clash.
                    session.AddParameter( "@DateArrival", System.Data.DbType.DateTime, pEndDate.AddDays(-1).Date, System.Data.ParameterDirection.Input);
                    using (var reader = session.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lProductID = session.SQLGetId(reader, 0);
                            // A new ProductID closes the current group. Because the accumulator is
                            // a struct, Add stores a copy, so the reset that follows does not
                            // touch the entry already in the list.
                            if (availroomCount.ProductID > 0 && availroomCount.ProductID != lProductID)
                            {
                                availroom.Add(availroomCount);
                                availroomCount.Count = 0;
                                availroomCount.Rooms = "";
                                availroomCount.Description = "";
                                availroomCount.ProductID = -1;
                                availroomCount.ProductTypeID = -1;
                            }
                            availroomCount.Count = availroomCount.Count + 1;
                            // Names are joined with no separator. Description and ProductTypeID
                            // are overwritten on each row, so a group keeps the values from its
                            // last row.
                            availroomCount.Rooms = availroomCount.Rooms + session.SQLGetString(reader, 1);
                            availroomCount.Description = session.SQLGetString(reader, 2);
                            availroomCount.ProductID = lProductID;
                            availroomCount.ProductTypeID = session.SQLGetId(reader, 3);
                        }
                        // Adds the last open group. With no rows the sentinel is still -1 and the
                        // method returns an empty list.
                        if (availroomCount.ProductID > 0)
                        {
                            availroom.Add(availroomCount);
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                // Any failure, including a bad connection or a column read, reaches callers as
                // this wrapper with the original exception as InnerException, after it has been
                // logged.
                throw new Exception("Could not count product types", ex);
            }
            return availroom;
        }

        /// <summary>
        /// Runs the same availability filter as GetAvailableRooms but groups rows by ProductTypeID.
        /// Each entry holds the list of product IDs, the list of product names, a count and the
        /// type's Description taken from its last row. Rows are sorted by Description, and a new
        /// entry starts whenever ProductTypeID differs from the previous row's. A type therefore
        /// yields a single entry only when its rows are adjacent in that order. For example, rows
        /// with types A, A, B, A give three entries with counts 2, 1 and 1.
        /// </summary>
        public List<Structs.AvailableProductType> GetAvailProductTypes(DateTime pStartDate, DateTime pEndDate)
        {
            int lProductTypeID = 0;

            int lProductID = 0;

            string lDescription = "";
            
            var producttype = new List<Structs.AvailableProductType>();
            try
            {
                // Unlike the other accumulators, this struct holds List fields. A copy added to
                // the result shares those list references with the accumulator.
                Structs.AvailableProductType producttypecount;
                producttypecount.ProductID = new List<int>();
                producttypecount.Count = 0;
                producttypecount.Rooms = new List<string>();
                producttypecount.Description = "";
                producttypecount.ProductTypeID = -1;
                string command = "SELECT ProductID,ProductTypeID,Name,Description" + " FROM SdlProducts" +
                                 " WHERE VenueID = " + VenueID + " AND IsActive = " + DatabaseHandler.SQLBoolean(true) +
                                 " AND IsHidden = " + DatabaseHandler.SQLBoolean(false) + " AND ProductID NOT IN " +
                                 "(SELECT ProductID FROM SdReservations WHERE DateDepart > @DateDepart AND DateArrival <= @DateArrival " +
                                 "AND VenueID = " + VenueID + " AND SdReservations.Is24Hours=" +
                                 DatabaseHandler.SQLBoolean(true) + " AND TempStorage = " +
                                 DatabaseHandler.SQLBoolean(false) + " AND NoShow = " +
                                 DatabaseHandler.SQLBoolean(false) + " AND IsActive = " +
                                 DatabaseHandler.SQLBoolean(true) + " AND IsConference = " +
                                 DatabaseHandler.SQLBoolean(false) + ") AND ProductTypeID IN " +
                                 "(SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " +
                                 (int) Enums.ProductTypeType.Room + " AND VenueID = " + VenueID + " AND Is24Hours=" +
                                 DatabaseHandler.SQLBoolean(true) + " AND IsActive = " +
                                 DatabaseHandler.SQLBoolean(true) + ") ORDER BY Description";

                using (var session = DatabaseHandler.GetDatabaseHandler( ""))
                {
                    session.CreateCommand(command);
                    session.AddParameter( "@DateDepart", System.Data.DbType.DateTime, pStartDate.Date,
                        System.Data.ParameterDirection.Input);
                    session.AddParameter( "@DateArrival", System.Data.DbType.DateTime, pEndDate.AddDays(-1d).Date,
                                         System.Data.ParameterDirection.Input);
                    using (var reader = session.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lProductID = session.SQLGetId(reader, 0);
                            lProductTypeID = session.SQLGetId(reader, 1);
                            // lDescription actually holds column 2, the product Name, and that is
                            // what ends up in Rooms. The Description column is read separately
                            // below.
                            lDescription = session.SQLGetString(reader, 2);

                            // Fresh List instances are created after each flush instead of
                            // clearing the old ones. Clearing would empty the lists inside the
                            // entry just added, because the struct copy shares them.
                            if (producttypecount.ProductTypeID > 0 && producttypecount.ProductTypeID != lProductTypeID)
                            {
                                producttype.Add(producttypecount);
                                producttypecount.ProductID = new List<int>();
                                producttypecount.Count = 0;
                                producttypecount.Rooms = new List<string>();
                                producttypecount.Description = "";
                                producttypecount.ProductTypeID = -1;
                            }
                            producttypecount.ProductID.Add(lProductID);
                            producttypecount.Count = producttypecount.Count + 1;
                            producttypecount.Rooms.Add(lDescription);
                            producttypecount.Description = session.SQLGetString(reader, 3);
                            producttypecount.ProductTypeID = lProductTypeID;
                        }
                        // Flushes the final type. ProductTypeID stays -1 when the query returns
                        // nothing, so nothing is added.
                        if (producttypecount.ProductTypeID > 0)
                        {
                            producttype.Add(producttypecount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex,  Utils.LogType.ERROR);
                throw new Exception("Could not count product types", ex);
            }
            return producttype;
        }

        /// <summary>
        /// Same date and room filter as GetAvailableWizardRooms, but sorted by Description and
        /// without ProductTypeID in the output. Consecutive rows with the same ProductID are merged
        /// into one entry, with Count counting them and their Names joined together.
        /// </summary>
        public List<Structs.AllAvailableRooms> GetAvailableRooms(DateTime pStartDate, DateTime pEndDate)
        {
            var lProductID = 0;
            var availroom = new List<Structs.AllAvailableRooms>();

            try
            {
                Structs.AllAvailableRooms availroomCount;
                availroomCount.Count=0;
                availroomCount.Rooms="";
                availroomCount.Description = "";
                availroomCount.ProductID = -1;

                string command =
                    "SELECT ProductID,Name,Description" +
                    " FROM SdlProducts" +
                    " WHERE VenueID = " + VenueID +
                    " AND IsActive = " + DatabaseHandler.SQLBoolean(true) +
                    " AND IsHidden = " + DatabaseHandler.SQLBoolean(false) +
                    " AND ProductID NOT IN " +
                    "(SELECT ProductID FROM SdReservations WHERE DateDepart > @DateDepart AND DateArrival <= @DateArrival" +
                    " AND VenueID = " + VenueID +
                    " AND SdReservations.Is24Hours=" + DatabaseHandler.SQLBoolean(true) +
                    " AND TempStorage = " + DatabaseHandler.SQLBoolean(false) +
                    " AND NoShow = " + DatabaseHandler.SQLBoolean(false) +
                    " AND IsActive = " + DatabaseHandler.SQLBoolean(true) +
                    " AND IsConference = " + DatabaseHandler.SQLBoolean(false) +
                    ") AND ProductTypeID IN " +
                    "(SELECT ProductTypeID FROM SdlProductTypes WHERE SdlProductTypes.ProductTypeType = " +
                    (int) Enums.ProductTypeType.Room +
                    " AND VenueID = " + VenueID +
                    " AND Is24Hours=" + DatabaseHandler.SQLBoolean(true) +
                    " AND IsActive = " + DatabaseHandler.SQLBoolean(true) +
                    ") ORDER BY Description";

                using (var session = DatabaseHandler.GetDatabaseHandler( ""))
                {
                    session.CreateCommand(command);
                    session.AddParameter("@DateDepart", System.Data.DbType.DateTime, pStartDate.Date,
                                         System.Data.ParameterDirection.Input);
                    session.AddParameter("@DateArrival", System.Data.DbType.DateTime, pEndDate.AddDays(-1d).Date,
                                         System.Data.ParameterDirection.Input);
                    using (var reader = session.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lProductID = session.SQLGetId(reader, 0);
                            // Until the first row sets ProductID, the -1 sentinel fails the > 0
                            // test, so the empty starting accumulator is never added.
                            if (availroomCount.ProductID > 0 && availroomCount.ProductID != lProductID)
                            {
                                availroom.Add(availroomCount);
                                availroomCount.Count = 0;
                                availroomCount.Rooms = "";
                                availroomCount.Description = "";
                                availroomCount.ProductID = -1;
                            }
                            availroomCount.Count = availroomCount.Count + 1;
                            availroomCount.Rooms = availroomCount.Rooms + session.SQLGetString(reader,1);
                            availroomCount.Description = session.SQLGetString(reader, 2);
                            availroomCount.ProductID = lProductID;
                        }
                        if (availroomCount.ProductID > 0)
                        {
                            availroom.Add(availroomCount);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                // Uses the same wrapper message as the other availability queries, so the logged
                // exception is what tells them apart.
                throw new Exception("Could not count product types", ex);
            }
            return availroom;
        }
 
        /// <summary>
        /// Reads VenueType for any venue ID passed in, independent of the cached active venue. An
        /// unknown ID and a NULL column both give "".
        /// </summary>
        public static string GetVenueType(int pVenueID)
        {
            string lVenueType = "";

            try
            {
                // WITH (NOLOCK) is a SQL Server table hint: the read takes no shared locks and may
                // see uncommitted data.
                string command = "SELECT VenueType FROM SdVenues WITH (NOLOCK) WHERE VenueID=" + pVenueID;
                using (var session = DatabaseHandler.GetDatabaseHandler( ""))
                {
                    session.CreateCommand(command);
                    using (var reader = session.ExecuteReader())
                    {
                        if (reader.Read())
                            lVenueType = reader.IsDBNull(0) ? "" : reader.GetString(0);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Could not load venueType", ex);
            }

            return lVenueType;
        }

        /// <summary>
        /// Loads the POS settings of the venue cached in SdlCache.ActiveVenue. Columns are read by
        /// position, so their order in the SELECT must match the indexes 0 to 4 below.
        /// </summary>
        public static PosVenueDetails LoadPosVenueDetails()
        {
            
            var result = new PosVenueDetails();

            try
            {
                // TOP 1 limits the read to one row. If there is no match, the default-initialised
                // struct is returned.
                string command =
                    "SELECT TOP 1 VenueID ,PromptReason,Child1Text,Child2Text,Child3Text FROM SdVenues WHERE VenueID=" +
                    SdlCache.ActiveVenue.VenueID;

                using (var session = DatabaseHandler.GetDatabaseHandler( ""))
                {
                    session.CreateCommand(command);
                    using (var reader = session.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result.VenueId = session.SQLGetId(reader, 0);
                            result.PromptReason = reader.GetBoolean(1);
                            result.Child1Text = session.SQLGetString(reader, 2);
                            result.Child2Text = session.SQLGetString(reader, 3);
                            result.Child3Text = session.SQLGetString(reader, 4);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Could not load POS venue details", ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the text of every active POS void reason. There is no ORDER BY, so the order is
        /// whatever the database returns, and with no active rows the result is an empty list.
        /// </summary>
        public static List<string> LoadVoidReasons()
        {
            var result = new List<string>();

            try
            {
                string command = "SELECT POSVoidReason FROM SdlPOSVoidReasons WHERE IsActive=" + DatabaseHandler.SQLBoolean(true);

                using (var session = DatabaseHandler.GetDatabaseHandler( ""))
                {
                    session.CreateCommand(command);
                    using (var reader = session.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            result.Add(session.SQLGetString(reader, 0));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Could not load void reasons", ex);
            }

            return result;
        }

        /// <summary>
        /// Classifies the deployment from the active venue's CRS address by substring. Contains is
        /// case-sensitive and the checks run in a fixed order, so the first match wins. Example: an
        /// address containing both "demo" and "beta" is Demo, and one containing "localhost" is
        /// Local whatever else it contains. An address matching none of the words is Live. The
        /// initial Debug is always overwritten by one of the branches, and a null address throws
        /// NullReferenceException at the first Contains.
        /// </summary>
        public static Enums.Environment GetEnvironment()
        {
            var url = SdlCache.ActiveVenue.CRSAddress;
            var environment = Enums.Environment.Debug;

            if (url.Contains("localhost"))
            {
                environment = Enums.Environment.Local;
            }
            else if (url.Contains("demo"))
            {
                environment = Enums.Environment.Demo;
            }
            else if (url.Contains("debug"))
            {
                environment = Enums.Environment.Debug;
            }
            else if (url.Contains("beta"))
            {
                environment = Enums.Environment.Beta;
            }
            else
            {
                environment = Enums.Environment.Live;
            }

            return environment;
        }

        /// <summary>
        /// One row of check-in or eGuest field setup. It is read by GetCheckInAppFieldsData and
        /// written back by SaveCheckInAppFieldsData, which updates only Visible, Enforced and
        /// DisplayText.
        /// </summary>
        public struct CheckInAppFieldsData
        {
            public int CheckInFieldID;
            public bool Visible;
            public bool Enforced;
            public string Description;
            public int DisplayOrder;
            public string DisplayText;
        }

        /// <summary>
        /// Reads every row of the eGuest field table when pIsEGuest is true, otherwise the check-in
        /// field table. Both queries select the same columns, so one reader loop serves both.
        /// </summary>
        public static List<CheckInAppFieldsData> GetCheckInAppFieldsData(bool pIsEGuest = false)
        {
            string query;

            if (pIsEGuest)
            {
                query = "SELECT " +
                        "CheckInFieldID, " +
                        "Visible, " +
                        "Enforced, " +
                        "Description, " +
                        "DisplayOrder, " +
                        "DisplayText " +
                        "FROM " +
                        "SlEGuestFields";

            }
            else
            {
                // No ORDER BY is used, so callers that need DisplayOrder must sort the list
                // themselves.
                query = "SELECT " +
                        "CheckInFieldID, " +
                        "Visible, " +
                        "Enforced, " +
                        "Description, " +
                        "DisplayOrder, " +
                        "DisplayText " +
                        "FROM " +
                        "SlCheckInFields";
            }
            
            var result = new List<CheckInAppFieldsData>();

            try
            {
                using (var session = DatabaseHandler.GetDatabaseHandler(""))
                {

                    session.CreateCommand(query);

                    using (var reader = session.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Only DisplayText is checked for NULL before reading. Visible,
                            // Enforced and Description are read directly with the reader's typed
                            // getters.
                            var data = new CheckInAppFieldsData
                            {
                                CheckInFieldID = session.SQLGetId(reader, 0),
                                Visible = reader.GetBoolean(1),
                                Enforced = reader.GetBoolean(2),
                                Description = reader.GetString(3),
                                DisplayOrder = session.SQLGetId(reader, 4),
                                DisplayText = (reader.IsDBNull(5) ? "" : reader.GetString(5))
                            };

                            result.Add(data);
                        }
                    }
                }

                // The return sits inside the try, so an exception thrown while building the list
                // is logged and wrapped instead of returning partial data.
                return result;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Could not load CheckIn App Fields Data",ex);
            }
        }

        /// <summary>
        /// Writes Visible, Enforced and DisplayText back for each item, matched on CheckInFieldID.
        /// Rows whose ID is not in the list are left unchanged, and items with no matching row
        /// update nothing.
        /// </summary>
        public static void SaveCheckInAppFieldsData(List<CheckInAppFieldsData> fieldsData, bool pIsEGuest)
        {
            string cmd = "";

			try
			{
			    // The eGuest table name is written with different letter case here than in
			    // GetCheckInAppFieldsData.
			    var tableName = pIsEGuest ? "SleGuestFields" : "SlCheckInFields";

				for ( int i = 0; i < fieldsData.Count; i++ )
				{
                    
					// All updates are joined into one batch, separated by spaces, and sent as a
					// single command. Two items give "UPDATE … WHERE CheckInFieldID=3 UPDATE …
					// WHERE CheckInFieldID=5 ". Single quotes in DisplayText are doubled, so
					// "Guest's" becomes 'Guest''s', and a null DisplayText is stored as an empty
					// string.
					cmd += "UPDATE " + tableName + " SET " +
					    "Visible="       + DatabaseHandler.SQLBoolean(fieldsData[i].Visible) + ", " +
					    "Enforced="      + DatabaseHandler.SQLBoolean(fieldsData[i].Enforced) + ", " +
					    "DisplayText='"  + (fieldsData[i].DisplayText ?? "").Replace("'", "''") + "' " +
					    "WHERE CheckInFieldID=" + fieldsData[i].CheckInFieldID + " ";
				}

				using ( var dbSource = DatabaseHandler.GetDatabaseHandler("") )
				{
					// A single ExecuteNonQuery runs the whole batch, and no row count is checked
					// afterwards.
					dbSource.CreateCommand( cmd );
					dbSource.ExecuteNonQuery();
				}
			}
			catch ( Exception ex )
			{
				Utils.WriteLog( ex, Utils.LogType.ERROR );
				throw new Exception("Could not save CheckIn App Fields Data",ex);
			}
        }

        /// <summary>
        /// Makes sure the venue's alternate currency matches the requested currency code number and
        /// returns its CurrencyID. It returns -1 when foreign currency is off or the code is not
        /// positive. In that case any existing alternate currency is left untouched, and callers
        /// cannot tell this -1 apart from a failed insert.
        /// </summary>
        public static int VenueSaveForeignCurrency(bool pActivateForeignCurrency,
                                                    int pForeignCurrencyCodeNumber)
        {
            if (!pActivateForeignCurrency || pForeignCurrencyCodeNumber <= 0)
                return -1;

            // The alternate currency currently set for the venue is the basis for the three cases
            // below.
            SdhCurrency altCurrency = SdhCurrencies.GetVenueAltCurrency();

            //1 - If no alt currency exists - insert new
            if (altCurrency == null)
                return insertNewCurrency(pForeignCurrencyCodeNumber);

            //2 - If the currency is still the same - don't delete and don't insert new just return the same ID for the same currency
            if (pForeignCurrencyCodeNumber == altCurrency.CurrencyNumber)
                return altCurrency.CurrencyID;
            //3 - If the currency changed, delete old currency and insert new one
            else
            {
                //Delete from the cached values
                foreach (SdhCurrency c in SdlCache.Currencies)
                {
                    // The currency to remove is found by CurrencyID in the cached list and deleted
                    // through that cached object. The loop stops at the first match.
                    if (c.CurrencyID == altCurrency.CurrencyID)
                    {
                        c.Delete(-1);
                        break;
                    }
                }

                // The old currency is deleted before the new one is inserted. If the insert fails,
                // the venue is left without an alternate currency and -1 is returned.
                return insertNewCurrency(pForeignCurrencyCodeNumber);
            }


        }

        /// <summary>
        /// Builds a new currency from the cached code table (name and symbol) and saves it. It
        /// returns the CurrencyID the object holds after a successful Save, or -1 if Save reports
        /// failure.
        /// </summary>
        private static int insertNewCurrency(int pCurrencyCodeNumber)
        {
            // The code number must exist in SdlCache.CurrencyCodes, because cc.Name and cc.Symbol
            // are read without a null check.
            CurrencyCode cc = SdlCache.CurrencyCodes.Get(pCurrencyCodeNumber);
            // CurrencyID -1 marks the object as not yet stored before Save is called.
            var currency = new SdhCurrency
            {
                CurrencyID = -1,
                CurrencyNumber = pCurrencyCodeNumber,
                Name = cc.Name,
                Symbol = cc.Symbol,
                ExchangeRate = (new decimal(100, 0, 0, false, 2))
            };

            if (currency.Save(-1))
            {
                // The currency cache is reloaded only after a successful save.
                SdhCurrencies.Reload();
                return currency.CurrencyID;
            }

            return -1;

        }

        /// <summary>
        /// Replaces eGuestText for the given venue. It returns true when at least one row was
        /// updated, so an unknown VenueID gives false instead of an exception.
        /// </summary>
        public static bool SaveEGuestTextLordalia(int pVenueID, string pText)
        {
            var result = false;

            try
            {
                // The text goes through Utils.SQLString before being joined into the UPDATE, and
                // the venue ID is appended as a number.
                var query = "UPDATE SdVenues SET eGuestText=" + Utils.SQLString(pText,true) +
                            " WHERE VenueID=" + pVenueID;

                using (var db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(query);
                    result = (db.ExecuteNonQuery() > 0);
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.ERROR);
                throw new Exception("Could not save eGuestText", ex);
            }

            return result;
        }

        
    }
}
