/*
 * Exposes operations of the BelraBex, ChannelManagement and SPMS2CRS libraries as ASP.NET Web API
 * actions on one controller class that is split across several files. Each action takes posted or
 * query-bound values and passes them to a static method or an object's instance method in those
 * libraries. The result is returned to the caller as is, with little logic of its own. A few
 * actions add steps: forcing a web-only flag, capturing a contact's prior state for activity logs,
 * reloading the shared user list before a login check, or gating a no-show upload on channel and
 * arrival date. State shared between requests sits on SdlCache, which several actions read or
 * replace. Every action wraps its call in a try/catch that rethrows a new Exception. Most catch
 * only ApplicationException, while some catch any exception type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using BelraBex;
using ChannelManagement;
using SPMS2CRS;
using Newtonsoft.Json;
using System.Web;
using BelraBex.Structs;
using System.Net.Http.Headers;
using WEBHOST.Attributes;

namespace WEBHOST {
    public partial class WEBController : ApiController {
        [HttpPost]
        public bool SendEmail(Email pEmail) {
            try {
                // The posted Email goes straight to SdlMapiEmail.SendServer and its boolean is
                // returned; this action adds no checks, so a null or partly bound pEmail reaches
                // that call as it stands.
                return BelraBex.SdlMapiEmail.SendServer(pEmail);
            }
            catch (ApplicationException e) {
                // Only ApplicationException is caught; any other exception type leaves the action
                // unchanged. The new Exception takes e.Message and e.InnerException, so its inner
                // exception is null when e had none. The same pattern repeats in the other
                // handlers that catch ApplicationException.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        [HttpPost]
        public bool SaveUser(SdlUser pUser) {
            try {
                // The result is whatever the user object's own Save reports; unlike UserExist,
                // this action does not reload the user list on SdlCache.
                return pUser.Save();
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        [HttpPost]
        public bool SaveHTMLDoc(BelraBex.SdhHTMLDoc pHTMLDoc) {
            try {
                // WebOnly is set to true before saving, overriding any value the client sent, so
                // every document saved through this action carries that flag.
                pHTMLDoc.WebOnly = true;
                return pHTMLDoc.Save();
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        [HttpPost]
        public SdlReservationReason SaveReservationReason(SdlReservationReason pReservationReason) {
            try {
                // Save's own return value is discarded; the posted object itself is returned
                // instead, carrying whatever state Save leaves on it.
                pReservationReason.Save();
                return pReservationReason;
            }catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        [HttpPost]
        public bool CompleteEmployeeTaskNotes(object[] pObject) {
            try {
                // pObject[0] must hold JSON text for an integer list; for example the string
                // "[4,9]" yields the IDs 4 and 9. A null first element makes ToString throw a
                // NullReferenceException, which the handler below does not catch.
                List<int> _ids = (List<int>)getClassFromJSon<List<int>>(pObject[0].ToString());
                // The second element is read as an int with Convert.ToInt32, which accepts a
                // number or numeric string; an array shorter than two elements throws
                // IndexOutOfRangeException before the Dashboard call.
                int _activeUserID = Convert.ToInt32(pObject[1]);
                // The parsed ID list and the user ID are handed to
                // Dashboard.CompleteEmployeeTaskNotes, whose boolean is returned unchanged.
                return Dashboard.CompleteEmployeeTaskNotes(_ids,_activeUserID);
            }catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        [HttpPost]
        public int UserExist(object[] pObject) {
            try {
                // Name and password are positional, element 0 then element 1; a client that swaps
                // them has the wrong pair checked.
                string _name = pObject[0].ToString();
                string _password = pObject[1].ToString();
                // The user list on SdlCache is replaced with a fresh SdlUsers.LoadAll result on
                // every call, before the existence check, so this action also rewrites state that
                // other requests read.
                SdlCache.Users = SdlUsers.LoadAll("");
                // The int from SdlUsers.Exist is returned unchanged; this action gives no meaning
                // of its own to any value.
                return SdlUsers.Exist(_name, _password);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }

        }
        [HttpPost]
        public bool SetIsActive(BelraBex.Structs.ActivateDataTableItem pObject) {
            try {
                // The Type member is cast to int, so SdlCache.SetIsActive receives its numeric
                // value along with the ID list and the target flag.
                return SdlCache.SetIsActive((int)pObject.Type, pObject.IDs, pObject.IsActive);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        
        [HttpPost]
        public bool UpdateRoomStatus(int pProductID, int pProductStatusID) {
            try {
                // Despite the action name, the call updates a product status by product ID; both
                // IDs pass through without checks here.
                return SdhProduct.UpdateProductStatus(pProductID, pProductStatusID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // CheckEnforcedFieldsText
        [HttpPost]
        public string CheckEnforcedFieldsText(SdlContact pContact) {
            try {
                // Returns the text built by the contact's own CheckEnforcedFieldsText; the contact
                // is not saved by this action.
                return pContact.CheckEnforcedFieldsText();
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingSetupLogo
        [HttpPost]
        public bool SaveOnlineOrderingSetupLogo(BelraBex.OnlineOrderingSetupLogo pLogo) {
            try {
                // The logo object is passed to the static save on its own type, and that boolean
                // is returned.
                return BelraBex.OnlineOrderingSetupLogo.SaveOnlineOrderingSetupLogo(pLogo);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingSetupAddressBackGround
        [HttpPost]
        public bool SaveOnlineOrderingSetupAddressBackGround(BelraBex.OnlineOrderingSetupAddressBackGround pBackground) {
            try {
                // Same pass-through as the logo action, using the static save on
                // OnlineOrderingSetupAddressBackGround.
                return BelraBex.OnlineOrderingSetupAddressBackGround.SaveOnlineOrderingSetupAddressBackGround(pBackground);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        //SaveProductsList
        [HttpPost]
        public bool SaveProductsList(List<OnlineOrderingProduct> pProduct) {
            try {
                // The whole posted list is saved in one call to
                // OnlineOrderingProducts.SaveProductsList.
                return BelraBex.OnlineOrderingProducts.SaveProductsList(pProduct);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingProductFromAdd
        [HttpPost]
        public int SaveOnlineOrderingProductFromAdd(OnlineOrderingProduct.OnlineOrderingProd pProduct) {
            try {
                // Returns the int produced by OnlineOrderingProduct.SaveAddedProd for the newly
                // added product.
                return OnlineOrderingProduct.SaveAddedProd(pProduct);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveCategoryToTerminal
        [HttpPost]
        public bool SaveCategoryToTerminal(List<BelraBex.Structs.CategoryStoragePrinter> pCat, int pTerminalID) {
            try {
                // The category list and terminal ID are forwarded together, so every category in
                // pCat is saved against the one terminal.
                return BelraBex.OnlineOrderingProduct.SaveCategoryToTerminal(pCat, pTerminalID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingDisplaySequenceCategories
        [HttpPost]
        public bool SaveOnlineOrderingDisplaySequenceCategories(List<OnlineOrderingProducts.SaveCategories> pCategoryDisplay) {
            try {
                // Category display order is saved from the posted list through
                // OnlineOrderingProducts.SaveDisplaySequenceCategories.
                return BelraBex.OnlineOrderingProducts.SaveDisplaySequenceCategories(pCategoryDisplay);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingDisplaySequenceSubCategories
        [HttpPost]
        public bool SaveOnlineOrderingDisplaySequenceSubCategories(List<OnlineOrderingProducts.SaveCategories> pSubCategoryDisplay) {
            try {
                // Uses the same SaveCategories element type as the category action, but routes it
                // to the sub-category save.
                return BelraBex.OnlineOrderingProducts.SaveDisplaySequenceSubCategories(pSubCategoryDisplay);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingSetupSettings
        [HttpPost]
        public bool SaveOnlineOrderingSetupSettings(OnlineOrderingSetup pSettings) {
            try {
                // The settings object goes to the static OnlineOrderingSetup.Save rather than an
                // instance Save.
                return BelraBex.OnlineOrderingSetup.Save(pSettings);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SaveOnlineOrderingOperatingHours
        [HttpPost]
        public bool SaveOnlineOrderingOperatingHours(OnlineOrderingOperatingHours pHours) {
            try {
                // Operating hours are saved through OnlineOrderingSetup, not through an hours type
                // of their own.
                return BelraBex.OnlineOrderingSetup.SaveOnlineOrderingOperatingHours(pHours);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // LoadLordaliaWebAttachments
        [HttpPost]
        public List<SdlAttachment.ResAttachmentsDatatableView> LoadLordaliaWebAttachments(int pResID, int pAccountID, int pContactID, bool pAttachmentIsNull, SdlAttachment pAtt) {
            try {
                // All five values, including the null-attachment flag and the posted attachment,
                // are forwarded in order to SdlAttachment.LoadLordaliaWebAttachments.
                return SdlAttachment.LoadLordaliaWebAttachments(pResID, pAccountID, pContactID, pAttachmentIsNull, pAtt);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // GetDepositPercFromRes
        [HttpPost]
        public float GetDepositPercFromRes(SdhReservation pRes) {
            try {
                // The percentage is worked out by SdlCache.GetDepositPerc from the posted
                // reservation and returned as a float.
                return SdlCache.GetDepositPerc(pRes);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // PostLordaliaWebAttachmentFile
        [HttpPost]
        public bool PostLordaliaWebAttachmentFile(int pAccountID, int pContactID, int pReservationID, int pActiveUserID, SdlAttachment.PostedFile pFile) {
            try {
                // Account, contact, reservation and user IDs travel with the posted file to
                // SdlAttachment, which returns the boolean reported here.
                return SdlAttachment.PostLordaliaWebAttachmentFile( pAccountID, pContactID, pReservationID, pActiveUserID, pFile);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // SearchFilter
        [HttpPost]
        public List < ReservationSearchFilter.SearchResultsModel > SearchFilter(ReservationSearchFilter.SearchFields pSearchFields) {
            try {
                // The posted search fields are handed whole to ReservationSearchFilter.Search, and
                // its result list is returned.
                return ReservationSearchFilter.Search(pSearchFields);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //CashupButtonMessage
        [HttpPost]
        public BelraBex.Structs.CashUpResponseStruct CashupButtonMessage(List<BelraBex.Cashup.UsersModel> pUsersSelected, bool pSingleUser, int pActiveUserID,int pUserID) {
            try {

                // The selected users, the single-user flag and two user IDs go in this order to
                // Cashup.CashupButtonMessage, whose response struct is returned.
                return BelraBex.Cashup.CashupButtonMessage(pUsersSelected, pSingleUser,pActiveUserID,pUserID);
            } catch (Exception e ) {
                // This handler catches every exception type, not only ApplicationException, so
                // framework errors such as a null reference are also rewrapped as a plain
                // Exception.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //CashupButton
        [HttpPost]
        public ResponseStruct CashupButton(List<int> pUserIDs, int pActiveUserID, int pUserID,decimal ptotalCashOnHand) {
            try {

                // The cash total is a decimal and passes through without rounding; pUserIDs and
                // the two single user IDs keep the order Cashup.CashupButton takes.
                return BelraBex.Cashup.CashupButton(pUserIDs, pActiveUserID, pUserID,ptotalCashOnHand);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //loadCashUpManagement
        [HttpPost]
        public List<BelraBex.CashupManagement.CashupManagementUsers> loadCashUpManagement(BelraBex.CashupManagement.CashUpManagementData pData) {
            try {

                // The posted filter data goes to CashupManagement.loadCashUpManagement, and its
                // list of user rows is returned.
                return BelraBex.CashupManagement.loadCashUpManagement(pData);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //GetAccountingReconBalances
        [HttpGet]
        public AccountingReconStruct GetAccountingReconBalances(int pAccountingLedgerReconID)
        {
            try
            {
                // Routed as GET, so by default Web API binds the recon ID from the query string;
                // the balances come from DayEndAnalysisClass.
                return DayEndAnalysisClass.GetAccountingLedgerBalances(pAccountingLedgerReconID);
            }
            catch (ApplicationException e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //UpdateReconBalances
        [HttpGet]
        public bool UpdateReconBalances(int pReconID, decimal pOpeningBalance, decimal pDebtorLedgerOpening)
        {
            try
            {
                // Routed as GET, so by default all three values bind from the query string, for
                // example ?pReconID=5&pOpeningBalance=100.50&pDebtorLedgerOpening=0; both decimals
                // are forwarded unchanged to SdlMonthEnds.
                return SdlMonthEnds.UpdateReconBalances(pReconID, pOpeningBalance, pDebtorLedgerOpening);
            }
            catch (ApplicationException e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        // Load the view to display invoice details and all payments made to it
        [HttpPost]
        public List<BelraBex.Structs.AllocInvoiceTransDetail> LoadTransInvoicesView (BelraBex.SdhInvoice pInvoice, bool pCheckShowAllocations) {
            try {
                // The posted invoice and the show-allocations flag go to
                // SdhInvoice.LoadTransInvoicesView, which builds the detail rows returned here.
                return SdhInvoice.LoadTransInvoicesView(pInvoice, pCheckShowAllocations);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Change the invioce transaction date
        [HttpPost]
        public BelraBex.Structs.ResponseStruct InvoiceTransViewDateChange(BelraBex.Structs.UpdateInvoiceTransactionDate pData, int pActiveUserID) {
            try {

                // The posted date-change struct is passed on whole and the response struct
                // returned as is; like the cash-up actions, this handler catches every exception
                // type.
                return SdhInvoice.InvoiceTransViewDateChange(pData);
            } catch (Exception e) {
                throw new Exception (e.Message, e.InnerException);
            }
        }

        //Remove the allocation from view in invoice trans
        [HttpPost]
        public BelraBex.Structs.ResponseStruct RemoveAllocationViewInvoiceTrans (BelraBex.SdhInvoice pInvoice) {
            try {
                // The posted invoice goes to SdhInvoice.RemoveAllocationViewInvoiceTrans, and its
                // response struct is returned.
                return SdhInvoice.RemoveAllocationViewInvoiceTrans(pInvoice);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //SearchContact
        [HttpPost]
        public List<BelraBex.ContactSearch.SearchContactResultModel> SearchContact(ContactSearch.ContactSearchFields pContactSearchFields, bool pMatchExact) {
            try {
                // pMatchExact goes with the search fields to ContactSearch.SearchContact, which
                // produces the result models.
                return ContactSearch.SearchContact(pContactSearchFields,pMatchExact);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //SaveContact
        [HttpPost]
        public int SaveContact(BelraBex.SdlContact pContact, int pResID, int pActiveUserID) {
            try {
                // Created from the contact ID before Save runs, so it reflects whatever that
                // constructor reads before this save changes anything; creating it after Save
                // would lose that prior state.
                SdlContact _oldContact = new SdlContact(pContact.ContactID);
                // The user ID is passed to Save, and on false no activity log is written.
                if (pContact.Save(pActiveUserID)) {
                    // A reservation ID of zero or more triggers activity logging with both the new
                    // and the earlier contact objects; a negative value such as -1 saves the
                    // contact without that log.
                    if (pResID >= 0) {
                        ContactSearch.DoContactActivityLogs(pContact, _oldContact, pResID, pActiveUserID);
                    }
                    // The ContactID is read after Save, so the caller gets the value the object
                    // holds once saved.
                    return pContact.ContactID;
                }else {
                    // -1 marks a Save that returned false; exceptions go through the handler below
                    // instead.
                    return -1;
                }
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //ContactSearchSave
        [HttpPost]
        public int ContactSearchSave(BelraBex.ContactSearch.ContactSearchFields pContactSearchFields) {
            try {
                // Returns the int from ContactSearch.SaveContactInfo for the posted search fields.
                return ContactSearch.SaveContactInfo(pContactSearchFields);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //CancelTransaction
        [HttpPost]
        public bool CancelTransaction(SdhTransaction pTran, string pReason, int pActiveUserID) {
            try {
                // The cancel runs on the posted transaction object itself, with the reason and
                // user ID passed to its own CancelTransaction.
                return pTran.CancelTransaction(pReason, pActiveUserID);
            }
            catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Cancel reservation transactions
        [HttpPost]
        public BelraBex.Structs.ReservationTransCanceledStruct CancelReservationTransactions(List<int> pTranIDs, string pReason, int pReservationID, int pActiveUserID) {
            try {
                // Unlike CancelTransaction, this action takes only transaction IDs and cancels
                // them as a batch for one reservation.
                return SdhTransaction.CancelReservationTransactions(pTranIDs, pReason, pReservationID, pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        
        //New no show
        [System.Web.Http.HttpPost]
        public ResponseStruct NoShowRemoveFromGroup(SdhReservation pReservation, int pActiveUserID) {
            try {

                // Delegates to SdhGroupReservation.NoShowRemoveFromGroup; every exception type is
                // caught and rewrapped.
                return SdhGroupReservation.NoShowRemoveFromGroup(pReservation,pActiveUserID);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Group No show if user chooses not to remove from group
        [System.Web.Http.HttpPost]
        public ResponseStruct NoShowGroupResult(SdhReservation pReservation, int pActiveUserID) {
            try {

                // Same arguments as NoShowRemoveFromGroup, routed to
                // SdhGroupReservation.NoShowGroupResult instead.
                return SdhGroupReservation.NoShowGroupResult(pReservation,pActiveUserID);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Upload booking.com reports
        [System.Web.Http.HttpPost]
        public bool NoShowUploadBookingComReports(SdhReservation pReservation, int pActiveUserID) {
            try {
                // Only reservations whose ChannelID equals the numeric value of
                // Enums.ChannelID.Booking go further; any other channel falls through to return
                // false without an upload.
                if (pReservation.ChannelID == Convert.ToInt32(BelraBex.Enums.ChannelID.Booking)) {
                    // Both tests use date parts only: arrival must be before today, and arrival
                    // plus three days must be after today. If today is day 10, arrival on day 8 or
                    // 9 passes; day 7 gives day 10, which is not after today; arrival on day 10
                    // fails the first test. DateTime.Today is the server's local date.
                    if ((pReservation.DateArrival.AddDays(3).Date > DateTime.Today.Date) && (pReservation.DateArrival.Date < DateTime.Today.Date)) {
                        //3 Days after "No show date" is the UploadDate
                        return SdlCache.PMS2WEB.UploadBookingComReports(pReservation.DateDeparture, pReservation.AccommodationTotal, pReservation.WebResNumber, pReservation.ReservationID, pReservation.VenueID, 3);
                    }
                }
                // false here covers both the wrong channel and an arrival outside the window; when
                // the upload does run, its own boolean is returned instead.
                return false;
            }catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        [System.Web.Http.HttpPost]
        public List<BelraBex.Structs.ReservationMoveDetail> ReservationMoveContactDetails(SdhReservation pRes, int pActiveUserID) {
            try {

                // Passes the reservation and user ID to
                // SdhGroupReservation.ReservationMoveContactDetails and returns its detail list.
                return SdhGroupReservation.ReservationMoveContactDetails(pRes, pActiveUserID);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        
        //Remove contact from reservation
        [System.Web.Http.HttpPost]
        public bool RemoveContactFromReservation(SdhReservation pReservation, int pContactID, int pActiveUserID) {
            try {
                // The reservation is passed by ref, so SdlCache.RemoveContactFromReservation may
                // change or replace the object that is logged and saved next.
                if (SdlCache.RemoveContactFromReservation(ref pReservation, pContactID)) {
                    // The guest's name is looked up by contact ID for the log text. The entry is
                    // written before Save, so it exists even if Save then returns false.
                    SdlActivityLog.AddActivity("User deleted guest " + SdlContact.GetNameSurname(pContactID) + " from reservation", BelraBex.Enums.ActivityCategory.Default, pReservation.ReservationID, pActiveUserID);
                    // The reservation is saved only after a successful removal, and the boolean
                    // from that Save becomes the result.
                    return pReservation.Save(pActiveUserID);
                } else {
                    // Reached when the removal call returns false; nothing is logged or saved.
                    return false;
                }
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }

        }

        //Reservation Copy load rooms
        [System.Web.Http.HttpPost]
        public List<BelraBex.Structs.LoadRoomsDataTable> ReservationCopyLoadRooms(BelraBex.Structs.ReservationCopyloadParams pDate) {
            try {
                // The posted load parameters go to SdhGroupReservation.ReservationCopyLoadRooms,
                // and its room rows are returned.
                return SdhGroupReservation.ReservationCopyLoadRooms(pDate);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Copy reservation
        [System.Web.Http.HttpPost]
        public BelraBex.Structs.ResponseStruct CopyReservation(BelraBex.SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID) {
            try {
                // Arrival and departure dates arrive as strings and are passed unparsed, with the
                // product ID and group flag, to SdhGroupReservation.CopyReservation.
                return SdhGroupReservation.CopyReservation(pRes,pArrivalDate,pDepartureDate,pProdID,pAddResToGroup,pActiveUserID);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Load activities
        [System.Web.Http.HttpPost]
        public List<SdlActivityLog.ActivityDatatableView> ActivitiesLoadWeb(List<ActivityDetails> pActivities, int pCategoryID, int pUserID) {
            try {

                // The posted activity list, category ID and user ID go to
                // SdlActivityLog.ActivitiesLoadWeb, which builds the view rows.
                return SdlActivityLog.ActivitiesLoadWeb(pActivities,pCategoryID,pUserID);
            }catch (Exception e ) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        [HttpPost]
        public ResponseStruct UploadLordaliaChannelAgents(int pVenueID, int pChannelID, List<SdlAgent> pAgents) {
            try {
                // A Lordalia channel object is built for this venue and channel on each call and
                // used once to upload the posted agents.
                return new ChannelManagement.Channels.Lordalia(pVenueID, pChannelID).UploadAgents(pAgents);
            } catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //SaveOnlineOrder
        [System.Web.Http.HttpPost]
        public int SaveOnlineOrder(OnlineOrder pOrder) {
            try {
                // The order's lower-case save reports success; on true, the OrderID read after
                // save is returned.
                if (pOrder.save()) {
                    return pOrder.OrderID;
                }else {
                    // -1 marks a failed save, the same convention as SaveContact.
                    return -1;
                }
            }catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Create restaurant POSTable
        [System.Web.Http.HttpPost]
        public string CreateOnlineOrderPOSTable(BelraBex.OnlineOrder pOrder) {
            try {

                // Only OrderID is taken from the posted order; a new OnlineOrder is built from
                // that ID, so other posted fields play no part in the conversion.
                return new OnlineOrder(pOrder.OrderID).ConvertToPOSTable();
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //LoadOnlineReservations
        [System.Web.Http.HttpPost]
        public List<BelraBex.Structs.ReservationManagementStruct> LoadOnlineReservations(BelraBex.Structs.ReservationManagementFilterStruct pFilterData) {
            try {
                // The filter struct goes to SdhReservation.LoadOnlineReservations, and its list is
                // returned.
                return BelraBex.SdhReservation.LoadOnlineReservations(pFilterData);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //RemoveAllocations
        [HttpPost]
        public bool RemoveAllocations(List<Allocation> pAllocations, int pActiveUserID) {
            try {
                // Removes the posted allocations in one call, tagging the change with the user ID.
                return BelraBex.AllocationsClass.RemoveAllocations(pAllocations, pActiveUserID);
            }catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //SaveAllocations
        [HttpPost]
        public bool SaveAllocations(List<Allocation> pAllocations, int pActiveUserID) {
            try {
                // Mirror of RemoveAllocations, with the same list type routed to
                // AllocationsClass.SaveAllocations.
                return BelraBex.AllocationsClass.SaveAllocations(pAllocations,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //MoveReservationToTempStorage
        [System.Web.Http.HttpPost]
        public BelraBex.Structs.ResponseStruct MoveReservationToTempStorage(List<int> pReservationIDs, int pActiveUserID) {
            try {

                // The reservation IDs are moved as one batch by
                // TempStorageClass.MoveToTempStorage, whose response struct is returned.
                return BelraBex.TempStorageClass.MoveToTempStorage(pReservationIDs,pActiveUserID);
            }catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //RemoveBlockedRooms
        [System.Web.Http.HttpPost]
        public bool RemoveBlockedRooms(List<BelraBex.Structs.BlockedReservation> pBlockedRooms, int pActiveUserID) {
            try {

                // The posted blocked-room list goes to BlockedRoomsClass.RemoveBlockedRooms with
                // the user ID.
                return BelraBex.BlockedRoomsClass.RemoveBlockedRooms(pBlockedRooms,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //ChangeDates
        [System.Web.Http.HttpPost]
        public bool ChangeBlockedRoomsDates(List<BelraBex.Structs.BlockedReservation> pBlockedRooms, DateTime pFromDate, DateTime pToDate, int pActiveUserID) {
            try {

                // The new from and to dates apply to every room in the posted list through
                // BlockedRoomsClass.ChangeDates.
                return BelraBex.BlockedRoomsClass.ChangeDates(pBlockedRooms, pFromDate, pToDate, pActiveUserID);
            }
            catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //SaveBlockedRooms
        [System.Web.Http.HttpPost]
        public bool SaveBlockedRooms(List<BelraBex.Structs.BlockedReservation> pBlockedRooms,Enums.ShAppTypes pCurrentApp, int pActiveUserID ) {
            try {

                // The calling application type is passed along with the rooms to
                // BlockedRoomsClass.BlockRooms.
                return BelraBex.BlockedRoomsClass.BlockRooms(pBlockedRooms,pCurrentApp, pActiveUserID);
            }
            catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //SaveCalendarDisplayRates
        [System.Web.Http.HttpPost]
        public bool SaveCalendarDisplayRates(List<int> pRateNameIDs,int pActiveUserID) {
            try {
                // This handler catches every exception type while saving the calendar rate IDs
                // through ChannelManagement.Rates.
                return ChannelManagement.Rates.UpdateCalendarDisplayRates(pRateNameIDs, pActiveUserID);
            }
            catch (Exception e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //DeActivateRateRules
        [System.Web.Http.HttpPost]
        public bool DeActivateRateRules(List<int> pRateRuleIDs, int pPublicRateID, int pVenueID, int pChannelID, int pActiveUserID) {
            try {
                // All five values are forwarded in order to the static Rates.DeActivateRateRules.
                return ChannelManagement.Rates.DeActivateRateRules(pRateRuleIDs, pPublicRateID, pVenueID, pChannelID, pActiveUserID);
            }
            catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        [System.Web.Http.HttpPost]
        public bool UploadRateRules(ChannelManagement.Rates.RateRules pData,int pVenueID,int pChannelID,int pActiveUserID) {
            try {
                // The posted rate-rule data, venue, channel and user ID go to the static
                // Rates.UploadRateRules.
                return ChannelManagement.Rates.UploadRateRules(pData,pVenueID,pChannelID,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        // UploadLordaliaChannelSpecials
        [HttpPost]
        public ResponseStruct UploadLordaliaChannelSpecials(List<ChannelManagement.Channels.Lordalia.LordaliaActiveSpecial> pSpecials, int pVenueID,int pChannelID, int pActiveUserID) {
            try {
                // Specials are uploaded through the static Lordalia.UploadSpecials rather than a
                // channel instance as in the agents action.
                return ChannelManagement.Channels.Lordalia.UploadSpecials(pSpecials, pVenueID, pChannelID, pActiveUserID);
            } catch ( ApplicationException ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        // UploadLordaliaChannelExtraProducts
        [HttpPost]
        public ResponseStruct UploadLordaliaChannelExtraProducts(List<ChannelManagement.Channels.Lordalia.ExtraProductDetails> pExtraProducts, int pVenueID, int pActiveUserID) {
            try {
                // Takes no channel ID; only the venue and user ID travel with the extra products.
                return ChannelManagement.Channels.Lordalia.UploadExtraProducts(pExtraProducts, pVenueID, pActiveUserID);
            } catch (ApplicationException ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }
        
        // UploadVenueChannelRates
        [HttpPost]
        public ResponseStruct UploadVenueChannelRates(List<RatesSetup> pData, int pVenueID,int pChannelID,int pActiveUserID) {
            try {
                // A Rates instance is built with the venue, the channel and -1 as its third
                // argument, then used once to upload the posted rates.
                return new ChannelManagement.Rates(pVenueID,pChannelID,-1).UploadVenueChannelRates(pData,pActiveUserID);
            }
            catch (ApplicationException ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        // UploadLordaliaChannelRoomTypes
        [HttpPost]
        public ResponseStruct UploadLordaliaChannelRoomTypes(List<ChannelManagement.Channels.Lordalia.RoomTypeDetails> pData, int pVenueID, int pActiveUserID) {
            try {
                // Only the data and venue ID reach Lordalia.UploadRoomTypes.
                return ChannelManagement.Channels.Lordalia.UploadRoomTypes(pData, pVenueID);
            } catch ( ApplicationException ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        // UploadLordaliaChannelImages
        [System.Web.Http.HttpPost]
        public ResponseStruct UploadLordaliaChannelImages(ChannelManagement.Channels.Lordalia.LordaliaChannelImages pData, int pVenueID, int pActiveUserID) {
            try {
                // Only the image data and venue ID reach Lordalia.UploadImages.
                return ChannelManagement.Channels.Lordalia.UploadImages(pData, pVenueID);
            } catch (ApplicationException ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        // UploadLordaliaChannelEnforcedFieldSettings
        [HttpPost]
        public ResponseStruct UploadLordaliaChannelEnforcedFieldSettings(ChannelManagement.Channels.Lordalia.LordaliaGuestFieldSettings pData, int pVenueID, int pActiveUserID) {
            try {
                // Only the field settings and venue ID reach Lordalia.UploadEnforcedFieldSettings.
                return ChannelManagement.Channels.Lordalia.UploadEnforcedFieldSettings(pData, pVenueID);
            } catch (ApplicationException ex) {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        // SaveConctractAgreement
        [HttpPost]
        public ResponseStruct SaveContractAgreement(SPMS2CRS.ChannelContracts.ContractDetailsStruct pContractDetails, int pActiveUserID) {
            try {
                // The contract struct comes from SPMS2CRS.ChannelContracts but is saved through
                // ChannelManagement.VenueChannels.
                return ChannelManagement.VenueChannels.SaveContractAgreement(pContractDetails,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        // UploadRoomsToChannel
        [HttpPost]
        public ResponseStruct UploadRoomsToChannel(List<ChannelManagement.ChannelManagementStructs.RoomsSetup> pData, int pVenueID, int pChannelID, int pActiveUserID) {
            try {
                // A Rooms instance for this venue and channel uploads the posted room setup list.
                return new ChannelManagement.Rooms(pVenueID,pChannelID).UploadRoomsToChannel(pData, pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        // UploadVenueChannels
        [HttpPost]
        public ResponseStruct UploadVenueChannels(List<UploadVenueChannelModel> pData, int pVenueID, int pActiveUserID) {
            try {
                // A Venue instance is built with the venue ID and -1, then used to upload the
                // posted channel list.
                return new ChannelManagement.Venue(pVenueID,-1).UploadVenueChannels(pData,pActiveUserID);
            }catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //UploadVenueDetails
        [HttpPost]
        public ResponseStruct UploadVenueDetails(SdlVenueInfo pVenue,int pActiveUserID) {
            try {
                // The venue ID comes from the posted venue object itself, not from a separate
                // parameter.
                return new ChannelManagement.Venue(pVenue.VenueID,-1).UploadVenueDetails(pVenue,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        //Change Group charge/payment allocation
        [System.Web.Http.HttpPost]
        public bool ChangeGroupAllocation(int pGroupResID, bool pChargeMaster, int pActiveUserID) {
            try {
                // Any value from ChangeGroupAllocation is not used here.
                SdhTransaction.ChangeGroupAllocation(pGroupResID, pChargeMaster, pActiveUserID);
                // true is returned whenever the call finishes without throwing.
                return true;
            } catch (ApplicationException e) {
                throw new Exception(e.Message, e.InnerException);
            }
        }
        
        //Move selected table transactions to the master or selected account
        [System.Web.Http.HttpPost]
        public bool SplitBillingAccountTransactions(BelraBex.Structs.SplitTransData pData, int pActiveUserID) {
            try {

                // The split data and user ID go to SdhTransaction.SplitBillingAccountTransactions,
                // and its boolean is returned.
                return SdhTransaction.SplitBillingAccountTransactions(pData,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message,e.InnerException);
            }
        }

        //Move selected res-account transactions originating from a refund or deposit through seletced tran ID's to selected reservation
        [System.Web.Http.HttpPost]
        public bool ReAllocateTransToBillingAccount(BelraBex.Structs.ReAllocateTransData pData, int pOrigionalReservationID, int pActiveUserID) {
            try {
                // The original reservation ID travels separately from the re-allocation data to
                // SdhTransaction.ReAllocateTransactionsToBillingAccount.
                return SdhTransaction.ReAllocateTransactionsToBillingAccount(pData,pOrigionalReservationID,pActiveUserID);
            } catch (ApplicationException e) {
                throw new Exception(e.Message,e.InnerException);
            }
        }
    }
}
