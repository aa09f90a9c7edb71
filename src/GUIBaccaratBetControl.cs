/*
 * Drives the set of chip-value buttons used to pick the active bet chip, and animates them in and
 * out. Init must run first: it builds one ButtonConfig for each child of the first child transform
 * and gives every button a private copy of the highlight material. Show and Hide only flip
 * isHiddenButtonsNow and clear m_Finish. The next LateUpdate reactivates the buttons and calls
 * BeginShow or BeginHide, and later frames sample the attached animation clip and fade alpha until
 * the run ends. As the IChipFrom chip source, it reports a button's world position for each chip
 * type.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIBaccaratBetControl : MonoBehaviour,IChipFrom
{
	#region Fields
	/// <summary>
	/// True while the buttons are hidden or being hidden; it also decides which part of the clip
	/// LateUpdate samples.
	/// </summary>
	bool isHiddenButtonsNow = true;

    private bool m_Animating;
    /// <summary>
    /// False means a show or hide was requested but has not completed; LateUpdate sets it back to
    /// true when the fade ends.
    /// </summary>
    private bool m_Finish = true;
    private float m_StartAnimationTime;
    /// <summary>
    /// Clip time where the hide motion begins: hiding samples 0.7 to 1.0 and showing samples 0 to
    /// 0.3, each lasting m_Len seconds.
    /// </summary>
    private float m_HideStart = 0.7f;
    private float m_Len = 0.3f;

    private Animation m_Animation;
    private Animation Animation
    {
        get
        {
            if (m_Animation == null)
            {
                m_Animation = GetComponent<Animation>();
            }
        return m_Animation;
        }
    }

    private Baccarat m_Bcc;
    private ChipType m_ActiveChipType;
    public ChipType ActiveChipType
    {
        get { return m_ActiveChipType; }
    }

	[SerializeField]
	private Material m_SpellMaterial;

	List<ButtonConfig> m_BetButtons = new List<ButtonConfig> ();
	#endregion

	#region Init
	class ButtonConfig
	{
		public TextMesh Label;
		public Transform Root;
		public GUIButtonBaccarat GUIButton;
	}

    void LateUpdate()
    {
        // A pending request first makes every button visible, so a hide also starts from active
        // objects.
        if (!m_Animating && !m_Finish)
            for (int i = 0; i < m_BetButtons.Count; ++i)
            {
                ButtonConfig item = m_BetButtons[i];
                item.Root.gameObject.SetActive(true);
            }

        if (m_Animating)
        {
            // Normalised progress: 0.15 s into a run gives 0.5, which samples clip time 0.85 when
            // hiding or 0.15 when showing.
            float time = Mathf.Clamp01((Time.time - m_StartAnimationTime) / m_Len);
            float animFrame = (isHiddenButtonsNow) ? (m_HideStart + time * m_Len) : (time * m_Len);
            Animation.clip.SampleAnimation(this.gameObject, animFrame);
            // Alpha falls from 1 to 0 while hiding and rises while showing; all buttons share this
            // material, so one write fades every highlight.
            float tr = isHiddenButtonsNow ? 1 - time : time;
            m_SpellMaterial.color = new Color(m_SpellMaterial.color.r, m_SpellMaterial.color.g, m_SpellMaterial.color.b, tr);

            for (int i = 0; i < m_BetButtons.Count; ++i)
            {
                if (m_BetButtons[i].Label != null)
                    m_BetButtons[i].Label.color = new Color(1, 1, 1, tr);
            }
            // when it finished, stop checking animation
            m_Animating = !Mathf.Approximately(time, 1);

            if (!m_Animating && !m_Finish)
            {
                m_Finish = true;
                // Buttons are deactivated only at the end of a hide, once the fade has reached
                // zero.
                if (isHiddenButtonsNow)
                {
                    for (int i = 0; i < m_BetButtons.Count; ++i)
                    {
                        ButtonConfig item = m_BetButtons[i];
                        item.Root.gameObject.SetActive(false);
                    }
                }
            }
        }

        // Reached on the frame after Show or Hide: this starts the motion, and the animation block
        // above takes over from the next frame.
        if (!m_Animating && !m_Finish)
        {
            if (isHiddenButtonsNow)
            {
                BeginHide();
            }
            else
            {
                BeginShow();
            }
        }
    }

	public void Init(Baccarat _Bcc)
	{
		m_Bcc = _Bcc;

		int i = 0;
		Transform betControl = this.transform.GetChild(0);

        // Copying the serialized material keeps the render queue and alpha changes off the shared
        // asset.
        m_SpellMaterial = new Material(m_SpellMaterial);
        m_SpellMaterial.renderQueue = 3001;

		foreach (Transform buttonTransform in betControl)
		{
			ButtonConfig item = new ButtonConfig();
			item.Label = buttonTransform.Find("ChipLabel").GetComponent<TextMesh>();
			item.Root = buttonTransform;
			item.GUIButton = buttonTransform.GetComponent<GUIButtonBaccarat>();
            item.GUIButton.Init(_Bcc,m_SpellMaterial);

			buttonTransform.gameObject.SetActive(true); // for dependences from AwakeFromInspector method in GUIButtonBaccarat class.
			// Child order maps to chip types: children 0 to 4 get types 1 to 5, and a sixth child
			// would wrap back to type 1.
			ChipType chipType = (ChipType)(i % 5 + 1);

			item.Label.text = Utility.CashToCompactString(_Bcc.GetChipCostByType(chipType));
            item.Label.color = new Color(1,1,1,1);

            int MaxLen = _Bcc.GetMaxChipNominalTextLength();
            // Every label is sized from the same longest nominal text length, so all labels shrink
            // alike.
            item.Label.characterSize = GetCharacterSize(MaxLen, item.Label.characterSize);

			buttonTransform.gameObject.SetActive(false); // for dependences from AwakeFromInspector method in GUIButtonBaccarat class.
			m_BetButtons.Add(item);

			i++;
		}
	}

	ButtonConfig GetBetButton(ChipType _ChipType)
	{
		// Relies on the Init mapping, where chip type n sits at list index n - 1.
		return m_BetButtons[(int)_ChipType - 1];
	}
	#endregion

	#region Control
	/// <summary>
	/// Each colour entry only forwards its fixed chip type; the string argument is not read.
	/// </summary>
	public void RedBet(string _Instant = null)
	{		
		SetActiveBetChip(ChipType.Red);
	}

	public void GreenBet(string _Instant = null)
	{
		SetActiveBetChip(ChipType.Green);
	}

	public void BlueBet(string _Instant = null)
	{
		SetActiveBetChip(ChipType.Blue);
	}
	
	public void YellowBet(string _Instant = null)
	{
		SetActiveBetChip(ChipType.Yellow);
	}

	public void PurpleBet(string _Instant = null)
	{
		SetActiveBetChip(ChipType.Purple);
	}

    public void SetActiveBetChip(ChipType _ChipType)
	{
		// Clears the highlight on every button so that only the newly chosen one is highlighted.
		StopSpell();

		ButtonConfig item = GetBetButton(_ChipType);
		item.GUIButton.BeginSpell();

		m_ActiveChipType = _ChipType;
	}

    void StopSpell()
    {
        for (int i = 0; i < m_BetButtons.Count; ++i)
        {
            m_BetButtons[i].GUIButton.StopSpell();
        }
    }

    float GetCharacterSize(int _MaxLen, float _BaseCharacterSize)
    {
        float result = _BaseCharacterSize;
        float baseLen = 5;
        float scaleFactor = 0.04f;
        // Each character beyond five takes 0.04 off the size before the 0.75 scale: base 1 with
        // length 7 gives (1 - 0.08) * 0.75 = 0.69, and length 5 gives 0.75.
        float delta = scaleFactor * (baseLen - _MaxLen);
        return (result + delta) * 0.75f;
    }

    void BeginShow()
    {
        m_Bcc.ShowPlace(true);
        StopSpell();
        if (isHiddenButtonsNow)
            m_StartAnimationTime = Time.time;

        isHiddenButtonsNow = false;
        m_StartAnimationTime = Time.time;
        m_Animating = true;

        // A table with no chip chosen yet starts on Blue; otherwise the previous choice is
        // restored.
        SetActiveBetChip(m_ActiveChipType == ChipType.Unknown ? ChipType.Blue : m_ActiveChipType);
    }

    void BeginHide()
    {
        m_Bcc.ShowPlace(false);
        StopSpell();
        if (!isHiddenButtonsNow)
            m_StartAnimationTime = Time.time;

        isHiddenButtonsNow = true;
        m_StartAnimationTime = Time.time;
        m_Animating = true;        
    }

    public void Show(PlayerManualBaccarat _Player)
    {
        Print.Log("[GUIBaccaratBetControl] isHiddenButtonsNow=" + isHiddenButtonsNow);

        // Repeat calls while the buttons are shown are ignored, so a running show is not
        // restarted.
        if (!isHiddenButtonsNow)
            return;
        Print.Log("[GUIBaccaratBetControl] Show");

        isHiddenButtonsNow = false;
        // Drops a running hide motion so the show starts from its own beginning on the next frame.
        m_Animating = false;
        m_Finish = false;
    }

    public void Hide()
    {
        Print.Log("[GUIBaccaratBetControl] isHiddenButtonsNow=" + isHiddenButtonsNow);

        if (isHiddenButtonsNow)
            return;

        Print.Log("[GUIBaccaratBetControl] Hide");

        // Each button's own activity is stopped before the hide begins.
        for (int i = 0; i < m_BetButtons.Count; ++i)
            m_BetButtons[i].GUIButton.Stop();
        

        isHiddenButtonsNow = true;
        m_Animating = false;
        m_Finish = false;        
    }

    public  Vector3 GetInputPos(PlayerBase _Player,ChipType _ChipType = ChipType.Unknown)
    {
        if (_ChipType == ChipType.Unknown)
            return Vector3.zero;
        return GetBetButton(_ChipType).Root.transform.position;
    }

    public Quaternion GetInputRot()
    {
        // The same rotation, -90 degrees about X, is returned for every chip type.
        return Quaternion.Euler(-90, 0, 0);
    }
	#endregion
}
