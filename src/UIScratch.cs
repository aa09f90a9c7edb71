using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scratch-off layer: touches and drags over it wipe a mask that the cover nodes under
/// BlocksNode are drawn through (UIAttributeScratching). Registered grids report when enough of
/// their cells are wiped, and the whole layer reports its first scratch and its end, when every
/// grid is done. Wiping over a sound area plays the scratch sound.
/// </summary>
public class UIScratch : UINode
{
	#region Structs / classes

	/// <summary>
	/// A rect of the layer split into cells; it counts as scratched once SCRATCHED_SHARE of its
	/// cells were wiped.
	/// </summary>
	public class ScratchGrid
	{
		private const int CELLS = 4;
		private const float SCRATCHED_SHARE = 0.7f;

		private readonly bool[] m_Cells = new bool[CELLS * CELLS];
		private int m_Wiped;

		public ScratchGrid(Rect _Rect, int _Index)
		{
			Rect = _Rect;
			Index = _Index;
		}

		public Rect Rect { get; private set; }
		public int Index { get; private set; }
		public bool Scratched { get; private set; }

		/// <summary>
		/// Wipes the cells whose centres lie within the brush; true when this made the grid
		/// scratched.
		/// </summary>
		public bool Wipe(Vector2 _Point, float _Radius)
		{
			if (Scratched)
			{
				return false;
			}

			Vector2 cell = new Vector2(Rect.width / CELLS, Rect.height / CELLS);
			for (int i = 0; i < m_Cells.Length; i++)
			{
				Vector2 centre = new Vector2(Rect.x + (i % CELLS + 0.5f) * cell.x, Rect.y + (i / CELLS + 0.5f) * cell.y);
				if (!m_Cells[i] && (centre - _Point).sqrMagnitude <= _Radius * _Radius)
				{
					m_Cells[i] = true;
					m_Wiped++;
				}
			}

			Scratched = m_Wiped >= SCRATCHED_SHARE * m_Cells.Length;
			return Scratched;
		}
	}

	#endregion

	#region Members

	private const float BRUSH_RADIUS = 18f;
	private const float UNITS_PER_TEXEL = 4f;
	private const float SOUND_INTERVAL = 0.15f;
	private const string SCRATCH_SOUND = "lottery_scratch";

	private UINode m_BlocksNode;
	private Texture2D m_Mask;
	private SoundStore m_SoundStore;
	private readonly List<ScratchGrid> m_Grids = new List<ScratchGrid>();
	private readonly List<Rect> m_SoundGrids = new List<Rect>();
	private bool m_Begun;
	private bool m_Finished;
	private bool m_Touching;
	private Vector2 m_LastPoint;
	private float m_LastSoundTime = float.NegativeInfinity;

	public event Action OnScratchBegin;
	public event Action OnScratchFinish;
	public event Action<int, bool> OnBlockScratched;
	public event Action OnRenderTextureRecreated;

	#endregion

	#region Create

	public static UIScratch Create(UINode _Group, string _ID, Rect _Rect, int _Layer, SoundStore _SoundStore)
	{
		UIScratch scratch = UITools.CreateObject<UIScratch>(_Group, _ID);
		scratch.Create(_Rect, _Layer, _SoundStore);
		return scratch;
	}

	private void Create(Rect _Rect, int _Layer, SoundStore _SoundStore)
	{
		Create(_Rect);
		m_SoundStore = _SoundStore;

		m_BlocksNode = UINode.Create(this, "blocks", RectInLCS);
		m_BlocksNode.IgnoreEvents = true;
		m_BlocksNode.gameObject.SetLayer(_Layer, true);

		CreateMask();
		m_BlocksNode.EnableAttribute(new UIAttributeScratching(m_BlocksNode, this));
	}

	#endregion

	#region Properties

	/// <summary>
	/// Where the cover nodes go.
	/// </summary>
	public UINode BlocksNode
	{
		get { return m_BlocksNode; }
	}

	/// <summary>
	/// The wipe mask over the layer's rect: alpha 1 covered, 0 wiped.
	/// </summary>
	public Texture Mask
	{
		get { return m_Mask; }
	}

	/// <summary>
	/// While set, touches wipe nothing.
	/// </summary>
	public bool Stop { get; set; }

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | (m_Touching ? UIEventType.TouchMove | UIEventType.TouchUp : UIEventType.Used); }
	}

	#endregion

	#region Public

	/// <summary>
	/// Covers the whole layer again and forgets the grids.
	/// </summary>
	public void Reset()
	{
		m_Grids.Clear();
		m_Begun = false;
		m_Finished = false;
		m_Touching = false;
		FillMask(Color.white);
	}

	public ScratchGrid RegisterGrid(Rect _Rect)
	{
		ScratchGrid grid = new ScratchGrid(_Rect, m_Grids.Count);
		m_Grids.Add(grid);
		return grid;
	}

	public void RegisterSoundGrid(Rect _Rect)
	{
		m_SoundGrids.Add(_Rect);
	}

	#endregion

	#region Events

	public override void OnProcessEvent(UIEvent _Event)
	{
		switch (_Event.ClearType)
		{
			case UIEventType.TouchDown:
				if (!Stop && !_Event.IsCheck)
				{
					Vector2 point = _Event.GetLocalPosition(transform);
					if (RectInLCS.Contains(point))
					{
						m_Touching = true;
						InvalidateSupportEvents();
						SetHotControlAndFocusControl();
						m_LastPoint = point;
						Wipe(point, point);
						UseEvent(_Event);
						return;
					}
				}
				break;

			case UIEventType.TouchMove:
				if (m_Touching && !Stop)
				{
					Vector2 point = _Event.GetLocalPosition(transform);
					Wipe(m_LastPoint, point);
					m_LastPoint = point;
					UseEvent(_Event);
					return;
				}
				break;

			case UIEventType.TouchUp:
				if (m_Touching)
				{
					m_Touching = false;
					InvalidateSupportEvents();
				}
				break;
		}

		base.OnProcessEvent(_Event);
	}

	#endregion

	#region Private

	/// <summary>
	/// Wipes the brush along a stroke, in steps of half the brush.
	/// </summary>
	private void Wipe(Vector2 _From, Vector2 _To)
	{
		if (m_Finished)
		{
			return;
		}

		if (!m_Begun)
		{
			m_Begun = true;
			if (OnScratchBegin != null)
			{
				OnScratchBegin();
			}
		}

		int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(_From, _To) / (BRUSH_RADIUS * 0.5f)));
		for (int i = 0; i <= steps; i++)
		{
			Vector2 point = Vector2.Lerp(_From, _To, (float)i / steps);
			WipeMask(point);
			PlaySound(point);

			foreach (ScratchGrid grid in m_Grids)
			{
				if (grid.Wipe(point, BRUSH_RADIUS))
				{
					bool last = m_Grids.TrueForAll(_Grid => _Grid.Scratched);
					if (OnBlockScratched != null)
					{
						OnBlockScratched(grid.Index, last);
					}
				}
			}
		}
		m_Mask.Apply();

		if (m_Grids.Count > 0 && m_Grids.TrueForAll(_Grid => _Grid.Scratched))
		{
			m_Finished = true;
			if (OnScratchFinish != null)
			{
				OnScratchFinish();
			}
		}
	}

	private void PlaySound(Vector2 _Point)
	{
		if (m_SoundStore == null || Time.time - m_LastSoundTime < SOUND_INTERVAL)
		{
			return;
		}

		foreach (Rect rect in m_SoundGrids)
		{
			if (rect.Contains(_Point))
			{
				m_LastSoundTime = Time.time;
				m_SoundStore.PlaySfx2D(SCRATCH_SOUND);
				return;
			}
		}
	}

	private void CreateMask()
	{
		int width = Mathf.Max(1, Mathf.CeilToInt(RectInLCS.width / UNITS_PER_TEXEL));
		int height = Mathf.Max(1, Mathf.CeilToInt(RectInLCS.height / UNITS_PER_TEXEL));
		m_Mask = new Texture2D(width, height, TextureFormat.Alpha8, false);
		FillMask(Color.white);

		if (OnRenderTextureRecreated != null)
		{
			OnRenderTextureRecreated();
		}
	}

	private void FillMask(Color _Color)
	{
		if (m_Mask == null)
		{
			return;
		}

		Color[] pixels = new Color[m_Mask.width * m_Mask.height];
		for (int i = 0; i < pixels.Length; i++)
		{
			pixels[i] = _Color;
		}
		m_Mask.SetPixels(pixels);
		m_Mask.Apply();
	}

	private void WipeMask(Vector2 _Point)
	{
		Rect rect = RectInLCS;
		float radius = BRUSH_RADIUS / UNITS_PER_TEXEL;
		float cx = (_Point.x - rect.x) / UNITS_PER_TEXEL;
		float cy = (_Point.y - rect.y) / UNITS_PER_TEXEL;

		int xMin = Mathf.Max(0, Mathf.FloorToInt(cx - radius));
		int xMax = Mathf.Min(m_Mask.width - 1, Mathf.CeilToInt(cx + radius));
		int yMin = Mathf.Max(0, Mathf.FloorToInt(cy - radius));
		int yMax = Mathf.Min(m_Mask.height - 1, Mathf.CeilToInt(cy + radius));

		for (int y = yMin; y <= yMax; y++)
		{
			for (int x = xMin; x <= xMax; x++)
			{
				float dx = x + 0.5f - cx;
				float dy = y + 0.5f - cy;
				if (dx * dx + dy * dy <= radius * radius)
				{
					m_Mask.SetPixel(x, y, Color.clear);
				}
			}
		}
	}

	/// <summary>
	/// The mask follows the layer's size.
	/// </summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if (m_Mask != null && _Prev.size != _New.size)
		{
			Destroy(m_Mask);
			CreateMask();
			if (m_BlocksNode.IsNotNULL())
			{
				m_BlocksNode.Rect = RectInLCS;
			}
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		if (m_Mask != null)
		{
			Destroy(m_Mask);
		}
	}

	#endregion
}
