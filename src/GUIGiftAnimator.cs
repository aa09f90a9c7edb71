/*
 * Animates gifts flying across a poker table and applies them to the receiving player when they
 * land. A gift event for this table queues a flight from the sender's gift view to the receiver's.
 * Update then moves only the first queued flight of each receiver, so gifts to one player land one
 * after another. If there is no sender, the gift is to oneself, or either view is missing, the
 * gift is applied at once. The event subscription is added in DoAwake and removed in DoDestroy.
 */
using Network;
using System.Collections.Generic;
using UnityEngine;

public class GUIGiftAnimator : UINode
{
    /// <summary>
    /// One queued flight. Coord is the icon's current world position and Phase is progress from 0
    /// to 1; AssignGift decides whether landing sets the player's visible gift.
    /// </summary>
    private class AnimationDescr
    {
        public ShopItem Item;
        public Transform From;
        public Transform To;

        public Vector3 Coord;
        public float Phase;

        public UINode View;
        public bool AssignGift = true;

        public void Clear()
        {
            if (!View.IsNotNULL()) return;
            View.Remove();
        }
    }

    private Table m_Table;
    /// <summary>
    /// Keyed by receiving player ID. Each list is a FIFO queue in which only index 0 is animated.
    /// </summary>
    private readonly Dictionary<ulong, List<AnimationDescr>> m_Animations = new Dictionary<ulong, List<AnimationDescr>>();

    public static GUIGiftAnimator Instantiate(Table _Table)
    {
        GUIGiftAnimator animator = UITools.CreateObject<GUIGiftAnimator>(_Table, "GiftAnimator");
        animator.Create(_Table);

        return animator;
    }

    private void Update()
    {
        foreach (KeyValuePair<ulong, List<AnimationDescr>> animationPair in m_Animations)
        {
            if (animationPair.Value.Count == 0) continue;
            AnimationDescr descr = animationPair.Value[0];

            // If the target transform is gone (Unity's == reports destroyed objects as null), the
            // whole queue for that player is dropped and none of its gifts is assigned.
            if (descr.To == null)
            {
                foreach (AnimationDescr animationDescr in animationPair.Value)
                    animationDescr.Clear();
                animationPair.Value.Clear();
                continue;
            }
            
            // The icon view is built lazily on the first frame a flight becomes head of its queue.
            if (descr.View.IsNULL())
            {
                descr.View = UINode.Create(this, "gift", Rect.zero);
                UIWebImage.Create(descr.View, "gift", new Rect(-46, -46, 92, 92),
                                  AtlasManager.instance.PrefetchStoreItemIcon(descr.Item.Icon, false));
            }
                
            // Phase grows by deltaTime, so a flight takes about one second; at Phase 0.5 the icon
            // is halfway. If the sender's view was destroyed, the lerp starts from the last
            // computed Coord instead.
            descr.Coord = Vector3.Lerp(descr.From != null ? descr.From.position : descr.Coord, descr.To.position, (descr.Phase = Mathf.Clamp01(descr.Phase + Time.deltaTime))); 
            
            if (descr.View.IsNotNULL())
            {
                descr.View.gameObject.SetActive(Account.instance.EnableGifts);
                descr.View.transform.position = new Vector3(descr.Coord.x, descr.Coord.y, descr.View.transform.position.z);
                // Rescales so the icon's world scale matches the target's. Example: local 1, icon
                // lossy 0.5, target lossy 1 gives local 2.
                descr.View.transform.localScale = descr.View.transform.localScale.SetXY(new Vector2(
                    descr.View.transform.localScale.x * (descr.To.transform.lossyScale.x / descr.View.transform.lossyScale.x), 
                    descr.View.transform.localScale.y * (descr.To.transform.lossyScale.y / descr.View.transform.lossyScale.y)
                ));
            }

            // Phase is clamped, so it reaches exactly 1 and this test fires on the last frame.
            if (Mathf.Approximately(descr.Phase, 1))
            {
                PlayerBase player = m_Table.GetPlayerByID(animationPair.Key);
                if (player != null && descr.AssignGift)
                {
                    player.Gift = new Gift {TypeID = descr.Item.TypeID};
                }

                descr.Clear();
                animationPair.Value.RemoveAt(0);
            }
        }
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        EventSink.GameGiftReceived += EventSink_GameGiftReceived;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        EventSink.GameGiftReceived -= EventSink_GameGiftReceived;
    }

    private void EventSink_GameGiftReceived(GameGiftReceivedEventArgs _Args)
    {
        if (_Args.TableID != m_Table.Session.Table.ID) return;

        ShopItem item = ShopManager.instance.GetItemByTypeID(_Args.GiftID);
        if (item == null || item.IsProperty) return;

        // A newer gift supersedes pending ones, so older flights still land but no longer
        // overwrite the newest gift.
        if (m_Animations.ContainsKey(_Args.PlayerID))
        {
            foreach(AnimationDescr animation in m_Animations[_Args.PlayerID])
                animation.AssignGift = false;
        }
        
        bool hasAnimation = false;
        if (_Args.PlayerID != _Args.FromID)
        {
            UINode from = m_Table.GetGiftView(_Args.FromID);
            UINode to = m_Table.GetGiftView(_Args.PlayerID);

            if (from.IsNotNULL() && to.IsNotNULL())
            {
                hasAnimation = true;
                if (!m_Animations.ContainsKey(_Args.PlayerID)) m_Animations[_Args.PlayerID] = new List<AnimationDescr>();
                // Coord starts at the target only as a placeholder; the first Update lerps from
                // the sender's position.
                m_Animations[_Args.PlayerID].Add(new AnimationDescr { Item = item, From = from.transform, To = to.transform, Coord = to.transform.position});
            }
        }

        if(!hasAnimation)
        {
            PlayerBase player = m_Table.GetPlayerByID(_Args.PlayerID);

            if(player != null)
            {
                player.Gift = new Gift { TypeID = _Args.GiftID };
            }
        }

        // Info.Gift is set right away, while the visible Gift waits until the flight lands.
        PlayerBase receiver = m_Table.GetPlayerByID(_Args.PlayerID);
        if (receiver != null)
        {
            receiver.Info.Gift = new Gift { TypeID = _Args.GiftID };
        }
    }

    private void Create(Table _Table)
    {
        Create(Rect.zero);
        m_Table = _Table;
    }
}
