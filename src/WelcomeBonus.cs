/*
 * Builds a welcome-bonus description from the "first_bonus" entry of a parsed JSON dictionary. It
 * returns null unless that entry exists, is enabled and has both a "suitable" list and a "goods"
 * object. The string entries of the list become the set of item types that SuitableFor checks. The
 * goods values are turned into display strings by ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = System.Object;

public class WelcomeBonus
{
    public HashSet<StoreItem.ItemType> Suitable { get; private set; }

    /// <summary>
    /// Holds display text rather than a number: a compact amount, a "+ N %" multiplier, or raw
    /// text, and null when the key is absent.
    /// </summary>
    public String  Chips { get; private set; }

    public String Gold { get; private set; }

    public String Tickets { get; private set; }

    public Boolean CanClaim { get; private set; }

    public static WelcomeBonus Parse(Dictionary<String, Object> _Dict)
    {
        if (_Dict == null) {
            return null;
        }

        Dictionary<String, Object> _Entry = _Dict.GetJson<Dictionary<String, Object>>("first_bonus");
        if (_Entry == null) {
            return null;
        }

        // A missing "enabled" key counts as disabled.
        if (!_Entry.GetJson("enabled", false)) {
            return null;
        }

        List<Object> _Suitable = _Entry.GetJson<List<Object>>("suitable");
        if (_Suitable == null) {
            return null;
        }

        Dictionary<String, Object> _Goods = _Entry.GetJson<Dictionary<String, Object>>("goods");
        if (_Goods == null) {
            return null;
        }

        return new WelcomeBonus {
            CanClaim = _Entry.GetJson("can_claim", false),
            Suitable = new HashSet<StoreItem.ItemType>(_Suitable.OfType<String>().Select(StoreItem.ParseItemType)),
            Chips = ToString(_Goods, "chips", true),
            Gold = ToString(_Goods, "gold", true),
            Tickets = ToString(_Goods, "lottery", false)
        };
    }

    public Boolean SuitableFor(StoreItem.ItemType _Type)
    {
        return Suitable != null && Suitable.Contains(_Type);
    }

    private static String ToString(Dictionary<String, Object> _Dict, String _Key, Boolean _IsAmount)
    {
        if (_Dict == null) {
            return null;
        }

        Object _Value;
        if (!_Dict.TryGetValue(_Key, out _Value)) {
            return null;
        }

        // Only Int64 is handled as a number; any other numeric type falls through and yields null.
        if (_Value is Int64)
        {
            Int64 _NumValue = (Int64)_Value;
            return _IsAmount ? Utility.CashToCompactString((Double)_NumValue) : _NumValue.ToString();
        }

        if (_Value is String)
        {
            String _StrValue = (String)_Value;

            Single _BonusMultiplier;
            // For example, "x1.5" has its "x" removed, parses to 1.5, and becomes "+ 150 %". The
            // Int32 cast truncates, so "x0.333" gives "+ 33 %".
            if (_StrValue.StartsWith("x") && Single.TryParse(_StrValue.Replace("x", String.Empty), out _BonusMultiplier)) {
                return String.Format("+ {0} %", (Int32)(_BonusMultiplier * 100));
            }

            Int64 _Number;
            if (_IsAmount && Int64.TryParse(_StrValue, out _Number)) {
                return Utility.CashToCompactString((Double)_Number);
            }

            // Text that is neither a multiplier nor a parsable amount is returned unchanged.
            return _StrValue;
        }

        return null;
    }
}
