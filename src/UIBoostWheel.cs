/*
 * Plays the boost prize wheel: a 3D wheel model whose face is a render texture holding twelve
 * prize amounts, plus a large winning amount with glyph-aligned particles. Create sets up a
 * full-screen dark backdrop, the model, a title banner on the model's title mount and handlers for
 * the model's events. Play pads and shuffles the amounts, draws the face into the texture, gives
 * the texture to the model's renderers and starts the animation. LateUpdate renders the face once,
 * and after the model selects an item it moves the award toward a target node while fading the
 * backdrop. When the animation finishes the node removes itself, and DoDestroy frees the layout
 * and the texture.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[UIGenerator("ui/boost_wheel")]
public class UIBoostWheel : UINode
{
	private const string MODEL_PATH = "BoostWheel/Prefab";

	private const string SKIN_PATH = "BoostWheel/Texture";

	/// <summary>
	/// Left edge (70) and width (884) of the large winning amount on the wheel face; the width also
	/// spreads the particles.
	/// </summary>
	private const int AWARD_X_POS = 20 + 50;

	private const int AWARD_WIDTH = 452 + 432;

	/// <summary>
	/// Model scales chosen by Scale for HD, wide non-HD and narrow non-HD screens.
	/// </summary>
	private readonly Vector3 SCALE_SD = new Vector3(1.1f, 1.1f, 1f);
	
	private readonly Vector3 SCALE_HD = new Vector3(0.9f, 0.9f, 1f);

	private readonly Vector3 SCALE_SMALL = new Vector3(0.8f, 0.8f, 1f);
	
	/// <summary>
	/// Pot size and centres as fractions of the skin width: two columns (x 0.25 and 0.75) of six
	/// rows, each row about 0.092 below the last.
	/// </summary>
	private readonly Vector2 POT_SIZE = new Vector2(0.5f, 0.092f);

	private readonly Vector2[] POT_POS = 
	{
		new Vector2(0.25f, 0.491f),
		new Vector2(0.25f, 0.584f),
		new Vector2(0.25f, 0.676f),
		new Vector2(0.25f, 0.769f),
		new Vector2(0.25f, 0.861f),
		new Vector2(0.25f, 0.954f),

		new Vector2(0.75f, 0.491f),
		new Vector2(0.75f, 0.584f),
		new Vector2(0.75f, 0.676f),
		new Vector2(0.75f, 0.769f),
		new Vector2(0.75f, 0.861f),
		new Vector2(0.75f, 0.954f)
	};

	/// <summary>
	/// CreateAward draws pots only when exactly this many amounts exist, and CreateWheel pads the
	/// list up to it.
	/// </summary>
	private const int NUM_ITEMS = 12;
	
	private static int m_Index = 0;

	/// <summary>
	/// Render layout handle; 0 means none is registered, which DoDestroy checks.
	/// </summary>
	private int m_LayoutID = 0;
	private BoostWheel m_Model;
	private UINode m_Title;

	private UINode m_Wheel;
	private RenderTexture m_Texture;

	/// <summary>
	/// Set by Play so the next LateUpdate renders the face once.
	/// </summary>
	private bool m_Changed = false;

	private bool m_AnimateAward = false;
	/// <summary>
	/// Fly-out state captured by OffsetAward: the award mount's starting position and x scale.
	/// </summary>
	private Vector2 m_SourcePos;
	private float m_SourceScale;
	private UINode m_Target;
	UIBlackScreen m_BlackScreen;

	public static UIBoostWheel Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIBoostWheel node = UITools.CreateObject<UIBoostWheel>(_Group, _ID);
		node.Create(_Rect);
		return node;
	} 

	private Vector3 Scale
	{
		get
		{
			// Without HD, an aspect below 1.7 (4:3 = 1.33) gets 0.8 and a wider one (16:9 = 1.78)
			// gets 1.1.
			if (AppConfig.IS_HD)
				return SCALE_HD;

			float aspect = RectInLCS.width / RectInLCS.height;

			if (aspect < 1.7f)
				return SCALE_SMALL;

			return SCALE_SD;
		}
	}

	public void Play(UINode _Award, long[] _Items, int _Highlight, int _Selected)
	{
		// CreateWheel fills m_Wheel and m_Texture, which the registration below uses.
		CreateWheel(_Items.ToList(), _Highlight, _Selected);

		m_LayoutID = UIRender.RegisterLayout(m_Texture); 
		UIRender.RegisterGroup(m_Wheel, m_Wheel.RectInWCS, UIPriority.Normal, m_LayoutID);

		// Every perspective renderer in the model shows the same face texture.
		PerspectiveRenderer[] renderers = m_Model.GetComponentsInChildren<PerspectiveRenderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] == null)
				continue;

			renderers[i].SetTexture(m_Texture);
		}

		m_Changed = true;
		m_Target = _Award;
		m_Model.PlayAnimation();
	}

	protected override void DoDestroy()
	{
		// The group and layout are unregistered only if Play registered them.
		if (m_LayoutID != 0)
		{
			UIRender.UnregisterGroup(m_Wheel, m_LayoutID);
			UIRender.UnregisterLayout(m_LayoutID);
		}

		if (m_Wheel.IsNotNULL())
			m_Wheel.Remove();

		if (m_Texture != null)
		{
			m_Texture.Release();
			Destroy(m_Texture);
		}
	}

	void LateUpdate()
	{
		// The face is rendered once per change rather than every frame.
		if (m_Wheel.IsNotNULL() && m_Changed)
		{
			m_Changed = false;
			UIRender.RenderLayout(m_LayoutID);
		}

		if (m_AnimateAward && m_Model.AwardMount != null && m_Target.IsNotNULL())
		{
			// Progress comes from the mount's shrinking scale: t = 1 - current / source, so a
			// source of 2 and a current of 1 give t = 0.5, halfway to the target's centre.
			float t = Mathf.Clamp01(1f - m_Model.AwardMount.localScale.x / m_SourceScale);

			Vector2 wcs = Vector2.Lerp(m_SourcePos, m_Target.RectInWCS.center, t);
			m_Model.AwardMount.position = m_Model.AwardMount.position.SetXY(wcs);
			// The target fades in twice as fast and is fully visible at t = 0.5, while the
			// backdrop fades out linearly.
			m_Target.Alpha = Mathf.Lerp(0f, 1f, Mathf.Clamp01(t * 2f));
			m_BlackScreen.Alpha = Mathf.Lerp(1f, 0f, t);
		}
	}

	// UINode

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		// The backdrop covers the whole screen, beyond this node's rect.
		m_BlackScreen = UIBlackScreen.Create(this, "background", UICamera.ScreenRectOffset.Add(RectInLCS));

		// The model is turned 180 degrees about z and set 7 higher than the node's top.
		UIModel modelNode = UIModel.Create(this, "model", new Rect(0f, -7f, RectInLCS.width, RectInLCS.height), MODEL_PATH, 
			Quaternion.AngleAxis(180f, Vector3.forward), Scale);
		m_Model = modelNode.Model.GetComponent<BoostWheel>();
		// Without a BoostWheel component, no title or event handlers are set up.
		if (m_Model == null)
			return;

		modelNode.Thickness = m_Model.CalcThickness();

		m_Model.OnFinishAnimation += () => 
		{
			// The node may already be gone when the model fires.
			if (this.IsNotNULL())
				Remove();

			Resources.UnloadUnusedAssets();
		};

		m_Model.OnSelectItem += () => 
		{
			if (this.IsNotNULL())
				OffsetAward();
		};

		CreateTitle();
	}

	// private
	private void CreateTitle()
	{
		if (m_Model.TitleMount == null)
			return;
		
		// Built with no parent and moved under the model's title mount below, so it follows the 3D
		// model.
		UINode group = UINode.Create(null, "root", new Rect());

		UIStyle leftFlagStyle = UIRender.GetStyle("boost_wheel_flag_left");
		UIStyle rightFlagStyle = UIRender.GetStyle("boost_wheel_flag_right");

		const float WIDTH = 800f;
		UISize spriteSize = leftFlagStyle.SpriteSize;
		// An 800-wide banner centred on the group origin, as high as the left flag sprite; each
		// flag fills one half.
		UINode back = UINode.Create(group, "content", new Rect(-WIDTH/2f, -spriteSize.height / 2f, WIDTH, spriteSize.height));
		UIImage.Create(back, "background", new Rect(0f, 0f, back.RectInLCS.width / 2f, back.RectInLCS.height), leftFlagStyle);
		UIImage.Create(back, "background", new Rect(back.RectInLCS.width / 2f, 0f, back.RectInLCS.width / 2f, back.RectInLCS.height), rightFlagStyle);
		// The title is 50 high inside 100 of side padding and 15 from the top; the subtitle fills
		// the space below it down to 85 above the bottom.
		RectOffset padding = new RectOffset(100, 100, 15, 85);
		UIText.Create(back, "title", new Rect(padding.left, padding.top, back.RectInLCS.width - padding.horizontal, 50f), 
			Language.Get("TOURNAMENTS_BOOST_TITLE_SHORT"), UIRender.GetStyle("boost_wheel_title"));
		UIText.Create(back, "subtitle", new Rect(padding.left, padding.top + 50f, back.RectInLCS.width - padding.horizontal, back.RectInLCS.height - padding.bottom - 50f), Language.Get("TOURNAMENTS_BOOST_WINNER_REWARD"), UIRender.GetStyle("boost_wheel_subtitle"));

		// Passing false keeps the local placement instead of the world position.
		group.transform.SetParent(m_Model.TitleMount, false);

		group.Offset = new Vector2(0f, 25f);
	}

	private static void Swap(List<long> _Items, ref int _Highlight, int _Index0, int _Index1)
	{
		// Out-of-range indices leave the list untouched.
		if (_Index0 < 0 || _Index0 >= _Items.Count || _Index1 < 0 || _Index1 >= _Items.Count)
			return;

		long tmp = _Items[_Index0];
		_Items[_Index0] = _Items[_Index1];
		_Items[_Index1] = tmp;

		// Keeps _Highlight on the same amount after it moves.
		if (_Highlight == _Index0)
			_Highlight = _Index1;
		else if (_Highlight == _Index1)
			_Highlight = _Index0;
	}

	private static void Shuffle(List<long> _Items, ref int _Highlight, int _Selected)
	{
		// Puts the selected amount at index 0, where CreateWheel reads the winning text.
		Swap(_Items, ref _Highlight, 0, _Selected);

		// Count - 1 random swaps among indices 1 to Count - 1 (the int overload of Range excludes
		// its upper bound), so index 0 never moves.
		for (int i = 1; i < _Items.Count; ++i) 
		{
			int n1 = UnityEngine.Random.Range(1, _Items.Count);
			int n2 = UnityEngine.Random.Range(1, _Items.Count);
			Swap(_Items, ref _Highlight, n1, n2);
		}
	}

	private static long GetCopyItem(List<long> _Items, int _Highlight, int _Selected)
	{
		// The int overload of Range excludes its upper bound, so index falls in 0 to Count - 2.
		int index = UnityEngine.Random.Range(0, _Items.Count - 1);

		// Steps past the highlighted and selected entries, up to twice: with Count 5, highlight 2
		// and selected 3, a draw of 2 ends at 4.
		if (index == _Highlight || index == _Selected)
			index = (index + 1) % _Items.Count;

		if (index == _Highlight || index == _Selected)
			index = (index + 1) % _Items.Count;

		return _Items[index];
	}

	private void CreateWheel(List<long> _Items, int _Highlight, int _Selected)
	{
		Texture2D skin = ResourceManager.Load<Texture2D>(SKIN_PATH, true);
		if (skin == null)
		{
			Debug.LogWarning("Cant load skin texture: " + SKIN_PATH);
			return;
		}

		// Pads to twelve with copies of other amounts before shuffling, using the indices as
		// passed in.
		for (int i = _Items.Count; i < NUM_ITEMS; ++i)
			_Items.Add(GetCopyItem(_Items, _Highlight, _Selected));

		Shuffle(_Items, ref _Highlight, _Selected);
		// A square texture, with the skin width used for both sides.
		m_Texture = new RenderTexture(skin.width, skin.width, 0);
		m_Wheel = UINode.Create(null, "wheel", new Rect(0f, 0f, skin.width, skin.width));
		m_Wheel.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		UITextureImage.Create(m_Wheel, "background", new Rect(0f, 0f, skin.width, skin.height), skin, UIScaleMode.StretchToFill, UIReflectType.None, false);

		// After Shuffle, index 0 holds the selected amount, so this is the winning figure.
		string awardString = GetCurrencyString(_Items[0]);
		// Each character takes its style from its symbol name, from a set of digits, '$' and ','.
		UIGlyphText awardNode = UIGlyphText.Create(m_Wheel, "item_win_active", 
			new Rect(AWARD_X_POS, 261f, AWARD_WIDTH, 180f), 
			awardString, true, TextAnchor.MiddleCenter, _Symbol => 
			{
				string symbol = UICustomText.GetSymbolName(_Symbol);
				return UIRender.GetStyle(string.Format("boost_wheel_yellow_shadow_glyph_{0}", symbol));
			}, "0123456789$,", -4f, 1f);

		if (m_Model.Particles != null)
		{
			// replace rays to glyphs
			float END_SCALE = awardNode.Scale;
			// The particle spread shrinks as the text scale grows: 295 at scale 1 and 250 at scale
			// 1.357466.
			float radius = 295f - 45f * (END_SCALE - 1f) / 0.357466f;
			// One particle clone per glyph, with commas skipped, placed along z from -radius to
			// radius by where the glyph's centre falls across the 884-wide award area; the
			// template is hidden afterwards.
			for (int i = 0; i < (int)Mathf.Min(awardNode.Glyhps.Count, awardNode.Text.Length); i++)
			{
				if (awardNode.Text[i] == ',')
					continue;

				ParticleSystem system = UnityEngine.Object.Instantiate(m_Model.Particles, m_Model.Particles.transform.parent) as ParticleSystem;
				system.transform.localScale = new Vector3(END_SCALE, END_SCALE, 1f);

				Vector3 pos = system.transform.localPosition;
				pos.z = Mathf.Lerp(-radius, radius, awardNode.Glyhps[i].Rect.center.x / AWARD_WIDTH);
				system.transform.localPosition = pos;
			}

			m_Model.Particles.gameObject.SetActive(false);
		}

		CreateAward(skin.width, _Items, _Highlight);
	}
	
	private void CreateAward(float _SkinSize, List<long> _Awards, int _Highlight)
	{
		// A null list, or one that does not hold exactly twelve amounts, draws no pots, since
		// POT_POS has twelve slots.
		if (_Awards == null || _Awards.Count != NUM_ITEMS)
			return;

		// Pot rects come from the fractions: with a 1024 skin, pot 0 has its corner at (0, 455.68)
		// and a size of 512 x 94.21.
		for (int i = 0; i < _Awards.Count; ++i)
			CreateItem(m_Wheel, new Rect(_SkinSize * (POT_POS[i] - POT_SIZE * 0.5f), _SkinSize * POT_SIZE), GetCurrencyString(_Awards[i]), i == _Highlight);    
	}

	private void CreateItem(UINode _Group, Rect _Rect, string _Text, bool _Highlight)
	{
		// The highlighted pot uses yellow glyph text and the others plain black text.
		if (_Highlight)
		{
			UIGlyphText.Create(_Group, "item", _Rect, _Text, true, TextAnchor.MiddleCenter, _Symbol => 
			{
				string symbol = UICustomText.GetSymbolName(_Symbol);
				return UIRender.GetStyle(string.Format("boost_wheel_yellow_glyph_{0}", symbol));
			}, "0123456789$,", -4f, 1f);
		}
		else
		{
			UIText.Create(m_Wheel, "item", _Rect, _Text, UIRender.GetStyle("boost_wheel_item_black"));
		}
	}
	
	private void OffsetAward()
	{
		// Captures the mount's state at selection time, which LateUpdate measures progress
		// against.
		m_AnimateAward = true;
		m_SourcePos = m_Model.AwardMount.position;
		m_SourceScale = m_Model.AwardMount.localScale.x;
	}

	private static string GetCurrencyString(long _Amount)
	{
		return Utility.ToDisplayCurrencyString(_Amount, false, false, true);
	}
}
