using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws many chip stacks of one kind (cell, payout, tray stacks) as a few meshes: the stacks are
/// handed out from groups of fixed size, each group one mesh rebuilt when its stacks change.
/// </summary>
public class ChipCreatorManager : MonoBehaviour
{
	#region Variables

	private Material m_StackMaterial;
	private Mesh m_StackMesh;
	private Vector3 m_BasePos;
	private Vector3 m_Euler;
	private float m_ChipHeight;
	private Material m_ChipMaterial;
	private Transform m_LabelsRoot;
	private readonly List<ChipCreatorCell> m_Groups = new List<ChipCreatorCell>();

	#endregion

	#region Properties

	public Material StackMaterial { get { return m_StackMaterial; } }
	public Mesh StackMesh { get { return m_StackMesh; } }
	public Material ChipMaterial { get { return m_ChipMaterial; } }
	public Vector3 BasePos { get { return m_BasePos; } }
	public Vector3 Euler { get { return m_Euler; } }
	public float ChipHeight { get { return m_ChipHeight; } }

	/// <summary>
	/// Stacks grow along the mesh's up axis turned by the manager's angles.
	/// </summary>
	public Vector3 GrowDirection { get { return Quaternion.Euler(m_Euler) * Vector3.up; } }

	#endregion

	#region Operations

	public static ChipCreatorManager Instantiate(Material _StackMaterial, Mesh _StackMesh, Vector3 _BasePos, Vector3 _Euler, float _ChipHeight, Material _ChipMaterial, Transform _LabelsRoot = null)
	{
		ChipCreatorManager manager = new GameObject("ChipCreatorManager").AddComponent<ChipCreatorManager>();
		manager.Init(_StackMaterial, _StackMesh, _BasePos, _Euler, _ChipHeight, _ChipMaterial, _LabelsRoot);
		return manager;
	}

	/// <summary>
	/// _BasePos is where a stack's first chip lies (its height over the cloth), _Euler turns the
	/// stack mesh (a tray lays its stacks on their side), _ChipHeight is one chip's thickness.
	/// </summary>
	public void Init(Material _StackMaterial, Mesh _StackMesh, Vector3 _BasePos, Vector3 _Euler, float _ChipHeight, Material _ChipMaterial, Transform _LabelsRoot = null)
	{
		m_StackMaterial = _StackMaterial;
		m_StackMesh = _StackMesh;
		m_BasePos = _BasePos;
		m_Euler = _Euler;
		m_ChipHeight = _ChipHeight;
		m_ChipMaterial = _ChipMaterial;
		m_LabelsRoot = _LabelsRoot != null ? _LabelsRoot : transform;
	}

	/// <summary>
	/// One group of _Sizes[i] stacks each; stacks handed out before are dropped.
	/// </summary>
	public void InitGroups(int[] _Sizes)
	{
		foreach (ChipCreatorCell group in m_Groups)
			group.Destroy();
		m_Groups.Clear();
		foreach (int size in _Sizes)
			m_Groups.Add(new ChipCreatorCell(this, m_Groups.Count, size));
	}

	/// <summary>
	/// An empty stack at _Pos from the first group with room; when all are full a group of the
	/// last group's size is added.
	/// </summary>
	public ChipStack GetStack(Vector3 _Pos)
	{
		ChipCreatorCell group = m_Groups.Find(_Group => _Group.FreeCount > 0);
		if (group == null)
		{
			group = new ChipCreatorCell(this, m_Groups.Count, m_Groups.Count > 0 ? m_Groups[m_Groups.Count - 1].Capacity : 16);
			m_Groups.Add(group);
		}
		ChipStack stack = group.Take();
		stack.SetPos(_Pos);
		return stack;
	}

	public void UtilizeStack(ChipStack _Stack)
	{
		if (_Stack != null)
			_Stack.Utilize();
	}

	/// <summary>
	/// Moves the stacks of later groups into free places of earlier ones, so that fewer meshes
	/// are drawn; with _Rebuild every group's mesh is rebuilt at once, else at the next frame.
	/// </summary>
	public void SortGroups(bool _Rebuild = false)
	{
		for (int i = m_Groups.Count - 1; i > 0; i--)
		{
			foreach (ChipStack stack in m_Groups[i].ActiveStacks)
			{
				ChipCreatorCell target = m_Groups.Find(_Group => _Group.Index < m_Groups[i].Index && _Group.FreeCount > 0);
				if (target == null)
					break;
				stack.MoveTo(target);
			}
		}
		if (_Rebuild)
			foreach (ChipCreatorCell group in m_Groups)
				group.Rebuild();
	}

	private void LateUpdate()
	{
		foreach (ChipCreatorCell group in m_Groups)
			if (group.Dirty)
				group.Rebuild();
	}

	private void OnDestroy()
	{
		foreach (ChipCreatorCell group in m_Groups)
			group.Destroy();
		m_Groups.Clear();
	}

	#endregion

	/// <summary>
	/// A chip stack spread over several cells; its cell creates the chips.
	/// </summary>
	public class ChipStack
	{
		public const float MAX_CHIP_ANGLE = 15f;

		OneCellChips[] _CellChips;
		ChipCreatorCell _Cell;
		GameObject m_Label;

		public ChipStack(ChipCreatorCell _Cell, OneCellChips[] _CellChips)
		{
			this._Cell = _Cell;
			this._CellChips = _CellChips;
		}

		/// <summary>
		/// Clears every cell, but the stack itself stays.
		/// </summary>
		public void Clear()
		{
			foreach (OneCellChips _OneCellChips in _CellChips)
			{
				_OneCellChips.Clear();
			}
		}

		/// <summary>
		/// Rebuilds the stack for the amount by asking the owning cell.
		/// </summary>
		public void Set(long _Amount, bool _Counted)
		{
			_Cell.CreateStack(_Amount, this, _Counted);
		}

		/// <summary>
		/// Copies cell by cell by index; the source must not have more cells than this stack, or
		/// the index goes out of range.
		/// </summary>
		public void Clone(ChipStack _SourceChipStack)
		{
			int _OneCellChipsIndex = 0;

			foreach (OneCellChips _OneCellChips in _SourceChipStack._CellChips)
			{
				_CellChips[_OneCellChipsIndex].Clone(_OneCellChips);
				_OneCellChipsIndex++;
			}
		}

		#region Stack state

		public ChipCreatorCell Cell { get { return _Cell; } }

		/// <summary>
		/// The chips drawn, bottom first, as colour indices (see ChipToColor).
		/// </summary>
		public int Height { get { return _CellChips[0].Height; } }
		public int[] Colors { get { return _CellChips[0].Colors; } }
		public Vector3 Position { get { return _CellChips[0].Position; } }

		/// <summary>
		/// The stack's place over the manager's base point.
		/// </summary>
		public Vector3 PositionOffset { get { return _CellChips[0].Position - _Cell.Manager.BasePos; } }

		public Vector3 Tilt { get { return _Cell.Manager.Euler; } }

		/// <summary>
		/// The value label, kept on top of the stack.
		/// </summary>
		public GameObject Label
		{
			get { return m_Label; }
			set { m_Label = value; UpdateLabel(); }
		}

		public void SetHeight(int _Height, int[] _Colors)
		{
			foreach (OneCellChips cellChips in _CellChips)
				cellChips.SetHeight(_Height, _Colors);
			_Cell.Dirty = true;
			UpdateLabel();
		}

		public void SetPos(Vector3 _Pos)
		{
			foreach (OneCellChips cellChips in _CellChips)
				cellChips.Position = _Pos;
			_Cell.Dirty = true;
			UpdateLabel();
		}

		/// <summary>
		/// A stack on the cloth: _X and _Z over the manager's base height.
		/// </summary>
		public void SetAttribs(float _X, float _Z, int _Height, int[] _Colors)
		{
			SetPos(new Vector3(_X, _Cell.Manager.BasePos.y, _Z));
			SetHeight(_Height, _Colors);
		}

		/// <summary>
		/// 0 hides the stack, 1 shows it fully.
		/// </summary>
		public void Fade(float _Phase)
		{
			foreach (OneCellChips cellChips in _CellChips)
				cellChips.Alpha = Mathf.Clamp01(_Phase);
			_Cell.Dirty = true;
			if (m_Label != null)
				m_Label.SetActive(_Phase > 0f && Height > 0);
		}

		/// <summary>
		/// Own and bank chips take their chip type's colour (0..4); an opponent's chips the colour
		/// of the seat (5 and up).
		/// </summary>
		public int ChipToColor(Chip _Chip)
		{
			if (_Chip.Owner != null && !_Chip.Owner.Info.IsAccount)
				return 5 + _Chip.OpponentsColor;
			return Mathf.Max(0, (int)_Chip.Type - 1);
		}

		public int[] ChipsToColors(IList<Chip> _Chips)
		{
			int[] colors = new int[_Chips.Count];
			for (int i = 0; i < colors.Length; i++)
				colors[i] = ChipToColor(_Chips[i]);
			return colors;
		}

		public int[] ChipsToColors(Chip[] _Chips)
		{
			return ChipsToColors((IList<Chip>)_Chips);
		}

		public int[] ChipsToColors(List<Chip> _Chips)
		{
			return ChipsToColors((IList<Chip>)_Chips);
		}

		/// <summary>
		/// The turn of the _Index-th chip of a stack of _Count, so that the chips' prints do not
		/// line up; the top chip lies straight.
		/// </summary>
		public static float GetChipAngle(int _Index, int _Count)
		{
			if (_Index >= _Count - 1)
				return 0f;
			return Mathf.Sin((_Index + 1) * 2.39996f) * MAX_CHIP_ANGLE;
		}

		/// <summary>
		/// The turn of a stack's chip when the stack has no known top.
		/// </summary>
		public float GetChipAngle(int _Index)
		{
			return GetChipAngle(_Index, int.MaxValue);
		}

		/// <summary>
		/// Takes chips off the top.
		/// </summary>
		public void RemoveChips(int _Count)
		{
			int height = Mathf.Max(0, Height - _Count);
			int[] colors = new int[height];
			Array.Copy(Colors, colors, height);
			SetHeight(height, colors);
		}

		/// <summary>
		/// Gives the places back to the group; the label goes with the stack.
		/// </summary>
		public void Utilize()
		{
			Clear();
			_Cell.Release(this, _CellChips);
			if (m_Label != null)
				UnityEngine.Object.Destroy(m_Label);
			m_Label = null;
		}

		/// <summary>
		/// Moves the stack into places of another group of the same manager.
		/// </summary>
		public void MoveTo(ChipCreatorCell _Target)
		{
			OneCellChips[] places = _Target.TakePlaces(_CellChips.Length);
			for (int i = 0; i < places.Length; i++)
				places[i].Clone(_CellChips[i]);
			Clear();
			_Cell.Release(this, _CellChips);
			_Cell = _Target;
			_CellChips = places;
			_Target.Attach(this);
		}

		private void UpdateLabel()
		{
			if (m_Label == null)
				return;
			m_Label.transform.position = Position + _Cell.Manager.GrowDirection * (_Cell.Manager.ChipHeight * Height + 0.001f);
		}

		#endregion
	}
}
