/*
 * Declares types nested in the SolberexInvoices form: an enum of report identifiers with fixed
 * integer values, plus plain value structs for id-name pairs, product-function id pairs and
 * conference booking details.
 */
using System;
using System.Windows.Forms;

using SdlBase;

namespace ZenviDex {
	/// <summary>
	/// Controls the invoice interface + processing
	/// </summary>
	public partial class SolberexInvoices : FormTemplate {
		/// <summary>
		/// Values are explicit and skip numbers such as 4, 6 and 7; casting a skipped int to this
		/// enum does not fail but yields an unnamed value.
		/// </summary>
		public enum ReportName {
			ActiveInvoicesDetailed     	     			= 0,
			CancelledInvoicesDetailed     	     		= 1,
			DailyActiveInvoicesProd 					= 2,
			DailyActiveInvoicesProdType					= 3, 	
			AgedAnalInvoices			 				= 5, 
			Invoices                 					= 8,
			InvDepartmental				 				= 13,
			DetailedActiveCompanyInvoices	 			= 14,
			DetailedCancelledCompanyInvoices 			= 15,
			DetailedActiveAccountInvoices    			= 16,
			DetailedCancelledAccountInvoices 			= 17,
			InvoiceByGLCode				     			= 18,
			ConferenceInvoices			     			= 20,
			DetailedSumInvoicesActive		 			= 21, //hotel summary
			DetailedSumInvoicesCanc			 			= 22, // cancelled summary	
			ReservationInvoices               			= 23,
			TaxReturn						  			= 24,
			CreditNotes					  				= 25
		};
 
		/// <summary>
		/// Public mutable fields with no constructor; a default instance has mID 0 and mName null.
		/// </summary>
		public struct myNameIDItem {
			public int mID;
			public string mName;
		}
		/// <summary>
		/// Private, so only code within this class can use it.
		/// </summary>
		private struct FunctionIDProductID {
			public int mProductID;
			public int mFunctionID;
		}
		/// <summary>
		/// In the conferences this provides all the bits of information about a conference booking ...
		/// </summary>
		public struct ConfStruct { 
			/// <summary>
			/// As a struct, an unset instance has ReservationID 0, null strings, DateTime.MinValue
			/// dates and zero amounts.
			/// </summary>
			public int ReservationID;
			public DateTime DateArrival;
			public DateTime DateDepart;
			public string GroupName;
			public int ConfPax;
			public string BookedBy;
			public string BBContact;
			public string BBWorkTel;
			public string BBEmail;
			public string RateName;
			public string ConfStatus;
			public string UserName;
			public string ConfType;
			public int NoAccRooms;
			public decimal AccValue;
			public decimal LevyValue;
			public decimal ConfValue;
		}
	}
}
