using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using TorteBex.FrontDesk;
using TorteBex.Reservations;
using BelraBex;
using Newtonsoft.Json;

namespace WEBHOST
{
  [Attributes.ReloadCacheActionFilter]
  public class WEBController : ApiController
  {

    #region Reports
    [HttpPost]
    public object GenerateArrivalsAndDeparturesReport(DateTime pStartDate, DateTime pEndDate, Boolean pArrival, Boolean pDeparture, Boolean pCheckResStatus, ArrivalDepartStruct pArrivalDepartStruct)
    {
      try
      {
        ArrivalsAndDepartures mArrivalDeparture = new ArrivalsAndDepartures();
        return mArrivalDeparture.ArrivalsAndDeparturesReport(pStartDate, pEndDate, pArrival, pDeparture, pCheckResStatus, pArrivalDepartStruct);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public object GenerateReservationByVoucherReport(DateTime pStartDate, DateTime pEndDate, string pVoucher, ResVoucherStruct pResVoucherStruct)
    {
      try
      {
        ReservationByVoucher mResVoucherReport = new ReservationByVoucher();
        return mResVoucherReport.ReservationByVoucherReport(pStartDate, pEndDate, pVoucher, pResVoucherStruct);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public object GenerateReservationByPayPercentageReport(DateTime pStartDate, DateTime pEndDate, Boolean mInclConfRes)
    {
      try
      {
        ReservationByPayPercentage mResByPayPercentageReport = new ReservationByPayPercentage();
        return mResByPayPercentageReport.ReservationByPayPercentageReport(pStartDate, pEndDate, mInclConfRes);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public object GenerateReservationListReport(DateTime pStartDate, DateTime pEndDate, 
                                                 Boolean mTentative,
                                                 Boolean mInHouse, 
                                                 Boolean mProvisional, 
                                                 Boolean mActiveOut, 
                                                 Boolean mConfirmed, 
                                                 Boolean mCheckedOut, 
                                                 Boolean mArrival, 
                                                 Boolean mArrivalAndStayOver, 
                                                 Boolean mCaptureDate, 
                                                 Boolean mDeparture, 
                                                 Boolean mNationality, 
                                                 Boolean mBusSource, 
                                                 Boolean mCarReg, 
                                                 Boolean mBookedBy, 
                                                 Boolean mResText1, 
                                                 Boolean mResType, 
                                                 Boolean mResText2, 
                                                 Boolean mRemarks, 
                                                 Boolean mEta, 
                                                 Boolean mEtd, 
                                                 Boolean mProvince, 
                                                 Boolean mPayResp, 
                                                 Boolean mDiscount, 
                                                 Boolean mResStatus)
    {
      try
      {
        ReservationList mResList = new ReservationList();
        return mResList.ReservationListReport
              (pStartDate, 
               pEndDate, 
               mTentative, 
               mInHouse, 
               mProvisional, 
               mActiveOut, 
               mConfirmed, 
               mCheckedOut, 
               mArrival, 
               mArrivalAndStayOver, 
               mCaptureDate, 
               mDeparture, 
               mNationality, 
               mBusSource, 
               mCarReg, 
               mBookedBy, 
               mResText1, 
               mResType, 
               mResText2, 
               mRemarks, 
               mEta,
               mEtd,
               mProvince, 
               mPayResp, 
               mDiscount, 
               mResStatus);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public object GenerateReservationByRateReport(DateTime pStartDate, DateTime pEndDate,
                                                   Boolean mTentative, 
                                                   Boolean mInHouse, 
                                                   Boolean mProvisional,
                                                   Boolean mActiveOut, 
                                                   Boolean mConfirmed, 
                                                   Boolean mCheckedOut, 
                                                   Boolean mArrival, 
                                                   Boolean mArrivalAndStayOver, 
                                                   Boolean mCaptureDate, 
                                                   Boolean mDeparture, 
                                                   Boolean mNationality, 
                                                   Boolean mBusSource, 
                                                   Boolean mCarReg, 
                                                   Boolean mBookedBy, 
                                                   Boolean mResText1, 
                                                   Boolean mResType, 
                                                   Boolean mResText2, 
                                                   Boolean mRemarks, 
                                                   Boolean mEta,
                                                   Boolean mEtd,
                                                   Boolean mProvince, 
                                                   Boolean mPayResp, 
                                                   Boolean mDiscount, 
                                                   Boolean mResStatus, 
                                                   int mSelectedRate)
    {
      try
      {
        ReservationByRate mResByRate = new ReservationByRate();
        return mResByRate.ReservationByRateReport
                 (pStartDate, 
                  pEndDate, 
                  mTentative, 
                  mInHouse, 
                  mProvisional,
                  mActiveOut, 
                  mConfirmed, 
                  mCheckedOut, 
                  mArrival, 
                  mArrivalAndStayOver, 
                  mCaptureDate, 
                  mDeparture, 
                  mNationality, 
                  mBusSource, 
                  mCarReg, 
                  mBookedBy, 
                  mResText1, 
                  mResType, 
                  mResText2, 
                  mRemarks,
                  mEta,
                  mEtd,
                  mProvince, 
                  mPayResp, 
                  mDiscount, 
                  mResStatus,
                  mSelectedRate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public object GenerateReservationByReasonReport(DateTime pStartDate, DateTime pEndDate,
                                                     Boolean mTentative, 
                                                     Boolean mInHouse, 
                                                     Boolean mProvisional, 
                                                     Boolean mActiveOut, 
                                                     Boolean mConfirmed, 
                                                     Boolean mCheckedOut, 
                                                     Boolean mArrival, 
                                                     Boolean mArrivalAndStayOver, 
                                                     Boolean mCaptureDate, 
                                                     Boolean mDeparture, 
                                                     Boolean mNationality, 
                                                     Boolean mBusSource, 
                                                     Boolean mCarReg, 
                                                     Boolean mBookedBy, 
                                                     Boolean mResText1, 
                                                     Boolean mResType, 
                                                     Boolean mResText2, 
                                                     Boolean mRemarks, 
                                                     Boolean mEta,
                                                     Boolean mEtd,
                                                     Boolean mProvince, 
                                                     Boolean mPayResp, 
                                                     Boolean mDiscount, 
                                                     Boolean mResStatus, 
                                                     int mResReason)
    {
      try
      {
        ReservationByReason mResByReason = new ReservationByReason();
        return mResByReason.ReservationByReasonReport
                  (pStartDate, 
                   pEndDate, 
                   mTentative, 
                   mInHouse, 
                   mProvisional, 
                   mActiveOut, 
                   mConfirmed, 
                   mCheckedOut, 
                   mArrival, 
                   mArrivalAndStayOver, 
                   mCaptureDate, 
                   mDeparture, 
                   mNationality, 
                   mBusSource, 
                   mCarReg, 
                   mBookedBy, 
                   mResText1, 
                   mResType, 
                   mResText2, 
                   mRemarks, 
                   mEta,
                   mEtd,
                   mProvince, 
                   mPayResp, 
                   mDiscount, 
                   mResStatus, 
                   mResReason);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public object GenerateOwnWebsiteReport(DateTime pStartDate, DateTime pEndDate, 
                                            Boolean mTentative, 
                                            Boolean mInHouse, 
                                            Boolean mProvisional, 
                                            Boolean mActiveOut, 
                                            Boolean mConfirmed, 
                                            Boolean mCheckedOut, 
                                            Boolean mArrival, 
                                            Boolean mArrivalAndStayOver, 
                                            Boolean mCaptureDate, 
                                            Boolean mDeparture, 
                                            Boolean mNationality, 
                                            Boolean mBusSource, 
                                            Boolean mCarReg, 
                                            Boolean mBookedBy, 
                                            Boolean mResText1, 
                                            Boolean mResType, 
                                            Boolean mResText2, 
                                            Boolean mRemarks, 
                                            Boolean mEta,
                                            Boolean mEtd,
                                            Boolean mProvince, 
                                            Boolean mPayResp, 
                                            Boolean mDiscount, 
                                            Boolean mResStatus)
    {
      try
      {
        OwnWebsite mOwnWebsite = new OwnWebsite();
        return mOwnWebsite.OwnWebsiteReport
                (pStartDate, 
                 pEndDate, 
                 mTentative, 
                 mInHouse, 
                 mProvisional, 
                 mActiveOut, 
                 mConfirmed, 
                 mCheckedOut, 
                 mArrival, 
                 mArrivalAndStayOver, 
                 mCaptureDate, 
                 mDeparture, 
                 mNationality, 
                 mBusSource, 
                 mCarReg, 
                 mBookedBy, 
                 mResText1, 
                 mResType, 
                 mResText2, 
                 mRemarks, 
                 mEta,
                 mEtd,
                 mProvince,
                 mPayResp,
                 mDiscount,
                 mResStatus);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public object GenerateReservationByEmployeeReport(DateTime pStartDate, DateTime pEndDate, int pEmployee, TorteBex.Reservations.ResEmployeeStruct pResEmployeeStruct)
    {
      try
      {
        ReservationByEmployee mResEmployee = new ReservationByEmployee();
        return mResEmployee.ReservationByEmployeeReport(pStartDate, pEndDate, pEmployee, pResEmployeeStruct);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }
    #endregion


    #region LordaliaPOS

    [HttpGet]
    public List<POSTerminal> GetPOSTerminals()
    {
      try
      {
        return StandalonePOS.GetPOSTerminals();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSRate> GetPOSRates()
    {
      try
      {
        return StandalonePOS.GetPOSRates();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSCategory> GetPOSCategories(int pPOSTerminalID)
    {
      try
      {
        return StandalonePOS.GetPOSCategories(pPOSTerminalID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSSubCategory> GetPOSSubCategories()
    {
      try
      {
        return StandalonePOS.GetPOSSubCategories();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSProduct> GetPOSProducts()
    {
      try
      {
        return StandalonePOS.GetPOSProducts();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSModifier> GetPOSModifiers()
    {
      try
      {
        return StandalonePOS.GetPOSModifiers();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSUser> GetPOSUsers()
    {
      try
      {
        return StandalonePOS.GetPOSUsers();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    #endregion

    #region getclassfromJSon
    private object getClassFromJSon<T>(String pJSon)
    {
      pJSon = pJSon.Replace(@"[null]", @"[]");
      return new System.Web.Script.Serialization.JavaScriptSerializer() { MaxJsonLength = 50000000 }.Deserialize<T>(pJSon);
    }
    #endregion
  }
}

namespace WEBHOST.Attributes
{
  public class TrustRequestActionFilter : ActionFilterAttribute
  {
    public override void OnActionExecuting(HttpActionContext pActionContext)
    {
      if (!TrustRequestActionFilterEvents.TrustedUserRequest(pActionContext.Request))
      {
        pActionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
      }
    }
  }

  public class TrustRequestActionFilterEvents
  {
    public static bool TrustedUserRequest(HttpRequestMessage pRequest)
    {
      try
      {
        if (!SdlCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
        {
          #region Locations
          if (pRequest.Headers.Contains("Origin"))
          {
            foreach (string mLocation in pRequest.Headers.GetValues("Origin"))
            {
              SBase.Utils.WriteLog("PATH - " + mLocation, SBase.Utils.LogType.LordaliaWEB);
            }

            String mURL = pRequest.RequestUri.AbsoluteUri;
            if (string.IsNullOrEmpty(mURL))
            {
              return false;
            }
            String[] mTrustedURL = {//*****DONT DELETE ANY TRUSTED URL*****
                                  //LORDALIA WEBSERVICES
                                  "services.reservations.example/LordaliaWEB/",
                                  //BACKUP URL
                                  "192.168.0.227/LordaliaWEBDebug/",

                                  //DEMO URL
                                  "192.168.0.227/LordaliaWEBDemo/",

                                  //DYNAMIC URL
                                   "dynamic.reservations.example/LordaliaWEBDebug/",
                                   "dynamic.reservations.example/LordaliaWEBDemo/"
              
              };
            List<String> mTrustedList = new List<string>();
            foreach (String mTrustedUrlString in mTrustedURL)
            {
              mTrustedList.Add(mTrustedUrlString.ToLower());
            }

            return mTrustedList.Contains(mURL.ToLower());
          }
          else
          {
            SBase.Utils.WriteLog("No Origin", SBase.Utils.LogType.LordaliaWEB);
          }
          #endregion
        }
      }
      catch (Exception err)
      {
        SBase.Utils.WriteLog("Failed to Check Trusted URL", SBase.Utils.LogType.LordaliaWEB);
        SBase.Utils.WriteLog(err, SBase.Utils.LogType.LordaliaWEB);
      }
      return false;
    }
  }

  public class ReloadCacheActionFilter : ActionFilterAttribute
  {
    public override void OnActionExecuting(HttpActionContext pActionContext)
    {
      ReloadCacheActionFilterEvents.ReloadCache(pActionContext.Request);
    }
  }

  public class ReloadCacheActionFilterEvents
  {
    public static void ReloadCache(HttpRequestMessage pRequest)
    {
      try
      {
        Int32 mVenueID = -1;
        if (pRequest.Headers.Contains("x-VenueID") && SBase.Utils.IsSharedServer())
        {
          KeyValuePair<string, IEnumerable<string>> mHeader = pRequest.Headers.First(delegate(KeyValuePair<string, IEnumerable<string>> header)
          {
            return header.Key == "x-VenueID";
          });
          if (mHeader.Value.Count() > 0)
          {
            mVenueID = Convert.ToInt16(mHeader.Value.FirstOrDefault());
          }

          if (mVenueID > 0)
          {
            DatabaseHandlers.DatabaseHandler.VenueID = mVenueID;
          }
        }

        if (!SdlCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
        {
          String mURL = pRequest.RequestUri.AbsoluteUri;
          String mAction = pRequest.Method.Method.ToUpper();
          Boolean mDebugMessage = (mURL.Contains("/LordaliaWEBDebug/") || mURL.Contains("/LordaliaWEBDemo/") || mURL.Contains("/localhost:"));
          if (mDebugMessage)
          {
            SBase.Utils.WriteLog("Attempting Cache Reload", SBase.Utils.LogType.LordaliaWEB);
            SBase.Utils.WriteLog(mAction + " - " + mURL, SBase.Utils.LogType.LordaliaWEB);
          }
          if (!SdlBase.SdlDB.Active)
          {
            SdlBase.SdlDB.WriteLog("Server Started", SdlBase.SdlDB.LogType.LordaliaWEB);
            new SdlBase.SdlDB(SdlBase.LordaliaWCF.Enums.ShAppTypes.LordaliaWeb);
            SdlBase.SdlDB.Active = true;
          }
          
          if (mAction == "POST" || mAction == "PUT" || mAction == "DELETE")
          {
            String[] mNoReloadCache = {
              //Reservation
              "/LordaliaServer/web/SaveReservation", "/LordaliaServer/web/SaveReservationTransaction", 
              "/LordaliaServer/web/RemoveReservation", "/LordaliaServer/web/SaveWizardReservation", 
              "/LordaliaServer/web/ReservationExist",
              //Invoice
              "/LordaliaServer/web/SaveInvoice",
              //Document
              "/LordaliaServer/web/SaveHTMLDoc", "/LordaliaServer/web/LoadHTMLDocWithVariables",
              //User
              "/LordaliaServer/web/UserExist",
              //Send Email
              "/LordaliaServer/web/SendEmail", 
              //Contact
              "/LordaliaServer/web/SaveContact","/LordaliaServer/web/SearchContact","/LordaliaServer/web/ContactSearchSave", 
            };
            List<String> mNoReloadCacheList = new List<string>();
            foreach (String mNoReloadCacheString in mNoReloadCache)
            {
              mNoReloadCacheList.Add(mNoReloadCacheString.ToLower());
            }

            if (!mNoReloadCacheList.Contains(mURL.ToLower()))
            {
              if (mDebugMessage)
              {
                SdlBase.SdlDB.WriteLog("Cache Reloaded - " + mURL, SdlBase.SdlDB.LogType.LordaliaWEB);
              }
              SdlBase.SdlDB.DBServer.ResetCache();
            }
          }
        }
        SdlCache.ResetAll();
      }
      catch (Exception err)
      {
        SBase.Utils.WriteLog("Failed to Reload Cache", SBase.Utils.LogType.LordaliaWEB);
        SBase.Utils.WriteLog(err, SBase.Utils.LogType.LordaliaWEB);
      }
    }
  }
}
