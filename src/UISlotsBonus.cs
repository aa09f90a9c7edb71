using System;
using UnityEngine;

/// <summary>
/// Root node of a slots bonus game. A regular bonus fills the screen after its entry window; an
/// overlay bonus plays over the reels with the reel items that started it. Create picks the
/// machine's bonus class from the bonus type; the view is built at once and the content (the
/// panels and the items to pick) when the caller asks for it. Finishing, from the last pick or
/// from a sub-bonus, calls the finished handler once.
/// </summary>
public class UISlotsBonus : UINode
{
	#region -------------------------------------------- Fields

	private Action m_Finished;
	private bool m_ContentCreated;

	#endregion

	#region -------------------------------------------- Constructors

	/// <summary>
	/// A full-screen bonus.
	/// </summary>
	public static UISlotsBonus Create(UINode _Group, string _ID, Rect _Rect, SlotsBonusRoundEventArgs _BonusArgs, SlotsSoundStore _SoundStore, Texture2D _BlurTexture, Action _Finished)
	{
		return Create(_Group, _ID, _Rect, new Rect(), null, _BonusArgs, _SoundStore, _BlurTexture, _Finished);
	}

	/// <summary>
	/// A bonus over the reels: _ReelsRect is where the reels stand and _Items the reel items of the
	/// bonus symbol.
	/// </summary>
	public static UISlotsBonus Create(UINode _Group, string _ID, Rect _Rect, Rect _ReelsRect, UISlotsItem[] _Items, SlotsBonusRoundEventArgs _BonusArgs, SlotsSoundStore _SoundStore, Texture2D _BlurTexture, Action _Finished)
	{
		UISlotsBonus bonus = CreateObject(_Group, _ID, _BonusArgs.BonusType);
		bonus.ReelsRect = _ReelsRect;
		bonus.Items = _Items;
		bonus.Create(_Rect, _BonusArgs, _BonusArgs.Seed, _BonusArgs.RewardInfos, _SoundStore, _BlurTexture, _Finished);
		return bonus;
	}

	private static UISlotsBonus CreateObject(UINode _Group, string _ID, SlotsBonusType _BonusType)
	{
		switch (_BonusType)
		{
			case SlotsBonusType.GENIE_WISH:			return UITools.CreateObject<UISlotsBonusGenieWish>(_Group, _ID);
			case SlotsBonusType.GENIE_LAMPS:		return UITools.CreateObject<UISlotsBonusGenieLamps>(_Group, _ID);
			case SlotsBonusType.CLEOPATRA_TILES:	return UITools.CreateObject<UISlotsBonusCleopatraTiles>(_Group, _ID);
			case SlotsBonusType.UNICORN_BONUS:		return UITools.CreateObject<UISlotsBonusUnicornBonus>(_Group, _ID);
			case SlotsBonusType.DIAMOND_BONUS:		return UITools.CreateObject<UISlotsBonusDiamondBonus>(_Group, _ID);
		}
		throw new ArgumentException("No bonus game for the bonus type " + _BonusType);
	}

	#endregion

	#region -------------------------------------------- Properties

	public SlotsBonusRoundEventArgs BonusArgs { get; private set; }

	public SlotsBonusType BonusType { get { return BonusArgs != null ? BonusArgs.BonusType : SlotsBonusType.INVALID; } }

	/// <summary>
	/// The seed of this bonus: the round's, or the one its parent gave a stage.
	/// </summary>
	public int Seed { get; private set; }

	/// <summary>
	/// The rewards of the picks in the order they are made.
	/// </summary>
	public SlotsRewardInfo[] RewardInfos { get; private set; }

	public SlotsSoundStore SoundStore { get; private set; }

	public Texture2D BlurTexture { get; private set; }

	public Rect ReelsRect { get; private set; }

	public UISlotsItem[] Items { get; private set; }

	public bool IsFinished { get; private set; }

	#endregion

	#region -------------------------------------------- Content

	public void CreateContent(Action _OnContentCreated)
	{
		CreateContent(this, _OnContentCreated);
	}

	/// <summary>
	/// Subclasses build their panels first and call this last; the content is created once.
	/// </summary>
	public virtual void CreateContent(UINode _Group, Action _OnContentCreated = null)
	{
		if (m_ContentCreated)
			return;
		m_ContentCreated = true;
		if (_OnContentCreated != null)
			_OnContentCreated();
	}

	protected virtual void CreateView()
	{
	}

	/// <summary>
	/// A stage of this bonus, played with its own seed and rewards under _Group.
	/// </summary>
	protected T CreateSubBonus<T>(UINode _Group, string _ID, int _Seed, SlotsRewardInfo[] _RewardInfos, Action _Finished) where T : UISlotsBonus
	{
		T bonus = UITools.CreateObject<T>(_Group, _ID);
		bonus.ReelsRect = ReelsRect;
		bonus.Items = Items;
		bonus.Create(_Group.RectInLCS, BonusArgs, _Seed, _RewardInfos, SoundStore, BlurTexture, _Finished);
		return bonus;
	}

	/// <summary>
	/// A window over the bonus with the blurred screen behind it.
	/// </summary>
	protected UISlotsWindow CreateSlotsWindow(UINode _Group, Rect _Rect, Action _OnShow, Action _OnClose = null)
	{
		return UISlotsWindow.Create(_Group, "window", _Rect, BlurTexture, null, _OnShow, _OnClose);
	}

	/// <summary>
	/// Calls the finished handler once.
	/// </summary>
	protected void InvokeFinish()
	{
		if (IsFinished)
			return;
		IsFinished = true;

		Action finished = m_Finished;
		m_Finished = null;
		if (finished != null)
			finished();
	}

	#endregion

	#region -------------------------------------------- Internal

	private void Create(Rect _Rect, SlotsBonusRoundEventArgs _BonusArgs, int _Seed, SlotsRewardInfo[] _RewardInfos, SlotsSoundStore _SoundStore, Texture2D _BlurTexture, Action _Finished)
	{
		base.Create(_Rect);

		BonusArgs = _BonusArgs;
		Seed = _Seed;
		RewardInfos = _RewardInfos ?? new SlotsRewardInfo[0];
		SoundStore = _SoundStore;
		BlurTexture = _BlurTexture;
		m_Finished = _Finished;

		CreateView();
	}

	#endregion
}
