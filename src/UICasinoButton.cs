/*
 * Shows one of two button variants in a node and animates between them when the current game
 * changes. Two stacked containers take turns. m_IsFirstContainerUsed marks the one holding the
 * live button, and a switch flips it. The switch then either rebuilds at once, or grows and fades
 * in the new container while the old one shrinks and fades out. The buttons come from a
 * CreateButtonView factory, and m_AnimationCount lets later calls detect an animation that was cut
 * short.
 */
using UnityEngine;
using System;
using System.Collections;

public class UICasinoButton : UINode
{
	/// <summary>
	/// Factory for the button inside a container. The returned button's hover handlers are captured
	/// for HoverButton and NormalButton, and a null result leaves them unset.
	/// </summary>
	public delegate UIButton			CreateButtonView		(UINode _Group, int _CasinoButtonNumber, Action _Action);

	private	const	float				DURATION				= 0.6f;
	private	const	float				MIN_SCALE				= 0.2f;
	private	const	float				MAX_SCALE				= 1f;

	private			GameID				m_GameID;
	private			UINode				m_FirstContainer		= null;
	private			UINode				m_SecondContainer		= null;
	private			UIAttributeColor	m_FirstContainerColor	= null;
	private			UIAttributeColor	m_SecondContainerColor	= null;
	private			CreateButtonView	m_CreateButtonView		= null;
	private			Func<int>			m_GetCurrentButtonNumber= null;
	private			Action				m_Action				= null;
	private			Action				m_HoverAction			= null;
	private			Action				m_NormalAction			= null;
	private			bool				m_IsFirstContainerUsed;
	private			int					m_UsedButtonNumber		= 0;
	/// <summary>
	/// Raised when each show or hide coroutine starts and lowered in its end callback, so above
	/// zero means a coroutine has started and not yet finished, or was stopped early.
	/// </summary>
	private			int					m_AnimationCount		= 0;

	public	static	UICasinoButton Create(UINode _Group, string _ID, Rect _Rect, CreateButtonView _CreateButtonView, Func<int> _GetCurrentButtonNumber = null, Action _Action = null)
	{
		UICasinoButton _Node = UITools.CreateObject<UICasinoButton>(_Group, _ID);
		_Node.Create(_Rect, _CreateButtonView, _GetCurrentButtonNumber, _Action);
		return(_Node);
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// A count left above zero means a container may be stuck scaled or faded. A game that
		// changed while the node was inactive (ChangeGame skips inactive nodes) also forces an
		// instant rebuild.
		if (m_AnimationCount > 0 || m_GameID != Account.instance.CurrentGame)
		{
			m_GameID = Account.instance.CurrentGame;
			if (m_GetCurrentButtonNumber != null)
			{
				SwitchButtons(true, m_GetCurrentButtonNumber());
			}
		}
	}

	public	static	int						SelectDefault					()
	{
		// Fits the _GetCurrentButtonNumber callback: variant 0 for the default game, 1 for every
		// other.
		return(Account.instance.CurrentGame == AppConfig.DEFAULT_GAME_ID ? 0 : 1);
	}

	public	static	CreateButtonView		CreateDefaultViews				(string _Text, UIStyle _IconStyle, UIStyle _Default, UIStyle _Custom)
	{
		return
		(
			delegate(UINode _Container, int _Number, Action _Action)
			{
				return(_Number == 0 ? CreateDefaultButton(_Container, _Container.RectInLCS, _Text, _IconStyle, _Default, _Action) : CreateCustomButton(_Container, _Container.RectInLCS, _Text, _IconStyle, _Custom, _Action));
			}
		);
	}

	public	static	UIButton				CreateDefaultButton				(UINode _Group, Rect _Rect, string _Text, UIStyle _IconStyle, UIStyle _BackgroundStyle, Action _Action)
	{
		return(UIButton.Create(_Group, "default_button", _Rect, true, true, AppConfig.IS_HD, _Text, _Content => UIImage.Create(_Content, "icon", _Content.RectInLCS, _IconStyle), _BackgroundStyle, _Action, UIButtonHoverModificator.AppearingEffect));
	}

	public	static	UIButton				CreateCustomButton				(UINode _Group, Rect _Rect, string _Text, UIStyle _IconStyle, UIStyle _BackgroundStyle, Action _Action)
	{
		// The button rect is grown by this padding, and the shine shrinks the content rect by the
		// same padding, so the shine covers the area _Rect describes.
		RectOffset	_Padding	= AppConfig.IS_HD ? new RectOffset(10, 10, 8, 12) : new RectOffset(15, 15, 13, 17);
		return
		(
			UIButton.Create
			(
				_Group,
				"custom_button",
				_Padding.Add(_Rect),
				null,
				_Text,
				_Content =>
				{
					UIImage.Create(_Content, "icon", _Content.RectInLCS, _IconStyle);
					UIImage.Create(_Content, "shine", _Padding.Remove(_Content.RectInLCS), UIRender.GetStyle("casino_button_shine"));
				},
				true, _BackgroundStyle, _Action, UIButtonHoverModificator.SoftDarkenColor
			)
		);
	}

	public			void					ChangeGame						(GameID _GameID, bool _Instant = false)
	{
		// m_GameID keeps its old value here, so DoEnable sees the mismatch and rebuilds once the
		// node is active again.
		if (_GameID == m_GameID || !gameObject.activeInHierarchy) return;

		m_GameID = _GameID;
		SwitchButtons(_Instant, m_GetCurrentButtonNumber != null ? m_GetCurrentButtonNumber() : 0);
	}

	/// <summary>
	/// Plays the current button's hover effect from outside; does nothing until CreateButton has
	/// captured a non-null button.
	/// </summary>
	public			void					HoverButton						()
	{
		if (m_HoverAction != null)
		{
			m_HoverAction();
		}
	}

	public			void					NormalButton					()
	{
		if (m_NormalAction != null)
		{
			m_NormalAction();
		}
	}

	public			void					ShowButton						()
	{
		// A hide still running on this container would clear the new button when it ends, so
		// running animations are stopped and the other container is settled at once.
		if (m_AnimationCount > 0)
		{
			m_AnimationCount	= 0;
			StopAllCoroutines();
			ClearView(m_IsFirstContainerUsed ? m_SecondContainer : m_FirstContainer);
			UIAttributeColor	_OtherColor	= m_IsFirstContainerUsed ? m_SecondContainerColor : m_FirstContainerColor;
			if (_OtherColor != null)
			{
				_OtherColor.Alpha	= 1f;
			}
		}
		// The show coroutine's start callback rebuilds the button, so this also works after
		// HideButton has emptied the container.
		ShowButton(m_UsedButtonNumber);
	}

	public			void					HideButton						()
	{
		HideButton(m_IsFirstContainerUsed);
	}

	private			void					Create							(Rect _Rect, CreateButtonView _CreateButtonView, Func<int> _GetCurrentButtonNumber, Action _Action)
	{
		Create(_Rect);

		// Set default states.
		m_CreateButtonView			= _CreateButtonView;
		m_GetCurrentButtonNumber	= _GetCurrentButtonNumber;

		m_UsedButtonNumber			= m_GetCurrentButtonNumber != null ? m_GetCurrentButtonNumber() : 0;
		m_GameID					= Account.instance.CurrentGame;
		m_Action					= _Action;
		m_IsFirstContainerUsed		= true;

		// Create two containers
		m_FirstContainer			= UINode.Create(this, "default_container", RectInLCS, false);
		m_FirstContainer.EnableAttribute(m_FirstContainerColor = new UIAttributeColor(m_FirstContainer));

		m_SecondContainer			= UINode.Create(this, "custom_container", RectInLCS, false);
		m_SecondContainer.EnableAttribute(m_SecondContainerColor = new UIAttributeColor(m_SecondContainer));

		// Create the current button
		CreateButton(m_UsedButtonNumber);
	}

	private			void					SwitchButtons					(bool _Instant, int _ButtonNumber)
	{
		if (m_AnimationCount > 0)
		{
			m_AnimationCount	= 0;
			// Stopped coroutines never reach their end callbacks, so the counter is reset by hand.
			StopAllCoroutines();
		}

		// After the flip the flag names the container that receives the new button, and its
		// negation the one being hidden.
		m_IsFirstContainerUsed	= !m_IsFirstContainerUsed;
		m_UsedButtonNumber		= m_GetCurrentButtonNumber != null ? m_GetCurrentButtonNumber() : 0;
		m_HoverAction			= null;
		m_NormalAction			= null;
		if (_Instant)
		{
			// Wiping both containers and restoring full alpha undoes any animation stopped
			// half-way.
			ClearView(m_FirstContainer);
			ClearView(m_SecondContainer);

			if (m_FirstContainerColor != null)
			{
				m_FirstContainerColor.Alpha	= 1f;
			}
			if (m_SecondContainerColor != null)
			{
				m_SecondContainerColor.Alpha	= 1f;
			}
			m_UsedButtonNumber				= _ButtonNumber;
			CreateButton(_ButtonNumber);

		}
		else
		{
			// Both animations run for DURATION at the same time.
			ShowButton(_ButtonNumber);
			HideButton(!m_IsFirstContainerUsed);
			m_UsedButtonNumber 				= _ButtonNumber;
		}
	}

	private			void					ClearView						(UINode _Group)
	{
		// Returns a container to rest: no children, events on, zero offset, unit scale.
		if (_Group.IsNULL()) return;

		// Removes old buttons.
		_Group.RemoveAllNodes();
		_Group.IgnoreEvents	= false;
		_Group.Offset		= Vector2.zero;
		_Group.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	private			void					CreateButton					(int _ButtonNumber)
	{
		// Create new button.
		UINode _Container	= m_IsFirstContainerUsed ? m_FirstContainer : m_SecondContainer;
		if (_Container.IsNotNULL())
		{
			_Container.RemoveAllNodes();
		}

		// Hover forwarding is dropped first, so a factory that returns no button leaves nothing
		// pointing at a removed one.
		m_HoverAction		= null;
		m_NormalAction		= null;

		if (m_CreateButtonView != null)
		{
			UIButton _Button	= m_CreateButtonView(_Container, _ButtonNumber, m_Action);
			if (_Button.IsNotNULL())
			{
				m_HoverAction	= _Button.AreaHovered;
				m_NormalAction	= _Button.AreaHoverEnded;
			}
		}
	}

	// ======================================================================== //
	// ANIMATION
	// ======================================================================== //

	private			void					HideButton						(bool _FirstContainer)
	{
		UINode						_TargetNode		= _FirstContainer ? m_FirstContainer : m_SecondContainer;
		UIAttributeColor			_TargetColor	= _FirstContainer ? m_FirstContainerColor : m_SecondContainerColor;
		Vector2						_Size			= RectInLCS.size;

		IEnumerator					_Routine		= Coroutines.Update
		(
			() =>
			{
				++m_AnimationCount;
				if (_TargetNode.IsNotNULL())
				{
					_TargetNode.IgnoreEvents = true;
				}
			},
			_Time =>
			{
				// Scale eases from 1 to 0.2, and alpha is 1 minus _Time. The offset keeps the node
				// centred: for a 200 by 100 rect at scale 0.2 it is (80, 40), leaving 80 + 40 + 80
				// = 200 across.
				float	_Scale	= EaseFunction.EaseOut.Get(MAX_SCALE, MIN_SCALE, _Time);
				if (_TargetNode.IsNotNULL())
				{
					_TargetNode.Offset				= _Size * (MAX_SCALE - _Scale) / 2;
					_TargetNode.transform.localScale	= new Vector3(_Scale, _Scale, 1f);
				}
				if (_TargetColor != null)
				{
					_TargetColor.Alpha	= MAX_SCALE - _Time;
				}
			},
			() =>
			{
				--m_AnimationCount;
				if (_TargetNode.IsNotNULL())
				{
					_TargetNode.IgnoreEvents	= false;
					// The old button is removed only after the fade, and alpha is restored for the
					// container's next show.
					_TargetNode.RemoveAllNodes();
				}
				if (_TargetColor != null)
				{
					_TargetColor.Alpha			= MAX_SCALE;
				}
			},
			DURATION
		);
		StartCoroutine(_Routine);
	}

	private			void					ShowButton						(int _ButtonNumber)
	{
		UINode						_TargetNode		= m_IsFirstContainerUsed ? m_FirstContainer : m_SecondContainer;
		UIAttributeColor			_TargetColor	= m_IsFirstContainerUsed ? m_FirstContainerColor : m_SecondContainerColor;
		Vector2						_Size			= RectInLCS.size;

		IEnumerator					_Routine		= Coroutines.Update
		(
			() =>
			{
				++m_AnimationCount;
				if (_TargetNode.IsNotNULL())
				{
					_TargetNode.IgnoreEvents = true;
					// The button is built when the coroutine actually begins, with events blocked
					// until the grow ends.
					_TargetNode.RemoveAllNodes();
				}
				CreateButton(_ButtonNumber);
			},
			_Time =>
			{
				// Scale runs from 0.2 up to 1 with the same centring offset, and alpha follows
				// _Time.
				float	_Scale	= EaseFunction.EaseOutBack.Get(MIN_SCALE, MAX_SCALE, _Time);
				if (_TargetNode.IsNotNULL())
				{
					_TargetNode.Offset					= _Size * (MAX_SCALE - _Scale) / 2;
					_TargetNode.transform.localScale	= new Vector3(_Scale, _Scale, 1f);
				}
				if (_TargetColor != null)
				{
					_TargetColor.Alpha	= _Time;
				}
			},
			() =>
			{
				--m_AnimationCount;
				if (_TargetNode.IsNotNULL())
				{
					_TargetNode.IgnoreEvents	= false;
				}
			},
			DURATION
		);
		StartCoroutine(_Routine);
	}
}
