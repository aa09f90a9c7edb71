/*
 * Keeps an ordered row of chip objects in a tray for one player and animates changes to it.
 * Refresh derives per-type chip counts from the player's money. AddChipInTheEnd and RemoveChip
 * change the row, and every change ends in CheckStackParams. Update fades chips out and lerps
 * newly added chips down into place. LateUpdate starts tilt clips on the trailing chips after two
 * idle seconds and applies the deferred visibility changes. In the optimized flow only the
 * trailing chips stay visible, and the hidden ones are drawn as two stack objects. Subclasses
 * supply positions, chip creation, limits and clips, and must call DoInit before stacks are
 * created.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;

public abstract class ChipTrayBase : MonoBehaviour, IChipTray, IChipFrom, IChipTo
{
	/// <summary>
	/// Seconds the fade takes; also subtracted from the label alpha so labels vanish first.
	/// </summary>
	private const float FADE_TIME = 0.25f;
	private const float PUSH_INT_TRAY_ANIMATION_TIME = 0.3f;
	protected const float PUSH_INT_TRAY_HEIGHT = 0.3f;
	/// <summary>
	/// Gap in seconds between start times of chips added in sequence, so they drop one after
	/// another.
	/// </summary>
	private const float MINIMUM_PUSH_ANIMATION_TIME_OFFSET = 0.005f;
	/// <summary>
	/// World-space step along x between neighbouring chips.
	/// </summary>
	public const float CHIP_WIDTH = 0.03f;
	/// <summary>
	/// How many trailing chips keep their labels enabled in CheckLabel.
	/// </summary>
	private const int CHIPS_WITH_LABEL_NUM = 2;
	protected Transform m_TrayPos;
	/// <summary>
	/// Non-null only while a fade is running; Update drives the fade from it.
	/// </summary>
	private List<Chip> m_FadeList = null;
	/// <summary>
	/// Zero means no action has happened yet, which keeps LateUpdate from starting a tilt.
	/// </summary>
	private float m_LastActionTime = 0;
	private const float TILT_TIME = 2f;
	/// <summary>
	/// Incremented before the gate and reset to 0 once past it, so with a delta of 1 it is at least
	/// 1 at the check and the early return is not taken.
	/// </summary>
	private int m_PrevChipsNumCheck = 0;
	private const int CHANGE_CHIPS_DELTA = 1;
	private float m_FadeStartTime = 0f;

	public abstract Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);

	public abstract Quaternion GetInputRot();
	
	public abstract Vector3 GetChipToTarget(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);

	public abstract Quaternion GetChipToRot();

    protected List<Chip> m_Chips = new List<Chip>();

    /// <summary>
    /// Chip mapped to the Time.time at which its drop animation starts.
    /// </summary>
    protected Dictionary<Chip, float> m_PushChipInTrayAnimationMap = new Dictionary<Chip, float>();
    /// <summary>
    /// Tilting chip mapped to the offset and rotation needed to return it to its tray slot.
    /// </summary>
    protected Dictionary<Chip, AnimDesc> m_TiltChips = new Dictionary<Chip, AnimDesc>();
    /// <summary>
    /// Tells LateUpdate to apply tilt offsets on the next frame even when no tilt is running.
    /// </summary>
    protected bool m_TiltMapChanged = true;
    protected bool m_Tilting = false;
    
    /// <summary>
    /// Trailing chips shown individually in the optimized flow; all other chips are hidden and
    /// drawn by the stacks.
    /// </summary>
    private List<Chip> m_VisibleList = new List<Chip>();
    /// <summary>
    /// Set by CheckVisibility; LateUpdate applies the Invisible flags once and clears it.
    /// </summary>
    private bool m_SetVisibilityRequest = true;
    protected ChipCreatorManager.ChipStack m_Stack = null;
    protected ChipCreatorManager.ChipStack m_FloorStack = null;
    /// <summary>
    /// Chips drawn by the floor stack; kept across SplitStacks calls and lowered by one on each
    /// removal.
    /// </summary>
    private int m_FloorStackChipsNum = 0;
    /// <summary>
    /// Guards CheckInit so stacks are created only once.
    /// </summary>
    private bool m_Inited = false;

    private void Awake()
	{
	    DoAwake();
	}

    private void Update()
	{
	    if (m_FadeList != null)
	    {
            // Alpha falls linearly from 1 to 0. Example: 0.125 s in, a = 0.5, so the chip alpha is
            // 0.5 and the label alpha is clamp01(0.5 - 0.25) = 0.25.
            float a = 1 - (Time.time - m_FadeStartTime) / FADE_TIME;
            foreach (var chip in m_FadeList)
		    {
                if (chip == null)
                {
                    continue;
                }

		        Color startColor = chip.GetComponent<Renderer>().material.color;
                startColor = new Color(startColor.r, startColor.g, startColor.b, a);
                chip.GetComponent<Renderer>().material.color = startColor;

                Renderer label = chip.LabelRenderer;
                if (label == null)
                {
                    continue;
                }

		        startColor = label.material.color;
		        startColor.a = Mathf.Clamp01(a - FADE_TIME);
			    label.material.color = startColor;
		    }

		    // Once fully transparent, the faded chips are utilized and the list is dropped, which
		    // ends the fade.
		    if (a <= 0f)
		    {
			    foreach (var iterator in m_FadeList)
			    {
				    if (iterator.Valid())
				    {
					    iterator.Utilize();
				    }
			    }
			    m_FadeList.Clear();
			    m_FadeList = null;
		    }
	    }

        // Runs every frame, so drop animations continue whether or not a fade is active.
        UpdatePushAnimation();
    }

    void UpdatePushAnimation(bool _Instant = false)
	{
	    if (m_PushChipInTrayAnimationMap.Count == 0)
	    {
	        return;
	    }

	    // Entries whose chip object has been destroyed compare equal to null and are left out of
	    // the rebuilt map.
	    Dictionary<Chip, float> buffer = new Dictionary<Chip, float>();
	    foreach (var iterator in m_PushChipInTrayAnimationMap)
	    {
	        if (iterator.Key != null)
	        {
                buffer[iterator.Key] = iterator.Value;
	        } 
	    }
        m_PushChipInTrayAnimationMap = buffer;

        // The loop runs over a copy so finished entries can be removed from the live map.
        buffer = new Dictionary<Chip, float>(m_PushChipInTrayAnimationMap);
		foreach (var iterator in buffer)
		{
			if (iterator.Key == null)
			{
				continue;
			}
			// Progress is clamped to 0..1, and _Instant forces 1 to snap chips into place.
			// Example: started at 10.00, now 10.15, so t = 0.15 / 0.3 = 0.5 and the chip is
			// halfway from Source to Target.
			float t = _Instant ? 1f : Mathf.Clamp01((Time.time - iterator.Value)/PUSH_INT_TRAY_ANIMATION_TIME);
			iterator.Key.transform.position = Vector3.Lerp(iterator.Key.Source, iterator.Key.Target, t);
			if (t >= 1f)
			{
				// Source is set to Target so a later lerp over this chip stays at its slot.
				iterator.Key.Source = iterator.Key.Target;
                if (m_PushChipInTrayAnimationMap.ContainsKey(iterator.Key))
                {
                    m_PushChipInTrayAnimationMap.Remove(iterator.Key);
                }
			}
		}
	}

    private void LateUpdate()
	{
		// A tilt starts only after more than TILT_TIME idle seconds since a recorded action, and
		// only if none is running.
		if (Time.time - m_LastActionTime > TILT_TIME && m_LastActionTime != 0)
		{
		    if (!m_Tilting)
            {
                TiltChips();
            }
		}

	    // All tray chips are hidden first and then the visible list is re-shown, so a chip that
	    // left the list ends up hidden.
	    if (m_SetVisibilityRequest)
	    {
	        m_SetVisibilityRequest = false;
	        foreach (var iterator in m_Chips)
	        {
	            if (iterator != null)
	            {
	                iterator.Invisible = true;
	            }
	        }
	        foreach (var iterator in m_VisibleList)
	        {
	            if (iterator != null)
	            {
	                iterator.Invisible = false;
	            }
	        }
	    }

		bool _stopCheck = false;
		if (m_Tilting)
		{
			// Tilt clips start TILT_TIME after the last action, so they are over once the last
			// clip's length has also passed. An empty clip array stops the tilt at once and is
			// never indexed.
			if (GetClips().Length == 0 || Time.time - m_LastActionTime >= GetClips()[GetClips().Length - 1].length + TILT_TIME)
			{
				StopChipAnimations();
				_stopCheck = true;
			}
		}

		if (m_TiltMapChanged || _stopCheck || (m_Tilting && Time.time - m_LastActionTime <= GetClips()[GetClips().Length - 1].length + TILT_TIME))
		{
            foreach (var iterator in m_TiltChips)
            {
                var _key = iterator.Key;
                if (_key == null)
                {
                    continue;
                }

                // The clip writes positions in its own space, so the stored offset is added after
                // the animation has written the transform. That moves the chip back to its tray
                // slot. The offset is also added one more time on the first frame after the clip
                // stops.
                if (_key.Animation.isPlaying || !iterator.Value.LastKey)
                {
                    _key.transform.position += iterator.Value.Offset;
                    _key.transform.Rotate(new Vector3(0f, 0f, 1f) * iterator.Value.Euler.z);
                }

                // Marks the extra frame as used so the offset is not added again to a chip whose
                // transform no longer gets reset by the clip.
                if (!iterator.Value.LastKey && !_key.Animation.isPlaying)
                {
                    iterator.Value.LastKey = true;
                }
            }
            m_TiltMapChanged = false;
		}
	}

	public void Refresh(PlayerBase _Player, bool _SequencedAnimation = true)
	{
	    CheckInit();

        // Counts as an action, which restarts the idle timer for tilting.
        m_LastActionTime = Time.time;

	    // Returns tilted chips to their slots before the row is rebuilt.
	    ResetTiltChips();
	    if (_Player == null || _Player.Leave)
	    {
	        Clear();
	        
	        return;
	    }

	    Dictionary<ChipType, int> _countMap = new Dictionary<ChipType, int>();

		// Money is split evenly across the affordable types, and each share is divided by that
		// type's cost. Example: money 1000, costs 10/50/100/500/5000 give 4 types and a share of
		// 250, so the counts are red 25, green 5, blue 2, yellow 0 and purple 0.
		double _num = _Player.Money / GetActualChipTypesForChange(_Player);
	    _countMap[ChipType.Red] = Mathf.FloorToInt((float)(_num / ChipInfo().GetChipCostByType(ChipType.Red)));
        _countMap[ChipType.Green] = Mathf.FloorToInt((float)(_num / ChipInfo().GetChipCostByType(ChipType.Green)));
        _countMap[ChipType.Blue] = Mathf.FloorToInt((float)(_num / ChipInfo().GetChipCostByType(ChipType.Blue)));
        _countMap[ChipType.Yellow] = Mathf.FloorToInt((float)(_num / ChipInfo().GetChipCostByType(ChipType.Yellow)));
        _countMap[ChipType.Purple] = Mathf.FloorToInt((float)(_num / ChipInfo().GetChipCostByType(ChipType.Purple)));

        int _chipNum = 0;
        foreach (var _chipType in _countMap.Values)
        {
            _chipNum += _chipType;
        }

	    if (_chipNum > 0)
	    {
	        // Each count is scaled down by _k (1 within the limit) and reduced by chips of that type
	        // already in the tray, never below zero. Example: 40 chips against a limit of 20 give
	        // _k = 2, so 7 red become ceil(3.5) = 4 before existing reds are subtracted.
	        float _k = Mathf.Max(1f, (float)_chipNum/ChipsLimit());
            foreach (var _type in new Dictionary<ChipType, int>(_countMap).Keys)
	        {
	            _countMap[_type] = Mathf.CeilToInt(_countMap[_type]/(float) _k);
	            _countMap[_type] -= ChipNum(_type);
                _countMap[_type] = Mathf.Max(0, _countMap[_type]);
	        }
	    }
        
		// Chips are appended type by type; passing true lets each add pass the counter gate.
		foreach(var _chipType in _countMap.Keys)
		{
		    int _n = _countMap[_chipType];
			for (int i = 0; i < _n; ++i)
			{
			    AddChipInTheEnd(_Player, _chipType, _SequencedAnimation, true);
			}
		}

        CheckLabel();

        // Resets the counter after the batch so later single adds start from zero.
        m_PrevChipsNumCheck = 0;
        CheckStackParams();
	}

	public virtual void RemoveChip(PlayerBase _Player, ChipType _Type, bool _SequencedAnimation = true)
	{
        CheckInit();

        m_PrevChipsNumCheck++;
        if (Mathf.Abs(m_PrevChipsNumCheck) < CHANGE_CHIPS_DELTA)
        {
            return;
        }

        m_PrevChipsNumCheck = 0;
	    m_LastActionTime = Time.time;
	    if (_Type == ChipType.Unknown)
	    {
	        return;
	    }

        Chip _chip = null;
	    int _index = 0;
        // Takes the first chip of the requested type, searching from the front of the row. If none
        // matches, null is passed on.
        foreach (var iterator in m_Chips)
        {
            if (iterator == null)
            {
                continue;
            }
            if (iterator.Type == _Type)
            {
                _chip = iterator;

                break;
            }
            _index++;
        }

	    // For a roulette player other than the local account, the last chip in the row is removed
	    // regardless of type.
	    if (_Player is PlayerRoulette && _Player != null && Account.instance != null && _Player.Info != null && _Player.Info.ID != Account.instance.ID && m_Chips.Count > 0 && m_Chips[m_Chips.Count - 1] != null)
	    {
	        _chip = m_Chips[m_Chips.Count - 1];
	    }

        RemoveChip(_chip, _Player, _SequencedAnimation);
	}
	
	public void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation = true, bool _Refresh = false)
	{
        CheckInit();

        m_PrevChipsNumCheck++;
        if (Mathf.Abs(m_PrevChipsNumCheck) < CHANGE_CHIPS_DELTA && !_Refresh)
        {
            return;
        }

        m_PrevChipsNumCheck = 0;
        m_LastActionTime = Time.time;
	    ResetTiltChips();

		// The label is set up before the null check, so SetupTrayChipLabel can receive null.
		Chip _chip = CrtChip(_ChipType, _Player);
        SetupTrayChipLabel(_chip);
		if (_chip == null)
		{
			return;
		}

        if (UseOptimizedFlow())
        {
            // Stays hidden until CheckVisibility decides whether it belongs to the visible tail.
            _chip.Invisible = true;
        }
		_chip.transform.parent = transform;

        int _limit = ChipsLimit(_chip);
		// Once the row holds more than the limit, the oldest non-null chip is removed before the
		// new one is appended. Example: with a limit of 20 and 21 chips, one is removed and the
		// row grows back to 21.
		if (m_Chips.Count > _limit)
		{
			for (int i = 0; i < m_Chips.Count; ++i)
			{
                if(m_Chips[i] != null)
                {
                    RemoveChip(m_Chips[i], _chip.Owner);
                    break;
                }
			}
		}
		
        m_Chips.Add(_chip);
	    SetupAddedChipTransform(_chip);

        if (_chip != null)
        {
            float _time = Time.time;

            if (_SequencedAnimation)
            {
                // Each live entry overwrites _time, so the new chip starts 0.005 s after the entry
                // enumerated last. With an empty map it starts now.
                foreach (var _pair in m_PushChipInTrayAnimationMap)
                {
                    if(_pair.Key == null)
                    {
                        continue;
                    }
                    _time = _pair.Value + MINIMUM_PUSH_ANIMATION_TIME_OFFSET;
                }

                m_PushChipInTrayAnimationMap[_chip] = _time;
                // Target is the slot SetupAddedChipTransform just chose. The chip starts 0.3 units
                // above it and lerps down in UpdatePushAnimation.
                _chip.Target = _chip.transform.position;
                _chip.Source = _chip.transform.position + PUSH_INT_TRAY_HEIGHT * Vector3.up;
                _chip.transform.position = _chip.Source;
	        }

	        _chip.LabelDisabled = false;
        }
        CheckStackParams();
	}

	public void FadeOut()
	{
        m_LastActionTime = Time.time;
	    // A fade still running is cut short by utilizing its chips before the current row takes
	    // its place.
	    if (m_FadeList != null)
	    {
	        foreach (var _chip in m_FadeList)
	        {
				if(_chip.Valid())
				{
					_chip.Utilize();
				}
	        }
	    }

        m_FadeList = new List<Chip>(m_Chips);
        m_Chips.Clear();
        m_FadeStartTime = Time.time;
        CheckStackParams();
	}
	
	public void Clear()
	{
        m_PrevChipsNumCheck = 0;
        m_LastActionTime = Time.time;
	    foreach (var _chip in m_Chips)
	    {
			if(_chip.Valid())
			{
				_chip.Utilize();
			}
	    }
        // Pending drop animations are discarded with the chips so Update no longer moves them.
        m_PushChipInTrayAnimationMap.Clear();
        m_Chips.Clear();
        CheckStackParams();
    }

    protected void DoInit()
    {
        // m_TrayPos stays null until this runs, and GetStackCrd, CheckInit,
        // AddExistingChipInTheEnd and the Straight helpers all read it.
        m_TrayPos = InputPosTransform();
    }

    private void CheckStackParams()
    {
        // Runs after every change to the row: the subclass hook first, then in the optimized flow
        // the visible tail and stack heights are recomputed.
        OnCollectionChanged();

        if (!UseOptimizedFlow())
        {
            return;
        }
        CheckVisibility();

        if (m_Stack != null)
        {
            var _chips = GetInvisibleChips();
            // The main stack first gets every hidden chip; SplitStacks then divides them when a
            // floor stack exists.
            m_Stack.SetHeight(_chips.Count, m_Stack.ChipsToColors(_chips.ToArray()));
            SplitStacks();
        }
    }

    protected virtual void OnCollectionChanged()
    {
    }

    private void StopChipAnimations()
    {
		if (!m_Tilting)
		{
			return;
		}

        var _clips = GetClips();
        // Uses the same rule as TiltChips: only the last clip-count chips were animated, and only
        // when there are more chips than clips.
        if (m_Chips.Count <= _clips.Length)
        {
            return;
        }

        int i = m_Chips.Count - _clips.Length;
        int _n = 0;
        for (; i < m_Chips.Count; ++i, ++_n)
        {
            var _chip = m_Chips[i];
            if (_chip == null)
            {
                continue;
            }
            if (_chip.Animation == null)
            {
                continue;
            }
            _chip.Animation.Stop();
        }
    }

    private void AddExistingChipInTheEnd(Chip _Chip)
    {
        if (_Chip == null)
        {
            return;
        }

        m_Chips.Add(_Chip);
        _Chip.transform.position = m_TrayPos.transform.position;
        _Chip.transform.position -= new Vector3(0.035f, 0f, 0f);
        // Placed relative to the tray origin after the chip is added to the row. Example: the
        // first chip sits at origin - 0.035 + 0.03 = origin - 0.005 along x.
        _Chip.transform.position += m_Chips.Count * new Vector3(CHIP_WIDTH, 0f, 0f);
        _Chip.LabelDisabled = false;
        _Chip.transform.localScale = Vector3.one;
    }
    
    private int GetActualChipTypesForChange(PlayerBase _Player)
	{
		// Red is always counted; each other type adds one when its cost is strictly below the
		// player's money.
		int _n = 1;
		if (ChipInfo().GetChipCostByType(ChipType.Green) < _Player.Money)
		{
			_n += 1;
		}
		if (ChipInfo().GetChipCostByType(ChipType.Blue) < _Player.Money)
		{
			_n += 1;
		}
		if (ChipInfo().GetChipCostByType(ChipType.Yellow) < _Player.Money)
		{
			_n += 1;
		}
		if (ChipInfo().GetChipCostByType(ChipType.Purple) < _Player.Money)
		{
			_n += 1;
		}
		return _n;
	}

    protected virtual void DoAwake()
    {
    }

    protected abstract void UtilizeStack(ChipCreatorManager.ChipStack _Stack);
    protected abstract ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos);
    protected Vector3 GetStackCrd()
    {
        return m_TrayPos.transform.position;
    }

    protected abstract Transform InputPosTransform();

    protected abstract Chip CrtChip(ChipType _ChipType, PlayerBase _Player);

    protected abstract void SetupTrayChipLabel(Chip _Chip);

    protected abstract bool UseOptimizedFlow();

    protected abstract int ChipsLimit(Chip _Chip);
    protected abstract int ChipsLimit();

    protected abstract IChipInfoData ChipInfo();

    private void TiltChips()
    {
        ResetTiltChips();

        var _clips = GetClips();
        if (m_Chips.Count <= _clips.Length)
        {
            return;
        }

        // The last chips get one clip each, in order. Example: 12 chips and 3 clips give clips 0,
        // 1 and 2 on chips 9, 10 and 11.
        int i = m_Chips.Count - _clips.Length;
        int _n = 0;
        for (; i < m_Chips.Count; ++i, ++_n)
        {
            var _clip = _clips[_n];
			
            var _chip = m_Chips[i];
            if (_chip == null)
            {
                continue;
            }
            if (_chip.Animation == null)
            {
                _chip.gameObject.AddComponent<Animation>();
            }
            
            _chip.Animation.clip = _clip;
            _chip.Animation.playAutomatically = false;
            _chip.Animation.AddClip(_clip, "tilt");
            var _pos = _chip.transform.position;
            var _euler = _chip.transform.eulerAngles;
            // Sampling frame 0 moves the chip to the clip's start pose. The difference from the
            // saved position becomes the offset LateUpdate adds back.
            _chip.Animation.GetClip("tilt").SampleAnimation(_chip.gameObject, 0f);
			
            m_TiltChips[_chip] = new AnimDesc(_pos - _chip.transform.position, _euler);
            m_TiltMapChanged = true;
            _chip.Animation.Play("tilt");
            // Tilting chips are shown even in the optimized flow; CheckStackParams then removes
            // them from the stacks.
            _chip.Invisible = false;
        }
        m_Tilting = true;

        CheckStackParams();
    }

    protected abstract AnimationClip[] GetClips();

    protected abstract void SetupAddedChipTransform(Chip _Chip);

    private void ResetTiltChips()
    {
        foreach (var iterator in m_TiltChips)
        {
            var _chip = iterator.Key;
            if (_chip == null)
            {
                continue;
            }

            _chip.Animation.Stop();
            // Frame 0 is sampled again so that adding the stored offset lands exactly on the
            // position the chip had before tilting.
            _chip.Animation.GetClip("tilt").SampleAnimation(_chip.gameObject, 0f);
            _chip.Animation.Stop();
            _chip.transform.position += iterator.Value.Offset;
            _chip.transform.eulerAngles = iterator.Value.Euler;

            // The chip is hidden again; CheckVisibility decides later whether it belongs to the
            // visible tail.
            _chip.Invisible = true;
        }

        m_TiltChips.Clear();
        m_TiltMapChanged = true;
        m_Tilting = false;
    }

    private void CheckVisibility()
    {
        if (!UseOptimizedFlow())
        {
            return;
        }

        foreach (var _chip in m_VisibleList)
        {
            if (_chip != null)
            {
                _chip.Invisible = true;
            }
        }

        m_VisibleList.Clear();
        // The visible tail is as long as the largest of the tilting, animating and clip counts,
        // capped at the row size. Example: 30 chips, 0 tilting, 2 dropping and 3 clips give the
        // last 3 chips.
        int _n = Mathf.Min(m_Chips.Count, Mathf.Max(m_TiltChips.Count, m_PushChipInTrayAnimationMap.Count, GetClips().Length));
        var _newChipsList = new List<Chip>(m_Chips);
        if (_newChipsList.Count > m_TiltChips.Count)
        {
            _newChipsList.RemoveRange(_newChipsList.Count - _n, _n);
        }
        
        foreach (var _chip in m_Chips)
        {
            if (_chip != null && !_newChipsList.Contains(_chip))
            {
                m_VisibleList.Add(_chip);
            }
        }
        
        // The flags are applied in LateUpdate.
        m_SetVisibilityRequest = true;
    }

    private void CheckLabel()
    {
        // With two or fewer chips every label is enabled.
        if (m_Chips.Count <= CHIPS_WITH_LABEL_NUM)
        {
            foreach (var _chip in m_Chips)
            {
				if (_chip != null)
				{
					_chip.LabelDisabled = false;
				}
            }

            return;
        }

        for (int i = m_Chips.Count - 1; i >= m_Chips.Count - CHIPS_WITH_LABEL_NUM; --i)
        {
            if (m_Chips[i] != null)
            {
                m_Chips[i].LabelDisabled = false;
            }
        }
        // Only the chip just before the labelled tail is switched off. This matches a row that
        // grows by one chip at a time. Example: with 5 chips, indices 4 and 3 are enabled and 2 is
        // disabled.
        int _index = m_Chips.Count - CHIPS_WITH_LABEL_NUM - 1;
        if (m_Chips[_index] != null)
        {
            m_Chips[_index].LabelDisabled = true;
        }
    }
	
	void RemoveChip(Chip _Chip, PlayerBase _Player, bool _SequencedAnimation = true)
	{
        if (_Chip.Valid())
        {
            if (m_PushChipInTrayAnimationMap.ContainsKey(_Chip))
            {
                // Finishes every drop animation at once so Source and Target are settled before
                // chips are shifted.
                UpdatePushAnimation(true);
            }

            int i = 0;
            foreach (var iterator in m_Chips)
            {
                if (iterator == _Chip)
                {
                    break;
                }
                i++;
            }

            m_Chips.Remove(_Chip);
            _Chip.Utilize();
            // The floor stack shrinks with each removal so its chips stay aligned with the row
            // front.
            m_FloorStackChipsNum--;
            
            // Every chip after the removed one is shifted through the subclass, after any drop
            // animation on it has been snapped.
            for (int j = i; j < m_Chips.Count; j++)
            {
                if (m_Chips[j] != null)
                {

                    if (m_PushChipInTrayAnimationMap.ContainsKey(m_Chips[j]))
                    {
                        UpdatePushAnimation(true);
                    }

                    SetupRemovedChip(j);
                }
            }

            // _n counts the chips before the tilted tail. Tilt entries at or after the removed
            // slot get their offset moved one chip width left so ResetTiltChips places them in the
            // shifted slot. Example: 10 chips, 3 tilting, i = 8 gives _x = 1.
            int _n = Mathf.Max(0, m_Chips.Count - m_TiltChips.Count);
            int _x = Mathf.Max(0, i - _n);
            int _k = -_x;
			foreach (var iterator in m_TiltChips)
			{
				if (_k + 1 >= 0)
				{
					var key = iterator.Key;
					if (key == null)
					{
						continue;
					}
					iterator.Value.Offset -= new Vector3(CHIP_WIDTH, 0, 0);
				}
				_k++;
			}

            CheckStackParams();
        }
        else
        {
            if (_Player != null)
            {
                // When the chip is not valid, the row is rebuilt from the player's money instead.
                Refresh(_Player, _SequencedAnimation);
            }
        }
        
        // Tilted chips are returned to their slots and labels rechecked on both paths.
        ResetTiltChips();
        CheckLabel();
    }

    protected abstract void SetupRemovedChip(int _Index);

    private int ChipNum(ChipType _Type)
    {
        int _chipNum = 0;
        foreach (var _chip in m_Chips)
        {
            if (_chip == null)
            {
                continue;
            }
            if (_chip.Type == _Type)
            {
                _chipNum++;
            }
        }
        return _chipNum;
    }

    private void SplitStacks()
    {
        if (m_Stack == null || m_FloorStack == null)
        {
            return;
        }

        // Hidden chips come in row order, so the floor stack takes the front of the row.
        var _chips = GetInvisibleChips();

        if (m_FloorStackChipsNum <= 0)
        {
            // Example: 25 hidden chips with no floor count set give a floor stack of 10 and a main
            // stack of 15, placed 10 × 0.03 = 0.3 to the right.
            m_FloorStackChipsNum = Mathf.Min(10, _chips.Count);
        }

        if (_chips.Count < 10)
        {
            // With fewer than 10 hidden chips the floor stack is emptied and all of them go on the
            // main stack at the tray origin.
            m_FloorStackChipsNum = 0;
        }

        var _floorChips = _chips.GetRange(0, m_FloorStackChipsNum);

        m_FloorStack.SetHeight(_floorChips.Count, m_FloorStack.ChipsToColors(_floorChips));
        m_FloorStack.SetPos(GetStackCrd());

        _chips.RemoveRange(0, _floorChips.Count);
        m_Stack.SetHeight(_chips.Count, m_Stack.ChipsToColors(_chips));
        m_Stack.SetPos(GetStackCrd() + CHIP_WIDTH * _floorChips.Count * Vector3.right);
	}

    private List<Chip> GetInvisibleChips()
    {
        var _chips = new List<Chip>(m_Chips);
        // Returns a copy, so the callers' RemoveRange and GetRange calls leave m_Chips untouched.
        _chips.RemoveAll(_Chip => m_VisibleList.Contains(_Chip));

        return _chips;
    }

    private void CheckInit()
    {
        if (m_Inited)
        {
            return;
        }

        m_Inited = true;

        // Any stacks assigned before the first call are utilized and replaced by two fresh stacks
        // at the tray origin.
        if (m_Stack != null)
        {
            UtilizeStack(m_Stack);
        }

        if (m_FloorStack != null)
        {
            UtilizeStack(m_FloorStack);
        }

        m_Stack = CrtStack(GetStackCrd());
        m_FloorStack = CrtStack(GetStackCrd());

        CheckStackParams();
    }

    protected void StraightChipAdding(Chip _NewChip)
    {
        // Runs after the chip is added to the row, so the count already includes it. The first
        // chip lands on the origin and the third at origin + 0.06 along x.
        _NewChip.transform.position = m_TrayPos.transform.position + new Vector3(-CHIP_WIDTH, 0f, 0f);
        _NewChip.transform.rotation = m_TrayPos.transform.rotation;
        // The integer overload of Random.Range excludes its upper bound, giving a z rotation from
        // -90 to 89 degrees.
        _NewChip.transform.Rotate(0f, 0f, Random.Range(-90, 90));
        _NewChip.transform.position += m_Chips.Count * new Vector3(CHIP_WIDTH, 0f, 0f);
        _NewChip.transform.localScale = Vector3.one;
    }

    protected void StraightChipRemoving(int _Index)
    {
        m_Chips[_Index].transform.position -= new Vector3(CHIP_WIDTH, 0f, 0f);
        // The lerp endpoints move with the chip so an unfinished drop ends in the new slot.
        m_Chips[_Index].Source -= new Vector3(CHIP_WIDTH, 0f, 0f);
        m_Chips[_Index].Target -= new Vector3(CHIP_WIDTH, 0f, 0f);
    }

    protected class AnimDesc
    {
        /// <summary>
        /// Saved position minus the clip's frame-0 position, shifted by RemoveChip when chips move.
        /// </summary>
        public Vector3 Offset;
        /// <summary>
        /// Set once the clip has stopped and the offset has been added one last time.
        /// </summary>
        public bool LastKey;
        public Vector3 Euler;

        public AnimDesc(Vector3 _Offset, Vector3 _Euler)
        {
            Offset = _Offset;
            LastKey = false;
            Euler = _Euler;
        }
    }

    public abstract Vector3 GetNextPos();
}
