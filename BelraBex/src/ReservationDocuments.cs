/*
 * Tracks which documents have gone out for one reservation: a sent flag and a date for the deposit
 * invoice, the confirmation, the eGuest form (sent and received) and the auto-cancel warning. The
 * constructor resets every field and loads the reservation's row when given a positive ID. Save
 * then inserts or updates depending on whether that load found a row. The static Set helpers each
 * build an instance this way, change one flag and its date, and save, so the other flags keep
 * their stored values. Load and Save log failures and throw wrapped exceptions.
 */
using System;
using System.Linq;

using SBase;
using System.Data;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;

namespace BelraBex
{
    public class ReservationDocuments
    {
        #region Private Properties
        /// <summary>
        /// Stays -1 until Load finds a row. Save uses it to choose between INSERT and UPDATE.
        /// </summary>
        private int mReservationDocumentsID;
        private int mReservationID;
        private bool mDepositInvoiceSent;
        /// <summary>
        /// Each date field starts at the time of construction, so a new row stores that time for
        /// documents not yet sent.
        /// </summary>
        private DateTime mDepositInvoiceDateSent;
        private bool mConfirmationSent;
        private DateTime mConfirmationDateSent;
        private bool meGuestSent;
        private DateTime meGuestDateSent;
        private bool meGuestRecieved;
        private DateTime meGuestDateRecieved;
        private bool mAutoCancelWarningSent;
        private DateTime mAutoCancelWarningDateSent;
        #endregion Private Properties

        #region Public Properties
        /// <summary>
        /// Gets/Sets mReservationDocumentsID
        /// </summary>
        public int ReservationDocumentsID
        {
            get
            {
                return mReservationDocumentsID;
            }
            set
            {
                mReservationDocumentsID = value;
            }
        }
        /// <summary>
        /// Gets/Sets mReservationID
        /// </summary>
        public int ReservationID
        {
            get
            {
                return mReservationID;
            }
            set
            {
                mReservationID = value;
            }
        }
        /// <summary>
        /// Gets/Sets mDepositInvoiceSent
        /// </summary>
        public bool DepositInvoiceSent
        {
            get
            {
                return mDepositInvoiceSent;
            }
            set
            {
                mDepositInvoiceSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets mDepositInvoiceDateSent
        /// </summary>
        public DateTime DepositInvoiceDateSent
        {
            get
            {
                return mDepositInvoiceDateSent;
            }
            set
            {
                mDepositInvoiceDateSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets mConfirmationSent
        /// </summary>
        public bool ConfirmationSent
        {
            get
            {
                return mConfirmationSent;
            }
            set
            {
                mConfirmationSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets mConfirmationDateSent
        /// </summary>
        public DateTime ConfirmationDateSent
        {
            get
            {
                return mConfirmationDateSent;
            }
            set
            {
                mConfirmationDateSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets meGuestSent
        /// </summary>
        public bool eGuestSent
        {
            get
            {
                return meGuestSent;
            }
            set
            {
                meGuestSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets meGuestDateSent
        /// </summary>
        public DateTime eGuestDateSent
        {
            get
            {
                return meGuestDateSent;
            }
            set
            {
                meGuestDateSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets meGuestRecieved
        /// </summary>
        public bool eGuestRecieved
        {
            get
            {
                return meGuestRecieved;
            }
            set
            {
                meGuestRecieved = value;
            }
        }
        /// <summary>
        /// Gets/Sets meGuestDateRecieved
        /// </summary>
        public DateTime eGuestDateRecieved
        {
            get
            {
                return meGuestDateRecieved;
            }
            set
            {
                meGuestDateRecieved = value;
            }
        }
        /// <summary>
        /// Gets/Sets mAutoCancelWarningSent
        /// </summary>
        public bool AutoCancelWarningSent
        {
            get
            {
                return mAutoCancelWarningSent;
            }
            set
            {
                mAutoCancelWarningSent = value;
            }
        }
        /// <summary>
        /// Gets/Sets mAutoCancelWarningDateSent
        /// </summary>
        public DateTime AutoCancelWarningDateSent
        {
            get
            {
                return mAutoCancelWarningDateSent;
            }
            set
            {
                mAutoCancelWarningDateSent = value;
            }
        }
        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Initialise this ReservationDocuments class
        /// </summary>
        public ReservationDocuments(int pReservationID)
        {
            // initialise runs first. An ID of zero or below therefore gives a blank object with
            // ReservationID -1, and Load is never called.
            initialise();

            if (pReservationID > 0)
            {
                // ReservationID is set before Load, so it stays correct even when no row exists,
                // and a later Save inserts a row for this reservation.
                mReservationID = pReservationID;
                Load(pReservationID);
            }
        }

        /// <summary>
        /// Initialise class properties.
        /// </summary>
        private void initialise()
        {
            mReservationDocumentsID = -1;
            mReservationID = -1;
            mDepositInvoiceSent = false;
            // These dates are only defaults. Load overwrites them when a row exists.
            mDepositInvoiceDateSent = DateTime.Now;
            mConfirmationSent = false;
            mConfirmationDateSent = DateTime.Now;
            meGuestSent = false;
            meGuestDateSent = DateTime.Now;
            meGuestRecieved = false;
            meGuestDateRecieved = DateTime.Now;
            mAutoCancelWarningSent = false;
            mAutoCancelWarningDateSent = DateTime.Now;
        }

        /// <summary>
        /// Load the Reservation Document Details from the database.
        /// </summary>
        /// <param name="pReservationID"></param>
        public void Load(int pReservationID)
        {
            try
            {
                // The ID is an int, so concatenating it cannot change the statement's shape. The
                // NOLOCK hint makes SQL Server read without waiting on locks held by other
                // transactions.
                string lSQL = "SELECT ReservationDocumentsID, ReservationID, DepositInvoiceSent, DepositInvoiceDateSent, ConfirmationSent, ConfirmationDateSent, eGuestSent, eGuestDateSent, eGuestRecieved, eGuestDateRecieved, AutoCancelWarningSent, AutoCancelWarningDateSent "
                            + "FROM ReservationDocuments (NOLOCK) WHERE ReservationID=" + pReservationID.ToString();

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSQL);
                    using (System.Data.Common.DbDataReader lDataReader = lDatabase.ExecuteReader())
                    {
                        // Only the first matching row is used. If none exists, the fields keep
                        // their defaults and mReservationDocumentsID stays -1, so the next Save
                        // inserts.
                        if (lDataReader.Read())
                        {
                            // The ordinals 0 to 11 must match the column order in the SELECT
                            // above.
                            this.mReservationDocumentsID = lDatabase.SQLGetId(lDataReader, 0);
                            this.mReservationID = lDatabase.SQLGetId(lDataReader, 1);
                            this.mDepositInvoiceSent = lDatabase.SQLGetBoolean(lDataReader, 2);
                            this.mDepositInvoiceDateSent = lDatabase.SQLGetDateTime(lDataReader, 3);
                            this.mConfirmationSent = lDatabase.SQLGetBoolean(lDataReader, 4);
                            this.mConfirmationDateSent = lDatabase.SQLGetDateTime(lDataReader, 5);
                            this.meGuestSent = lDatabase.SQLGetBoolean(lDataReader, 6);
                            this.meGuestDateSent = lDatabase.SQLGetDateTime(lDataReader, 7);
                            this.meGuestRecieved = lDatabase.SQLGetBoolean(lDataReader, 8);
                            this.meGuestDateRecieved = lDatabase.SQLGetDateTime(lDataReader, 9);
                            this.mAutoCancelWarningSent = lDatabase.SQLGetBoolean(lDataReader, 10);
                            this.mAutoCancelWarningDateSent = lDatabase.SQLGetDateTime(lDataReader, 11);
                        }
                    }
                }
            }
            catch (Exception lEx)
            {
                // The reservation ID is logged before the exception so the failing record can be
                // identified; the error is then rethrown to the caller.
                Utils.WriteLog("ERROR in ReservationDocuments - Load ReservationID: " + pReservationID.ToString(), Utils.LogType.Reservations);
                Utils.WriteLog(lEx, Utils.LogType.Reservations);
                throw new Exception("Error loading allocations", lEx);
            }
        }

        /// <summary>
        /// Save to the Database.
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            bool lReturn = false;
            string lSQL;
            // An ID of zero or below means no row was loaded, so a new one is inserted; a positive
            // ID means the row exists and is updated.
            if (mReservationDocumentsID <= 0)
            {
                lSQL = "INSERT INTO ReservationDocuments "
                + "( ReservationID, DepositInvoiceSent, DepositInvoiceDateSent, ConfirmationSent, ConfirmationDateSent, eGuestSent, eGuestDateSent, eGuestRecieved, eGuestDateRecieved, AutoCancelWarningSent, AutoCancelWarningDateSent) "
                + "VALUES "
                + "( @ReservationID,@DepositInvoiceSent,@DepositInvoiceDateSent,@ConfirmationSent,@ConfirmationDateSent,@eGuestSent,@eGuestDateSent,@eGuestRecieved,@eGuestDateRecieved,@AutoCancelWarningSent,@AutoCancelWarningDateSent)";
            }
            else
            {
                // The UPDATE matches on ReservationID, so every row for this reservation receives
                // these values.
                lSQL = "UPDATE ReservationDocuments SET "
               + " DepositInvoiceSent=@DepositInvoiceSent,DepositInvoiceDateSent=@DepositInvoiceDateSent,ConfirmationSent=@ConfirmationSent,ConfirmationDateSent=@ConfirmationDateSent,eGuestSent=@eGuestSent,eGuestDateSent=@eGuestDateSent,eGuestRecieved=@eGuestRecieved,eGuestDateRecieved=@eGuestDateRecieved,AutoCancelWarningSent=@AutoCancelWarningSent,AutoCancelWarningDateSent=@AutoCancelWarningDateSent "
               + "WHERE ReservationID=" + mReservationID.ToString();
            }
            try
            {
                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSQL);
                    lDatabase.AddParameter("@ReservationID", DbType.Int32, this.mReservationID, ParameterDirection.Input);
                    lDatabase.AddParameter("@DepositInvoiceSent", DbType.Boolean, this.mDepositInvoiceSent, ParameterDirection.Input);
                    // Each date passes through Utils.SQLSetDateTimeParm before it is bound.
                    lDatabase.AddParameter("@DepositInvoiceDateSent", DbType.DateTime, Utils.SQLSetDateTimeParm(this.mDepositInvoiceDateSent), ParameterDirection.Input);
                    lDatabase.AddParameter("@ConfirmationSent", DbType.Boolean, this.mConfirmationSent, ParameterDirection.Input);
                    lDatabase.AddParameter("@ConfirmationDateSent", DbType.DateTime, Utils.SQLSetDateTimeParm(this.mConfirmationDateSent), ParameterDirection.Input);
                    lDatabase.AddParameter("@eGuestSent", DbType.Boolean, this.meGuestSent, ParameterDirection.Input);
                    lDatabase.AddParameter("@eGuestDateSent", DbType.DateTime, Utils.SQLSetDateTimeParm(this.meGuestDateSent), ParameterDirection.Input);
                    lDatabase.AddParameter("@eGuestRecieved", DbType.Boolean, this.meGuestRecieved, ParameterDirection.Input);
                    lDatabase.AddParameter("@eGuestDateRecieved", DbType.DateTime, Utils.SQLSetDateTimeParm(this.meGuestDateRecieved), ParameterDirection.Input);
                    lDatabase.AddParameter("@AutoCancelWarningSent", DbType.Boolean, this.mAutoCancelWarningSent, ParameterDirection.Input);
                    lDatabase.AddParameter("@AutoCancelWarningDateSent", DbType.DateTime, Utils.SQLSetDateTimeParm(this.mAutoCancelWarningDateSent), ParameterDirection.Input);
                    // True when at least one row was inserted or updated.
                    lReturn = lDatabase.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception lEx)
            {
                // The log records the document ID, which is still -1 when an insert failed.
                Utils.WriteLog("ERROR in ReservationDocuments - Save ReservationDocumentsID: " + mReservationDocumentsID.ToString(), Utils.LogType.Reservations);
                Utils.WriteLog(lEx, Utils.LogType.Reservations);
                // The inner exception's text is appended to the message and is not attached as
                // InnerException.
                throw new Exception("Error saving ReservationDocuments sent details" + lEx);
            }
            return lReturn;
        }

        /// <summary>
        /// Load or construction errors propagate out of this helper, but Save's boolean result is
        /// discarded.
        /// </summary>
        public static void SetEGuestSent(int pReservationID)
        {
            // For an ID of zero or below nothing is loaded, and the row Save inserts carries
            // ReservationID -1.
            ReservationDocuments lReservationDocuments = new ReservationDocuments(pReservationID);
            lReservationDocuments.eGuestSent = true;
            lReservationDocuments.eGuestDateSent = DateTime.Now;
            lReservationDocuments.Save();
        }

        /// <summary>
        /// Same load, change and save sequence as SetEGuestSent, applied to the received flag and
        /// its date.
        /// </summary>
        public static void SetEGuestRecieved(int pReservationID)
        {
            ReservationDocuments lReservationDocuments = new ReservationDocuments(pReservationID);
            lReservationDocuments.eGuestRecieved = true;
            lReservationDocuments.eGuestDateRecieved = DateTime.Now;
            lReservationDocuments.Save();
        }

        /// <summary>
        /// Marks the auto-cancel warning as sent now, leaving the other document flags as they were
        /// stored.
        /// </summary>
        public static void SetAutoCancelSent(int pReservationID)
        {
            ReservationDocuments lReservationDocuments = new ReservationDocuments(pReservationID);
            lReservationDocuments.AutoCancelWarningSent = true;
            lReservationDocuments.AutoCancelWarningDateSent = DateTime.Now;
            lReservationDocuments.Save();
        }

        /// <summary>
        /// Marks the deposit invoice as sent now, using the same load, change and save sequence.
        /// </summary>
        public static void SetDepositInvoiceSent(int pReservationID)
        {
            ReservationDocuments lReservationDocuments = new ReservationDocuments(pReservationID);
            lReservationDocuments.DepositInvoiceSent = true;
            lReservationDocuments.DepositInvoiceDateSent = DateTime.Now;
            lReservationDocuments.Save();
        }

        /// <summary>
        /// pSent false clears the flag, yet the date is still set to now, so the date records the
        /// last change either way.
        /// </summary>
        public static void SetConfirmationSent(int pReservationID, bool pSent = true)
        {
            ReservationDocuments lReservationDocuments = new ReservationDocuments(pReservationID);
            lReservationDocuments.ConfirmationSent = pSent;
            lReservationDocuments.ConfirmationDateSent = DateTime.Now;
            lReservationDocuments.Save();
        }

        #endregion Methods
    }
}
