/*
 * Models one dealer tray stack drawn by shader values, with a "cup chip" object and a cost label
 * placed at the top slot. It keeps three heights. m_Height is the current stack. m_PredictedHeight
 * also counts chips that are only expected to arrive. m_InputHeight is the height copied at the
 * last UpdatePositions, which the input queries return. TrayPos and TrayRot must be assigned
 * before Initialize, because Initialize indexes them. Adding or removing a chip changes the height
 * by one, and a full stack is halved first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DealerTray : IChipTray
{
	const float OFFSET_BY_TYPE = 0.1953125f;

	private ChipType m_Type;
	private int m_Height;
	private int m_PredictedHeight;

	private Chip m_CupChip;
	private int m_InputHeight;
	private GameObject m_Label;

	private MaterialPropertyBlock m_Properties;
	private Renderer m_Renderer;

	private float m_ChipHeight;
	private int m_MaxHeight;

	public double Cost { get; private set; }
	public List<Vector3> TrayPos { get; set; }
	public List<Quaternion> TrayRot { get; set; }
	public int TrayNum { get; set; }
	public Quaternion Tilt
	{
		get
		{
			// A fixed tilt of -5 degrees about X, built fresh on each read.
			return Quaternion.Euler(-5, 0, 0);
		}
	}

	public ChipType ChipType { get { return m_Type; } }

	public int Height { get { return m_Height; } }

	protected int MaxHeight { get { return m_MaxHeight; } }

	public DealerTray(int _MaxHeight, Renderer _Renderer)
	{
		m_MaxHeight = _MaxHeight;
		m_Renderer = _Renderer;
		m_Properties = new MaterialPropertyBlock();
	}

	public void Initialize(IChipInfoData _ChipInfo, ChipStore _ChipStore, double _ChipCost)
	{
		Cost = _ChipCost;
		// GetRandomTrayHeight returns 20 to MaxHeight - 1. The label's position below indexes
		// TrayPos with this height before any clamping.
		m_Height = GetRandomTrayHeight();
		m_PredictedHeight = m_Height;

		m_Type = _ChipInfo.GetChipTypeByCost((long)_ChipCost);
		SetAttribute(m_Height);

		m_CupChip = _ChipStore.CreateChip(null, m_Type,false);
		m_CupChip.Label.SetActive (false);
		m_Label = 
			_ChipStore.CreateChipLabel(Cost, m_CupChip.transform, TrayPos[m_Height], "white");
		m_ChipHeight = _ChipStore.ChipHeight();

		UpdatePositions();
	}

	/// <summary>
	/// Virtual, so a subclass can choose a different starting height.
	/// </summary>
	protected virtual int GetRandomTrayHeight()
	{
		return Random.Range(20, MaxHeight);		
	}

	protected float GetChipHeight()
	{
		return m_ChipHeight;
	}

	private void SetAttribute(int _Height)
	{
		// The height is not clamped here, so the shader gets m_Height as it is.
		m_Properties.SetFloat("_Count", _Height);

		switch(m_Type)
		{
			case ChipType.Red:		{ m_Properties.SetFloat("_Type", 0.0f); break; }
			case ChipType.Green:	{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE); break; }
			case ChipType.Blue:		{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE*2); break; }
			case ChipType.Yellow:	{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE*3); break; }
			case ChipType.Purple:	{ m_Properties.SetFloat("_Type", OFFSET_BY_TYPE*4); break; }
		}

		m_Renderer.SetPropertyBlock(m_Properties);
	}

	private void UpdatePositions()
	{
		// The input queries read this copy, not m_Height itself.
		m_InputHeight = m_Height;

        int k_Height = Mathf.Clamp(m_Height, 0, TrayPos.Count - 1);
        
        // The cup chip sits half a chip height back along world Z from the slot. The label sits
        // 0.51 of a chip height forward, just past the chip. The label is turned 180 degrees about
        // X and then parented to the chip, so it follows the chip.
        m_CupChip.transform.position = TrayPos[k_Height] - new Vector3(0, 0, GetChipHeight() * 0.5f);
        m_CupChip.transform.rotation = TrayRot[k_Height];

		m_Label.transform.rotation = TrayRot[k_Height] * Quaternion.Euler(180.0f, 0.0f, 0.0f);
		m_Label.transform.position = TrayPos[k_Height] + new Vector3(0, 0, GetChipHeight()*0.51f);
		m_Label.transform.parent = m_CupChip.transform;
	}

	public void ReservePlace4Chips(int _ChipsNum, int _ExChips = 4)
	{
		// The height leaves room for the given chips plus the extra ones below MaxHeight. For
		// example, MaxHeight 60, 10 chips and the default 4 extra give a height of 46.
		m_Height = MaxHeight - _ChipsNum - _ExChips;
        SetHeight(m_Height);
		m_PredictedHeight = m_Height;
		UpdatePositions();
	}

	public void SetHeight(int _ChipsNum)
	{
		m_Height = _ChipsNum;
		SetAttribute(m_Height);
		m_PredictedHeight = m_Height;
		UpdatePositions();
	}

	public void IncrementPredictedHeight()
	{
		// At MaxHeight the predicted height is halved before the increment, so 60 becomes 30 and
		// then 31.
		if(IsPredictedFull())
		{
			SetPredictedFree();
		}

		m_PredictedHeight++;
	}

	public Vector3 GetPredictedNextPos()
	{
		// An out-of-range predicted height returns Vector3.zero.
		if(m_PredictedHeight < 0 || m_PredictedHeight > TrayPos.Count - 1)
			return Vector3.zero;

		return TrayPos[m_PredictedHeight];
	}
	
	public Quaternion GetPredictedNextRot()
	{
		if(m_PredictedHeight < 0 || m_PredictedHeight > TrayRot.Count - 1)
			return Quaternion.identity;

		return TrayRot[m_PredictedHeight];
	}

	public bool IsPredictedFull()
	{
		return m_PredictedHeight >= MaxHeight;
	}

	public bool IsFull()
	{
		return m_Height >= MaxHeight;
	}

	public void SetPredictedFree()
	{
		// Integer division rounds down, so 61 becomes 30.
		m_PredictedHeight = m_PredictedHeight / 2;
	}

	public void SetFree()
	{
		m_Height = m_Height / 2;
	}

	public Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		if(m_InputHeight < 0 || m_InputHeight > TrayPos.Count - 1)
			return Vector3.zero; 

		return TrayPos[m_InputHeight];
	}

	public Quaternion GetInputRot()
	{
		if(m_InputHeight < 0 || m_InputHeight > TrayRot.Count - 1)
			return Quaternion.identity;

		return TrayRot[m_InputHeight];
	}

	public Vector3 GetNextPos()
	{
		if(m_InputHeight < 0 || m_InputHeight > TrayPos.Count - 1)
			return Vector3.zero; 

		return TrayPos[m_InputHeight];
	}

	public void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation = true, bool _Refresh = false)
	{
		// A full stack is halved first. With MaxHeight 60, a height of 60 becomes 30, and then the
		// new chip makes 31.
		if(IsFull())
		{
			SetFree();
		}

		m_Height ++;

        SetHeight(m_Height);
		
		m_PredictedHeight = m_Height;
		UpdatePositions();
	}

	public void RemoveChip(PlayerBase _Player, ChipType _Type, bool _SequencedAnimation = true)
	{
		// The stack never drops below one chip. A height of 1 or less leaves everything unchanged.
		if(m_Height <= 1)
		{
			return;
		}

		m_Height --;
        SetHeight(m_Height);
		m_PredictedHeight = m_Height;
		UpdatePositions();
	}
}
