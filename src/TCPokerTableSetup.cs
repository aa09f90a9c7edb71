using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Описание настройки стола.
/// </summary>
public class TCPokerTableSetup : MonoBehaviour
{
	/// <summary>
	/// Описание настройки позиций выигрышных стопок.
	/// </summary>
	public class WinStackPositions
	{
		/// <summary>
		/// Keyed by bet type; every position group met under the same type appends to one shared
		/// list, so duplicates merge rather than replace.
		/// </summary>
		Dictionary<TCPokerBetType, List<Transform>> m_WinStackPositions = new Dictionary<TCPokerBetType, List<Transform>>();


		public WinStackPositions(Transform _Group)
		{
			// Сконфигурируем позиции выигрышных стопок, каждый тип ставке по свойму
			foreach(Transform t in _Group) // Идем по всем видам выигрышей: ante, luckythree, luckysix, play
			{
				// A child whose name matches none of the four cases still gets an INVALID entry,
				// so its positions remain reachable under that key.
				TCPokerBetType type = TCPokerBetType.INVALID;
				// Matching is case-insensitive, so "Ante" and "ANTE" both map to ANT.
				switch (t.name.ToLowerInvariant())
				{
					case "ante": type = TCPokerBetType.ANT; break;
					case "luckythree": type = TCPokerBetType.LUCKY3; break;
					case "luckysix": type = TCPokerBetType.LUCKY6; break;
					case "play": type = TCPokerBetType.PLAY; break;
				}
				if (!m_WinStackPositions.ContainsKey(type))
					m_WinStackPositions.Add(type, new List<Transform>());
				foreach (Transform tt in t) // Заполняем позиции выигрышных стопок, каждому виду ставки
					m_WinStackPositions[type].Add(tt);
			}
		}


		/// <summary>
		/// Количество доступных позиций выигрышных стопок, для указанного вида ставки.
		/// </summary>
		/// <param name="_BetType"></param>
		/// <returns></returns>
		public int GetWinStacksCount(TCPokerBetType _BetType)
		{
			if (!m_WinStackPositions.ContainsKey(_BetType))
				return 0;
			return m_WinStackPositions[_BetType].Count;
		}

		/// <summary>
		/// Позиция выигрышной стопки указанного вида ставки, и с указанным номером.
		/// </summary>
		/// <param name="_BetType"></param>
		/// <param name="_Index"></param>
		/// <returns></returns>
		public Transform GetWinStackPosition(TCPokerBetType _BetType, int _Index)
		{
			if (!m_WinStackPositions.ContainsKey(_BetType))
				return null;
			// Indexes past the end return null rather than throwing; a negative index is not
			// guarded here.
			if (m_WinStackPositions[_BetType].Count <= _Index)
				return null;
			return m_WinStackPositions[_BetType][_Index];
		}
	}

	/// <summary>
	/// Описание места для игрока за столом.
	/// </summary>
	public class PlayerPlaceConfig
	{
		public PlayerPlaceConfig(Transform _Group)
		{
			// Find returns null when a child is missing, so AvatarPlace and CombinationBaloonPoint
			// may be null.
			AvatarPlace = _Group.Find("AvatarPlace");
			CardHandSetup = _Group.GetComponentInChildren<PlayerCardHandSetup>();

			WinStackPositions = new WinStackPositions(_Group.Find("WinStacksPos"));

			CombinationBaloonPoint = _Group.Find("CombinationBaloon");

			// Unlike the other lookups, a missing AnteHighlight child throws here instead of
			// leaving a null property.
			AnteHighlight = _Group.Find("AnteHighlight").GetComponent<MeshRenderer>();

			// The four children Ante, LuckySix, LuckyThree and Play must all exist, or this
			// initializer throws.
			Transform baloons = _Group.Find("BetBaloonPoints");
			BetBaloonPoints = new Dictionary<TCPokerBetType, Vector3>()
			{
				{ TCPokerBetType.ANT, baloons.Find("Ante").position },
				{ TCPokerBetType.LUCKY6, baloons.Find("LuckySix").position },
				{ TCPokerBetType.LUCKY3, baloons.Find("LuckyThree").position },
				{ TCPokerBetType.PLAY, baloons.Find("Play").position }
			};
		}



		/// <summary>
		/// Место с которого показывать аватар.
		/// </summary>
		public Transform AvatarPlace
		{
			get;
			private set;
		}

		/// <summary>
		/// Положение кард и перемещений кард.
		/// </summary>
		public PlayerCardHandSetup CardHandSetup
		{
			get;
			private set;
		}

		/// <summary>
		/// Положение главного моушена ставок: анте, лаки 6, лаки 3, плей.
		/// </summary>
		public Dictionary<TCPokerBetType, Vector3> BetBaloonPoints
		{
			get;
			private set;
		}

		/// <summary>
		/// Положения стопок при выигрыше: анте, лаки 6, лаки 3, плей.
		/// </summary>
		public WinStackPositions WinStackPositions
		{
			get;
			private set;
		}

		/// <summary>
		/// Позиция баложика с текстом выигрышной комбинации.
		/// </summary>
		public Transform CombinationBaloonPoint
		{
			get;
			private set;
		}

		/// <summary>
		/// Подсветка анте на фонарике.
		/// </summary>
		public MeshRenderer AnteHighlight
		{
			get;
			private set;
		}

	}



	/// <summary>
	/// Положение и перемещения кард трея на столе.
	/// </summary>
	public PlayerCardHandSetup DealerCardHandSetup
	{
		get;
		private set;
	}

	/// <summary>
	/// Положение кард на трее на столе.
	/// </summary>
	public TrayPositions DealerTrayPositions
	{
		get;
		private set;
	}

	/// <summary>
	/// Настройки положений игроков.
	/// </summary>
	public PlayerPlaceConfig[] PlayerPlaces
	{
		get;
		private set;
	}

    /// <summary>
    /// Инициализация конфигов.
    /// </summary>
    public void Init()
    {
		// Сконфигурируем позиции для игроков
		int count = transform.Find("PlayerPlacesConfig").childCount;
		// Seat index equals child order under PlayerPlacesConfig, so reordering children in the
		// scene changes which seat is which.
		PlayerPlaces = new PlayerPlaceConfig[count];
		for (int i = 0; i < count; ++i)
			PlayerPlaces[i] = new PlayerPlaceConfig(transform.Find("PlayerPlacesConfig").GetChild(i));

		// Сконфигурируем позиции для трея
		DealerCardHandSetup = transform.Find("DealerCardHandSetup").GetComponent<PlayerCardHandSetup>();
		DealerTrayPositions = transform.Find("DealersTray").GetComponent<TrayPositions>();
    }
}
