/*
 * Exposes Web API GET actions on the partial WEBController. Most of them pass their arguments to
 * one BelraBex call and return its result unchanged, covering rates and month rates, currencies,
 * invoices and credit notes, taxes, group reservations, employee groups, housekeeping and the
 * reservation-form lookups. Every action uses the same try block, which turns an
 * ApplicationException into a plain Exception carrying that exception's message and inner
 * exception, while other exception types pass through as thrown. LoadResFormData collects nine
 * lookups into one object by calling other actions of this file in turn. The lookup actions share
 * the private lookupList helper, and several actions read the venue through
 * SdlCache.ActiveVenueFromDB. All actions carry HttpGet, including those that change data.
 */
using System.Diagnostics;using DatabaseHandlers;using CurrencyCodes;using System.Collections.Generic;using System.Linq;using System;using System.Data;using SdlBase;using TorteBex;using Housekeeping=BelraBex.Housekeeping;using System.Net;using System.Web.Http;using System.Text;using WEBHOST.Attributes;using System.Web.Http.Filters;using Newtonsoft.Json;using System.Net.Http;using System.Threading.Tasks;using System.Text.RegularExpressions;using SdlAccount=BelraBex.SdlAccount;using ResponseStruct=BelraBex.Structs.ResponseStruct;

namespace WEBHOST {
	public partial class WEBController : ApiController {
		#region SdlAccount
			//GetSpecialAutoDisplay
			[HttpGet]
			public bool GetSpecialAutoDisplay(int pAccountID) {
				try {
					return SdlAccount.GetSpecialAutoDisplay(pAccountID);
				} catch (ApplicationException ex) {
					// Only the message and the inner exception of the ApplicationException are
					// copied into the new Exception, so the caught exception's own type and stack
					// trace are not kept. The same rewrapping appears in every action below.
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
		#endregion

		#region SdlGuestOnlineAccountDirect
			/// <summary>
			///  Called From Res
			///  Gets/Removes GoSContact To StayDirect Reservation Setup
			///  Removes Direct GOS Account ReservationSetup If Relevant
			/// </summary>
			[HttpGet]
			public bool GOSCheckOut(int pResID, int pContactID) {
				try {
					// A new GuestOnlineAccountDirect is created for each call, so no instance
					// state carries over between requests; the bool comes straight from CheckOut.
					return (new BelraBex.GuestOnlineAccountDirect()).CheckOut(pResID, pContactID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			[HttpGet]
			public BelraBex.GuestOnlineAccountDirect.ClientAccount GOSLoadClientAccount(int pResID, int pContactID) {
				try {
					BelraBex.GuestOnlineAccountDirect.ClientAccount cAccount = default(BelraBex.GuestOnlineAccountDirect.ClientAccount);
					// The out value is returned only when LoadClientAccount reports success. On
					// false the caller gets the type's default rather than whatever
					// LoadClientAccount wrote into cAccount.
					if ((new BelraBex.GuestOnlineAccountDirect()).LoadClientAccount(pResID, pContactID, out cAccount))
						return cAccount;
					else
						return default(BelraBex.GuestOnlineAccountDirect.ClientAccount);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
		#endregion

		#region ChannelManagementAPI
			[HttpGet]
			public bool GetVenueChannelsIsCurrencyInUse(int pCurrencyNumber) {
				try {
					// The currency check is scoped to the venue that SdlCache.ActiveVenueFromDB
					// gives at the moment of the call, so the caller passes only the currency
					// number.
					return ChannelManagement.VenueChannels.GetVenueChannelsIsCurrencyInUse(BelraBex.SdlCache.ActiveVenueFromDB.VenueID, pCurrencyNumber);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
		#endregion

		#region METHODS THAT I HAVE QUITE LIKELY ADDED AS OPPORTUNITY ARISES
			[HttpGet]
			public object LoadResFormData(int pProductID, int pResUserID) {
				try {
					// The nine lists are filled in the order written, each through the public
					// action of the same purpose. The first one that throws ends the whole call,
					// so no partial object is returned. Market categories, text3s and reasons ask
					// for active rows only, while the other lookups return every row. An inner
					// action has already rewrapped its ApplicationException as a plain Exception,
					// so the catch here does not see it a second time.
					return new {
						MarketCategories = GetAllMarketCategories(true),
						Text3s = GetAllReservationText3s(true),
						RoomStatus = GetRoomStatus(pProductID),
						ServerName = GetUserDisplayName(pResUserID),
						Referals = GetReferals(),
						LookupTitles = GetLookupTitles(),
						Text1s = GetAllContactText1s(),
						Text2s = GetAllContactText2s(),
						Reasons = GetReservationReasons(true)
					};
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<CurrencyCodes.CurrencyCode> GetForexSetupCurrencyCodes(bool pIncludeVenueDefault) {
				try {
					// pIncludeVenueDefault is passed through unchanged to decide whether the
					// venue's default currency is part of the list.
					return BelraBex.SdhCurrencies.GetSetupCurrencyCodes(pIncludeVenueDefault);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public int VenueSaveForeignCurrency(bool pActivateForeignCurrency, int pForeignCurrencyCodeNumber) {
				try {
					return BelraBex.SdlVenueInfo.VenueSaveForeignCurrency(pActivateForeignCurrency, pForeignCurrencyCodeNumber);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdhCurrency GetCurrency(int pCurrencyID) {
				try {
					// Reload runs before GetCurrency on every call, so the lookup reads from
					// freshly reloaded currency data rather than from whatever was held before the
					// request.
					BelraBex.SdhCurrencies.Reload();
					return BelraBex.SdhCurrencies.GetCurrency(pCurrencyID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<CurrencyCodes.CurrencyCode> GetCurrencyCodes() {
				try {
					// The list object comes straight from the cache, with no copy made here.
					return BelraBex.SdlCache.CurrencyCodes.CurrCodes;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public string GetUserDisplayName(int pUserID) {
				try {
					return BelraBex.SdlUsers.getUserFirstLastName(pUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public string GetVenueLogo() {
				// s stays empty unless a logo is found. The empty check after the try block then
				// decides between a data URI and an empty string.
				string s = string.Empty;
				try {
					BelraBex.SdlVenueInfo v = BelraBex.SdlCache.ActiveVenueFromDB;
					// A LogoImageID of -1 or lower means no logo. Zero passes this test and is
					// loaded like any other ID.
					if (v.LogoImageID > -1) {
						BelraBex.SdlImage img = new BelraBex.SdlImage(v.LogoImageID);
						// The image is turned into a byte array and then into Base64 text, which
						// the return below embeds in a data URI.
						s = Convert.ToBase64String(BelraBex.SdlImage.ConvertToByteArray(img.Image));
					}
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
				// For a Base64 body of "Qk0=", the result is "data:image/bmp;base64,Qk0=". The bmp
				// media type is written whatever bytes the image holds.
				if (!string.IsNullOrEmpty(s))
					return "data:image/bmp;base64," + s;
				else
					return "";
			}

			[HttpGet]
			public bool UpdateGLMapping(int pActiveUserID) {
				try {
					string sError = string.Empty;
					// UpdateMapping fills sError by reference, but only the bool reaches the
					// caller; the text stays in this method.
					return BelraBex.SdlAccountingExports.UpdateMapping(pActiveUserID, ref sError);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdlGLCode LoadGLCode1() {
				try {
					return new BelraBex.SdlGLCode();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdlGLCodesWeb LoadGLCodesData() {
				try {
					return new BelraBex.SdlGLCodesWeb();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.SdlGLCode> LoadGLCodes() {
				try {
					// Loads the GL codes through a throwaway SdlGLCode instance, handing the empty
					// string to loadall.
					return new BelraBex.SdlGLCode().loadall("");
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool SetVenueForexDate(System.DateTime pForexDate) {
				try {
					// GetVenue is the action near the end of this file that returns
					// SdlCache.ActiveVenueFromDB. The result is true whenever SetForexDate returns
					// without throwing.
					GetVenue().SetForexDate(pForexDate);
					return true;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			//Used In Budget/Creator 20130314
			[HttpGet]
			public List<BelraBex.SdhBudget> LoadAllBudgets() {
				try {
					return BelraBex.SdhBudgets.LoadAll();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdhProduct GetProduct(int pProductID) {
				try {
					return BelraBex.SdhProducts.GetProduct(pProductID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.TipInfo> GetTipTransactions(bool pTipPaid, bool pAddDates, DateTime pStartDate, DateTime pEndDate) {
				try {
					return BelraBex.SdhTransaction.GetTipTransactions(pTipPaid, pAddDates, pStartDate, pEndDate);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool SetVenueDefaultRate(int pRateNameID) {
				try {
					// Rate name IDs of zero or below are refused without touching the venue. For
					// example, 0 returns false and 7 sets rate 7 and returns true.
					if (pRateNameID > 0) {
						BelraBex.SdlCache.ActiveVenueFromDB.SetDefaultRate(pRateNameID);
						return true;
					} else
						return false;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.Structs.ProductsRatesListItemStruct> LoadProductsRatesList(bool pViewDeleted) {
				try {
					return BelraBex.SdhRateNames.LoadProductsRatesList(pViewDeleted);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			#region START TEST CODE FOR HKMOVE
				[HttpGet]
				public List<Housekeeping.HousekeepingItem> GetHouseKeepingRooms() {
					try {
						// Both housekeeping actions in this region go through the Housekeeping
						// alias to BelraBex.Housekeeping and return its lists as they are.
						return Housekeeping.GetRooms();
					} catch (ApplicationException ex) {
						throw new Exception(ex.Message, ex.InnerException);
					}
				}
				[HttpGet]
				public List<Housekeeping.Location> GetHouseKeepingLocations() {
					try {
						return Housekeeping.GetLocations();
					} catch (ApplicationException ex) {
						throw new Exception(ex.Message, ex.InnerException);
					}
				}
			#endregion

			[HttpGet]
			public List<BelraBex.Structs.ManageGroupRow> GetManageGroups(DateTime pDateArrival) {
				try {
					// The controller action is GetManageGroups, and it forwards to GetMangeGroups
					// with the arrival date unchanged.
					return BelraBex.SdhGroupReservation.GetMangeGroups(pDateArrival);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool RemoveGroupNote(int pEmployeeGroupID, int pMasterNoteID, int pNoteID) {
				try {
					return BelraBex.SdlNote.RemoveGroupNote(pEmployeeGroupID, pMasterNoteID, pNoteID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.Structs.Survey GetSurvey(string pBDCReviewID) {
				try {
					// Selects the survey by its string review ID and passes -1 for the numeric
					// survey ID. GetSurvey1 below does the reverse.
					return BelraBex.SdlContact.GetSurvey(pBDCReviewID, -1);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.Structs.Survey GetSurvey1(int pSurveyID) {
				try {
					// Selects the survey by its numeric ID and passes string.Empty where GetSurvey
					// passes the review ID.
					return BelraBex.SdlContact.GetSurvey(string.Empty, pSurveyID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}


			[HttpGet]
			public bool ActiveNotesOnGroup(int pEmployeeGroupID) {
				try {
					return BelraBex.SdlNote.ActiveNotesOnGroup(pEmployeeGroupID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool DeactivateEmployeeGroup(int pEmployeeGroupID, int pActiveUserID) {
				try {
					return BelraBex.SdlEmployeeGroups.Deactivate(pEmployeeGroupID, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdlEmployeeGroup LoadEmployeeGroup(int pEmployeeGroupID) {
				try {
					// Loads the group through the SdlEmployeeGroup constructor that takes its ID,
					// building a new instance on each call.
					return new BelraBex.SdlEmployeeGroup(pEmployeeGroupID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.SdlEmployeeGroup> LoadEmployeeGroups(bool pIsActive) {
				try {
					return BelraBex.SdlEmployeeGroups.LoadGroups(pIsActive);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.SdlEmployeeGroup> LoadAllEmployeeGroups(bool pOnlyActive) {
				try {
					return BelraBex.SdlEmployeeGroups.LoadAll(pOnlyActive);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public int GetReservationProductID(int pResID) {
				try {
					List<int> lProdIDs = BelraBex.SdhReservation.GetProductID(pResID, false);
					// The reservation's first product ID is returned, or -1 when the list is null
					// or empty. For example, [12, 15] gives 12 and an empty list gives -1.
					return BelraBex.SdlCache.ListIsNullOrEmpty(lProdIDs) ? -1 : lProdIDs[0];
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public string GetContactNameSurname(int pContactID) {
				try {
					return BelraBex.SdlContact.GetNameSurname(pContactID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public string GetGuestDisplayName(int pQuoteID) {
				try {
					return BelraBex.SdhQuote.GetGuestDisplayName(pQuoteID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool CopyUsersSecurity(int pFromUserID, int pToUserID) {
				try {
					// Copies security from pFromUserID onto pToUserID. The argument order decides
					// which user is the source.
					return BelraBex.SdhUserSecurity.CopyUsers(pFromUserID, pToUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<int> GetUsersSecurityIDValues(int pUserID) {
				try {
					return BelraBex.SdhUserSecurity.GetUsersSecurityIDValues(pUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<object> CheckYearForMonthRates(int pRateNameID, int pYear) {//For Calendar
				try {
					return BelraBex.SdhMonthRates.CheckYearForMonthRates(pRateNameID, pYear);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool UnLinkRate(int pRateNameID) {
				try {
					return BelraBex.SdhRateNames.UnLinkRate(pRateNameID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public int IsGroupBooking(int pResID) {
				try {
					// Returns the int from IsGroupBooking unchanged, not a bool.
					return BelraBex.SdhReservation.IsGroupBooking(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<int> GetReservationTaxIDs(int pResID) {
				try {
					return BelraBex.SdhTaxes.GetReservationTaxIDs(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<int> GetTaxIDs(int pProductTypeID) {
				try {
					return BelraBex.SdhTaxes.GetTaxIDs(pProductTypeID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
			[HttpGet]
			public List<BelraBex.OverrideRates.Item> GetOverrideRatesList(int pRateNameID, DateTime pDateArrival, int pProductID, int pAdults, int pResID) {
				try {
					// All five arguments are forwarded in the same order to GetOverrideRatesList.
					return BelraBex.OverrideRates.GetOverrideRatesList(pRateNameID, pDateArrival, pProductID, pAdults, pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool IsAccommodationChargeInvoiced(int pResID) {
				try {
					return BelraBex.SdhTransaction.IsAccommodationChargeInvoiced(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool IsDisableSplitRooms(int pConfResID) {
				try {
					return BelraBex.SdhReservation.IsDisableSplitRooms(pConfResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.TaxInfo> GetTaxInfos(int pProductTypeID, int pReservationID) {
				try {
					return BelraBex.SdhTaxes.GetTaxInfos(pProductTypeID, pReservationID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.SplitReservation.ResSplitRoomItem> GetSplitRoomsList(int pProductID, DateTime pDateArrival, DateTime pDateDeparture) {
				try {
					return BelraBex.SplitReservation.GetSplitRoomsList(pProductID, pDateArrival, pDateDeparture);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public ResponseStruct CopyFromOtherMonth(DateTime pRatesDate, DateTime pFromDate, bool pRetainPattern, int pRateNameID,
				bool pIsAccom, int pActiveUserID) {
				try {
					// Forwards both dates, the pattern flag, the rate, the accommodation flag and
					// the acting user in the order CopyFromOtherMonth takes them, and returns its
					// ResponseStruct.
					return BelraBex.SdhMonthRates.CopyFromOtherMonth(pRatesDate, pFromDate, pRetainPattern, pRateNameID, pIsAccom, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.LevyInfo> LoadAllLevies(bool? pIsActive) {
				try {
					// A null pIsActive means no filter. A value keeps only the cached levies whose
					// mIsActive matches it.
					if (pIsActive != null) {
						bool isActive = Convert.ToBoolean(pIsActive);
						// The filtered list is built with LINQ, so only the non-null case produces
						// a new list; the null case returns what SdlCache.Levies gives.
						return BelraBex.SdlCache.Levies.Where(l => l.mIsActive == isActive).ToList();
					} else
						return BelraBex.SdlCache.Levies;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.LinkedRateRule LoadLinkedRateRule(int pRuleID) {
				try {
					return new BelraBex.LinkedRateRule(pRuleID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public string GetRuleDisplayString(int pRuleID) {
				try {
					// Each call builds a new LinkedRateRule from the ID and asks it for its
					// display text. The rule is loaded again even when LoadLinkedRateRule has just
					// fetched it.
					return new BelraBex.LinkedRateRule(pRuleID).GetRuleDisplayString();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool RemoveMonthRate(int pProductID, int pProductTypeID, int pRateNameID, int pActiveUserID) {
				try {
					// RemoveMonthRates is an instance method, so a throwaway SdhMonthRates is
					// created just to call it.
					return new BelraBex.SdhMonthRates().RemoveMonthRates(pProductID, pProductTypeID, pRateNameID, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.SdhAccountRates.AccountRateVals> GetAccountRatesList(int pRateNameID) {
				try {
					return BelraBex.SdhAccountRates.GetAccountRatesList(pRateNameID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool RateOnAccount(int pAccID, int pRateNameID) {
				try {
					// The account ID goes to the SdhAccountRates constructor and the rate name ID
					// to RateOnAccount, so the two IDs are not interchangeable.
					return new BelraBex.SdhAccountRates(pAccID).RateOnAccount(pRateNameID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdhRateName GetDefaultReservationRate() {
				try {
					// Reads the default reservation rate name ID held by the active venue and
					// loads that rate name.
					return BelraBex.SdhRateNames.LoadRateName(BelraBex.SdlCache.ActiveVenueFromDB.DefaultReservationRateNameID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.Structs.ComboStruct> GetSubCategories(int pCategoryID) {
				try {
					return BelraBex.SdhProductTypes.GetSubCategories(pCategoryID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.Structs.ComboStruct> GetCategories(int pCheckStorageAreaID) {
				try {
					return BelraBex.SdhProductTypes.GetCategories(pCheckStorageAreaID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public BelraBex.SdhMonthRates LoadMonthRates(int pRateNameID, int pMonth, int pYear) {
				try {
					// The month rates are built for the given month, year and rate first, because
					// CheckForEmptyRates works on that instance.
					BelraBex.SdhMonthRates sdlMonthRates = new BelraBex.SdhMonthRates(pMonth, pYear, pRateNameID);

					// CheckForEmptyRates takes the instance by ref, so it can replace
					// sdlMonthRates. The object returned is whatever the variable holds after that
					// call.
					BelraBex.SdhMonthRates.CheckForEmptyRates(ref sdlMonthRates, pRateNameID, pMonth, pYear);

					return sdlMonthRates;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public ResponseStruct ChangeRateIsActive(int pRateNameID, bool pIsActive) {
				try {
					// Sets the rate's active flag to pIsActive and returns SetIsActive's
					// ResponseStruct unchanged.
					return BelraBex.SdhRateNames.SetIsActive(pRateNameID, pIsActive);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public ResponseStruct SetVenueDefaultReservationRate(int pRateNameID, bool pIsConference) {
				try {
					// Acts on the active venue from SdlCache; pIsConference is passed along with
					// the rate name ID.
					return BelraBex.SdlCache.ActiveVenueFromDB.SetDefaultReservationRate(pRateNameID, pIsConference);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<BelraBex.Structs.RoomRatesListItemStruct> LoadRoomRatesList(bool pViewDeleted) {
				try {
					return BelraBex.SdhRateNames.LoadRoomRatesList(pViewDeleted);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			//Used In New Room Rate
			[HttpGet]
			public BelraBex.SdhRateName LoadNewRateName() {
				try {
					// Returns a blank SdhRateName from its parameterless constructor, for a rate
					// that has not been saved yet.
					return new BelraBex.SdhRateName();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ProductTypeInfo> GetProductTypesInfo(bool pAccomOnly) {
				try {
					return BelraBex.SdhProductTypes.GetProductTypesInfo(pAccomOnly);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool IsValidInvoiceDate(DateTime pDateTime) {
				try {
					return BelraBex.SdhInvoice.IsValidInvoiceDate(pDateTime);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public DateTime GetLastClosedAccountingDate() {
				try {
					return BelraBex.SdlAccountingExports.GetLastClosedAccountingDate();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			/// <summary>
			/// Checks whether the document that is to be credit noted is already linked to a credit note that has not been cancelled.
			/// </summary>
			/// <param name="pInvoiceID"></param>
			[HttpGet]
			public bool CreditNoteExistsOnInvoice(int pInvoiceID) {
				try {
					// Invoice IDs of zero or below return false without a database query.
					if (pInvoiceID <= 0)
						return false;

					// Counts transactions not yet cancelled (Cancel_TransactionID IS NULL) that
					// point at this invoice as a credit note. Because pInvoiceID is an int, only
					// digits and a sign can reach the SQL text. For invoice 57, the clause ends
					// "CreditNote_InvoiceID = 57", and a count of 1 returns true.
					return SBase.Utils.CountRows("SdTransactions", "WHERE Cancel_TransactionID IS NULL AND CreditNote_InvoiceID = " + pInvoiceID.ToString()) > 0;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool MayCreditNoteInvoice(int pInvoiceID, int pActiveUserID) {
				try {
					return BelraBex.SdhInvoice.MayCreditNoteInvoice(pInvoiceID, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.InvoiceViewStruct> LoadInvoicesView(int pID, bool pIsAccount, bool pIsGroup, bool pShowCancel) {
				try {
					return BelraBex.SdhInvoice.LoadInvoicesView(pID, pIsAccount, pIsGroup, pShowCancel);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public int CountAccountInvoicesOnReservation(int pResID) {
				try {
					return BelraBex.SdhInvoice.CountAccountInvoicesOnReservation(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			//Used In AccInvoices.aspx 20130201
			[HttpGet]
			public int CountGuestInvoicesOnReservation(int pResID) {
				try {
					return BelraBex.SdhInvoice.CountGuestInvoicesOnReservation(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}


			//Used In AccInvoices.aspx 20130201
			[HttpGet]
			public BelraBex.SdhInvoice LoadInvoice1(int pInvID) {
				try {
					BelraBex.SdhInvoice i = new BelraBex.SdhInvoice();
					// An ID of zero or below returns the empty SdhInvoice created above. A
					// positive ID returns whatever LoadInvoice1 gives, which need not be that same
					// instance.
					if (pInvID > 0)
						return i.LoadInvoice1(pInvID);

					return i;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			// End AccInvoices.aspx


			[HttpGet]
			public string GetGuestName(int pResID) {
				try {
					// Looks up the guest name by reservation ID, unlike GetGuestDisplayName above,
					// which takes a quote ID.
					return BelraBex.SdhReservation.GetGuestName(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool AddGroupToConference(int pConfResID, int pGroupResID, int pActiveUserID) {
				try {
					// The conference reservation comes first and the group reservation second,
					// followed by the acting user.
					return BelraBex.SdhGroupReservation.AddGroupToConference(pConfResID, pGroupResID, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ConfListStruct> GetActiveConferences() {
				try {
					return BelraBex.SdhReservation.GetActiveConferences();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool ReservationTaxIDsSelected(int pResID) {
				try {
					// The controller action name is spelled ReservationTaxIDsSelected, while the
					// call forwards to ReservervationTaxIDsSelected.
					return BelraBex.SdhTaxes.ReservervationTaxIDsSelected(pResID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public ResponseStruct MakeMasterRoom(int pReservationID, bool pCancelInvoices, string pCancelReason, int pActiveUserID) {
				try {
					// The cancel flag and the reason are passed along as given; this action does
					// not check the reason text.
					return BelraBex.SdhGroupReservation.MakeMasterRoom(pReservationID, pCancelInvoices, pCancelReason, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public ResponseStruct RemoveFromGroup(int pReservationID, int pActiveUserID) {
				try {
					return BelraBex.SdhGroupReservation.RemoveFromGroup(pReservationID, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public bool AllocateAccommodation(int pResID, int pProductID, int pActiveUserID) {
				try {
					return BelraBex.SdhTransaction.AllocateAccommodation(pResID, pProductID, pActiveUserID);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
		#endregion

		#region Lookups of the reservation form
			/// <summary>
			/// ID and name of each row of a lookup table, the active ones only when pActiveOnly.
			/// </summary>
			private static List<Structs.ComboStruct> lookupList(string pTable, string pIDColumn, string pNameColumn, bool pActiveOnly) {
				// Builds SELECT id,name FROM table, with an IsActive filter only when pActiveOnly
				// is set, ordered by the name column. For example, ("SdlTitles", "TitleID",
				// "Name", false) gives "SELECT TitleID,Name FROM SdlTitles ORDER BY Name". The
				// table and column names are joined into the SQL text, while @IsActive is always
				// passed with true, even when the SQL has no filter.
				return BelraBex.SdlCache.LoadList("SELECT " + pIDColumn + "," + pNameColumn + " FROM " + pTable + (pActiveOnly ? " WHERE IsActive=@IsActive" : "") + " ORDER BY " + pNameColumn,
					(db, r) => new Structs.ComboStruct { ID = db.SQLGetId(r, 0), Text = db.SQLGetString(r, 1) }, "@IsActive", true);
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetAllMarketCategories(bool pActiveOnly) {
				try {
					// Only the market categories table goes through GetSharedTableName; every
					// other lookup below passes its table name directly.
					return lookupList(BelraBex.SdlCache.GetSharedTableName("SdlMarketCategories"), "MarketCategoryID", "Name", pActiveOnly);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetAllReservationText3s(bool pActiveOnly) {
				try {
					return lookupList("SdlReservationText3s", "ReservationText3ID", "Name", pActiveOnly);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetReservationReasons(bool pActiveOnly) {
				try {
					return lookupList("SdlReservationReasons", "ReservationReasonID", "Description", pActiveOnly);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetReferals() {
				try {
					return lookupList("SdlReferals", "ReferalID", "Name", false);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetLookupTitles() {
				try {
					return lookupList("SdlTitles", "TitleID", "Name", false);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetAllContactText1s() {
				try {
					return lookupList("GarletorContactText1s", "ContactText1ID", "Name", false);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			[HttpGet]
			public List<Structs.ComboStruct> GetAllContactText2s() {
				try {
					return lookupList("GarletorContactText2s", "ContactText2ID", "Name", false);
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			/// <summary>
			/// The room with its housekeeping status and the status's colours.
			/// </summary>
			[HttpGet]
			public Structs.RoomStatusStruct GetRoomStatus(int pProductID) {
				try {
					// The LEFT JOIN still returns a product that has no matching status row. The
					// back and fore colours are read as int ARGB values through Color.FromArgb.
					// FirstOrDefault gives the type's default when no product has the requested
					// ID.
					return BelraBex.SdlCache.LoadList("SELECT P.ProductID,P.Name,P.Description,P.ProductStatusID,S.BackColor,S.ForeColor FROM SdlProducts P LEFT JOIN SdlProductStatuses S ON S.ProductStatusID=P.ProductStatusID WHERE P.ProductID=@ProductID",
						(db, r) => new Structs.RoomStatusStruct {
							ProductID = db.SQLGetId(r, 0), ProductName = db.SQLGetString(r, 1), ProductDescription = db.SQLGetString(r, 2), ProductStatusID = db.SQLGetId(r, 3),
							ProductStatusBackColor = System.Drawing.Color.FromArgb(db.SQLGetZeroId(r, 4)), ProductStatusForeColor = System.Drawing.Color.FromArgb(db.SQLGetZeroId(r, 5))
						}, "@ProductID", pProductID).FirstOrDefault();
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}

			/// <summary>
			/// The venue served, as SdVenues holds it now.
			/// </summary>
			[HttpGet]
			public BelraBex.SdlVenueInfo GetVenue() {
				try {
					// Returns the cached ActiveVenueFromDB as it stands; SetVenueForexDate calls
					// this action to reach the venue it updates.
					return BelraBex.SdlCache.ActiveVenueFromDB;
				} catch (ApplicationException ex) {
					throw new Exception(ex.Message, ex.InnerException);
				}
			}
		#endregion
	}
}
