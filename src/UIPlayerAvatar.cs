/*
 * Adds a poolable player avatar that crop-fills its rect. The JSON factory builds it with no
 * player, so the picture is only requested once a player is assigned through the Player property.
 */
using UnityEngine;
using System.Collections.Generic;

[UIPool.PoolType]
public class UIPlayerAvatar : UIPlayerAvatarBase {

    public static UIPlayerAvatar Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, bool _CheckOnline = false) {
        UIPlayerAvatar tResult = UITools.CreateObject<UIPlayerAvatar>(_Group, _ID);
        tResult.Create(_Rect, _Profile, _CheckOnline, UIScaleMode.ScaleToFillCrop);
        return tResult;
    }

    [FactoryMethod]
    public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<string, object> _Json) {
        // Reads Name, Rect and CheckOnline from the JSON, and falls back to a null name, an empty
        // rect and false when a key is missing.
        return UIPlayerAvatar.Create(_Parent,
                                     _Json.GetJson("Name", (string)null),
                                     _Json.GetJsonRect("Rect", new Rect()),
                                     null,
                                     _Json.GetJson("CheckOnline", false));
    }
}
