/*
 * Base for chat entries. The entity passed to Create decides the concrete node type, and each
 * subclass lays itself out for a given width through Rebuild.
 */
using UnityEngine;

public abstract class UIChatNode : UINode
{
    // ReSharper disable once InconsistentNaming
    private UIChat.IEntity m_Entity;

    public static UIChatNode Create(UINode _Group, string _ID, Rect _Rect, UIChat.IEntity _Entity)
    {
        // Dispatch goes through the entity, so each entity type chooses which node class
        // represents it.
        return _Entity.Create(_Group, _ID, _Rect);
    }

    public UIChat.IEntity Entity
    {
        get { return this.m_Entity; }
    }

    protected virtual void Create(Rect _Rect, UIChat.IEntity _Entity)
    {
        base.Create(_Rect);
        this.m_Entity = _Entity;
    }

    /// <summary>
    /// Lays the node out for the given width and returns its resulting rect. _Force requests a full
    /// relayout.
    /// </summary>
    public abstract Rect Rebuild(float _Width, bool _Force = false);
}
