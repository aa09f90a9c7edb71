using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Border of lamps for a winning lottery ticket: each frame the next lamp in ring order is lit to
/// full alpha, and every lit lamp fades back to zero.
/// </summary>
public class UILotteryWinLights : UINode
{
	const float FLASH_INTERVAL = 0.05f;
	const float LIGHT_DOWN_TIME = 0.5f;

	float m_PrevFlashTime = 0.0f;
	int m_FlashIndex = 0;
	List<UINode> m_Lamps = new List<UINode>();
	List<UINode> m_FlashingLamps = new List<UINode>();

	public static UILotteryWinLights Create(UINode _Group, string _ID, Rect _Rect)
	{
		UILotteryWinLights wlights = UITools.CreateObject<UILotteryWinLights>(_Group, _ID);

		wlights.Create(_Rect);

		return wlights;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		UIStyle LampStyleOff = UIRender.GetStyle("lottery_ticket_win_border_lamp_off");
		UIStyle LampStyleOn = UIRender.GetStyle("lottery_ticket_win_border_lamp_on");
		// Half the lamp sprite width, rounded, is used as an equal inset on all four sides of the
		// lamp area.
		int LampOffsetCoeff = Mathf.RoundToInt(LIGHT_DOWN_TIME * LampStyleOff.SpriteSize.width);

		RectOffset RectOffset = new RectOffset(LampOffsetCoeff, LampOffsetCoeff, LampOffsetCoeff, LampOffsetCoeff);
		Rect LampRect = RectOffset.Add(new Rect(0, 0, Rect.width, Rect.height));
	
		// Расстояние между центрами нечетн¬-четных ламп изменяется по окружности, поэтому пытаемся сделать его равным внутренним параметрам .=iLampDistance> и являющимся делителем Rect.width - Rect.height
		float iLampsDistance = 16;

		// First pass: how many 16-unit steps fit across and down. A side shorter than 16 gives
		// zero steps, and the division below becomes infinite.
		int hor_Columns = Mathf.FloorToInt(Rect.width / iLampsDistance);
		float hor_LampDIstance = Rect.width / hor_Columns;

		int vert_Rows = Mathf.FloorToInt(Rect.height / iLampsDistance);
		float vert_LampDistance = Rect.height / vert_Rows;

		// Это расстояние, которое должно получиться в результате расстановки нечетных-четных ламп
		float Distance = Mathf.Max(hor_LampDIstance, vert_LampDistance);

		// После первой расстановки мы знаем, какое должно получиться расстояние => пытаемся достичь его с шагом ламп=1, объем сделать меньше и безопаснее
		hor_Columns = Mathf.FloorToInt(Rect.width / Distance);
		// One extra row is added. With it the right side places rows 1..vert_Rows-1 and the bottom
		// side sits at row vert_Rows.
		vert_Rows = Mathf.FloorToInt(Rect.height / Distance) + 1;
		hor_LampDIstance = Rect.width / hor_Columns;
		vert_LampDistance = Rect.height / vert_Rows;

		int hor_Index = 0;	// верхняя сторона
		int vert_Index;
		// The loops walk the border clockwise (top, right, bottom, left) without placing a corner
		// twice. m_Lamps keeps that order, so the flash runs around the ring.
		for (vert_Index = 0; vert_Index <= hor_Columns - 1; vert_Index++)
			CrtLamp(hor_Index, vert_Index, vert_Rows, hor_Columns, vert_LampDistance, hor_LampDIstance, LampStyleOff, LampStyleOn, LampRect);
		vert_Index = hor_Columns;										// правая сторона
		for (hor_Index = 1; hor_Index <= vert_Rows - 1; hor_Index++)
			CrtLamp(hor_Index, vert_Index, vert_Rows, hor_Columns, vert_LampDistance, hor_LampDIstance, LampStyleOff, LampStyleOn, LampRect);
		hor_Index = vert_Rows;											// нижняя сторона
		for (vert_Index = hor_Columns - 1; vert_Index >= 0; vert_Index--)
			CrtLamp(hor_Index, vert_Index, vert_Rows, hor_Columns, vert_LampDistance, hor_LampDIstance, LampStyleOff, LampStyleOn, LampRect);
		vert_Index = 0;                                                 // левая сторона
		for (hor_Index = vert_Rows - 1; hor_Index > 0; hor_Index--)
			CrtLamp(hor_Index, vert_Index, vert_Rows, hor_Columns, vert_LampDistance, hor_LampDIstance, LampStyleOff, LampStyleOn, LampRect);
	}

	/// <summary>
	/// With no lamps created, the modulo below divides by zero.
	/// </summary>
	void Update()
	{
		float DeltaFlashTime = Time.time - m_PrevFlashTime;

		if (DeltaFlashTime > FLASH_INTERVAL)
		{
			// Only one lamp is lit per call, however much time has passed since the last one.
			m_FlashIndex = (m_FlashIndex + 1) % m_Lamps.Count;

			UINode Lamp = m_Lamps[m_FlashIndex];

			m_FlashingLamps.Add(Lamp);
			m_PrevFlashTime = Time.time;

			Lamp.SetAlpha(1f);
		}

		//проигрываем мерцание ламп
		List<UINode> FlashingLampsCopy = new List<UINode>(m_FlashingLamps);
		foreach (UINode Lamp in FlashingLampsCopy)
		{
			// Alpha drops by 2 per second, so a fully lit lamp fades out in about 0.5 s.
			Lamp.SetAlpha(Mathf.Clamp01(Lamp.Color.a - Time.deltaTime * 2f));

			if (Mathf.Approximately(Lamp.Color.a, 0f))
			{
				m_FlashingLamps.Remove(Lamp);
			}
		}
	}

	/// <summary>
	/// Places an off sprite and an on sprite at the same spot. Only the on sprite is tracked and
	/// later flashed.
	/// </summary>
	void CrtLamp(int _Row, int _Col, int _RowNum, int _ColNum, float _RowDistance, float _ColDistance,
				UIStyle _LampStyleOff, UIStyle _LampStyleOn, Rect _LampRect)
	{
		//не в самом краю?
		bool IsLampInEdge = (_Row == 0) || (_Row == _RowNum) || (_Col == 0) || (_Col == _ColNum);

		//не в самом ненужном месте?
		if (!IsLampInEdge)
		{
			return;
		}

		//ставим лампу
		Vector2 Edge_Coeff = Vector2.zero;
		// Lamps on the top and bottom rows shift right by half a column step. Side lamps shift up
		// by half a row step.
		if ((_Row == 0) || (_Row == _RowNum))
		{
			Edge_Coeff.x += 0.5f * _ColDistance;
		}
		else
		{
			Edge_Coeff.y -= 0.5f * _RowDistance;
		}

		Rect LampRectInner = new Rect(_LampRect.x + _Col * _ColDistance + Edge_Coeff.x, _LampRect.y + _Row * _RowDistance + Edge_Coeff.y,
								_LampStyleOff.SpriteSize.width, _LampStyleOff.SpriteSize.height);

		UIImage.Create(this, "lamp", LampRectInner, _LampStyleOff);
		UIImage LampNodeOn = UIImage.Create(this, "lamp", LampRectInner, _LampStyleOn);

		//делаем лампу выключенной
		LampNodeOn.SetAlpha(0);

		m_Lamps.Add(LampNodeOn);
	}

	void SetLampAlpha(int _Index, float _Value)
	{
	}
}
