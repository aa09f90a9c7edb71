/*
 * Runs a small state machine for the roulette table layout (DEFAULT, ENLARGED, VOICE_LESS). It
 * plays the legacy Animation clips of the Tablo, TabloNum, TabloVoice and ChipTrack objects by
 * hand. The public request methods only enqueue target states, chosen from the Roulette's
 * CurrAnimation, and Update dequeues one only while nothing is playing. SwitchAnimationState turns
 * the current/target pair into a group of AnimationArg records, applies static-phase settings from
 * the table config and samples their first frame. SampleAnimations then advances the records each
 * frame and removes finished ones, and once none remain it clears m_Playing so the next queued
 * state can start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TableAnimationManager : MonoBehaviour
{
    public GameObject m_Tablo;
    public GameObject m_TabloNum;
    public GameObject m_TabloVoice;
    public GameObject m_HideVoiceButton;
    public GameObject m_ShowVoiceButton;
    public GameObject m_ChipTrack;
    /// <summary>
    /// True from the moment a transition with at least one actor starts until SampleAnimations
    /// removes the last active record; it gates Update and EnlargeTableFunc.
    /// </summary>
    bool m_Playing;
    /// <summary>
    /// Pending target states, one per transition; a sequence such as ENLARGED, ENLARGED, DEFAULT
    /// plays as three back-to-back transitions.
    /// </summary>
    Queue<TableAnimationState> m_StateList = new Queue<TableAnimationState>();
    /// <summary>
    /// Records advanced by SampleAnimations; their order is the order in which actors are sampled
    /// each frame.
    /// </summary>
    List<AnimationArg> m_ActiveAnimationsList = new List<AnimationArg>();
    
    Roulette m_Roulette;

    public enum TableAnimationState
    {
        DEFAULT,
        ENLARGED,
        VOICE_LESS
    }

    /// <summary>
    /// Sampling runs before the dequeue, so a transition that finishes this frame lets the next
    /// queued state start in the same Update.
    /// </summary>
    void Update()
    {
        SampleAnimations();

        if(m_StateList.Count == 0 || m_Playing)
            return;

        SwitchAnimationState(m_StateList.Dequeue());
    }


    public void Init(Roulette _Roulette)
    {
        m_Roulette = _Roulette;
        // When CurrAnimation is DEFAULT this runs the DEFAULT→DEFAULT branch on the first Update,
        // which sets the actors to frame 0 of their clips.
        m_StateList.Enqueue(TableAnimationState.DEFAULT);
    }

    /// <summary>
    /// Requests are dropped while a transition plays, but states already queued still run; the
    /// choice is made from CurrAnimation, which holds the target of the latest started transition.
    /// </summary>
    public void EnlargeTableFunc()
    {
        if(m_Playing)
            return;

        switch (m_Roulette.CurrAnimation)
        {
            case TableAnimationState.DEFAULT:
                // Without a Voice config the table goes to VOICE_LESS instead of ENLARGED.
                if (m_Roulette.GetConfig().Voice != null)
                    m_StateList.Enqueue(TableAnimationState.ENLARGED);
                else
                    m_StateList.Enqueue(TableAnimationState.VOICE_LESS);
            break;
            case TableAnimationState.ENLARGED:
                m_StateList.Enqueue(TableAnimationState.DEFAULT);
            break;
            case TableAnimationState.VOICE_LESS:
                // VOICE_LESS→ENLARGED animates only TabloNum and TabloVoice, so the second
                // ENLARGED runs the ENLARGED→ENLARGED branch, which sets Tablo, TabloNum and
                // ChipTrack to their end frames before DEFAULT plays all three back.
                if (m_Roulette.GetConfig().Voice != null)
                {
                    m_StateList.Enqueue(TableAnimationState.ENLARGED);
                    m_StateList.Enqueue(TableAnimationState.ENLARGED);
                    m_StateList.Enqueue(TableAnimationState.DEFAULT);
                }
                else 
                    m_StateList.Enqueue(TableAnimationState.DEFAULT);
            break;

        }
    }

    /// <summary>
    /// Acts only while enlarged or voiceless: ENLARGED goes to VOICE_LESS, and VOICE_LESS goes back
    /// to ENLARGED plus the end-frame step; DEFAULT requests are ignored. This method does not test
    /// m_Playing, so requests made during a transition are queued.
    /// </summary>
    public void EnlargeVoiceFunc(UIEvent _Event)
    {
        switch (m_Roulette.CurrAnimation)
        {
            case TableAnimationState.DEFAULT:
            break;
            case TableAnimationState.ENLARGED:
                m_StateList.Enqueue(TableAnimationState.VOICE_LESS);
            break;
            case TableAnimationState.VOICE_LESS:
                m_StateList.Enqueue(TableAnimationState.ENLARGED);
                m_StateList.Enqueue(TableAnimationState.ENLARGED);

            break;
        }
    }

    /// <summary>
    /// Acts only from DEFAULT. With a Voice config it passes through ENLARGED, so VOICE_LESS is
    /// reached by the ENLARGED→VOICE_LESS branch; without one it uses the DEFAULT→VOICE_LESS
    /// branch.
    /// </summary>
    public void DefaultToVoiceFunc()
    {
        switch (m_Roulette.CurrAnimation)
        {
            case TableAnimationState.DEFAULT:
                if (m_Roulette.GetConfig().Voice != null)
                {
                    m_StateList.Enqueue(TableAnimationState.ENLARGED);
                    m_StateList.Enqueue(TableAnimationState.VOICE_LESS);
                }
                else
                    m_StateList.Enqueue(TableAnimationState.VOICE_LESS);
                break;
        }
    }


    #region Animation helpers (I tried to make them public static functions in the part of the class where they belong, but it was super annoying)

    /// <summary>
    /// Returns the first of a fixed list of named states found on the actor's Animation component,
    /// or null when none exists; the actor must have an Animation component. GetAnimationClip
    /// checks the same names in the same order, so both return the same clip.
    /// </summary>
    public static AnimationState GetAnimationState(GameObject _Actor)
    {
        Animation animation = _Actor.GetComponent<Animation>();
        AnimationState state = animation["Roulette_for-Engine_11_2"];
        if (state == null)
            state = animation["Roulette_for-Engine_11_4"];

        if (state == null)
            state = animation["Roulette_for-Engine_12"];


        if (state == null)
            state = animation["Roulette_for-Engine_13"];

        if(state == null)
            state = animation["Take 001"];

        return state;
    }

    /// <summary>
    /// Used for clip lengths and for direct sampling in SampleAnimation.
    /// </summary>
    public static AnimationClip GetAnimationClip(GameObject _Actor)
    {
        Animation animation = _Actor.GetComponent<Animation>();
        AnimationClip clip = animation.GetClip("Roulette_for-Engine_11_2");
        if (clip == null)
            clip = animation.GetClip("Roulette_for-Engine_11_4");

        if (clip == null)
            clip = animation.GetClip("Roulette_for-Engine_12");


        if (clip == null)
            clip = animation.GetClip("Roulette_for-Engine_13");

        if(clip == null)
            clip = animation.GetClip("Take 001");
        
        return clip;
    }
    #endregion

    /// <summary>
    /// Each branch sets CurrAnimation to _State, and only the two self-transition branches test
    /// CurrAnimation == _State, so they must stay ahead of the others, or a changing branch would
    /// be followed by a self branch that replaces animGroup. A pair with no branch, such as
    /// VOICE_LESS→VOICE_LESS, leaves animGroup null: nothing plays, m_Playing stays false and the
    /// next Update takes the next queued state.
    /// </summary>
    private void SwitchAnimationState(TableAnimationState _State)
    {
        AnimationArg[] animGroup  = null; // Will be not null if s transition was found

        // Offset equals the clip length and playback is backward, so CurTime = length − 1×length =
        // 0 and the first step goes below 0, ending at once on frame 0. For ChipTrack, with factor
        // 10, CurTime = length − 10×length, which SampleAnimation clamps to 0.
        if (m_Roulette.CurrAnimation == TableAnimationState.DEFAULT && _State == TableAnimationState.DEFAULT)
        {
            float tabloClipLength = GetAnimationClip(m_Tablo).length;
            float tabloNumClipLength = GetAnimationClip(m_TabloNum).length;
            float chipTrackClipLength = GetAnimationClip(m_ChipTrack).length;

            var tabloArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0, true, tabloClipLength);
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, true, tabloNumClipLength);
            var chipTrackArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0, true, chipTrackClipLength, 10.0f);
            animGroup = new AnimationArg[] { tabloArg, tabloNumArg, chipTrackArg };
            m_Roulette.CurrAnimation = _State;
        }
        
        // Mirror of the branch above: forward with offset = length gives CurTime = length
        // (ChipTrack: 10×length, clamped), so each actor ends at once on its last frame.
        if (m_Roulette.CurrAnimation == TableAnimationState.ENLARGED && _State == TableAnimationState.ENLARGED)
        {
            float tabloClipLength = GetAnimationClip(m_Tablo).length;
            float tabloNumClipLength = GetAnimationClip(m_TabloNum).length;
            float chipTrackClipLength = GetAnimationClip(m_ChipTrack).length;

            var tabloArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0, false, tabloClipLength);
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, false, tabloNumClipLength);
            var chipTrackArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0, false, chipTrackClipLength, 10.0f);
            animGroup = new AnimationArg[] { tabloArg, tabloNumArg, chipTrackArg };
            m_Roulette.CurrAnimation = _State;
        }

        // Switch from DEFAULT
        if (m_Roulette.CurrAnimation == TableAnimationState.DEFAULT && _State == TableAnimationState.ENLARGED)
        {
           var tabloArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0, false);
           var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, false);
           var chipTrackArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0, false, 0, 10.0f);
            // SpeedScale becomes 100 here while the AnimationState speed set in the constructor
            // stays 10; time advances by the state speed, and SpeedScale is read later only for
            // its sign.
            chipTrackArg.SpeedScale *= 10.0f; // Chips fall fast enough
            animGroup = new AnimationArg[] { tabloArg, tabloNumArg, chipTrackArg};
            m_Roulette.CurrAnimation = _State;
        }

        //Switch back to DEFAULT from ENLARGED
        if (m_Roulette.CurrAnimation == TableAnimationState.ENLARGED && _State == TableAnimationState.DEFAULT)
        {
            var tabloArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0, true);
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, true);
            var chipTrackArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0, true, 0, 10.0f);
            chipTrackArg.SpeedScale *= 10.0f; // Chips must fall to table
            // TabloNum comes before Tablo here, which changes the order in which the two are
            // sampled each frame.
            animGroup = new AnimationArg[] { tabloNumArg, tabloArg, chipTrackArg };
            m_Roulette.CurrAnimation = _State;
        }

        // Switch DEFAULT -> VOICELESS
        if (m_Roulette.CurrAnimation == TableAnimationState.DEFAULT &&  _State == TableAnimationState.VOICE_LESS)
        {
            // TabloVoice joins the group only when the config has a Voice; otherwise it is left
            // out of the array, so no null record reaches the import loop.
            AnimationArg tabloVoiceArg = null;

            if (m_Roulette.GetConfig().Voice != null)
                tabloVoiceArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0, false);

            var tabloArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0, false);
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, false);
            if (m_Roulette.GetConfig().Voice != null)
                animGroup = new AnimationArg[] { tabloArg, tabloVoiceArg, tabloNumArg };
            else
                animGroup = new AnimationArg[] { tabloArg, tabloNumArg };

            m_Roulette.CurrAnimation = _State;
        }

        //ENLARGED -> VOICELESS
        if(m_Roulette.CurrAnimation == TableAnimationState.ENLARGED && _State == TableAnimationState.VOICE_LESS)
        {
            AnimationArg tabloVoiceArg = null;

            if (m_Roulette.GetConfig().Voice != null)
                tabloVoiceArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0, false, 0.1f);


            // The 0.1 offset starts forward playback 0.1 s into the clip: StartTime = 0.1 and
            // CurTime = 0 + 1×0.1.
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, false, 0.1f);
            if (m_Roulette.GetConfig().Voice != null)
                animGroup = new AnimationArg[] { tabloVoiceArg, tabloNumArg};
            else
                animGroup = new AnimationArg[] {tabloNumArg};

            m_Roulette.CurrAnimation = _State;
        }

        // VOICELESS -> ENLARGED
        if (m_Roulette.CurrAnimation == TableAnimationState.VOICE_LESS && _State == TableAnimationState.ENLARGED)
        {
            AnimationArg tabloVoiceArg = null;

            if (m_Roulette.GetConfig().Voice != null)
                tabloVoiceArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0, true, 0.1f);


            // Backward with offset 0.1 starts at length − 0.1, the reverse of ENLARGED→VOICE_LESS;
            // StartTime is 0 because SpeedScale is negative.
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, true, 0.1f);
            if (m_Roulette.GetConfig().Voice != null)
                animGroup = new AnimationArg[] { tabloNumArg, tabloVoiceArg};
            else
                animGroup = new AnimationArg[] {tabloNumArg};

            m_Roulette.CurrAnimation = _State;
        }

        // Switch VOICELESS -> DEFAULT
        if(m_Roulette.CurrAnimation == TableAnimationState.VOICE_LESS && _State == TableAnimationState.DEFAULT)
        {
            // Every actor plays backward from its last frame to frame 0, undoing
            // DEFAULT→VOICE_LESS.
            AnimationArg tabloVoiceArg = null;
            if (m_Roulette.GetConfig().Voice != null)
                tabloVoiceArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0, true);

            var tabloArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0, true);
            var tabloNumArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0, true);
            if (m_Roulette.GetConfig().Voice != null)
                animGroup = new AnimationArg[] { tabloArg, tabloNumArg , tabloVoiceArg};
            else
                animGroup = new AnimationArg[] { tabloArg, tabloNumArg };
             
            m_Roulette.CurrAnimation = _State;
        }

        //Ok, now import the parameters
        if (animGroup != null)
        {
            m_Playing = true;
            m_Roulette.CurrAnimation = _State;
            m_ActiveAnimationsList.Clear();
            List<AnimationArg> scaleList = new List<AnimationArg>(); 

            foreach(AnimationArg anim in animGroup)
            {
                // Tablo, TabloNum and TabloVoice take Static and AnimationPhase from their
                // MeshConfig in the active table setup; a static actor is pinned at AnimationPhase
                // × clip length and removed after its first update. ChipTrack is added with no
                // static option.
                if (anim.Actor == m_Tablo)
                {
                    if(m_Roulette.TableConfig.ActiveConfig.TabloConfig.Static)
                    {
                        anim.Static = true;
                        anim.StaticPhase = m_Roulette.TableConfig.ActiveConfig.TabloConfig.AnimationPhase;
                    }
                    scaleList.Add(anim);
                }

                if (anim.Actor == m_TabloNum)
                {
                    if (m_Roulette.TableConfig.ActiveConfig.NumConfig.Static)
                    {
                        anim.Static = true;
                        anim.StaticPhase = m_Roulette.TableConfig.ActiveConfig.NumConfig.AnimationPhase;
                    }
                    scaleList.Add(anim);
                }

                if (anim.Actor == m_TabloVoice)
                {
                    if (m_Roulette.TableConfig.ActiveConfig.VoiceConfig.Static)
                    {
                        anim.Static = true;
                        anim.StaticPhase = m_Roulette.TableConfig.ActiveConfig.VoiceConfig.AnimationPhase;
                    }
                    scaleList.Add(anim);
                }

                if (anim.Actor == m_ChipTrack)
                    scaleList.Add(anim);
            }

            foreach (AnimationArg arg in scaleList)
            {
                
                m_ActiveAnimationsList.Add(arg);
                SampleAnimation(arg, 0.0f, true);  // We need to sample a first frame of animation here. It's a bit strange, because we ust sample a zero time, while active config is already set  - but to force animation state before getting CurTime we must sample them in this order (wich creates this much pain actually)
                
            }
        }

    }

    /// <summary>
    /// Iterates over a copy because finished records are removed from m_ActiveAnimationsList inside
    /// the loop. Each record waits out its Delay, is sampled once at its start time, then is posed
    /// and advanced every frame until it passes an end.
    /// </summary>
    void SampleAnimations()
    {
        List<AnimationArg> animsListCopy = new List<AnimationArg>(m_ActiveAnimationsList);
        foreach (AnimationArg anim in animsListCopy)
        {
            float dTime = Time.deltaTime;
            anim.SampleTime += dTime; // I DON'T remember why it's here

            // A nonzero Delay holds the record until SampleTime, which adds up deltaTime, reaches
            // it; Delay is then zeroed so the wait never repeats. Every constructor call here
            // passes 0.
            if (anim.Delay != 0 && anim.SampleTime < anim.Delay) // We need to wait for chip track to finish
                continue;

            anim.Delay = 0;

            if(anim.FirstFrame)
            {
                SampleAnimation(anim, 0, true);
                anim.FirstFrame = false;
            }

            SampleAnimation(anim, dTime);
            // && binds tighter than ||: forward records end once CurTime ≥ FinishTime, backward
            // ones once CurTime ≤ 0. Example: a 2 s forward clip at 60 fps ends on the frame where
            // CurTime first reaches 2.
            anim.LastFrame = anim.CurTime >= anim.FinishTime && (anim.SpeedScale > 0) || (anim.CurTime <= 0 && anim.SpeedScale < 0);

            // The final zero-delta sample clamps CurTime into [0, FinishTime], so a step past the
            // end still shows the exact first or last frame; static records also end here, after
            // one update.
            if (anim.LastFrame  || anim.Static) // Sample last frame and detach animation from array
            {
                SampleAnimation(anim, 0, true);
                m_ActiveAnimationsList.Remove(anim);

                anim.Actor.GetComponent<Animation>().Stop();

                // m_Playing is cleared only when no record remains, which lets Update start the
                // next queued state.
                if (m_ActiveAnimationsList.Count == 0)
                    m_Playing = false;
                continue;
            }

        }
    }

    /// <summary>
    /// Poses one actor at _Arg.CurTime and then advances it. With _Sample false the Animation
    /// component is kept playing at the set state time; with _Sample true the clip is sampled onto
    /// the actor directly. The Sampler callback runs after posing, before CurTime moves; a zero
    /// _DeltaTime leaves CurTime unchanged.
    /// </summary>
    void SampleAnimation(AnimationArg _Arg, float _DeltaTime, bool  _Sample = false)
    {
        AnimationState animation = GetAnimationState(_Arg.Actor);

        Animation anim = _Arg.Actor.GetComponent<Animation>();

        // Boundary check (fixes occoasional weird looking first frames in animation
        if (_Arg.CurTime > _Arg.FinishTime)
            _Arg.CurTime = _Arg.FinishTime;

        if (_Arg.CurTime < 0)
            _Arg.CurTime = 0;


        // Setup animation sate
        if (_Arg.Static)
        {
            // A static record is held at StaticPhase of the component's default clip: phase 0.5 on
            // a 2 s clip sets CurTime, StartTime and FinishTime to 1 s.
            var curTime = _Arg.StaticPhase *anim.clip.length; 
            _Arg.CurTime = curTime;
            _Arg.FinishTime = curTime;
            _Arg.StartTime = curTime;
        }

        animation.time = _Arg.CurTime;


        //Something  really weird: If you tryt to animate clip manually (like this in cade) when components is enabled and playing, 
        // it would seem like it stops play sometimes or several times per animation, so we make shure it's not enabled when we do this
        if (!_Sample)
        {
            if (!anim.isPlaying)
                anim.Play();
        }
        else
            GetAnimationClip(_Arg.Actor).SampleAnimation(_Arg.Actor, _Arg.CurTime);  // Sample animation states

        if (_Arg.Sampler != null)
            _Arg.Sampler(_Arg);

        // Advances by the AnimationState speed, which the constructor set to SpeedScale, so
        // backward records move toward 0.
        _Arg.CurTime += animation.speed * _DeltaTime;  // Advance animation time state
    }

    /// <summary>
    /// Per-actor playback record. The constructor also writes speed and time into the actor's
    /// AnimationState and stops its Animation component, so creating one changes the actor's
    /// playback even before it joins the active list.
    /// </summary>
    public class AnimationArg
    {
        public GameObject Actor;
        public float CurTime;
        public float Delay;
        public float Offset;
        public float FinishTime;
        public float StartTime;
        public float SpeedScale = 1;
        public bool FirstFrame = true;
        public System.Action<AnimationArg> Sampler;
        public TableAnimationState PrevState;
        public bool LastFrame = false;
        /// <summary>
        /// Time since the record became active, used only for the Delay wait.
        /// </summary>
        public float SampleTime;
        public bool Static;
        public float StaticPhase;

        public AnimationArg(GameObject _Actor, System.Action<AnimationArg> _Sampler, Roulette _Roulette, float _Delay, bool _PlayBack, float _Offset = 0, float _SpeedScaleFactor = 1)
        {
            Actor = _Actor;  // We don't have an interface for now, so we have to don't know if it's Tablo, TabloNum or TabloVoice
            Sampler = _Sampler;
            Delay = _Delay;
            Offset = _Offset;

            AnimationState state = TableAnimationManager.GetAnimationState(Actor);

            // Backward play negates the factor. For example, a factor of 10 backward gives a
            // SpeedScale of -10, and the state speed is set to that value.
            SpeedScale = _PlayBack ? -1 * _SpeedScaleFactor : 1 * _SpeedScaleFactor;
            state.speed = SpeedScale;


            // The start is shifted by SpeedScale × Offset, forward from 0 or backward from the
            // clip length. Example, backward, length 3, offset 0.1, factor 1: CurTime = 3 − 0.1 =
            // 2.9.
            StartTime = SpeedScale > 0 ? Offset : 0;
             FinishTime = state.length;

            CurTime = _PlayBack ? FinishTime : 0;

            CurTime += SpeedScale * Offset;

            state.time = CurTime;

            // Read before SwitchAnimationState assigns the new state, so it holds the state being
            // left.
            PrevState = _Roulette.CurrAnimation;

            Actor.GetComponent<Animation>().Stop();
        }
    }

}
