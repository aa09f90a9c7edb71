/*
 * Represents one element of a UI tree built on Unity GameObjects. Each node holds a local
 * rectangle offset by its transform position, a color multiplied by its parent's, attributes
 * inherited down the tree, focus IDs and a cached depth layout. LinkChild and UnlinkChild set the
 * parent link and queue children into pending lists, and GetChilds merges those lists into the
 * child list on each call, so every child traversal goes through it. Changes to order, thickness
 * or children clear the optimized flag up the parent chain, or into the layout at the root, and
 * Optimize then reassigns z positions. Events descend through ProcessEvent, filtered by a cached
 * union of supported event types.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = System.Object;

[UIPool.PoolType]
public class UINode : UINodeObserver, INodeObservable
{

	/// <summary>
	/// Raised by UpdateSizes, which RectInLCS calls only when the stored rectangle really changes.
	/// </summary>
	public                   event      Action             OnChangeSize;

	public const             Int32      MIN_THICKNESS = 1;

	[SerializeField]
	private                  Int32      m_Thickness;

	/// <summary>
	/// Counter handed out by LinkChild as each new child's Order. It only grows, so unlinking never
	/// frees a value for reuse.
	/// </summary>
	private                  Int32      m_OrderIDs    = 0;
	private                  Int32      m_Order       = 0;

	[SerializeField]
	[AnimationProperty("RectInLCS")]
	protected                Rect       m_RectInLCS   = new Rect(Single.NegativeInfinity, Single.NegativeInfinity, Single.PositiveInfinity, Single.PositiveInfinity);

	private                  UINode     m_Parent;

	/// <summary>
	/// Flags telling GetChilds that m_Added or m_Removed hold entries to merge.
	/// </summary>
	private                  Boolean    m_HasAdded    = false;
	private                  Boolean    m_HasRemoved  = false;

	/// <summary>
	/// While true, OnEnable and OnDisable skip DoEnable and DoDisable.
	/// </summary>
	private                  Boolean    m_Pooled      = false;

	private                  RectOffs   m_TouchOffset = new RectOffs(0f, 0f, 0f, 0f);

	[SerializeField]
	[AnimationProperty("Color")]
	private                  Color      m_ColorSelf         = Color.white;
	/// <summary>
	/// Final color of the parent, pushed down by UpdateColor. The drawn color is this times
	/// m_ColorSelf.
	/// </summary>
	private                  Color      m_ColorParent       = Color.white;

	/// <summary>
	/// Starts true so the first change propagates up through ResetOptimizations. While true,
	/// Optimize reuses the cached Depth instead of visiting children.
	/// </summary>
	private                  Boolean    m_Optimized         = true;

	private                  Int32      m_SelfFocusID       = 0;
	/// <summary>
	/// Copied from the parent's ControlFocusID by CacheParentControlFocusID; 0 means the parent
	/// provides nothing.
	/// </summary>
	private                  Int32      m_ParentProvidedFocusID = 0;

	private                  readonly   UIAttribute[]        m_Attributes = UIAttribute.CreateDefault();
	private                  readonly   List<UINode>         m_Childs     = new List<UINode>();

	/// <summary>
	/// Children linked or unlinked are queued here and only moved into or out of m_Childs by the
	/// next GetChilds call.
	/// </summary>
	private                  readonly   List<UINode>         m_Added      = new List<UINode>();
	private                  readonly   List<UINode>         m_Removed    = new List<UINode>();

	private                  UIOptimizeStrategy       m_OptimizeStrategy = UIOptimizeStrategy.Follow;

	public                   event      Action<UINode>       OnLinkChild;
	public                   event      Action<UINode>       OnRemove;

	protected                UILayout   m_Layout;
	private                  Boolean    m_Destroying;

	/// <summary>
	/// Cached union of this subtree's supported event types; Invalid means GetSupportEvents must
	/// recompute it.
	/// </summary>
	private                  UIEventType m_SupportEvents = UIEventType.Invalid;

	/// <summary>
	/// Centered example: _Rect (10,20,100,50) puts the transform at its center (60,45) with
	/// RectInLCS (-50,-25,100,50), so Rect still reads (10,20,100,50).
	/// </summary>
	public static UINode Create(UINode _Parent, String _ID, Rect _Rect = default(Rect), Boolean _Centered = false)
	{
		UINode node = UITools.CreateObject<UINode>(_Parent, _ID);

		if (_Centered)
		{
			node.Create(new Rect(_Rect.center.x, _Rect.center.y, 0f, 0f));
			node.RectInLCS = new Rect(-_Rect.width / 2f, -_Rect.height / 2f, _Rect.width, _Rect.height);
		}
		else
		{
			node.Create(_Rect);
		}

		return node;
	}

	[FactoryMethod]
	public static UINode Deserialize(UITreeLoader _Loader, UINode _Parent, Dictionary<String, Object> _Json)
	{
		// Missing keys fall back to a null name, a default rect and no centering.
		return Create(_Parent, _Json.GetJson<String>("Name", null), _Json.GetJsonRect("Rect", default(Rect)), _Json.GetJson<Boolean>("Centered", false));
	}

	public Int32 ControlFocusID 
	{
		// A nonzero ID supplied by an ancestor overrides this node's own.
		get { return (m_ParentProvidedFocusID != 0) ? m_ParentProvidedFocusID : m_SelfFocusID; }
	}

	public virtual UIEventType SupportEvents 
    {
		// The base node contributes only Used; subclasses override this to add the event types
		// they handle.
		get { return UIEventType.Used; }
	}

	public UIOptimizeStrategy OptimizeStrategy 
	{
		get { return m_OptimizeStrategy; }
		set { m_OptimizeStrategy = value; }
	}
	
	public Boolean IgnoreEvents { get; set; }

	public virtual Color Color
	{
		get { return m_ColorSelf; }
		set
		{
			Color prevColor = m_ColorSelf;
            
			// The early return stops a redundant walk over the whole subtree.
			if (prevColor == value)
			{
				return;
			}
			
			m_ColorSelf = value;
			
			// Re-pushes the unchanged parent color so that children receive the new product.
			UpdateColor(m_ColorParent);
		}
	}

	public Vector2 Offset
	{
		get { return new Vector2(transform.localPosition.x, transform.localPosition.y); }
		set
		{
			Vector2 prevPosition = Offset;

            if (prevPosition == value)
            {
                return;
            }
            // Only x and y change; z belongs to Optimize.
            Vector3 position = transform.localPosition;
			position.x = value.x;
            position.y = value.y;
            transform.localPosition = position;
        }
    }


	public RectOffs TouchOffset
	{
		get { return m_TouchOffset; }
		set { m_TouchOffset = value; }
	}

	public Rect Rect 
	{
		// Example: RectInLCS (-50,-25,100,50) at local position (60,45) gives (10,20,100,50).
		get { return new Rect(m_RectInLCS.x + transform.localPosition.x, m_RectInLCS.y + transform.localPosition.y, m_RectInLCS.width, m_RectInLCS.height); }
		
		set
		{
			// Both checks only log, and the assignment still goes ahead.
			if (value.IsNaN())
			{
				Print.LogWarning("NaN rect: " + value);
			}

			if (value.IsInvalid())
			{
				Print.LogWarning("Invalid rect: " + value);
			}
			
			// Keeps the RectInLCS origin and moves the transform instead, e.g. RectInLCS.x -50 and
			// value.x 10 give offset x 60. The offset is set first, so the RectInLCS setter sees
			// the new position in both its prev and next rects.
			Offset = new Vector2(value.x - m_RectInLCS.x, value.y - m_RectInLCS.y);
			
			RectInLCS = new Rect(m_RectInLCS.x, m_RectInLCS.y, value.width, value.height);
		}        
    }

	public Rect RectInWCS
	{
		get { return transform.TransformRect(m_RectInLCS); }
		set
		{
			// Shifts by the gap between local and world position. Example: local x 10, world x
			// 110, value.x 200 gives Rect.x 100.
			value.x += transform.localPosition.x - transform.position.x;
			value.y += transform.localPosition.y - transform.position.y;
			Rect = value;
		}
	}

	public Rect RectInLCS
	{
		get { return m_RectInLCS; }
		set
		{
			// Returning on equality makes OnChangeSize fire only on a real change.
			if (m_RectInLCS == value) 
			{
				return;
			}

			// prev and next are both in parent space, so UpdateSizes sees movement of the origin
			// as well as size.
			Rect prev = Rect;
			
			m_RectInLCS = value;

			Rect next = Rect;
			
			UpdateSizes(prev, next);
        }
    }

    public virtual Boolean IsEmpty
    {
        // Goes through GetChilds so that queued links and unlinks count.
        get { return GetChilds().Count == 0; }
    }

	public Int32 Order 
    { 
        get { return m_Order; }
		set
		{
            // Any assignment, even the same value, clears the optimized flag up the chain so the
            // next Optimize revisits this subtree.
            m_Order = value;
			ResetOptimizations();
		}
    }

	/// <summary>
	/// Total depth units the subtree took in the last Optimize, including this node's Thickness.
	/// </summary>
	public Int32 Depth { get; private set; }

	public Boolean Optimized { get { return m_Optimized; } }

	public Int32 Thickness 
	{
		get { return m_Thickness; }
		set 
		{
			if (value == m_Thickness)
			{
				return;
			}

			m_Thickness = value;

			ResetOptimizations();
		}
	}

	public Color ColorParent
	{
		get { return m_ColorParent; }
	}

	public Int32 UniqueID { get; private set; }

	public String Name
	{
		get { return name; }
	}

	public Boolean IsActiveSelf
	{
		// The null check comes first so a destroyed node reports false instead of touching
		// gameObject.
		get { return this.IsNotNULL() && gameObject.activeSelf; }
	}

	public UINode Parent
	{
		get { return m_Parent; }
		set { m_Parent = value; }
	}

	public Boolean IsHiddenInLayer 
	{
		get { return gameObject.layer == Layers.Hidden; }
	}
	
	public Single Alpha
	{
		get { return Color.a; }
		set
		{
			// Out-of-range values clamp, e.g. 1.5 becomes 1. The write goes through Color, so its
			// equality check and propagation apply.
			value = Mathf.Clamp01(value);
			
			Color color = Color;
			color.a = value;
			Color = color;
		}
	}

	public UILayout Layout 
	{
		get { return m_Layout; }
		set { m_Layout = value; }
	}

	protected Boolean Destroying 
	{
		get { return m_Destroying; }
	}

	private void Awake()
	{
		// The ID is used for hot control, for attribute ownership and as the default focus ID.
		UniqueID = UIRender.UniqueID;
		DoAwake();
	}
	
	private void Start()
	{
		DoStart();
	}
	
	protected override void OnDestroy()
	{
		// While the game is closing, none of the teardown runs, including the unlinking in
		// DoDestroy.
		if (GameManager.IsClosing)
		{
			return;
		}
		
		// Set before the base call and DoDestroy so overrides can test Destroying during teardown.
		m_Destroying = true;

		base.OnDestroy();

		DoDestroy();
	}
	
	private void OnEnable()
	{
		if (m_Pooled)
		{
            return;
        }

		DoEnable();
	}

	private void OnDisable()
	{
		if (m_Pooled)
		{
            return;
        }

		DoDisable();
	}
	
	protected void UseEvent(UIEvent _Event)
	{
		// Marks the event used; in debug mode it also draws this node's world-space outline in red
		// for one second.
		_Event.Type = UIEventType.Used;

		if (UIEvent.IsDebug) 
		{
			Print.Log("Event is used by: " + gameObject.name);

			if (this.IsNotNULL()) 
			{
				Vector3 lb = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMin, 0f));
				Vector3 lt = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMax, 0f));
				Vector3 rt = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0f));
				Vector3 rb = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMin, 0f));

				Debug.DrawLine(lb, lt, Color.red, 1f, false);
				Debug.DrawLine(lt, rt, Color.red, 1f, false);
				Debug.DrawLine(rt, rb, Color.red, 1f, false);
				Debug.DrawLine(rb, lb, Color.red, 1f, false);
			}
		}
	}
	
	protected virtual void OnDrawGizmosSelected() 
	{
		Gizmos.color = Color.white;

		Vector3 lb = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMin, 0f));
		Vector3 lt = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMax, 0f));
		Vector3 rt = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0f));
		Vector3 rb = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMin, 0f));

		Gizmos.DrawLine(lb, lt);
		Gizmos.DrawLine(lt, rt);
		Gizmos.DrawLine(rt, rb);
		Gizmos.DrawLine(rb, lb);
	}

    public override Int32 GetHashCode()
    {
        return base.GetHashCode();
    }

    public override Boolean Equals(Object _Object)
    {
        return base.Equals(_Object);
    }

	[Obsolete("Use extension of UINode methods IsNULL or IsEqual.")]
    public static implicit operator Boolean(UINode _Node)
    {
        // Casting to UnityEngine.Object uses Unity's comparison, so a destroyed node tests as
        // null.
        return (UnityEngine.Object)_Node != null;
    }

	[Obsolete("Use extension of UINode methods IsNULL or IsEqual.")]
    public static Boolean operator ==(UINode _Node0, UINode _Node1)
    {
        return (UnityEngine.Object)_Node0 == (UnityEngine.Object)_Node1;
    }

	[Obsolete("Use extension of UINode methods IsNotNULL or IsNotEqual.")]
    public static Boolean operator !=(UINode _Node0, UINode _Node1)
    {
        return (UnityEngine.Object)_Node0 != (UnityEngine.Object)_Node1;
    }

	public virtual Boolean IsNeedToBeNULL()
	{
		return false;
	}

	public Boolean Check(Vector2 _Crd)
	{
		if (!this.IsNotNULL()) 
		{
            return false;
        }

		// Runs a TouchDown check at the coordinate and reports whether this node became the hot
		// control.
		UIRender.Instance.Check(_Crd, UIEventType.TouchDown);

		return UniqueID == UIRender.HotControl;
	}
	
	public void SetLayerVisibility(Boolean _Visible)
	{
		if (this.IsNULL())
		{
			return;
		}
		
		// Visible nodes take the parent's layer, or Layers.UI at the root. The parent is set
		// before the recursion, so children copy its new layer.
		Int32 layer = Parent.IsNotNULL() ? Parent.gameObject.layer : Layers.UI;

		gameObject.layer = _Visible ? layer : Layers.Hidden;
		
		foreach (UINode child in GetChilds())
        {
            if (child.IsNotNULL())
            {
                child.SetLayerVisibility(_Visible);
            }
        }
	}
	
	/// <summary>
	/// Example with Follow, Thickness 1 everywhere, _Depth 0 and two leaf children: the node sits
	/// at z 0, the children at 1 and 2, and Depth is 3. With Parallel both children start at 1 and
	/// Depth is 2.
	/// </summary>
	public void Optimize(ref Int32 _Depth)
	{
		if (this.IsNULL())
		{
			return;
		}

		Int32 prev = _Depth;

		// Roulette nodes keep their z but still take Thickness.
		Boolean incrementDepth = !(this is Roulette);
        if (incrementDepth)
        {
            Vector3 position = transform.position;
			position.z = _Depth;
            transform.position = position;
        }
		
		_Depth += Thickness;
		
        if (!m_Optimized)
		{
            Int32 depthChild = _Depth;

			foreach (UINode child in GetChilds())
			{
				switch (m_OptimizeStrategy)
				{
					case UIOptimizeStrategy.Parallel:
						Int32 depthTarget = depthChild;
                        child.Optimize(ref depthTarget);
                        // Every Parallel child starts from the same depth, and the deepest end
                        // wins.
                        _Depth = Mathf.Max(_Depth, depthTarget);
                        break;
                    case UIOptimizeStrategy.Follow:
                        child.Optimize(ref _Depth);
                        break;
				}
			}
			m_Optimized = true;
		}
		else 
		{
            // Advances by the cached Depth: Thickness was already added, so Depth 3 with Thickness
            // 1 adds 2 more. The children's z values are left as they were.
            _Depth += Depth - Thickness;
        }

		Depth = _Depth - prev;
	}
	
	public virtual void Remove(Single _Delay = -1f)
	{
		if (this.IsNotNULL())
		{
			if (_Delay < 0f) 
			{
                // The default delay of -1 destroys at once; otherwise Unity destroys the object
                // after that many seconds.
                DestroyImmediate(gameObject);
			}
			else 
			{
                Destroy(gameObject, _Delay);
			}
		}
	}

	public void RemoveAllNodes()
	{
		while (transform.childCount > 0) 
		{
            // DestroyImmediate detaches the child, so childCount drops each pass. The child's
            // DoDestroy also queues it for removal here.
            DestroyImmediate(transform.GetChild(0).gameObject);
		}
	}
	
	public Color GetColorFinal()
	{
		// Componentwise product, e.g. parent (1,1,1,0.5) times self (1,0,0,1) gives (1,0,0,0.5).
		return m_ColorParent * m_ColorSelf;
	}

	public List<UINode> GetChilds()
	{
		// Adds merge before removals, so a child linked and then unlinked between two calls ends
		// up absent.
		if (m_HasAdded && m_Added != null)
		{
			foreach (UINode node in m_Added)
			{
				m_Childs.Add(node);
			}
			
			m_Added.Clear();
		}

		m_HasAdded = false;

		if (m_HasRemoved && m_Removed != null)
		{
			foreach (UINode node in m_Removed)
			{
				m_Childs.Remove(node);
			}
			
			m_Removed.Clear();
		}

		m_HasRemoved = false;

		return m_Childs;
	}

	public void ApplyBoundChildRectToSelf()
	{
		// Extreme defaults make any active child's bounds win.
		ApplyBoundChildRectToSelf(new Vector2(Single.MaxValue, Single.MaxValue), new Vector2(Single.MinValue, Single.MinValue));
	}

	public void ApplyBoundChildRectToSelf(Vector2 _DefMin, Vector2 _DefMax)
	{
		// Child Rects are in this node's local space and become RectInLCS directly. Only
		// activeSelf is checked, and with no active child the rect collapses to zero.
		List<UINode> childes = GetChilds();

		Boolean existActiveChild = false;

		// Custom defaults stay inside the bound, e.g. _DefMin (0,0) keeps the origin included.
		Vector2 min = _DefMin;
		Vector2 max = _DefMax;

		foreach (UINode child in childes)
		{
			if (!child.IsActiveSelf)
			{
				continue;
			}

			existActiveChild = true;

			Rect rc = child.Rect;

			min = Vector2.Min(min, new Vector2(rc.xMin, rc.yMin));
			max = Vector2.Max(max, new Vector2(rc.xMax, rc.yMax));
        }

        RectInLCS = existActiveChild ? Rect.MinMaxRect(min.x, min.y, max.x, max.y) : Rect.MinMaxRect(0f, 0f, 0f, 0f);
	}

    public virtual void LinkChild(UINode _Child)
    {
		// Nodes that belong to a layout are refused with an error.
		if(_Child.Layout == null)
		{
			if (_Child.Parent.IsNotNULL())
			{
				// The previous parent is unlinked first, which queues the removal and drops the
				// attributes it supplied.
				_Child.Parent.UnlinkChild(_Child);
			}

			Boolean reparenting = !(_Child is Roulette);
			if (reparenting)
			{
				if (transform != _Child.transform.parent)
				{
					// worldPositionStays is false, so the child keeps its local position under
					// this transform.
					_Child.transform.SetParent(transform, false);
				}
			}
			else 
			{
				_Child.transform.SetParent(transform, false);
            }

			_Child.Parent = this;
	        _Child.Order  = m_OrderIDs++;
	
	        // Runs after Parent is set so the child and its subtree read this node's focus ID.
	        _Child.CacheParentControlFocusID();
	        
	        if (_Child.ColorParent != GetColorFinal())
	        {
	           _Child.UpdateColor(GetColorFinal());
	        }
	        
	        // The child inherits this node's attributes only for types it does not own.
	        foreach (UIAttribute attribute in m_Attributes)
	        {
	            if (attribute != null && !_Child.IsEnabledAttribute(attribute.TypeID)) 
	            {
	                _Child.AttachAttribute(attribute.TypeID, attribute);
	            }
	        }
	
	        if (OnLinkChild != null)
	        {
	            OnLinkChild(_Child);
	        }
	        
			if (m_Added != null)
			{
				m_Added.Add(_Child);
			}
			
			m_HasAdded = true;
	        
			if (_Child.IsNotNULL())
			{
				_Child.gameObject.SetLayer(gameObject.layer, true);
			}

			// The new child changes both the depth layout and the supported events, so both caches
			// are cleared up the chain.
			ResetOptimizations();
	        
	        InvalidateSupportEvents();
		}
        else
		{
			Print.LogError("Cant link child " + _Child.Name + " because it is registered group");
        }
	}

    public virtual void UnlinkChild(UINode _Child)
    {
        // This only acts when this node is the child's parent. The child goes to the scene root
        // and loses only attributes that are the exact instances this node supplied.
        if (this.IsNotNULL() && _Child.IsNotNULL() && _Child.Parent.IsEqual(this))
        {
			_Child.Parent = null;
			_Child.transform.SetParent(null, false);
            
			foreach (UIAttribute attribute in m_Attributes)
            {
                if (attribute != null && attribute == _Child.GetAttribute(attribute.TypeID)) 
                {
                    _Child.AttachAttribute(attribute.TypeID, null);
                }
            }
            
			_Child.CacheParentControlFocusID();
         
            if (m_Removed != null)
            {
                m_Removed.Add(_Child);
            }

            m_HasRemoved = true;

            InvalidateSupportEvents();
        }
    }

    public virtual void Create(Rect _Rect)
	{
        // The rect origin becomes the position and the z value is kept; RectInLCS starts at (0,0).
        transform.localPosition = new Vector3(_Rect.x, _Rect.y, transform.localPosition.z);
        RectInLCS = new Rect(0f, 0f, _Rect.width, _Rect.height);
	}

    public void InvalidateSupportEvents()
    {
        // Invariant: an Invalid node's ancestors are already Invalid, because recomputing an
        // ancestor recomputes its children, so propagation can stop here.
        if (m_SupportEvents == UIEventType.Invalid)
        {
            return;
        }

        m_SupportEvents = UIEventType.Invalid;

		if (m_Parent.IsNotNULL()) 
		{
            m_Parent.InvalidateSupportEvents();
        }
    }

    public UIEventType GetSupportEvents()
    {
        if (this.IsNULL())
        {
            return UIEventType.Used;
        }

        if (m_SupportEvents == UIEventType.Invalid)
        {
            // Inactive nodes contribute only Used, while their children are still OR-ed in.
            m_SupportEvents = gameObject.activeInHierarchy ? SupportEvents : UIEventType.Used;

            foreach (UINode node in GetChilds())
            {
                m_SupportEvents |= node.GetSupportEvents();
            }
        }

        return m_SupportEvents;
    }

	public void ProcessEvent(UIEvent _Event)
	{
		if (!IsActiveSelf || IsHiddenInLayer)
		{
			return;
		}
		
		// TouchUp still passes so a node that ignores events can end a touch.
		if (IgnoreEvents && _Event.Type != UIEventType.TouchUp)
		{
			return;
		}
		
		// Events of the Check type go through even when the subtree does not support them.
		if ((GetSupportEvents() & _Event.Type) == 0 && (_Event.Type & UIEventType.Check) == 0)
		{
			return;
		}
		
		// The hit area is RectInLCS combined with TouchOffset, tested against the event point in
		// this transform's local space.
		Rect  rc = m_TouchOffset.Add(RectInLCS);
		Vector2 p  = _Event.GetLocalPosition(transform);
		
		_Event.Log(this, rc, p);
		
		// Only TouchDown needs the point inside the area; every other type reaches the children
		// regardless.
		if (_Event.ClearType == UIEventType.TouchDown && rc.Contains(p) || _Event.ClearType != UIEventType.TouchDown)
		{
			OnProcessEvent(_Event);
		}
	}
	
	public virtual void OnProcessEvent(UIEvent _Event)
	{
		List<UINode> childs = GetChilds();
		if(childs.Count > 0)
		{
			// Walks backwards so the children linked last, with the highest Order, get the event
			// first.
			for (Int32 i = childs.Count - 1; i >= 0; i--)
	        {
	            childs[i].ProcessEvent(_Event);
	        }
		}
	}
	
	public void SetAlpha(Single _Alpha)
	{
		Alpha = _Alpha;
	}

	public void ResetOptimizations()
	{
		if (this.IsNULL())
		{
			return;
		}
		
		// Stops early because an unoptimized node's ancestors were already reset. The root hands
		// the reset to its layout.
		if (!m_Optimized)
		{
			return;
		}
		
		m_Optimized = false;

		UINode parent = Parent;

		if (parent.IsNotNULL())
        {
            parent.ResetOptimizations();
        }
		else if (m_Layout != null)
		{
            m_Layout.ResetOptimizations();
        }
	}

	public void EnableAttribute(Int32 _TypeID, Boolean _Value = true)
	{
		if (IsEnabledAttribute(_TypeID) == _Value)
		{
			return;
		}

		if (_Value)
		{
			// Enabling builds a fresh attribute rooted at this node.
			EnableAttribute( UIAttribute.Create(_TypeID, this) );
        }
		else 
		{
			DisableAttribute(_TypeID);
        }
	}

	/// <summary>
	/// Enables or disables the attribute and hands back this node's own attribute of that type
	/// (null once disabled).
	/// </summary>
	public T EnableAttribute<T>(Int32 _TypeID, Boolean _Value = true) where T : UIAttribute
	{
		EnableAttribute(_TypeID, _Value);
		return GetAttribute(_TypeID) as T;
	}

	public void EnableAttribute(UIAttribute _Attribute)
	{
        if (_Attribute == null)
        {
            return;
        }

		// Only attributes rooted at this node may be owned here.
		if (_Attribute.Root.UniqueID != UniqueID)
		{
			Print.LogError("Cant assign non self attribute");
			return;
		}

		if (IsEnabledAttribute(_Attribute.TypeID))
		{
			return;
		}

		// Attaching also pushes the attribute to descendants that do not own that type.
		_Attribute.References++;

		AttachAttribute(_Attribute.TypeID, _Attribute);
	}

	public void DisableAttribute(Int32 _TypeID)
	{
		if (!IsEnabledAttribute(_TypeID))
		{
			return;
		}

		UIAttribute attribute = GetAttribute(_TypeID);
		if (attribute != null)
		{
			attribute.References--;
		}

		// The node falls back to the parent's attribute of that type, or null at the root.
		AttachAttribute(_TypeID, Parent.IsNotNULL() ? Parent.GetAttribute(_TypeID) : null);
	}

	public UIAttribute GetAttribute(Int32 _TypeID)
	{
		// Indexed by type ID; an ID outside the array throws IndexOutOfRangeException.
		return m_Attributes[_TypeID];
	}

	public UIAttribute[] GetAttributes()
	{
		return m_Attributes;
	}

	public Boolean IsEnabledAttribute(Int32 _TypeID)
	{
		UIAttribute attribute = GetAttribute(_TypeID);
		// Enabled means owned by this node, not merely inherited.
		return attribute != null && attribute.Root.UniqueID == UniqueID;
	}

	public void BecomeFocusController(Int32 _FocusId)
	{
		m_SelfFocusID = _FocusId;
		// Descendants refresh their inherited ID; this node itself still prefers any ID its parent
		// provides.
		CacheParentControlFocusID();	
	}

	public void BecomeFocusController()
	{
		BecomeFocusController( UniqueID );
	}

	public virtual void OnDestroyObserver()
	{
		Remove();
	}

	protected virtual void DoAwake()
	{

	}

	protected virtual void DoStart()
	{
		
	}

	protected virtual void DoDestroy()
	{	
		// OnRemove fires before the unlink, while Parent is still set.
		if (OnRemove != null)
		{
			OnRemove(this);
		}
		
		if (Parent.IsNotNULL())
		{
			Parent.UnlinkChild(this);
		}
	}

	protected virtual void DoEnable()
	{
		InvalidateSupportEvents();
	}

	protected virtual void DoDisable()
	{
		InvalidateSupportEvents();
	}

	public virtual void AttachAttribute(Int32 _TypeID, UIAttribute _Attribute)
	{
		// Children that own the type stop the push on their branch.
		m_Attributes[_TypeID] = _Attribute;

		foreach (UINode child in GetChilds())
        {
            if (child.IsNotNULL() && !child.IsEnabledAttribute(_TypeID))
            {
                child.AttachAttribute(_TypeID, _Attribute);
            }
        }
	}
	
	public virtual void UpdateColor(Color _ColorParent)
	{
		if (this.IsNULL())
		{
			return;
		}

		// Called by the Color setter with the current parent color, and down the tree with each
		// parent's product.
		m_ColorParent = _ColorParent;
		
		Color colorFinal = GetColorFinal();

		foreach (UINode child in GetChilds())
		{
			child.UpdateColor(colorFinal);
		}
	}

	protected virtual void UpdateSizes(Rect _Prev, Rect _New)
	{
		// The base only raises OnChangeSize; overrides get both rects in parent space.
		if (OnChangeSize != null) 
		{
            OnChangeSize();
        }	
	}

	private void CacheParentControlFocusID()
	{
		if (this.IsNULL())
		{
			return;
		}

		// Example: a parent with self ID 7 and no provider passes 7, so the child's ControlFocusID
		// is 7 even if its own self ID is 12.
		m_ParentProvidedFocusID = Parent.IsNotNULL() ? Parent.ControlFocusID : 0;

		foreach (UINode child in GetChilds())
        {
            child.CacheParentControlFocusID();
        }
	}	

	protected void SetHotControl()
	{
		UIRender.HotControl = UniqueID;
	}

	protected void SetFocusControl()
	{
		UIRender.FocusControl = ControlFocusID;
	}

	protected void SetHotControlAndFocusControl()
	{
		SetHotControl();
		SetFocusControl();
	}

	protected void ResetHotControlAndFocusControl()
	{
		// Both are cleared to 0, matching the no-focus value.
		UIRender.HotControl = 0;
		UIRender.FocusControl = 0;
	}

	protected Boolean IsFocusController()
	{
		return ControlFocusID == UIRender.FocusControl;
	}
}
