/*
 * Keeps one running total per bet type. Adding a bet for a type that is already present replaces
 * the entry with a new one holding the summed amount, and removing a bet adds its negated amount,
 * so entries are never dropped and may reach zero or go negative. Lookups return a zero-amount
 * entry for types never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

public class BetSet<TBet> {
	[XmlIgnore]
	readonly Dictionary<TBet, BetInfoBase<TBet>> m_Bets = new Dictionary<TBet, BetInfoBase<TBet>>();

	protected BetSet() {}

	protected BetSet(IEnumerable<BetInfoBase<TBet>> _Bets) {
		if (_Bets != null) {
			foreach(BetInfoBase<TBet> bet in _Bets) {
				AddBet(bet);
			}
		}
	}

	[XmlIgnore]
	public IEnumerable<BetInfoBase<TBet>> Bets {
		get {
			return m_Bets.Values;
		}
	}

	public void AddBet(BetInfoBase<TBet> _Bet) {
		if (m_Bets.ContainsKey(_Bet.Type)) {
			m_Bets[_Bet.Type] = new BetInfoBase<TBet>(_Bet.Type, _Bet.Amount + m_Bets[_Bet.Type].Amount);
		} else {
			m_Bets.Add(_Bet.Type, _Bet);
		}
	}

	public void RemoveBet(BetInfoBase<TBet> _Bet) {
		AddBet(new BetInfoBase<TBet>(_Bet.Type, -_Bet.Amount));
	}

	public BetInfoBase<TBet>[] GetPositiveBets() {
		// Entries cancelled down to zero or below stay in the dictionary, so this filter is what
		// leaves them out; Bets alone still yields them.
		return Bets.Where(_Bet => _Bet.Amount > 0).ToArray();
	}

	public BetInfoBase<TBet>[] GetBets(params TBet[] _BetTypes) {
		return _BetTypes.Select(GetBet).ToArray();
	}

	public bool HasPositiveBets() {
		return Bets.Any(_Bet => _Bet.Amount > 0);
	}

	public BetInfoBase<TBet> GetBet(TBet _BetType) {
		return m_Bets.ContainsKey(_BetType) ? m_Bets[_BetType] : new BetInfoBase<TBet>(_BetType, 0);
	}

	public long GetTotalBetAmount() {
		return Bets.Sum(_Bet => _Bet.Amount);
	}

	public long GetBetAmount(TBet _BetType) {
		return GetBet(_BetType).Amount;
	}
}
