/*
 * Holds one online store order in memory and moves it through three steps. It is loaded with its
 * lines from OnlineOrders and OnlineOrderItems, or saved once as a new order, then turned into an
 * open POS tab. Total is computed from Items on each read, and save writes it into
 * OnlineOrders.Total. OrderID -1 marks an unsaved or unknown order. ConvertToPOSTable throws until
 * OrderID is positive, so a new order must be saved before it is converted. POSTabID links the
 * order to its tab and stops a second tab being made.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// An order placed on the online store (OnlineOrders, its lines in OnlineOrderItems), later
    /// turned into a POS table (SdPosTabs, its lines in SdPosTabItems) on the store's terminal.
    /// </summary>
    public partial class OnlineOrder
    {
        /// <summary>
        /// A line's amount is Quantity × Price, for example 3 × 12.50 = 37.50. Total uses it, and
        /// so does the Amount of the matching tab item.
        /// </summary>
        public class OrderItem
        {
            public int ProductID { get; set; }
            public int Quantity { get; set; }
            public decimal Price { get; set; }
            public string Comments { get; set; }
        }

        public int OrderID { get; set; } = -1;
        public DateTime OrderDate { get; set; }
        public string CustomerName { get; set; }
        public string TelNumber { get; set; }
        public string EmailAddress { get; set; }
        public string Address { get; set; }
        public string Comments { get; set; }
        public List<OrderItem> Items { get; set; } = new List<OrderItem>();
        /// <summary>
        /// This is recomputed from the current Items on every read rather than read from the stored
        /// Total. No items gives 0.
        /// </summary>
        public decimal Total { get { return Items.Sum(i => i.Quantity * i.Price); } }
        public int POSTabID { get; set; } = -1;

        public OnlineOrder()
        {
        }

        /// <summary>
        /// The order as saved; an unknown one keeps OrderID -1.
        /// </summary>
        public OnlineOrder(int pOrderID)
        {
            // The callback fills this instance's own properties and returns a dummy 0, so the list
            // LoadList gives back is discarded. With no matching row, OrderID and POSTabID keep
            // their -1 defaults.
            SdlCache.LoadList("SELECT OrderID,OrderDate,CustomerName,TelNumber,EmailAddress,Address,Comments,POSTabID FROM OnlineOrders WHERE OrderID=@ID", (db, r) =>
            {
                OrderID = db.SQLGetId(r, 0);
                OrderDate = db.SQLGetDateTime(r, 1);
                CustomerName = db.SQLGetString(r, 2);
                TelNumber = db.SQLGetString(r, 3);
                EmailAddress = db.SQLGetString(r, 4);
                Address = db.SQLGetString(r, 5);
                Comments = db.SQLGetString(r, 6);
                POSTabID = db.SQLGetId(r, 7);
                return 0;
            }, "@ID", pOrderID);
            // Items is replaced even when the order is not found, and is then empty. Lines come
            // back ordered by ProductID, not in the order they were entered.
            Items = SdlCache.LoadList("SELECT ProductID,Quantity,Price,Comments FROM OnlineOrderItems WHERE OrderID=@ID ORDER BY ProductID",
                (db, r) => new OrderItem { ProductID = db.SQLGetId(r, 0), Quantity = Convert.ToInt32(r.GetValue(1)), Price = db.SQLGetDecimal(r, 2), Comments = db.SQLGetString(r, 3) }, "@ID", pOrderID);
        }

        /// <summary>
        /// Saves a new order with its lines; the order gets the next OrderID. An order without lines is refused.
        /// </summary>
        public bool save()
        {
            // An order that already has an ID is refused, so calling save twice does not insert it
            // twice.
            if (Items == null || Items.Count == 0 || OrderID > 0)
            {
                return false;
            }
            // The new ID is set on the instance before the inserts, and both the order row and its
            // lines use it.
            OrderID = SdlCache.NewID("OnlineOrders", "OrderID");
            // An OrderDate never set still holds DateTime.MinValue, so it is stamped with the
            // current time.
            if (OrderDate == DateTime.MinValue)
            {
                OrderDate = DateTime.Now;
            }
            SdlCache.Execute("INSERT INTO OnlineOrders (OrderID,OrderDate,CustomerName,TelNumber,EmailAddress,Address,Comments,Total) VALUES (@ID,@Date,@Name,@Tel,@Email,@Address,@Comments,@Total)",
                "@ID", OrderID, "@Date", OrderDate, "@Name", CustomerName, "@Tel", TelNumber, "@Email", EmailAddress, "@Address", Address, "@Comments", Comments, "@Total", Total);
            foreach (OrderItem lItem in Items)
            {
                SdlCache.Execute("INSERT INTO OnlineOrderItems (OrderID,ProductID,Quantity,Price,Comments) VALUES (@ID,@P,@Q,@Price,@Comments)",
                    "@ID", OrderID, "@P", lItem.ProductID, "@Q", lItem.Quantity, "@Price", lItem.Price, "@Comments", lItem.Comments);
            }
            return true;
        }

        /// <summary>
        /// Opens a POS table for the order on the online store's terminal, holding its lines, and
        /// gives the table's name; an order already turned into a table gives that table's name.
        /// </summary>
        public string ConvertToPOSTable()
        {
            if (OrderID <= 0)
            {
                throw new ApplicationException("The online order does not exist.");
            }
            // An order already converted returns its existing tab's name. Convert.ToString gives
            // "" when no tab row is found.
            if (POSTabID > 0)
            {
                return Convert.ToString(SdlCache.Scalar("SELECT TabName FROM SdPosTabs WHERE POSTabID=@ID", "@ID", POSTabID));
            }
            int lTabID = SdlCache.NewID("SdPosTabs", "POSTabID");
            // OrderID 42 with CustomerName " Guest " gives "Online #42 Guest". A null name gives
            // "Online #42 " with a trailing space.
            string lName = "Online #" + OrderID + " " + (CustomerName ?? "").Trim();
            // The online ordering settings are read on each call. They supply the tab's terminal
            // and the user it is recorded under.
            OnlineOrderingSetup lSetup = OnlineOrderingSetup.LoadOnlineOrderingExistingSettings();
            SdlCache.Execute("INSERT INTO SdPosTabs (POSTabID,TabName,POSTerminalID,OnlineOrderID,Closed,DateCreated,UserID) VALUES (@ID,@Name,@Terminal,@Order,@No,@Now,@User)",
                "@ID", lTabID, "@Name", lName, "@Terminal", SdhReservation.Id(lSetup.POSTerminalID), "@Order", OrderID, "@No", false, "@Now", DateTime.Now, "@User", SdhReservation.Id(lSetup.NotifyUserID));
            // Each order line becomes a tab item with Amount = Quantity × Price. The lines are
            // copied from the in-memory Items, not reread from the database.
            foreach (OrderItem lItem in Items)
            {
                SdlCache.Execute("INSERT INTO SdPosTabItems (POSTabID,ProductID,Quantity,UnitPrice,Amount) VALUES (@ID,@P,@Q,@Price,@Amount)",
                    "@ID", lTabID, "@P", lItem.ProductID, "@Q", lItem.Quantity, "@Price", lItem.Price, "@Amount", lItem.Quantity * lItem.Price);
            }
            // The order is linked to its tab only after the tab and its items are written. Setting
            // POSTabID on the instance means later calls return the name instead of making another
            // tab.
            SdlCache.Execute("UPDATE OnlineOrders SET POSTabID=@Tab WHERE OrderID=@ID", "@Tab", lTabID, "@ID", OrderID);
            POSTabID = lTabID;
            return lName;
        }
    }
}
