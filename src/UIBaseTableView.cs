/*
 * Lays out a lobby table tile inside a horizontally draggable list, shrinks it as it moves away
 * from the list centre, and turns taps into either a recenter or a view action. Create derives
 * Scale from the requested maximum size against the 600x447 standard, builds the pivot and origin
 * nodes, and hooks UpdateScale to the list's OnUpdate. DoEnable and DoDisable add and remove that
 * same handler. While controls are enabled, two taps within 0.3 seconds call the subclass DoView;
 * while disabled, a tap recenters the list on this tile. Assigning TableInfo refreshes the
 * moderator-only server ID label.
 */
using System;
using UnityEngine;

public abstract class UIBaseTableView : UITableItem
{
  protected const float STANDARD_WIDTH = 600f;
  protected const float STANDARD_HEIGHT = 447f;
  protected const float MIN_PHASE_VALUE = 0.01f;
  private TableInfo m_TableInfo;
  private Action m_Select;
  private UIDraggable m_List;
  protected bool m_Enabled;
  private UINode m_Pivot;
  private UIText m_DevInfo;
  private UIAttributeColor m_ColorAttr;
  private float m_LastTapTime;
  private Vector2 m_ScaleOffset;
  private UILobbyController.UISettings m_Settings;
  protected float m_Phase = 1f;

  public override TableInfo TableInfo
  {
    get
    {
      return this.m_TableInfo;
    }
    set
    {
      this.m_TableInfo = value;
      this.UpdateView();
    }
  }

  public abstract bool HasBuyinInfo { get; }

  public virtual float Margin
  {
    get
    {
      return !AppConfig.IS_HD ? 0f : 30f;
    }
  }

  protected bool Enabled
  {
    get
    {
      return this.m_Enabled;
    }
  }

  protected UINode Origin { get; private set; }

  protected UILobbyController.UISettings Settings
  {
    get
    {
      return this.m_Settings;
    }
  }

  protected UILobbyController Controller { get; private set; }

  protected float Scale { get; private set; }

  protected UIStyle AvatarStyle
  {
    get
    {
      return !AppConfig.IS_HD ? UIRender.GetStyle("lobby_mini_avatar") : UIRender.GetStyle("lobby_mini_avatar_hd");
    }
  }

  protected virtual float TableWidth
  {
    get
    {
      return STANDARD_WIDTH;
    }
  }

  protected virtual float TableHeight
  {
    get
    {
      return STANDARD_HEIGHT;
    }
  }

  public Vector2 PivotOffset
  {
    get
    {
      return this.m_Pivot.Offset;
    }
    set
    {
      this.m_Pivot.Offset = value;
    }
  }

  public virtual Color TableColor
  {
    set
    {
      if (this.m_ColorAttr == null)
        this.m_Pivot.EnableAttribute((UIAttribute) (this.m_ColorAttr = new UIAttributeColor(this.m_Pivot)));
      this.m_ColorAttr.Value = value;
    }
  }

  private bool CanViewDevInfo
  {
    get
    {
      return Account.instance.Info != null && Account.instance.Info.IsModerator;
    }
  }

  /// <summary>
  /// Returns early when neither the flag nor the phase changes. If the flag flips, or the tile is
  /// disabled, the phase is replaced. While the tile stays enabled, the phase only grows: from 0.3,
  /// a call with (true, 0.2) keeps 0.3, and a call with (true, 0.5) sets 0.5.
  /// </summary>
  public virtual void EnableCtrls(bool _Enable, float _Phase = 0.01f)
  {
    if (this.m_Enabled == _Enable && Mathf.Approximately(this.m_Phase, _Phase))
      return;
    bool enabledChanged = this.m_Enabled != _Enable;
    this.m_Enabled = _Enable;
    if (enabledChanged || !this.m_Enabled)
      this.m_Phase = _Phase;
    else if ((double) this.m_Phase < (double) _Phase)
      this.m_Phase = _Phase;
  }

  /// <summary>
  /// Both parameters are unused; they only match the UIDraggable update handler signature. X and Y
  /// get the value from GetScale, and Z is kept.
  /// </summary>
  public void UpdateScale(bool _Instant, bool _Scrolled = false)
  {
    if (!ExtensionUINode.IsNotNULL(this.m_Pivot))
      return;
    Vector3 scale = ((Component) this.m_Pivot).transform.localScale;
    scale.x = scale.y = this.GetScale();
    ((Component) this.m_Pivot).transform.localScale = scale;
  }

  protected override void DoEnable()
  {
    base.DoEnable();
    if (!ExtensionUINode.IsNotNULL(this.m_List))
      return;
    this.m_List.OnUpdate += new UIDraggable.UpdateEventHandler(this.UpdateScale);
  }

  protected override void DoDisable()
  {
    base.DoDisable();
    if (!ExtensionUINode.IsNotNULL(this.m_List))
      return;
    this.m_List.OnUpdate -= new UIDraggable.UpdateEventHandler(this.UpdateScale);
  }

  protected virtual float GetScale()
  {
    Vector2 center1 = this.m_List.RectInWCS.center;
    Vector2 center2 = this.RectInWCS.center;
    // The horizontal gap between the list centre and the tile centre is divided by half the tile
    // width and capped at 1, so the scale runs from 1 down to 0.8. For example, a width of 600 and
    // a gap of 150 give 150/300 = 0.5, which gives 0.9.
    return 1f - 0.2f * Mathf.Min(1f, Mathf.Abs(center1.x - center2.x) / (this.RectInLCS.width * 0.5f));
  }

  protected virtual void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
  {
    // A non-positive limit falls back to the tile's own TableWidth or TableHeight.
    if ((double) _MaxTableWidth <= 0.0)
      _MaxTableWidth = this.TableWidth;
    if ((double) _MaxTableHeight <= 0.0)
      _MaxTableHeight = this.TableHeight;
    // The smaller ratio is used so the tile fits both limits. For example, a 300x447 limit gives
    // min(0.5, 1) = 0.5.
    this.Scale = Mathf.Min(_MaxTableWidth / STANDARD_WIDTH, _MaxTableHeight / STANDARD_HEIGHT);
    base.Create(this.GetRect(_MaxTableHeight));
    this.Controller = _Controller;
    this.m_Settings = _Settings;
    // ScalePosition subtracts this correction. At Scale 0.5, x = 600*0.5*0.5/2 = 75 and y =
    // 447*0.25/2 = 55.875.
    this.m_ScaleOffset = new Vector2((float) ((double) STANDARD_WIDTH * (1.0 - (double) this.Scale) * (double) this.Scale / 2.0), (float) ((double) STANDARD_HEIGHT * (1.0 - (double) this.Scale) * (double) this.Scale / 2.0));
    this.m_List = _List;
    // Before recentering, checks that the tile and the list still exist and that the list is not
    // locked.
    this.m_Select = (Action) (() =>
    {
      if (ExtensionUINode.IsNotNULL(this) && ExtensionUINode.IsNotNULL(_List) && !_List.Lock)
        _List.Recenter(this, false);
    });
    if (ExtensionUINode.IsNotNULL(this.m_List))
      this.m_List.OnUpdate += new UIDraggable.UpdateEventHandler(this.UpdateScale);
    // The pivot carries the moving attribute and all content. Origin covers the same rect as the
    // pivot and is exposed to subclasses. The dev-info label is created only if the account is a
    // moderator at creation time.
    this.m_Pivot = UINode.Create(this, "pivot", this.RectInLCS, true);
    this.m_Pivot.EnableAttribute(UIAttributeMoving.ID, true);
    this.Origin = UINode.Create(this.m_Pivot, "origin", this.m_Pivot.RectInLCS, false);
    if (this.CanViewDevInfo)
      this.m_DevInfo = UIText.Create(this.m_Pivot, "developer_info", this.m_Pivot.RectInLCS, this.m_TableInfo != null ? this.m_TableInfo.ServerID : string.Empty, UIRender.GetStyle("lobby_developer_info"), false, new int?());
    this.UpdateScale(false, false);
  }

  protected virtual Rect GetRect(float _MaxHeight)
  {
    // The tile is the standard size times Scale, centred vertically in the maximum height. For
    // example, a height of 447 at Scale 0.5 gives a height of 223.5 at y 111.75.
    return new Rect(0.0f, (_MaxHeight - STANDARD_HEIGHT * this.Scale) * 0.5f, STANDARD_WIDTH * this.Scale, STANDARD_HEIGHT * this.Scale);
  }

  protected abstract void DoView();

  protected virtual void UpdateView()
  {
    // Updates the label only for moderators, only when the label exists and only when table info
    // is set.
    if (!this.CanViewDevInfo || !ExtensionUINode.IsNotNULL(this.m_DevInfo) || this.m_TableInfo == null)
      return;
    this.m_DevInfo.Text = this.m_TableInfo.ServerID;
  }

  protected void TapToTable()
  {
    if (this.m_Enabled)
    {
      // The tap time is stored on every tap, so three quick taps call DoView twice.
      if ((double) Time.time - (double) this.m_LastTapTime < 0.300000011920929)
        this.DoView();
      this.m_LastTapTime = Time.time;
    }
    else
    {
      if (this.m_Select == null)
        return;
      this.m_Select();
    }
  }

  protected Rect ScaleRect(Rect _Rect)
  {
    Rect rect = _Rect;
    // Scales the size directly and maps the corner through ScalePosition.
    if (Mathf.Approximately(this.Scale, 1f))
      return rect;
    rect.width *= this.Scale;
    rect.height *= this.Scale;
    rect.position = this.ScalePosition(rect.position);
    return rect;
  }

  protected Vector2 ScalePosition(Vector2 _Position)
  {
    if (Mathf.Approximately(this.Scale, 1f))
      return _Position;
    // Scales the point about the centre of the tile's rect, then subtracts m_ScaleOffset. With the
    // default GetRect at Scale 0.5 the width is 300, so x 0 maps to 150 - 75 - 75 = 0 and x 300
    // maps to 225 - 75 = 150.
    _Position.x = (float) ((double) this.RectInLCS.width * 0.5 + ((double) _Position.x - (double) this.RectInLCS.width * 0.5) * (double) this.Scale);
    _Position.y = (float) ((double) this.RectInLCS.height * 0.5 + ((double) _Position.y - (double) this.RectInLCS.height * 0.5) * (double) this.Scale);
    _Position.x -= this.m_ScaleOffset.x;
    _Position.y -= this.m_ScaleOffset.y;
    return _Position;
  }
}
