/*
 * Turns a chip button on the baccarat table into a drag source. It listens to the table screen's
 * touch events, and a touch that raycasts onto this button arms a press. The press becomes a chip
 * drag after a 0.2 second hold, or once the finger moves past the drag inertia threshold. Init
 * must run after Awake, because it reads the ChipSpell child found there, and it subscribes the
 * handlers that OnDestroy removes. BeginSpell and StopSpell toggle a looping highlight animation
 * that Update plays staggered by chip type, and CheckScale sizes the button from the press and
 * highlight state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIButtonBaccarat : MonoBehaviour
{
    [Serializable]
    public class ActionInfo
    {
        [SerializeField]
        public GameObject Target;
        [SerializeField]
        public string Message;
    }

    [SerializeField]
    private List<GUIButtonBaccarat.ActionInfo> m_Callbacks;
    [SerializeField]
    private ChipType m_ChipType;
    private const float DRAG_CHIP_DELAY = 0.2f;
    private Baccarat m_Bcc;
    private bool m_TouchDownPressed;
    /// <summary>
    /// Screen-space point of the last touch; OnTouchMove replaces it on every move, so movement is
    /// measured per step rather than from the first touch.
    /// </summary>
    private Vector2 m_TouchDownPoint;
    private float m_TouchDownTime;
    private GameObject m_Spell;
    private float m_StartSpellTime;
    private bool m_StopSpell;
    private Animation m_SpellAnimation;

    /// <summary>
    /// Input is ignored until Init has set the table, and again while the table is in tutorial
    /// mode.
    /// </summary>
    private bool Enabled
    {
        get
        {
            return ExtensionUINode.IsNotNULL(this.m_Bcc) && !this.m_Bcc.TutorialMode;
        }
    }

    public PlayerBaccarat Player { get; set; }

    /// <summary>
    /// Looks up the Animation on the spell object once and caches it; yields null if there is no
    /// spell object.
    /// </summary>
    private Animation SpellAnimation
    {
        get
        {
            if ((UnityEngine.Object) this.m_Spell == (UnityEngine.Object) null)
                return null;
            if ((UnityEngine.Object) this.m_SpellAnimation == (UnityEngine.Object) null)
                this.m_SpellAnimation = this.m_Spell.GetComponent<Animation>();
            return this.m_SpellAnimation;
        }
    }

    private void Awake()
    {
        // The button needs a child named ChipSpell, and Init, BeginSpell and StopSpell all rely on
        // it.
        this.m_Spell = this.transform.Find("ChipSpell").gameObject;
    }

    public void Init(Baccarat _Bcc, Material _SpellMaterial)
    {
        MeshRenderer spellRenderer = this.m_Spell.GetComponent<MeshRenderer>();
        if ((UnityEngine.Object) spellRenderer != (UnityEngine.Object) null)
            spellRenderer.sharedMaterial = _SpellMaterial;
        this.m_Bcc = _Bcc;
        // OnDestroy removes these subscriptions; calling Init twice would add every handler twice.
        this.m_Bcc.Screen.OnTouchUp += new Action<UIEvent>(this.OnTouchUp);
        this.m_Bcc.Screen.OnTouchDown += new Action<UIEvent>(this.OnTouchDown);
        this.m_Bcc.Screen.OnTouchMove += new Action<UIEvent>(this.OnTouchMove);
    }

    public void Stop()
    {
        this.m_TouchDownPressed = false;
    }

    public void BeginSpell()
    {
        this.m_Spell.gameObject.SetActive(true);
        // Sampling at time 0 resets the spell pose before Update starts advancing it from
        // m_StartSpellTime.
        this.SpellAnimation.clip.SampleAnimation(this.m_Spell, 0.0f);
        this.m_StopSpell = false;
        this.m_StartSpellTime = Time.time;
        this.CheckScale();
    }

    public void StopSpell()
    {
        this.m_Spell.gameObject.SetActive(false);
        // Setting m_StopSpell stops Update from sampling, and the pose is reset to its first
        // frame.
        this.m_StopSpell = true;
        this.SpellAnimation.clip.SampleAnimation(this.m_Spell, 0.0f);
        this.CheckScale();
    }

    private void Update()
    {
        if (!this.m_StopSpell)
        {
            AnimationClip clip = this.SpellAnimation.clip;
            // Chip types are staggered. With a 1 s clip, a type whose value is 1 starts at 0 and
            // the next one at 0.33 s. The cycle is length + 4 × 0.33 × length + 1, here 3.32 s, so
            // each chip plays once per cycle. Before its offset the clamped phase holds frame 0,
            // and after the clip ends it holds the last frame.
            int staggerIndex = (int) (this.m_ChipType - 1);
            float length = clip.length;
            float staggerOffset = 0.33f * length * (float) staggerIndex;
            float cycleLength = length + length * 0.33f * 4f + 1f;
            float cycleTime = Mathf.Repeat(Time.time - this.m_StartSpellTime, cycleLength);
            float clipPhase = Mathf.Clamp01((float) (((double) cycleTime - (double) staggerOffset) / (double) length));
            clip.SampleAnimation(this.m_Spell, clipPhase * length);
        }
        // A press held longer than 0.2 s without enough movement starts the drag from here.
        if (this.m_TouchDownPressed && (double) this.m_TouchDownTime + 0.200000002980232 < (double) Time.time)
            this.StartDrag();
    }

    private void StartDrag()
    {
        // Marks this chip type active and creates a chip for the manual player at the button's
        // position. It then hands the chip to the tablo control as a one-chip drag stack starting
        // at the touch point. Stop disarms the press, so neither Update nor OnTouchMove starts a
        // second drag.
        this.m_Bcc.GUIBetControl.SetActiveBetChip(this.m_ChipType);
        Chip _Chip = this.m_Bcc.ChipStore.CreateChip(this.m_Bcc.ManualPlayer, this.m_ChipType, false);
        _Chip.transform.position = this.transform.position;
        _Chip.SetLabelRotation(ChipStore.ChipLabelDefaultRotation());
        this.m_Bcc.GUITabloControl.ResetDrag();
        this.m_Bcc.GUITabloControl.CreateDragStack(this.m_Bcc.GetChipCostByType(this.m_ChipType), new List<Chip>()
        {
            _Chip
        }, this.m_TouchDownPoint, false);
        this.Stop();
    }

    private void OnDestroy()
    {
        if (ExtensionUINode.IsNotNULL(m_Bcc) && ExtensionUINode.IsNotNULL(m_Bcc.Screen))
        {
            m_Bcc.Screen.OnTouchUp -= OnTouchUp;
            m_Bcc.Screen.OnTouchDown -= OnTouchDown;
            m_Bcc.Screen.OnTouchMove -= OnTouchMove;
        }
    }

    private void OnTouchUp(UIEvent _Event)
    {
        if (!this.Enabled)
            return;
        this.Stop();
        this.CheckScale();
    }

    private void OnTouchDown(UIEvent _Event)
    {
        // Events already marked Used are skipped, and a hit marks the event Used so that other
        // handlers checking that type can skip it.
        if (_Event.Type == UIEventType.Used || !this.Enabled)
            return;
        this.m_TouchDownPressed = this.Pressed(_Event.Position);
        if (this.m_TouchDownPressed)
        {
            _Event.Type = UIEventType.Used;
            this.m_TouchDownPoint = (Vector2) UICamera.Camera.WorldToScreenPoint((Vector3) _Event.Position);
            this.m_TouchDownTime = Time.time;

            // Each configured target with a non-null GameObject gets its message through
            // SendMessage, with the string "false" as argument.
            foreach (ActionInfo _Action in m_Callbacks)
            {
                if (_Action.Target != null)
                    _Action.Target.SendMessage(_Action.Message, "false");
            }
        }
        this.CheckScale();
    }

    private void OnTouchMove(UIEvent _Event)
    {
        // Only an armed press is tracked, and the Enabled check is not repeated here.
        if (!this.m_TouchDownPressed)
            return;
        Vector2 touchPoint = (Vector2) UICamera.Camera.WorldToScreenPoint((Vector3) _Event.Position);
        // Screen pixels scaled by UICamera.pixelSize are compared with DragChipInertion. Because
        // the reference point moves on every call, a slow drag made of small steps never exceeds
        // it and relies on the hold timer instead.
        float magnitude = (this.m_TouchDownPoint - touchPoint).magnitude * UICamera.pixelSize;
        this.m_TouchDownPoint = touchPoint;
        if ((double) magnitude <= (double) GUIBaccaratTabloControl.DragChipInertion)
            return;
        this.StartDrag();
    }

    private void CheckScale()
    {
        // Pressed wins over highlight: scale is 1.3 while pressed, 1.2 while the spell runs, and
        // otherwise 1.
        float scale = 1f;
        if (this.m_TouchDownPressed)
            scale = 1.3f;
        else if (!this.m_StopSpell)
            scale = 1.2f;
        this.transform.localScale = scale * Vector3.one;
    }

    private bool Pressed(Vector2 _ScreenPos)
    {
        // The event position is converted from UICamera world space to screen space, then cast as
        // a ray from the table's GUI camera against the button and objects layers. A hit counts
        // only if it lands on the button layer and on this very component, so neighbouring chip
        // buttons do not react.
        Vector2 screenPoint = (Vector2) UICamera.Camera.WorldToScreenPoint((Vector3) _ScreenPos);
        CollisionManager.HitInfo _Info = CollisionManager.Raycast(this.m_Bcc.GUICamera.Camera.ScreenPointToRay((Vector3) screenPoint), Layers.GetFlags(this.m_Bcc.LayerButton), Layers.GetFlags(this.m_Bcc.ObjectsLayer));
        if (_Info != null && _Info.Layer == this.m_Bcc.LayerButton)
        {
            GUIButtonBaccarat hitButton = _Info.Collision.gameObject.GetComponent<GUIButtonBaccarat>();
            if ((UnityEngine.Object) hitButton != (UnityEngine.Object) null && (UnityEngine.Object) hitButton == (UnityEngine.Object) this)
                return true;
        }
        return false;
    }
}
