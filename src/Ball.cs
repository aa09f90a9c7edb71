/*
 * Moves a roulette ball and drives its sound over time. The ball either loops around the scene
 * axis at a fixed angular speed or, once its drop time is reached, follows a recorded track
 * animation, and its audio is picked from the track's sound cues and from the listener camera's
 * distance. Init must run first, since every other path reads m_Roulette. Play sets up the drop
 * time, loop start and deceleration window, and Sample then poses the ball for a given time. After
 * Stop, Update keeps the track animation running on the game clock.
 */
using UnityEngine;



public class Ball : MonoBehaviour
{
    /// <summary>
    /// Negative, so CheckAudioState reads the track's cues at deltaTime + 0.1, a tenth of a second
    /// ahead of the pose.
    /// </summary>
    private const float SOUND_LATENCY = -0.1f;

    private const float INNER_STRIKE_VOLUME_REDUCE_FACTOR = 0.9f;

    /// <summary>
    /// Relative ball-to-wheel angular speeds below 90 degrees per second count as zero, which
    /// silences the plastic loop.
    /// </summary>
    private const float RELATIVE_PLASTIC_W_MIN_FACTOR = 90;

    private const float PITCH_MODULE_FACTOR = 0.1f;

    /// <summary>
    /// The wood loop's low-pass cutoff ranges from this value up to 22000 Hz.
    /// </summary>
    private const float LOW_PASS_MIN_LIMIT = 13000;

    private const float START_VOLUME = 0.95f;

    /// <summary>
    /// With START_VOLUME this gives a wood loop volume between 0.645 (k = 1) and 0.95 (k = 0) in
    /// UpdateListenerVolume.
    /// </summary>
    private const float VOLUME_MODULATION_FACTOR = 0.305f;

    /// <summary>
    /// Loop speed of the ball in degrees per second; every rotation computed from time multiplies
    /// by it.
    /// </summary>
    private const float DEFAULT_SPEED = 438.0f;



    [SerializeField]

    private BallSoundStore m_BallSounds;



    /// <summary>
    /// -1 means the launch sound has not played since the last Stop; SetAudioState checks for it
    /// and Stop restores it.
    /// </summary>
    private float m_LaunchBallTime = -1;

    private AudioSource m_AudioSource;

    private Transform m_Axis;

    /// <summary>
    /// Backing field for AudioState; it is stored even when the audio source is disabled.
    /// </summary>
    private Track.BallSoundType m_AudtioState;

    private float m_LastAudioTime;

    /// <summary>
    /// Time at which the loop phase that ends in the drop began; Play derives it so that the pose
    /// stays continuous.
    /// </summary>
    private float m_LoopTime;

    /// <summary>
    /// Holds the last sample time while playing, but after Stop it holds Time.time minus the end
    /// time, which Update uses as an offset.
    /// </summary>
    private float m_CurrTime;

    private float m_BallDecelerationTime;

    private float m_SmallBallSpeed;

    private TrackListStore.TrackDesc m_Track;

    private bool m_Free;

    private Roulette m_Roulette;

    private ShadowReceiver m_Shadow;

    private Transform m_PrevModelParent;

    private Vector3 m_PrevModelPos = Vector3.zero;

    private GameObject m_Model;

    private Vector3 m_TrackBallVelocity;

    private Vector3 m_PrevBallWorldPosition;

    private float m_BallWorldAngularVelocity;

    private float m_SpinBallVolume = 1;

    private float m_OriginPlasticLoopVolume;

    private float m_WheelAccelerationTime;

    private float m_FinishWheelSpeed;

    /// <summary>
    /// -1 unless Play was given a finish time.
    /// </summary>
    private float m_FinishTime = -1;



    public bool IsPlaying { get; private set; }



    public float DropTime { get; private set; }



    private Transform Axis

    {

        get

        {

            // Found once under the roulette's models root and then cached.
            if (m_Axis == null)

            {

                m_Axis = m_Roulette.ModelsRoot.Find("[Scene]");

            }



            return m_Axis;

        }

    }



    private float WheelAngularVelocity

    {

        get { return m_Roulette.Wheel.WorldAngularVelocity; }

    }



    private Camera ListenerCamera { get; set; }



    private float CurrentSpeed { get; set; }



    private float BallDeceleration

    {

        get

        {

            // The guard prevents a division by zero when no deceleration window was set.
            if (Mathf.Approximately(m_BallDecelerationTime, 0))

            {

                return 0;

            }

            // Constant deceleration from DEFAULT_SPEED down to m_SmallBallSpeed. Example: 138
            // reached over 2 s gives (138 - 438) / 2 = -150 degrees per second squared.
            return (m_SmallBallSpeed - DEFAULT_SPEED) / m_BallDecelerationTime;

        }

    }



    private float DeceleratedBallPath

    {

        get

        {

            // Distance covered while decelerating, v0*T + a*T^2/2. With the values above it is
            // 438*2 - 150*4/2 = 576 degrees.
            return Mathf.Approximately(0, m_BallDecelerationTime) ? 0 : m_BallDecelerationTime * DEFAULT_SPEED + BallDeceleration * m_BallDecelerationTime * m_BallDecelerationTime / 2;

        }

    }



    private Track.BallSoundType AudioState

    {

        get { return m_AudtioState; }

        set

        {

            m_AudtioState = value;



            // When the source is disabled only the state changes and no clip is touched.
            if (!m_AudioSource.enabled)

            {

                return;

            }

            switch (value)

            {

                case Track.BallSoundType.NONE:

                    m_AudioSource.Stop();

                    m_AudioSource.clip = null;

                    m_AudioSource.loop = false;



                    break;



                case Track.BallSoundType.LOOP_WOOD:

                    SetRandomClip(m_BallSounds.m_BallLoopWood);



                    m_AudioSource.loop = true;

                    // Multiplies whatever volume was set just before, such as the cue volume from
                    // CheckAudioState, so the result depends on that value.
                    m_AudioSource.volume *= SoundManager.instance.EffectVol;

                    m_AudioSource.Play();

                    break;



                case Track.BallSoundType.LOOP_PLASTIC:

                    SetRandomClip(m_BallSounds.m_BallLoopPlastic);



                    m_AudioSource.loop = true;

                    m_AudioSource.volume *= SoundManager.instance.EffectVol;

                    m_AudioSource.Play();



                    // Keeps the scaled volume as the base that FixPlastincLoopVolume multiplies by
                    // the relative wheel speed.
                    m_OriginPlasticLoopVolume = m_AudioSource.volume;

                    FixPlastincLoopVolume();

                    break;



                case Track.BallSoundType.METAL_STRIKE:

                    SetRandomClip(m_BallSounds.m_BallStrike1);



                    m_AudioSource.loop = false;

                    // Strikes play as one-shots at the world origin through PlayClipAtPoint.
                    // Stopping this source first ends any loop it was playing.
                    m_AudioSource.Stop();



                    // Metal strikes play at 0.9 of the effect-scaled volume.
                    m_AudioSource.volume *= SoundManager.instance.EffectVol * INNER_STRIKE_VOLUME_REDUCE_FACTOR;

                    if (!m_AudioSource.mute)

                    {

                        AudioSource.PlayClipAtPoint(m_AudioSource.clip, Vector3.zero, m_AudioSource.volume);

                    }

                    break;



                case Track.BallSoundType.WOOD_STRIKE:

                    SetRandomClip(m_BallSounds.m_BallStrike2);

                    m_AudioSource.loop = false;

                    m_AudioSource.Stop();



                    m_AudioSource.volume *= SoundManager.instance.EffectVol;

                    if (!m_AudioSource.mute)

                    {

                        AudioSource.PlayClipAtPoint(m_AudioSource.clip, Vector3.zero, m_AudioSource.volume);

                    }

                    break;



                case Track.BallSoundType.FINAL_STRIKE:

                    SetRandomClip(m_BallSounds.m_BallStrike3);

                    m_AudioSource.loop = false;

                    m_AudioSource.Stop();



                    m_AudioSource.volume *= SoundManager.instance.EffectVol * INNER_STRIKE_VOLUME_REDUCE_FACTOR;

                    if (!m_AudioSource.mute)

                    {

                        AudioSource.PlayClipAtPoint(m_AudioSource.clip, Vector3.zero, m_AudioSource.volume);

                    }

                    break;



                case Track.BallSoundType.DOT:

                    SetRandomClip(m_BallSounds.m_BallStrikeDot);

                    m_AudioSource.loop = false;

                    m_AudioSource.volume *= SoundManager.instance.EffectVol;

                    m_AudioSource.Play();



                    break;



                case Track.BallSoundType.LAUNCH:

                    SetRandomClip(m_BallSounds.m_BallLaunch);

                    m_AudioSource.loop = false;

                    m_AudioSource.volume *= SoundManager.instance.EffectVol;

                    m_AudioSource.Play();



                    break;

            }

        }

    }



    /// <summary>
    /// Must run before Play, ValidateView or Sample, since all of them dereference m_Roulette.
    /// </summary>
    public void Init(Roulette _Roulette)

    {

        m_Roulette = _Roulette;

        m_Shadow = GetComponent<ShadowReceiver>();

        m_Shadow.Init(_Roulette.GUICamera.Camera);

    }



    public void ValidateView()

    {

        if (m_Roulette.IsNotNULL())

        {

            if (m_Model != null)

            {

                // Returns the previously borrowed model to its former parent and local position
                // before a new one is taken.
                m_Model.transform.parent = m_PrevModelParent;

                m_Model.transform.localPosition = m_PrevModelPos;

                m_Model = null;

            }



            m_Model = m_Roulette.GetBallModelByType(m_Roulette.TrackBallType);



            if (m_Model != null)

            {

                m_PrevModelPos = m_Model.transform.localPosition;

                m_PrevModelParent = m_Model.transform.parent;



                // The chosen model is reparented under the ball and centred on it. Its sound store
                // then replaces the serialized one.
                m_Model.transform.parent = transform;

                m_Model.transform.localPosition = Vector3.zero;

                m_BallSounds = m_Model.GetComponent<BallSoundStore>();

            }



            ListenerCamera = m_Roulette.GUICamera.Camera;

        }

    }



    public void Play(float _BeginTime, TrackListStore.TrackDesc _Track = null, float _Angle = 0f, float? _FinishTime = null)

    {

        // Cleared first so that values from an earlier Play cannot leak into DeceleratedBallPath
        // or GetWheelPath.
        m_BallDecelerationTime = 0;

        m_FinishTime = -1;



        // Ball is already spinning.

        if (m_Track == null && IsPlaying)

        {

            // How long the ball has been looping, taken from the last sampled time.
            float oldTime = (m_CurrTime - DropTime);



            if (_Track != null)

            {

                // Moves the loop start back by that elapsed time, so the loop phase carries on
                // with no jump.
                m_LoopTime = _BeginTime - oldTime;

                

                if (_FinishTime != null)

                {

                    m_FinishTime = _FinishTime.Value;

                    m_WheelAccelerationTime = m_FinishTime - _BeginTime;

                    m_FinishWheelSpeed = _Track.Track.ApproximateWheelSpeed(0);

                    m_SmallBallSpeed = _Track.Track.ApproximateBallAngularVelocity(0);

                    // The deceleration window ends at the finish time and starts at the later of
                    // the begin time and the loop start. It is clamped at zero.
                    m_BallDecelerationTime = Mathf.Max(_FinishTime.Value - Mathf.Max(_BeginTime, m_LoopTime), 0);

                }

                // Angle the ball still has to travel to reach _Angle: the wheel path plus the
                // ball's constant-speed and decelerating paths, reduced modulo 360 and subtracted
                // from _Angle + 360.
                float diff = _Angle + 360 - Mathf.Repeat(GetWheelPath() + DEFAULT_SPEED * Mathf.Max(m_FinishTime - m_LoopTime - m_BallDecelerationTime, 0) + DeceleratedBallPath, 360);

                float ballDecSpeed = _Track.WheelStartSpeed * Mathf.Rad2Deg + DEFAULT_SPEED;

                // Turns that remaining angle into time, using the sum of the wheel start speed in
                // degrees and the ball loop speed. The deceleration window is then added on top.
                DropTime = _BeginTime + diff / ballDecSpeed + m_BallDecelerationTime;

            }

            else

            {

                // With no new track the drop time shifts back by the elapsed loop time, so the
                // spin continues from the same phase.
                DropTime = _BeginTime - oldTime;

            }

        }

        else

        {

            DropTime = _BeginTime;

        }



        // set local operation

        m_Free = false;

        // Places the ball at the track's start point. The point is mirrored in z when the track is
        // reversed, as InnerSample does each sample.
        IsPlaying = true;

        m_Track = _Track;

        m_CurrTime = _BeginTime;



        transform.rotation = Quaternion.identity;

        Vector3 point = m_Roulette.CurrentTrackDesc.StartBallPoint;



        if (m_Roulette.TrackReverse)

        {

            point.z = -point.z;

        }

        transform.position = Axis.TransformPoint(point);

    }



    public void Stop(float _EndTime)

    {

        IsPlaying = false;



        // set local op.

        m_Free = true;

        // Stores an offset so that Update's Time.time - m_CurrTime equals _EndTime at this moment
        // and then advances with real time.
        m_CurrTime = Time.time - _EndTime;



        if (m_Track != null)

        {

            InnerSample(_EndTime);

        }



        // The explicit Stop below silences the source even when the state was already NONE or the
        // source is disabled.
        SetAudioState(Track.BallSoundType.NONE);

        m_AudioSource.Stop();



        // Resetting the sentinel makes the next LOOP_WOOD request play the launch sound again.
        m_LaunchBallTime = -1;

    }



    public void SetMute(bool _Mute)

    {

        m_AudioSource.mute = _Mute;

    }



    public void Sample(float _Time)

    {

        // free local op

        if (m_Free)

        {

            // While free, Update drives the pose from the game clock instead.
            return;

        }



        m_CurrTime = _Time;

        // Posing comes before the loop volume update, because UpdateW measures the ball's movement
        // since the last sample.
        InnerSample(_Time);

        UpdateLoopVolume();

    }



    #region UnityCallback



    private void Awake()

    {

        m_AudioSource = GetComponent<AudioSource>();

    }



    private void Update()
    {
        if (m_Free && m_Track != null)
        {
            // Only after Stop with a track set: the track animation keeps running from the stop
            // time.
            InnerSample(Time.time - m_CurrTime);
        }
    }


    #endregion





    #region Audio



    private void UpdateLoopVolume()

    {

        // UpdateW runs first because FixPlastincLoopVolume reads the angular velocity it computes.
        UpdateW();

        UpdatePitch();

        UpdateLowPass();



        if (AudioState == Track.BallSoundType.LOOP_WOOD)

        {

            UpdateListenerVolume();

            // For the wood loop, distance to the listener replaces the cue volume on every sample.
            m_AudioSource.volume = m_SpinBallVolume * SoundManager.instance.EffectVol;

        }



        FixPlastincLoopVolume();

    }



    private void FixPlastincLoopVolume()

    {

        if (AudioState == Track.BallSoundType.LOOP_PLASTIC)

        {

            float relativeW = m_BallWorldAngularVelocity - WheelAngularVelocity;



            if (Mathf.Abs(relativeW) < RELATIVE_PLASTIC_W_MIN_FACTOR)

            {

                relativeW = 0;

            }



            // Volume fraction is |relative speed| / (DEFAULT_SPEED - WheelStartSpeed), clamped to
            // 0..1. Example: 200 with a start speed of 38 gives 200 / 400 = 0.5.
            float k = Mathf.Clamp01(Mathf.Abs(relativeW) / (DEFAULT_SPEED - m_Roulette.CurrentTrackDesc.WheelStartSpeed));

            m_AudioSource.volume = m_OriginPlasticLoopVolume * k;

        }

    }



    /// <summary>

    /// All meters

    /// </summary>

    private void UpdateW()

    {

        // The radius is measured from the world origin in the XZ plane, and the velocity is the
        // position change since the previous call divided by the frame time.
        Vector3 ballR = new Vector3(transform.position.x, 0, transform.position.z);

        m_TrackBallVelocity = (transform.position - m_PrevBallWorldPosition) / Time.deltaTime;

        m_PrevBallWorldPosition = transform.position;



        Vector3 tang = new Vector3(m_TrackBallVelocity.x, 0, m_TrackBallVelocity.z);

        float angleSin = Mathf.Sin(Mathf.Deg2Rad * GetAngle(ballR, tang));

        Vector3 ws = new Vector3(0, tang.magnitude * ballR.magnitude * angleSin, 0);

        // Computes ω = |v| * |r| * sin θ / |r|^2, which is the tangential speed over the radius.
        // The sign comes from sin θ.
        Vector3 w = ws / (ballR.magnitude * ballR.magnitude);

        m_BallWorldAngularVelocity = Mathf.Sign(w.y) * w.magnitude * Mathf.Rad2Deg;

    }



    private void UpdatePitch()

    {

        // Relative deviation from the loop speed. Example: 219 gives k = -0.5 and a pitch of 1 -
        // 0.05 = 0.95.
        float k = (CurrentSpeed - DEFAULT_SPEED) / DEFAULT_SPEED;



        if (AudioState == Track.BallSoundType.LOOP_WOOD || AudioState == Track.BallSoundType.LAUNCH)

        {

            m_AudioSource.pitch = Mathf.Clamp(1 + k * PITCH_MODULE_FACTOR, -3, 3);

        }

        else

        {

            m_AudioSource.pitch = 1;

        }

    }



    private void UpdateLowPass()

    {

        float substrate = GetMinBalLDistance();

        float divisor = GetMaxBallDistance();

        // The band max - min is 3.5 units wide. Any distance below max gives k = 0 and the 13000
        // Hz cutoff, and k reaches 1 (22000 Hz) only at max + 3.5 or beyond.
        float k = Mathf.Clamp01((GetDistance() - divisor) / (divisor - substrate));



        if (AudioState == Track.BallSoundType.LOOP_WOOD)

        {

            gameObject.GetComponent<AudioLowPassFilter>().cutoffFrequency = LOW_PASS_MIN_LIMIT + k * (22000 - LOW_PASS_MIN_LIMIT);

        }

        else

        {

            gameObject.GetComponent<AudioLowPassFilter>().cutoffFrequency = 22000;

        }

    }



    /// <summary>

    /// Sound from somewhere

    /// </summary>

    private void UpdateListenerVolume()

    {

        float substrate = GetMinBalLDistance();

        float divisor = GetMaxBallDistance();



        // k = 1 at the near edge of the band and 0 at the far edge. A ball level with the axis
        // distance gives k = 0.5 and a volume of 0.7975.
        float k = (divisor - GetDistance()) / (divisor - substrate);

        k = Mathf.Clamp01(k);



        m_SpinBallVolume = START_VOLUME - VOLUME_MODULATION_FACTOR + VOLUME_MODULATION_FACTOR * (1 - k);

    }



    private float GetMinBalLDistance()

    {

        // Together with GetMaxBallDistance this forms a band ±1.75 units around the listener's
        // horizontal distance to the axis.
        return GetDistanceToCenter() - 1.75f;

    }



    private float GetMaxBallDistance()

    {

        return GetDistanceToCenter() + 1.75f;

    }



    private float GetDistanceToCenter()

    {

        // Height is ignored. Only the horizontal distance counts, here and in GetDistance.
        Vector3 axisDist = ListenerCamera.transform.position - Axis.position;

        axisDist.y = 0;



        return axisDist.magnitude;

    }



    private float GetDistance()

    {

        Vector3 ballDist = ListenerCamera.transform.position - transform.position;

        ballDist.y = 0;



        return ballDist.magnitude;

    }



    private void InnerSample(float _Time)

    {

        // Time since the drop. It is negative while the ball is still looping before the drop.
        float deltaTime = _Time - DropTime;



        if (m_Track != null)

        {

            if (deltaTime >= 0)

            {

                // update

                m_TrackBallVelocity = m_Track.Track.ApproximateBallVelocity(deltaTime);

                // Position and rotation are reset to the origin and identity, so the Rotate and
                // Translate calls below build a fresh pose each sample.
                Vector3 point = m_Track.Track.ApproximateBallPosition(deltaTime);



                transform.position = Vector3.zero;

                transform.rotation = Quaternion.identity;



                // delta loop time for slow down ball

                float tc = DropTime - m_LoopTime - m_BallDecelerationTime;

                // Constant-speed loop time before the drop. Turning by that path plus the
                // decelerated path starts the track animation where the loop left off.
                float ballDecTime = Mathf.Max(0, tc);

                transform.Rotate(0, -(ballDecTime * DEFAULT_SPEED + DeceleratedBallPath), 0);



                if (m_Track.Track.IsCompleteBallAnim(deltaTime))

                {

                    // Add delta time becouse ball loop speed < wheel speed

                    Track.WheelAnimKey key1 = m_Track.Track.WheelKeys[m_Track.Track.TrackEdit.EndKey];

                    // Past the end of the animation the ball keeps turning at the last wheel
                    // speed, for the time beyond the span of the wheel keys.
                    Track.WheelAnimKey key0 = m_Track.Track.WheelKeys[m_Track.Track.TrackEdit.StartKey];

                    transform.Rotate(0, Mathf.Rad2Deg * m_Track.Track.LastWheelSpeed * (deltaTime - key1.Time + key0.Time), 0);

                }

                // Translate works in local space here, so the track point is carried around by the
                // yaw applied above.
                transform.Translate(Axis.TransformPoint(point));

                transform.rotation = transform.rotation * m_Track.Track.ApproximateBallRotation(deltaTime);



                // Set Ball Sound

                CheckAudioState(deltaTime, m_Track.Track);

            }

            else

            {

                CurrentSpeed = DEFAULT_SPEED;

                transform.position = Vector3.zero;

                transform.rotation = Quaternion.identity;



                float tl = _Time - m_LoopTime;

                float oldTimeLoopSpeed;

                // Time since deceleration began, which is DropTime minus the window length,
                // clamped at zero.
                float deltaOldLoopTime = Mathf.Max(_Time - (DropTime - m_BallDecelerationTime), 0);

                float deltaLoopTime = Mathf.Max(0, tl);



                // if deltaTime is 0 calulate ball deceleration path = 0

                if (deltaOldLoopTime > 0)

                {

                    // Once decelerating, the constant segment is capped at its full length.
                    // Example: loop start 0, drop 10, window 2, a = -150: at time 9 the path is
                    // 8*438 + 438 - 75 = 3867 degrees and the speed is 288.
                    deltaLoopTime = Mathf.Max(DropTime - m_BallDecelerationTime - m_LoopTime, 0);

                    oldTimeLoopSpeed = DEFAULT_SPEED * deltaOldLoopTime + BallDeceleration * deltaOldLoopTime * deltaOldLoopTime / 2;

                    CurrentSpeed = DEFAULT_SPEED + BallDeceleration * deltaOldLoopTime;

                }

                else

                {

                    oldTimeLoopSpeed = 0;

                }



                transform.Rotate(0, -(deltaLoopTime * DEFAULT_SPEED + oldTimeLoopSpeed), 0);

                transform.Translate(Axis.TransformPoint(m_Track.StartBallPoint));



                SetAudioState(Track.BallSoundType.LOOP_WOOD);

            }

        }

        else

        {

            transform.position = Vector3.zero;

            transform.rotation = Quaternion.identity;

            CurrentSpeed = DEFAULT_SPEED;



            // Without a track, DropTime acts as the loop start and the ball turns at constant
            // speed from it.
            float angle = deltaTime * DEFAULT_SPEED;

            transform.Rotate(0, -angle, 0);



            transform.Translate(Axis.TransformPoint(m_Roulette.CurrentTrackDesc.StartBallPoint));

            

            SetAudioState(Track.BallSoundType.LOOP_WOOD);

        }



        if (m_Roulette.TrackReverse)

        {

            // Mirrors the world z of the final pose for reversed tracks.
            Vector3 newPos = transform.position;

            newPos.z = -newPos.z;

            transform.position = newPos;

        }

    }



    private void CheckAudioState(float _DelataTime, Track _Track)

    {

        float curBallVol = _Track.ApproximateBallVolume(_DelataTime - SOUND_LATENCY);



        // A negative cue volume means no cue at this time, so the audio is left as it is.
        if (curBallVol < 0)

        {

            return;

        }



        // The cue volume is set before SetAudioState, so the AudioState setter scales it by the
        // effect volume.
        m_AudioSource.volume = curBallVol;

        switch (_Track.GetBallSound(_DelataTime - SOUND_LATENCY))

        {

            case Track.BallSoundType.NONE:

                // Stops the source directly without going through SetAudioState, so AudioState
                // keeps its previous value. A LAUNCH cue matches no case and changes nothing.
                m_AudioSource.clip = null;

                m_AudioSource.volume = 1;

                m_AudioSource.Stop();

                break;



            case Track.BallSoundType.METAL_STRIKE:

                SetAudioState(Track.BallSoundType.METAL_STRIKE);

                break;



            case Track.BallSoundType.WOOD_STRIKE:

                SetAudioState(Track.BallSoundType.WOOD_STRIKE);

                break;



            case Track.BallSoundType.FINAL_STRIKE:

                SetAudioState(Track.BallSoundType.FINAL_STRIKE);

                break;



            case Track.BallSoundType.LOOP_WOOD:

                SetAudioState(Track.BallSoundType.LOOP_WOOD);

                break;

            case Track.BallSoundType.LOOP_PLASTIC:

                SetAudioState(Track.BallSoundType.LOOP_PLASTIC);

                break;



            case Track.BallSoundType.DOT:

                SetAudioState(Track.BallSoundType.DOT);

                break;

        }

    }



    private void SetRandomClip(AudioClip[] _Clips)

    {

        // The integer Random.Range excludes its upper bound, so any index is valid. An empty array
        // makes the lookup throw.
        int clipIndex = Random.Range(0, _Clips.Length);

        m_AudioSource.clip = _Clips[clipIndex];

    }



    private void SetAudioState(Track.BallSoundType _State)

    {

        if (AudioState != _State)

        {

            if (_State == Track.BallSoundType.LOOP_WOOD && Mathf.Approximately(m_LaunchBallTime, -1))

            {

                // The first wood loop request after Stop becomes the launch sound, and its start
                // time is recorded.
                m_LaunchBallTime = Time.time;

                _State = Track.BallSoundType.LAUNCH;

            }

            else if (_State == Track.BallSoundType.LOOP_WOOD && AudioState == Track.BallSoundType.LAUNCH && m_AudioSource.clip != null && Time.time - m_LaunchBallTime < m_AudioSource.clip.length / m_AudioSource.pitch)

            {

                // Defers the wood loop until the launch clip ends. The clip length is divided by
                // pitch to get real time: 1.2 s at pitch 0.95 is about 1.263 s.
                return;

            }



            AudioState = _State;



            m_LastAudioTime = Time.time;

        }

        else if (m_AudioSource.clip != null && Time.time - m_LastAudioTime >= m_AudioSource.clip.length)

        {

            // A repeated non-loop state replays only once its clip length has passed, so a strike
            // cue held over many samples retriggers once per clip. Loops are never restarted.
            if (AudioState != Track.BallSoundType.LOOP_WOOD && AudioState != Track.BallSoundType.LOOP_PLASTIC)

            {

                AudioState = _State;

                m_LastAudioTime = Time.time;

            }

        }

    }



    #endregion



    #region Math



    private float GetAngle(Vector3 _A, Vector3 _B)

    {

        float angleA = GetAngle(_A);

        float angleB = GetAngle(_B);



        // Difference of the two XZ headings, kept within 0 to 360.
        return Mathf.Repeat(angleA - angleB, 360);

    }



    private float GetAngle(Vector3 _V)

    {

        Vector2 v = new Vector2(_V.x, _V.z);

        v.Normalize();



        // The acos gives 0 to 180 degrees. A negative z flips it, so (0, 0, -1) yields 270.
        float asin = Mathf.Rad2Deg * Mathf.Asin(v.y);

        float acos = Mathf.Rad2Deg * Mathf.Acos(v.x);



        if (asin < 0)

        {

            acos = 360 - acos;

        }



        float angle = Mathf.Repeat(acos, 360);



        return angle;

    }

    private float GetWheelPath()
    {
        // The start speed is applied over the whole span from loop start to finish, plus half the
        // speed change over the acceleration window. Example: 180 deg/s for 5 s, ending at 90
        // after 2 s, gives 900 - 90 = 810 degrees.
        return m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg * (m_FinishTime - m_LoopTime) + (m_FinishWheelSpeed - m_Roulette.CurrentTrackDesc.WheelStartSpeed * Mathf.Rad2Deg) * m_WheelAccelerationTime / 2.0f;

    }



    #endregion

}
