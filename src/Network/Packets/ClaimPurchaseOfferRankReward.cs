/*
 * Claims a purchase offer rank reward with CLAIMREFILLRANK and passes the bonus parsed from
 * REFILL_CAMP to the success callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
  public class ClaimPurchaseOfferRankReward : Packet {
    PurchaseBonus m_Desc;
    /// <summary>
    /// The fail callback is a plain Action, so the packet counts as a request, and gets an ID, only
    /// when _Failed is not null.
    /// </summary>
    public ClaimPurchaseOfferRankReward(ulong _OfferID, ulong _RankID, Action<PurchaseBonus> _Success, Action _Failed)
      : base(string.Format("CLAIMREFILLRANK -c{0} -r{1}", _OfferID, _RankID), null, _Failed) {
      Success = () => {
        if (_Success != null) _Success(m_Desc); };
    }
    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement root = _Packet.SelectSingleElement("/R/R");
        if (root != null) {
          XAttribute code = root.Attribute("CODE");
          if (code != null) {
            if (code.Value == "ERROR")
              ErrorMSG = root.GetStrAttr("MSG");
            else if (code.Value == "OK") {
              // This is parsed before IsOK is set, so a parse exception leaves the packet failed.
              m_Desc = PurchaseBonus.Parse(_Packet.SelectSingleElement("/R/P/REFILL_CAMP"));
              IsOK = true; }
          } else
            throw new Exception("Error in CLAIMREFILLRANK response format: Cant find 'CODE' attribute in R node");
        }
      } catch (Exception ex) {
        Print.LogException(ex);
        ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
      }
    }
  }
}
