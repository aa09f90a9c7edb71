#define USE_ERROR_BALLOON

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GUIBaccaratTabloControl: MonoBehaviour
{
	#region Const
	private const float DRAG_CHIP_DELAY = 0.3f; 	// задержка после которой пользователь сможет двигать фишку
	#endregion
	
	#region Fields	
	private Baccarat m_Bcc;
	
	private Dictionary<int, List<BaccaratCell>> m_Cells = new Dictionary<int, List<BaccaratCell>>();
	private readonly int[] OTHER_PLAYERS = new int[]{0, 1, 3, 4};
	private BaccaratCell m_HoveredCell;
	private List<BaccaratCell> m_Highlighted = new List<BaccaratCell>();
	private List<BaccaratCell> m_WinCells = new List<BaccaratCell>();

	private DragRequest m_DragRequest;
	private DragStack m_DragStack;
    private Vector2 m_TouchDownPoint;
	#endregion
	
	#region Properties
	public static float DragChipInertion
	{
		get { return 0.02f * UICamera.GetScreenWidth(); }
	}
	#endregion
	
	#region Public Methods
	public bool IsCompatible(BaccaratCell _Cell)
	{
		bool _Compatible = true;
		
		List<BaccaratCell> _Cells = m_Bcc.GUITabloControl.GetCells(_Cell.PlaceIndex);
		for (int i = 0; i < _Cells.Count; i++)
		{
			if (_Cells[i] == null)
				continue;
			
			if (_Cells[i] != null && _Cells[i].HasChips && !_Cells[i].IsCompatible(_Cell))
			{
				_Compatible = false;
				break;
			}
		}
		
		return _Compatible;
	}

    public void Init(Baccarat _Bcc)
    {
        m_Bcc = _Bcc;
        m_Bcc.Screen.OnTouchDown += ScreenOnTouchDown;
        m_Bcc.Screen.OnTouchUp += ScreenOnTouchUp;
        m_Bcc.Screen.OnTouchMove += ScreenOnTouchMove;

        InitCells();
    }
	
	public void ResetDrag()
	{
		if (m_DragStack != null)
		{
			ResetDragStack(true);
		}

        ResetHighlight(false);
	}
	
	/// GetCells
	/// Возвращает N-ую колонку игрового поля игра (N = _PlaceIndex)
	public List<BaccaratCell> GetCells(int _PlaceIndex)
	{
		if (!m_Cells.ContainsKey(_PlaceIndex))
		{
			return new List<BaccaratCell>();
		}
		
		return m_Cells[_PlaceIndex];
	}
	
	public BaccaratCell GetCell(BccCellType _CellType, int _Index)
	{
		if (!m_Cells.ContainsKey(_Index))
		{
			return null;
		}
		
		List<BaccaratCell> _Cells = m_Cells[_Index];
		
		for (int i = 0; i < _Cells.Count; i++)
		{
			BaccaratCell _Cell = _Cells[i];
			if (_Cell.CellType == _CellType)
			{
				return _Cell;
			}
		}
		
		return null;
	}
	
	public void UnhighlightWinCells(bool _Instant, float _Time = 0.2f)
	{
		foreach (BaccaratCell _Cell in m_WinCells)
		{
			_Cell.Highlight(BaccaratCell.HighlightType.BLUE, _Instant, _Time);
		}
	}
	
	public void HighlightWinCells(List<BccCellType> _CellTypes)
	{
		List<BaccaratCell> _Cells = new List<BaccaratCell>();
		
		if (_CellTypes != null)
		{
			foreach (BccCellType _CellType in _CellTypes)
			{
				_Cells.AddRange(GetCellsByType(_CellType));
			}
		}
		
		HighlightWinCells(_Cells);	
	}
	
	public void ResetWinCells()
	{
		foreach (BaccaratCell _Cell in m_WinCells)
		{
			_Cell.Highlight(BaccaratCell.HighlightType.NONE, false, 0.2f);
		}
		
		m_WinCells.Clear();
	}
	
	public void CreateDragStack(double _Bet, List<Chip> _Chips, Vector2 _Position, bool _Instant)
	{
		if (_Chips != null && _Chips.Count > 0)
		{
			_Chips[_Chips.Count - 1].LabelDisabled = false;
			_Chips[_Chips.Count - 1].SetText(_Bet);
			
			m_DragStack = new DragStack(m_Bcc, _Bet, _Chips);
			m_DragStack.SetTarget(ScreenPointToTablePoint(_Position));
			if (_Instant)
			{
				m_DragStack.UpdatePosition(1.0f);
			}
			else
			{
				StartCoroutine(UpdateDragStackPositionCoroutine(0.15f));
			}
		}
	}
	#endregion

	#region Hidden Methods
	private BaccaratCell Pressed(Vector2 _ScreenPos)
	{

        // Если это не наш ход
        if (m_Bcc.ManualPlayer == null
            || !m_Bcc.ManualPlayer.CanMakeBets()
            || !m_Bcc.ManualPlayer.BetActionAvailable())
        {
            return null;
        }

        Vector2 _Pos = UICamera.Camera.WorldToScreenPoint(_ScreenPos);

        CollisionManager.HitInfo[] _Hits = CollisionManager.RaycastAll(m_Bcc.GUICamera.Camera.ScreenPointToRay(_Pos), Layers.GetFlags(m_Bcc.LayerCell), Layers.GetFlags(m_Bcc.ObjectsLayer));

        BaccaratCell _Pointed = null;
        foreach (CollisionManager.HitInfo _Hit in _Hits)
        {
            BaccaratCell _HitCell = _Hit.Collision.transform.parent.GetComponent<BaccaratCell>();

            if (_HitCell == null)
                continue;

            Transform _HitTransform = m_DragStack != null ? _HitCell.ExtendHit : _HitCell.NormalHit;
            if (_Hit.Collision.gameObject.transform != _HitTransform)
                continue;

            if (m_Bcc.GUITutorial.IsPlaying && _HitCell.PlaceIndex != m_Bcc.ManualPlayer.PlaceIndex)
                continue;

            _Pointed = _HitCell;
            if (m_Bcc.ManualPlayer.PlaceIndex == _Pointed.PlaceIndex)
                break;       
        }

        return _Pointed;
	}
	
	private void ScreenOnTouchUp(UIEvent _Event)
	{
        Vector3 _ScreenPoint = _Event.Position;
		if (m_DragStack != null && m_DragStack.Chips != null && m_DragStack.Chips.Count > 0)
		{
			_ScreenPoint = UICamera.Camera.ScreenToWorldPoint(m_Bcc.GUICamera.Camera.WorldToScreenPoint(m_DragStack.Chips[0].transform.position));
		}
		
		BaccaratCell _Cell = Pressed(_ScreenPoint);

        bool _Succsess = false;
		if (m_HoveredCell != null && m_Bcc.ManualPlayer != null && m_Bcc.ManualPlayer.BetActionAvailable())
		{
			if (m_DragStack != null)
			{
				List<ChipType> _Cost = new List<ChipType>();
				if (m_DragStack.Chips != null)
				{
					foreach (Chip _Chip in m_DragStack.Chips)							 
					{
						if (_Chip.Valid())
						{
							_Cost.Add(_Chip.Type);
						}
					}	
				}
				
                if (!m_DragStack.Moved)
                {                    
                    string _HoveredCellError;
                    if (BetAvailable(m_DragStack.Bet, m_HoveredCell, out _HoveredCellError))
                    {
                        if (_Cost.Count > 0)
                            m_Bcc.SoundStore.PlayChips(_Cost.Count, m_HoveredCell.GetWinPosition());
						m_Bcc.ManualPlayer.CreateBet(m_DragStack.Bet, _Cost, m_HoveredCell.CellType, m_Bcc.GetPlayerTray(m_Bcc.ManualPlayer.PlaceIndex), m_HoveredCell, true, null, null);
                        _Succsess = true;
                    }
                }
				else if (_Cell != null)
				{
                    string _CellError;
                    if (BetAvailable(m_DragStack.Bet, _Cell, out _CellError))
                    {
                        if (_Cost.Count > 0)
                            m_Bcc.SoundStore.PlayChips(_Cost.Count, _Cell.GetWinPosition());
						m_Bcc.ManualPlayer.CreateBet(m_DragStack.Bet, _Cost, _Cell.CellType, m_Bcc.GetPlayerTray(m_Bcc.ManualPlayer.PlaceIndex), _Cell, true, null, null);
                        _Succsess = true;
                    }
                    else if (!string.IsNullOrEmpty(_CellError))
                    {
                        ShowErrorBalloon(_Cell.CellType, _CellError);
                    }
				}
			}
			else
			{
				if (_Cell != null && _Cell.PlaceIndex == m_Bcc.ManualPlayer.PlaceIndex
					&& m_HoveredCell == _Cell
					&& m_Bcc.SelectedChipType != ChipType.Unknown)
				{
					long _Bet = m_Bcc.GetChipCostByType(m_Bcc.SelectedChipType);

                    string _HoveredCellError;
                    if (BetAvailable(_Bet, m_HoveredCell, out _HoveredCellError))
                    {
						m_Bcc.ManualPlayer.CreateBet(_Bet, null, m_HoveredCell.CellType, m_Bcc.GetPlayerTray(m_Bcc.ManualPlayer.PlaceIndex), m_HoveredCell, false, null, null);
                        _Succsess = true;
                    }
                    else if (!string.IsNullOrEmpty(_HoveredCellError))
                    {
                        ShowErrorBalloon(m_HoveredCell.CellType, _HoveredCellError);
                    }
				}
			}
		}
		
		if (m_HoveredCell != null)
		{
			ResetHighlight();
		}		

        m_HoveredCell = null;
		ResetDragStack(_Succsess);
        if (_Succsess)
            m_Bcc.HideTutorial();
	}

    private void ScreenOnTouchMove(UIEvent _Event)
    {
       if (m_Bcc.ManualPlayer == null || !m_Bcc.ManualPlayer.InGame())
            return;

        // Если тащим фишку
        Vector3 _ScreenPoint = _Event.Position;
        if (m_DragRequest != null || m_DragStack != null)
        {
            Vector2 _Pos = UICamera.Camera.WorldToScreenPoint(_Event.Position);
            float _Inner = m_DragRequest != null ? (m_DragRequest.TouchDownPoint - _Pos).magnitude * UICamera.pixelSize : 1.0f;

            if (m_DragStack != null && _Inner > 0.0f)
            {
                m_DragStack.SetTarget(ScreenPointToTablePoint(_Pos));
                _ScreenPoint = UICamera.Camera.ScreenToWorldPoint(m_Bcc.GUICamera.Camera.WorldToScreenPoint(m_DragStack.Chips[0].transform.position));
                m_DragStack.Moved = true;
            }

            if (m_DragRequest != null && Time.time - m_DragRequest.StartTime < DRAG_CHIP_DELAY && _Inner > DragChipInertion)
            {
                ResetDragStack(true);
            }
        }

        BaccaratCell _Cell = Pressed(_ScreenPoint);
        if (_Cell != null && m_HoveredCell != _Cell)
        {
            m_HoveredCell = _Cell;

            if (m_Bcc.ManualPlayer.PlaceIndex != _Cell.PlaceIndex)
            {
                HighlightOtherPlayer();
            }
            else
            {
                 BaccaratCell.HighlightType _Type = BaccaratCell.HighlightType.BLUE;

                double _Bet = m_DragStack != null ? m_DragStack.Bet : m_Bcc.GetChipCostByType(m_Bcc.SelectedChipType);
                string _Error;
                if (!BetAvailable(_Bet, m_HoveredCell, out _Error))
                {
                    _Type = BaccaratCell.HighlightType.RED;
                }

                Highlight(m_HoveredCell, _Type);
            }
        }
		else if (_Cell == null)
		{
			m_HoveredCell = null;
			ResetHighlight();
		}
	}

    private bool BetAvailable(double _Bet, BaccaratCell _Cell, out string _Error)
    {
        _Error = string.Empty;

        if (m_Bcc.ManualPlayer == null || _Cell.PlaceIndex != m_Bcc.ManualPlayer.PlaceIndex)
        {
            return false;
        }

        double _AmountLeft;
        return m_Bcc.ManualPlayer.BetAvailable(_Bet, _Cell.CellType, out _AmountLeft, out _Error);
    }

	private List<Chip> CloneChips(List<Chip> _Chips)
	{
		List<Chip> _Clone = new List<Chip>();
		if (_Chips != null && _Chips.Count > 0)
		{
			foreach (Chip _Chip in _Chips)
			{
				if (!_Chip.Valid())
					continue;
				
				Chip _Instance = m_Bcc.ChipStore.CreateChip(m_Bcc.ManualPlayer, _Chip.Type, false);
				_Clone.Add(_Instance);
				
				_Instance.transform.position = _Chip.transform.position;
                if (_Chip.Label != null)
				    _Instance.SetLabelRotation(ChipStore.ChipLabelDefaultRotation());
                _Instance.LabelDisabled = true;
			}
		}
		
		return _Clone;
	}

    private void ShowErrorBalloon(BccCellType _CellType, string _Message)
    {
#if USE_ERROR_BALLOON
        m_Bcc.Miscellaneous.ShowBetUnavilableBalloon(_CellType, _Message);
#endif
    }

    private void ScreenOnTouchDown(UIEvent _Event)
	{
		if (_Event.Type == UIEventType.Scrolled)
			return;
		
		m_HoveredCell = Pressed(_Event.Position);
		if (m_HoveredCell != null && m_Bcc.ManualPlayer != null && m_Bcc.ManualPlayer.BetActionAvailable() && m_Bcc.ManualPlayer.GetCellBets(m_HoveredCell) > 0)
		{
			ResetDragStack(true);
			m_DragRequest = new DragRequest(m_HoveredCell, Time.time, UICamera.Camera.WorldToScreenPoint(_Event.Position));
		}
		
		if (m_HoveredCell != null)
		{
            if (m_Bcc.ManualPlayer == null || m_HoveredCell.PlaceIndex != m_Bcc.ManualPlayer.PlaceIndex)
            {
                HighlightOtherPlayer();
            }
            else
            {
                BaccaratCell.HighlightType _Type = BaccaratCell.HighlightType.BLUE;
                double _Bet = m_Bcc.GetChipCostByType(m_Bcc.SelectedChipType);
                string _Error;

                if (!BetAvailable(_Bet, m_HoveredCell, out _Error))
                {
                    _Type = BaccaratCell.HighlightType.RED;
                }

                Highlight(m_HoveredCell, _Type);
            }

		    _Event.Type = UIEventType.Used;
        }
	}
    

    private Vector3 ScreenPointToTablePoint(Vector2 _ScreenPoint)
    {
        Plane _Plane = new Plane(Vector3.up, Vector3.up * m_Bcc.TableSetup.PlaneY);
        Ray _Ray = m_Bcc.GUICamera.Camera.ScreenPointToRay(_ScreenPoint);
        float _Enter = 0.0f;
        if (_Plane.Raycast(_Ray, out _Enter))
        {
            return _Ray.GetPoint(_Enter);
        }
        return Vector3.zero;
    }
	
	private IEnumerator UpdateDragStackPositionCoroutine(float _Lenght)
	{			
		float _StartTime = Time.time;		
        while (m_DragStack != null)
        {
            float _dt = Time.time - _StartTime;
            float _t = EaseFunction.EaseOut.Get(Mathf.Clamp01(_dt / _Lenght));
            
            m_DragStack.UpdatePosition(_t);
        
            if (Mathf.Approximately(_t, 1.0f))
                break;
        
            yield return null;
        }
	}
	
	private void ResetDragStack(bool _Instant)
	{		
		m_DragRequest = null;
		if (m_DragStack != null)
		{
			TableChipStack _Stack = new TableChipStack();
			for (int i = 0; i < m_DragStack.Chips.Count; i++)
			{
				m_DragStack.Chips[i].LabelDisabled = false;
				_Stack.Add(m_DragStack.Chips[i]);
			}
			
			m_Bcc.DealerAnimator.CollectStack(m_Bcc.ManualPlayer, _Stack, _Instant);
			
			m_DragStack = null;
		}
	}
	
	private void InitCells()
	{
        for (int i = 0; i < m_Bcc.TableSetup.PlayerPlaces.Count; i++)
        {
            PlayerPlaceConfig _PlayerPlaceConfig = m_Bcc.TableSetup.PlayerPlaces[i];
            BccBetZonesConfig _BetZoneConfig = _PlayerPlaceConfig.BetZone;
            foreach (KeyValuePair<BccCellType, BccBetZoneConfig> _BetZone in _BetZoneConfig.Cells)
            {
                BaccaratCell _Cell = _BetZone.Value.Root.gameObject.AddComponent<BaccaratCell>();
                _Cell.Init(m_Bcc, m_Bcc.ChipStore, i, _BetZone.Key, _BetZone.Value, new BetMinMax());
                _Cell.m_EnlargedPos = _BetZone.Value.BetPoint.transform.position; 
                _Cell.m_SmallPos = _BetZone.Value.BetPoint.transform.position;

                if (!m_Cells.ContainsKey(i))
                {
                    m_Cells.Add(i, new List<BaccaratCell>());
                }

                m_Cells[i].Add(_Cell);
            }
        }
	}
	
	private void HighlightWinCells(List<BaccaratCell> _Cells)
	{
		UnhighlightWinCells(false);

        List<BaccaratCell> _Handled = new List<BaccaratCell>();
		foreach (BaccaratCell _Cell in _Cells)
		{
            if (!m_WinCells.Contains(_Cell))
            {
                _Cell.Highlight(BaccaratCell.HighlightType.GREEN, false);
                _Handled.Add(_Cell);
            }

            if (m_Highlighted.Contains(_Cell))
            {
                m_Highlighted.Remove(_Cell);
            }
		}

        m_WinCells.AddRange(_Handled);
	}
	
	private List<BaccaratCell> GetCellsByType(BccCellType _Type)
	{
		List<BaccaratCell> _Cells = new List<BaccaratCell>();
		
		foreach (KeyValuePair<int, List<BaccaratCell>> _KeyValue in m_Cells)
		{
			for (int i = 0; i < _KeyValue.Value.Count; i++)
			{
				if (_Type == _KeyValue.Value[i].CellType)
				{
					_Cells.Add(_KeyValue.Value[i]);
				}
			}
		}
		
		return _Cells;
	}
	
	private void Highlight(BaccaratCell _Cell, BaccaratCell.HighlightType _Type, bool _Instant = true)
	{
		Highlight(new List<BaccaratCell>(){_Cell}, _Type, _Instant);
	}

    private void HighlightOtherPlayer(bool _Instant = true)
    {
        Highlight(OTHER_PLAYERS, BaccaratCell.HighlightType.RED, _Instant);
    }
	
	private void Highlight(int[] _PlayceIndexes, BaccaratCell.HighlightType _Type, bool _Instant = true)
	{
		List<BaccaratCell> _Cells = new List<BaccaratCell>();
		for (int i = 0; i < _PlayceIndexes.Length; i++)
		{
			_Cells.AddRange(GetCells(_PlayceIndexes[i]));
		}
		
		Highlight(_Cells, _Type, _Instant);
	}
	
	private void Highlight(List<BaccaratCell> _Cells, BaccaratCell.HighlightType _Type, bool _Instant = true)
	{
        List<BaccaratCell> _HighlightedCopy = m_Highlighted.ToList();
		foreach (BaccaratCell _Highlighted in _HighlightedCopy)
		{
			if (_Cells == null || !_Cells.Contains(_Highlighted))
			{
				SetHighlighting(_Highlighted, BaccaratCell.HighlightType.NONE, false);
			}
		}
	
		if (_Cells == null)
			return;
		
		foreach (BaccaratCell _Cell in _Cells)
		{			
			SetHighlighting(_Cell, _Type, _Instant);
		}
	}

    private void ResetHighlight(bool _Instant = false)
	{
        List<BaccaratCell> _HighlightedCopy = m_Highlighted.ToList();
        foreach (BaccaratCell _Highlighted in _HighlightedCopy)
		{
            SetHighlighting(_Highlighted, BaccaratCell.HighlightType.NONE, _Instant);
		}
	}
	
	private void SetHighlighting(BaccaratCell _Cell, BaccaratCell.HighlightType _Type, bool _Instant)
	{
		if (m_WinCells.Contains(_Cell))
			return;

		_Cell.Highlight(_Type, _Instant);
		if (_Type != BaccaratCell.HighlightType.NONE)
		{
			if (!m_Highlighted.Contains(_Cell))
			{
				m_Highlighted.Add(_Cell);
			}
		}
		else if (m_Highlighted.Contains(_Cell))
		{
			m_Highlighted.Remove(_Cell);
		}
	}

	private void Update()
	{
		if (m_DragRequest == null || m_DragRequest.DragCell == null)
			return;
		
		if (m_DragStack == null && m_DragRequest.StartTime + DRAG_CHIP_DELAY < Time.time)
		{
			CreateDragStack(m_Bcc.ManualPlayer.GetCellBets(m_DragRequest.DragCell), CloneChips(m_DragRequest.DragCell.Chips.GetGeneralList()), m_DragRequest.TouchDownPoint, false);
			if (m_DragStack != null)
			{
				m_Bcc.ManualPlayer.ClearBet(m_DragRequest.DragCell.CellType);
				Highlight(m_DragRequest.DragCell, BaccaratCell.HighlightType.BLUE, false);
			}
		}		
	}

    private void OnDestroy()
    {
        if (m_Bcc.IsNotNULL())
        {
            m_Bcc.Screen.OnTouchDown -= ScreenOnTouchDown;
            m_Bcc.Screen.OnTouchUp -= ScreenOnTouchUp;
            m_Bcc.Screen.OnTouchMove -= ScreenOnTouchMove;
        }
    }
	#endregion
	
	#region Hidden Classes
	private class DragStack
	{
		#region Fields
		private Baccarat m_Bcc;
		private Vector3 m_Target;	
		private Vector3 m_FromPoint;
		
		private float m_Phase;
		#endregion
		
		#region Constructor
		public DragStack(Baccarat _Bcc, double _Bet, List<Chip> _Chips)
		{
			m_Bcc = _Bcc;
			Bet = _Bet;
			Chips = _Chips;		
			m_FromPoint = _Chips[0].transform.position;
		}
		#endregion
		
		#region Properties
		public double Bet { get; private set; }
		public List<Chip> Chips { get; private set; }
		public bool Moved { get; set; }
		
		private Vector3 StackOffset
		{
			get { return Vector3.up * m_Bcc.ChipWidth() * 15.0f - Vector3.forward * 0.1f;}
		}
		#endregion
		
		#region Public Methods
		public void SetTarget(Vector3 _Target)
		{
			m_Target = _Target;
			UpdatePosition(m_Phase);
		}
		
		public void UpdatePosition(float _Phase)
		{
			m_Phase = _Phase;
			for (int i = 0; i < Chips.Count; i++)
			{
				Chip _Chip = Chips[i];
				if (_Chip.Valid())
				{
					_Chip.transform.position = Vector3.Lerp(m_FromPoint, m_Target + StackOffset, m_Phase) + Vector3.up * m_Bcc.ChipWidth() * i;
				}
			}
		}
		#endregion
	}
	
	private class DragRequest
	{
		public DragRequest(BaccaratCell _DragCell, float _Time, Vector2 _TouchDownPoint)
		{
			DragCell = _DragCell;
			StartTime = _Time;
            TouchDownPoint = _TouchDownPoint;
		}
		
		public BaccaratCell DragCell { get; private set; }
		public float StartTime { get; private set; }
        public Vector2 TouchDownPoint { get; private set; }
	}
	#endregion
}
