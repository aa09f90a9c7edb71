/*
 * Manages the chips lying on one table cell, keeping one common stack of every chip plus one stack
 * per seat place, keyed 0 to place count minus one. Init must run first: it builds all these
 * stacks, and the other methods rely on them existing. AddChip, RemoveChip and Clear change the
 * stacks and flag them for a size check. Each LateUpdate then repositions invalid or moved stacks
 * between a small and an enlarged position by m_EnlargePhase, and refreshes labels and the shadow.
 * Fade and show calls control how visible the common stack and each place stack are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseCell : MonoBehaviour
{
	#region Protected members
	protected ICellChipsStacks	CellChipsStackCreator { get; set; }
	protected ChipStore			ChipStore		{ get; set; }
	#endregion

	#region Private members
	private IChipInfoData		m_ChipInfoProvider;
	private BetMinMax 			m_BetMinMax;
    #endregion

    #region Public members
    #region Inspector variables
    public GameObject	m_TapView;
	public Vector3		m_EnlargedPos;
	public Vector3		m_SmallPos;
	/// <summary>
	/// Interpolation factor between m_SmallPos (0) and m_EnlargedPos (1); values strictly between
	/// them make UpdateStack move the chips every frame.
	/// </summary>
	public float		m_EnlargePhase;
	#endregion

    #region properties
    public ulong		Hash { get; protected set; }
	public Vector3		EnlargedPos {
		get { return m_EnlargedPos; }
		set { m_EnlargedPos = value; }
	}
	public BetMinMax	BetMinMax {
		get {return m_BetMinMax;}
	}
	#endregion
    #endregion

    #region Private methods
    private Vector3		m_PrevPos;
	/// <summary>
	/// True when the common stack or any place stack reports a change since the last
	/// ResetStackChanged; UpdateStack uses this to force a reposition.
	/// </summary>
	private bool		StackChanged {
		get {
			if(m_CommonStack != null
			&& m_CommonStack.StackChagned) {
				return true;
			}
			foreach(var pair in m_ByPlaceStacks) {
				if(pair.Value.StackChagned) {
					return true;
				}
			}
			return false;
		}
	}
	private bool		Invalid {
		get {
			if(m_CommonStack != null
			&& m_CommonStack.Invalid) {
				return true;
			}
			foreach(var pair in m_ByPlaceStacks) {
				if(pair.Value.Invalid) {
					return true;
				}
			}
			return false;
		}
	}
	#endregion

	#region Protected methods
	/// <summary>
	/// Runs after all Update calls, so it sees every chip change made this frame. isValid is
	/// captured before a phase change forces wasInvalid. As a result, a pure enlarge-phase change
	/// repositions chips and re-checks size, but labels and the shadow are refreshed only when a
	/// stack was really invalid. The invalid flags are cleared last, after UpdateStack has used the
	/// new positions.
	/// </summary>
	private void		LateUpdate() {
		var wasInvalid	= Invalid;
		var isValid		= !wasInvalid;
		if(m_EnlargePhase != m_PrevPhase) {
			wasInvalid	= true;
			m_PrevPhase	= m_EnlargePhase;
		}
		if(wasInvalid) {
			// Assumes Init has already created the common stack.
			m_CommonStack.UpdateChipPos();
			CheckStackSize();
		}
		UpdateStack();
		if(wasInvalid) {
			if(!isValid) {
				InvalidateLabel();
				InvalidateShadow();
			}
			ResetInvalid();
		}
	}

    protected abstract ulong GetCellsHash();
    #endregion

    #region Public methods
    /// <summary>
    /// Initialization of data. Call once preferably Start()
    /// </summary>
    public virtual void Init(BetMinMax _BetMinMax, ICellChipsStacks _CellChipsStackCreator, ChipStore _ChipStore, int _PlaceCount) {
		CellChipsStackCreator	= _CellChipsStackCreator;
		ChipStore				= _ChipStore;
		m_BetMinMax				= _BetMinMax;

		m_ByPlaceStacks			= new Dictionary<int, PlayerStack>();
		var chipPos				= GetCellPos();
		for(int i = 0; i < _PlaceCount; ++ i) {
			var place = i;//for closure
			m_ByPlaceStacks.Add(i, new PlayerStack(
				  ()		=>CellChipsStackCreator.CreateOwnStack(place, chipPos)
				, (_Stack)	=> {CellChipsStackCreator.UtilizeOwnCellStack(place, _Stack);}
				, _ChipStore.GetTextForStackLabel
				, _ChipStore.GetLabel
				, GetChipPosition
				, CELL_CHIP_MAX_COUNT
				));
		}
		m_CommonStack			= new PlayerStack(
			  ()		=>CellChipsStackCreator.CreateStack(chipPos)
			, (_Stack)	=> {CellChipsStackCreator.UtilizeCellStack(_Stack);}
			, _ChipStore.GetTextForStackLabel
			, _ChipStore.GetLabel
			, GetChipPosition
			, CELL_CHIP_MAX_COUNT
			);
	}

	/// <summary>
	/// Returns actual cell position
	/// </summary>
	public virtual Vector3		GetCellPos() {
		return transform.position;
	}

	public long					Cost {
		get {
			if(m_CommonStack == null) {
				return 0;
			}
			return m_CommonStack.Cost;
		}
	}

	/// <summary>
	/// Sums the counts of the place stacks that can show. For example, place 0 showing 3 chips and
	/// place 1 showing 2 gives 5. If no place stack can show, the common stack's count is used
	/// instead.
	/// </summary>
	public int					NextChipPlaceIndex {
		get {
			var count = 0;
			var foundNotDefault = false;
			foreach(var pair in m_ByPlaceStacks) {
				if(pair.Value != null && pair.Value.CanShow) {
					foundNotDefault	= true;
					count			+= pair.Value.Count;
				}
			}
			if(foundNotDefault) {
				return count;
			}
			return m_CommonStack.Count;
		}
	}

	public TableChipStack		Chips {
		get {return m_CommonStack.Chips;}
	}
	
	/// <summary>
	/// A negative _Place applies the fade to every place stack in turn.
	/// </summary>
	public void 				FadePlayerStack(int _Place, float _Phase, bool _Show = true) {
		if(_Place < 0) {
			for(int i = 0; i < m_ByPlaceStacks.Count; ++ i) {
				Fade(i, _Phase, _Show);
			}
		} else {
			Fade(_Place, _Phase, _Show);
		}
	}

	/// <summary>
	/// Each chip's yaw comes from its place index and the total place count, so chips of different
	/// seats are rotated apart.
	/// </summary>
	public void					SyncChipStackAngles() {
		for(int i = 0; i < m_ByPlaceStacks.Count; ++ i) {
			if(m_ByPlaceStacks[i] == null) {
				continue;
			}
			var chips = m_ByPlaceStacks[i].Chips.GetGeneralList();
			for(int j = 0; j < chips.Count; j ++) {
				chips[j].transform.localRotation = Quaternion.Euler(-90f, ChipCreatorManager.ChipStack.GetChipAngle(i, m_ByPlaceStacks.Count), 0);
			}
		}
	}

	/// <summary>
	/// Exchanges the stack objects stored under the two keys. Both keys must exist, or the
	/// dictionary indexer throws.
	/// </summary>
	public void					SwapPlaces(int _Place1, int _Place2) {
		Print.Log("SwapPlaces: "+_Place1+"<->"+_Place2);
		var stack1			= m_ByPlaceStacks[_Place1];
		var stack2			= m_ByPlaceStacks[_Place2];
		m_ByPlaceStacks[_Place1] = stack2;
		m_ByPlaceStacks[_Place2] = stack1;
	}

	public void					HideGeneralChips() {
		m_CommonStack.Hide();
	}

	public void					ShowGeneralChips() {
		m_CommonStack.Show();
	}

	public void					HidePlayersChips() {
		for(int i = 0; i < m_ByPlaceStacks.Count; ++ i) {
			HidePlayerChips(i);
		}
	}
	public void					HidePlayerChips(int _Place) {
		m_ByPlaceStacks[_Place].Hide();
	}
	/// <summary>
	/// Shows only the stack of _Place and hides every other place stack.
	/// </summary>
	public void					ShowPlayersChips(int _Place) {
		foreach(var stackPair in m_ByPlaceStacks) {
			if(stackPair.Key == _Place) {
				stackPair.Value.Show();
			} else {
				stackPair.Value.Hide();
			}
		}
	}

	/// <summary>
	/// True when the common stack can show and holds no chip that lacks an owner or belongs to
	/// another account. An empty, showable stack also returns true.
	/// </summary>
	public virtual bool			ThereAreOnlyOwnChips() {
		return m_CommonStack.CanShow
			&& m_CommonStack.Chips.GetGeneralList().Find((_Obj)=>{
				return _Obj.Owner == null || _Obj.Owner.Info.ID != Account.instance.ID;
			}) == null;
	}
	
	/// <summary>
	/// Moves the phase only in the requested direction: showing only raises it and hiding only
	/// lowers it. A stale call therefore cannot undo a fade already in progress. A phase of 0 or
	/// less also hides the chips.
	/// </summary>
	public void					FadeGeneralStack(float _Phase, bool _Show = true) {
		var doFade = (_Show && m_CommonStack.Phase <= _Phase)
				  || (!_Show && m_CommonStack.Phase >= _Phase)
				  ;
		if(doFade) {
			m_CommonStack.Fade(_Phase);
			if(_Phase <= 0) {
				HideGeneralChips();
			}
		}
	}
	
	/// <summary>
	/// shiftIndex is zero up to 20 chips and negative past that. For example, with 25 chips the
	/// shift is -5, so chip index 24 sits at height 19 × chip height, while lower chips drop below
	/// the base.
	/// </summary>
	public virtual Vector3		GetChipPosition(int _ChipIndex) {
		var chipHeight	= GetChipHeight();
		var shiftIndex	= Math.Min(0, CELL_CHIP_MAX_COUNT - m_CommonStack.Count);
		var pos			= GetCellPos();
		return new Vector3(pos.x, GetBaseY() + (_ChipIndex + shiftIndex) * chipHeight, pos.z);
	}

	/// <summary>
	/// Use only to do initial adding chip to cell before game started!
	/// Do not use to add chips during game process because it's logic bans any manipulation.
	/// Use 'TablePlayer.Bet' instead.
	/// </summary>
	public virtual void				AddChip(int _Place, Chip _Chip) {
		if(_Chip == null) {
			return;
		}
		_Chip.Cell		= this;
		// The index is capped at CELL_CHIP_MAX_COUNT - 1, so the new chip is placed at most at
		// slot 19.
		var chipPos		= GetChipPosition(Math.Min(NextChipPlaceIndex, 
						  CELL_CHIP_MAX_COUNT - 1));
		_Chip.SetPos(chipPos);
		m_CommonStack.Add(_Chip);
		// A place with no stack still gets the chip in the common stack.
		if(m_ByPlaceStacks.ContainsKey(_Place)) {
			m_ByPlaceStacks[_Place].Add(_Chip);
		}
		_Chip.Invisible	= true;
		// Flags every stack, so the next LateUpdate repositions the chips and refreshes labels and
		// the shadow.
		Invalidate();
		CheckStackSize();
	}

	/// <summary>
	/// Removes all chips from cell without animation. Do not use it directly for animation!
	/// </summary>
	public void						Clear() {
		m_CommonStack.Clear();
		foreach(var pair in m_ByPlaceStacks) {
			pair.Value.Clear();
		}
		CheckStackSize();
	}

	/// <summary>
	/// Remove specified chip from cell. For animation use TablePlayer.Take()
	/// </summary>
	/// <param name="_Chip">chip Instance</param>
	public void						RemoveChip(Chip _Chip) {
		// Place stacks are touched only if the chip really was in the common stack.
		if(m_CommonStack.Remove(_Chip)) {
			for(var i = 0; i < m_ByPlaceStacks.Count; ++ i) {
				m_ByPlaceStacks[i].Remove(_Chip);
			}
		}
		CheckStackSize();
	}

	public float					GetPlacePhase(int _Place) {
		if(!m_ByPlaceStacks.ContainsKey(_Place)) {
			return 0;
		}
		return m_ByPlaceStacks[_Place].Phase;
	}

	public float					GetGeneralPhase() {
		return m_CommonStack.Phase;
	}

	public List<Chip>				GetActiveChips() {
		return m_CommonStack.GetActiveChips();
	}

	public List<Chip>				GetChipsByOwner(PlayerBase _Player) {
		if(_Player == null || _Player.Info == null) {
			return new List<Chip>();
		}
		return m_CommonStack.GetChipsByOwner(_Player.Info.ID);
	}

	public List<Chip>				GetChipsByOwner(UInt64 _PlayerID) {
		return m_CommonStack.GetChipsByOwner(_PlayerID);
	}

	public bool						HasChips {
		get { return m_CommonStack.Chips.Count > 0; }
	}

	/// <summary>
	/// Returns input mapping rotation to rotate chips around drag'n'drop
	/// </summary>
	public Quaternion				GetInputRot()
	{
		// Applies the stack tilt after laying the chip flat with -90 degrees around x.
		return
			Quaternion.Euler(m_CommonStack.Tilt) * /* Vertical angle */
			Quaternion.Euler(-90, 0, 0); /* Angle in cell */
	}

	/// <summary>
	/// This method must be called strictly 2 times in cell transition, at the beginning it's expected to be called once with false and once with true at the end of animation
	/// </summary>
	public void						RecordEnlargedPos(bool _Enlarged) {
		if(_Enlarged) {
			m_EnlargedPos = GetCellPos();
		} else {
			m_SmallPos = GetCellPos();
		}
	}
    #endregion

    #region Protected protected methods
    protected virtual float		GetBaseY() {
		return ChipAnimatorBase.GetBaseY();
	}

	void						ResetInvalid() {
		if(m_CommonStack != null) {
			m_CommonStack.Invalid = false;
		}
		foreach(var pair in m_ByPlaceStacks) {
			pair.Value.Invalid = false;
		}
	}

	protected float				GetChipHeight() {
		return ChipStore.ChipHeight();
	}

	void						InvalidateOwnLabel() {
		foreach(var stack in m_ByPlaceStacks.Values) {
			if(stack != null) {
				stack.InvalidateLabel();
			}
		}
	}

	
	/// <summary>Invalidates stack to re-set positions in Update</summary>
	public void							Invalidate() {
		m_CommonStack.Invalid = true;
		foreach(var pair in m_ByPlaceStacks) {
			pair.Value.Invalid = true;
		}
	}

	/// <summary>
	/// Re-arrange stack if it's over sized!
	/// </summary>
	void						CheckStackSize() {
		if(m_CommonStack != null) {
			m_CommonStack.CheckSize();
		}
		foreach(var stackPair in m_ByPlaceStacks) {
			if(stackPair.Value != null) {
				stackPair.Value.CheckSize();
			}
		}
	}

	protected virtual void InvalidateLabel() {
		InvalidateGeneralLabel();
		InvalidateOwnLabel();
	}

	void						ResetStackChanged() {
		if(m_CommonStack != null) {
			m_CommonStack.StackChagned = false;
		}
		foreach(var pair in m_ByPlaceStacks) {
			pair.Value.StackChagned = false;
		}
	}
	
	void						UpdateStack() {
		// Nothing to position before Init has created stacks.
		if(m_CommonStack == null && m_ByPlaceStacks.Keys.Count < 1) {
			return;
		}
		var pos = GetCellPos();
		if(pos != m_PrevPos
		|| ((m_EnlargePhase != 0 && m_EnlargePhase != 1)
			//because when it's fully enlarged or not any animation will not move chips
		) || StackChanged) {
			if(pos != m_PrevPos) {
				m_PrevPos	= pos;
			}
			ResetStackChanged();
			// The stack slides from the small to the enlarged position by the phase, e.g.
			// small x 0, enlarged x 2, phase 0.5 gives x 1.
			var offsetVertical	= m_EnlargedPos - m_SmallPos;
			var animatorPhase	= m_EnlargePhase;
			var stackPos		= m_SmallPos + offsetVertical * animatorPhase;
			if(m_CommonStack != null) {
				m_CommonStack.UpdateStack(stackPos);
			}
			foreach(var pair in m_ByPlaceStacks) {
				if(pair.Value != null) {
					pair.Value.UpdateStack(stackPos);
				}
			}
			if(m_Shadow != null) {
				// The shadow is kept 0.01 above the stack base, likely so it draws over the table
				// surface.
				m_Shadow.transform.position = stackPos + new Vector3(0, 0.01f, 0);
			}
		}
	}

	void InvalidateGeneralLabel() {
		if(m_CommonStack != null) {
			m_CommonStack.InvalidateLabel();
		}
	}

	static	Predicate<Chip> dbt;

	/// <summary>
	/// The shadow exists only while the common stack has height and its phase is about 1. It is
	/// created on first need, rendered at queue 3001 on ChipStore's layer, and reparented every
	/// call. Otherwise, any existing shadow is destroyed at once.
	/// </summary>
	void						InvalidateShadow() {
		var stack	= m_CommonStack.Stack;
		if(stack != null
		&& stack.Height > 0
		&& Mathf.Approximately(m_CommonStack.Phase, 1) /* Hide shadow if small */
		) {
			if(m_Shadow == null) {
				m_Shadow = Instantiate(ChipStore.ChipShadow,
					GetCellPos() + new Vector3(0, 0.01f, 0),
					ChipStore.ChipShadow.transform.rotation);
				m_Shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
				m_Shadow.name			= "CellShadow";
				m_Shadow.SetLayer(ChipStore.gameObject.layer);
			}
			m_Shadow.transform.parent	= ChipStore.transform; //Can be changed on runtime
			m_Shadow.transform.position	= new Vector3(
				stack.Position.x,
				m_Shadow.transform.position.y,
				stack.Position.z);
		} else if(m_Shadow != null) {
			DestroyImmediate(m_Shadow);
		}
	}

	/// <summary>
	/// Same one-directional rule as FadeGeneralStack, applied to a single place stack. The place
	/// must exist as a key.
	/// </summary>
	void						Fade(int _Place, float _Phase, bool _Show = true) {
		var doFade = (_Show && m_ByPlaceStacks[_Place].Phase <= _Phase)
				  || (!_Show && m_ByPlaceStacks[_Place].Phase >= _Phase)
		;
		if(doFade) {
			m_ByPlaceStacks[_Place].Fade(_Phase);
			if(_Phase <= 0) {
				HidePlayerChips(_Place);
			}
		}
	}
#endregion

#region Private fields
	/// <summary>
	/// Shared by every stack's size limit and by the slot cap in AddChip.
	/// </summary>
	const int							CELL_CHIP_MAX_COUNT	= 20;

	GameObject							m_Shadow;

	Dictionary<int, PlayerStack>		m_ByPlaceStacks		= new Dictionary<int, PlayerStack>();
	PlayerStack							m_CommonStack;
	float								m_PrevPhase;
#endregion
}
