/*
 * Tracks which user has each reservation open by keeping rows in the SsOpenReservations table,
 * each holding a reservation ID, its group folio and a user ID. ReservationExist claims a
 * reservation for the active user, first deleting another user's row when asked to reset.
 * GetUserID and MayRightClickOnOpenRes read these rows, matching on the group when a group ID is
 * given. The Remove methods release claims, and every method opens its own database handle and
 * rethrows errors wrapped in an Exception.
 */
using System;
using System.Data.Common;
using System.Linq;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
   {
   public class GarletorOpenReservations
      {
      /// <summary>
      /// Returns true only when pUserID is positive and no claim was moved to the active user. For
      /// example, pUserID 7 with pResetToActive false writes nothing and returns true, while
      /// pUserID 0 inserts a row for pActiveUserID and returns false whether or not the insert
      /// succeeds.
      /// </summary>
      public static bool ReservationExist(SdhReservation pRes, int pUserID, bool pResetToActive, int pActiveUserID)
         {
         if (pRes == null) { return false; }
         // A non-positive ID means the reservation is not stored yet, so nothing is checked or
         // written.
         if (pRes.ReservationID <= 0)
            { return false; }

         int lResID = pRes.ReservationID;

         if (pUserID > 0)
            {
            // If the reservation is opened by another user and we are not opening it from the worklist then we want to reset it to us
            if (pResetToActive)
               {
               // The old user's row is deleted before the new one is inserted; if the insert does
               // not affect exactly one row, control falls through and the method returns true.
               RemoveReservation(lResID, pUserID);
               bool lReservationAdded = addReservation(pRes, pActiveUserID);

               // if we added return false so that we won't do extra checks
               if (lReservationAdded)
                  { return false; }
               }
               
            }
         else
            {
            // A new reservation. Add it to the list
            bool lReservationAdded = addReservation(pRes, pActiveUserID);
            // if we added return false so that we won't do extra checks
            if (lReservationAdded)
               { return false; }
            }
         return pUserID > 0;
         }



      /// <summary>
      /// Returns the user ID read from a row held by someone other than pActiveUserID, or -1 when
      /// there is none. A positive pGroupResID replaces pResID as the filter, so the whole group is
      /// matched.
      /// </summary>
      public static int GetUserID(int pResID, int pGroupResID, int pActiveUserID)
         {
         int lUserID = -1;
         try
            {
            string lSql;

            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                  {
                  lSql = "SELECT UserID FROM SsOpenReservations";

                  if (pGroupResID > 0)
                     lSql += " WHERE UserID!=" + pActiveUserID.ToString() + " AND Group_ReservationID=" + pGroupResID.ToString();
                  else
                     lSql += " WHERE UserID!=" + pActiveUserID.ToString() + " AND ReservationID=" + pResID.ToString();

                  lDB.CreateCommand(lSql);

                  using (DbDataReader lData = lDB.ExecuteReader())
                     {
                     // Each row overwrites lUserID, so when several rows match, only the last one
                     // read counts.
                     while (lData.Read())
                        lUserID = lDB.SQLGetId(lData, 0);
                     }
                  }
            }
         catch (Exception e)
            {
            throw new Exception("Could not load user details", e);
            }
         return lUserID;
         }


      /// <summary>
      /// Unlike GetUserID, this does not exclude the caller's own rows. It returns true while
      /// lUserID stays negative, for example when no row matches.
      /// </summary>
      public static bool MayRightClickOnOpenRes(int pResID, int pGroupResID)
         {
         int lUserID = -1;
         try
            {
            string lSql;

            using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
               {
               lSql = "SELECT UserID FROM SsOpenReservations";

               if (pGroupResID > 0)
                  lSql += " WHERE Group_ReservationID=" + pGroupResID.ToString();
               else
                  lSql += " WHERE ReservationID=" + pResID.ToString();

               lDB.CreateCommand(lSql);

               using (DbDataReader lData = lDB.ExecuteReader())
                  {
                  while (lData.Read())
                     lUserID = lDB.SQLGetId(lData, 0);
                  }
               }
            }
         catch (Exception e)
            {
            throw new Exception("Could not load user details", e);
            }
         return lUserID < 0;
         }

      /// <summary>
      /// The new row's key comes from the SsOpenReservations sequence, and the group column is
      /// taken from GroupReservationFolio. Returns true only when exactly one row was inserted.
      /// </summary>
      private static bool addReservation(SdhReservation pRes, int pActiveUserID)
         {
         bool lRet = false;
         if (pRes == null) { return false; }
         try
            {
            string sql = "INSERT INTO SsOpenReservations (OpenReservationID,ReservationID,Group_ReservationID,UserID) VALUES (" +
                           GarletorSequence.GetNextValue("SsOpenReservations").ToString() + "," +
                           Utils.SQLSetIdStr(pRes.ReservationID) + "," + 
                           Utils.SQLSetIdStr(pRes.GroupReservationFolio) + "," +
                           Utils.SQLSetIdStr(pActiveUserID) + ")";

            using (IDatabase p_db = DatabaseHandler.GetDatabaseHandler())
               {
               p_db.CreateCommand(sql);
               lRet = (p_db.ExecuteNonQuery() == 1);
               }
            }
         catch (Exception e)
            {
            throw new Exception("Could not add user reservations", e);
            }

         return lRet;
         }

      /// <summary>
      /// Does nothing for a non-positive pResID. Rows are matched by reservation and user only, not
      /// by group.
      /// </summary>
      public static void RemoveReservation(int pResID, int pUserID)
         {
         if (pResID > 0)
            {
            try
               {
               String sql;

               using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                  {
                  // TOP(1) deletes at most one matching row, so duplicate rows for the same
                  // reservation and user are removed one per call.
                  sql = "DELETE TOP(1) FROM SsOpenReservations WHERE ReservationID=" + pResID.ToString() + " AND UserID=" + pUserID.ToString();

                  db.CreateCommand(sql);
                  db.ExecuteNonQuery();
                  }
               }
            catch (Exception e)
               {
               throw new Exception("Could not remove reservation", e);
               }
            }
         }

      /// <summary>
      /// Releases every claim held by this user in a single statement.
      /// </summary>
      public static void RemoveUserReservations(int pActiveUserID)
         {
         try
            {
            string sql;

            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
               {
               sql = "DELETE FROM SsOpenReservations WHERE UserID=" + pActiveUserID.ToString();

               db.CreateCommand(sql);
               db.ExecuteNonQuery();
               }
            }
         catch (Exception e)
            {
            throw new Exception("Could not remove user reservations", e);
            }
         }

      /// <summary>
      /// Clears the table, releasing the claims of all users.
      /// </summary>
      public static void RemoveAllReservations()
         {
         try
            {
            string sql;

            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
               {
               sql = "DELETE FROM SsOpenReservations";

               db.CreateCommand(sql);
               db.ExecuteNonQuery();
               }
            }
         catch (Exception e)
            {
            throw new Exception("Could not remove reservations", e);
            }
         }

      }
   }
