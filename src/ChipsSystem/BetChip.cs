/*
 * A touch-driven chip button. Init stores the screen and camera, labels the chip with its compact
 * cost, and subscribes to the screen's touch events; OnDestroy removes those subscriptions. A
 * touch down that raycasts onto this chip marks it pressed, consumes the event and raises
 * OnSelect. While the chip is pressed, dragging farther than BetsManager.DragChipDistance or
 * holding longer than BetsManager.DragChipDelay raises OnCreate once and ends the press. Scale
 * shows the state (1.3 pressed, 1.2 selected, 1.0 otherwise), and selection also switches the glow
 * object and animation.
 */
using System;
using UnityEngine;

namespace ChipsSystem
{
    public class BetChip : MonoBehaviour
    {
        [SerializeField]
        private ChipType m_ChipType;

        private TouchScreen m_Screen;
        private GUICamera m_Camera;
        private bool m_Pressed;
        private Vector2 m_Point;
        private float m_DownTime;
        private Animation m_Animation;
        private bool m_Selected;
        private GameObject m_Glow;

        public ChipType ChipType
        {
            get { return m_ChipType; }
        }

        public bool Selected
        {
            get { return m_Selected; }

            set
            { 
                // Setting the same value returns early, so the glow animation is not restarted.
                if (m_Selected == value)
                {
                    return;
                }
                
                m_Selected = value;
                UpdateView();
            }
        }

        public event Action<BetChip> OnSelect;
        public event Action<BetChip, Vector2> OnCreate;

        /// <summary>
        /// m_Animation is assigned in Awake and used here, so Awake must have run before Init.
        /// </summary>
        public void Init(TouchScreen _Screen, GUICamera _Camera, AnimationClip _GlowAnimation, IChipInfoProvider _ChipInfo)
        {
            m_Screen = _Screen;
            m_Camera = _Camera;

            if (_GlowAnimation != null)
            {
                // The clip is registered under the name "Glow", which UpdateView plays by that
                // name.
                m_Animation.AddClip(_GlowAnimation, "Glow");
            }

            TextMesh textMesh = transform.Find("ChipLabel").GetComponent<TextMesh>();
            if (textMesh != null)
            {
                textMesh.text = Utility.CashToCompactString(_ChipInfo.GetChipCostByType(m_ChipType));
                textMesh.color = Color.white;
            }

            UpdateView();

            m_Screen.OnTouchDown += OnTouchDown;
            m_Screen.OnTouchUp += OnTouchUp;
            m_Screen.OnTouchMove += OnTouchMove;
        }

        /// <summary>
        /// Used events are not skipped here, so any release ends the press.
        /// </summary>
        private void OnTouchUp(UIEvent _Event)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            m_Pressed = false;
            CheckTransform();
        }

        private void OnTouchDown(UIEvent _Event)
        {
            if (_Event.Type == UIEventType.Used)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Every unused touch down reassigns the flag, so a touch elsewhere clears an earlier
            // press on this chip.
            m_Pressed = Pressed(_Event.Position);
            if (m_Pressed)
            {
                m_Point = _Event.Position;
                m_DownTime = Time.time;
                // Marking the event Used makes the other handlers that check Used ignore it.
                _Event.Type = UIEventType.Used;

                if (OnSelect != null)
                {
                    OnSelect(this);
                }
            }

            CheckTransform();
        }

        private void OnTouchMove(UIEvent _Event)
        {
            if (_Event.Type == UIEventType.Used)
            {
                return;
            }

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (m_Pressed)
            {
                // Both points are taken to screen space and scaled by UICamera.pixelSize before
                // the threshold test; for example, 40 pixels apart with a pixel size of 0.5 gives
                // a distance of 20.
                Vector2 startPoint = UICamera.Camera.WorldToScreenPoint(m_Point);
                Vector2 currentPoint = UICamera.Camera.WorldToScreenPoint(_Event.Position);
                float distance = (startPoint - currentPoint).magnitude * UICamera.pixelSize;
                if (distance > BetsManager.DragChipDistance)
                {
                    // The press is cleared before OnCreate, so Update's hold timer cannot raise
                    // OnCreate a second time for the same press.
                    m_Pressed = false;
                    _Event.Type = UIEventType.Used;

                    if (OnCreate != null)
                    {
                        OnCreate(this, _Event.Position);
                    }

                    CheckTransform();
                }
            }
        }

        private bool Pressed(Vector2 _Point)
        {
            // Only the first hit counts, so the chip is not pressed when another collider is hit
            // first.
            CollisionManager.HitInfo[] hitInfos = m_Camera.RaycastAll(_Point, -1);
            if (hitInfos != null && hitInfos.Length > 0 && hitInfos[0].Collision != null)
            {
                BetChip pressed = hitInfos[0].Collision.gameObject.GetComponent<BetChip>();
                if (pressed != null && pressed == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pressed scale takes precedence over the selected scale.
        /// </summary>
        private void CheckTransform()
        {
            float scale = 1.0f;

            if (m_Pressed)
            {
                scale = 1.3f;
            }
            else
            {
                if (Selected)
                {
                    scale = 1.2f;
                }
            }
            transform.localScale = scale * Vector3.one;
        }

        private void UpdateView()
        {
            if (m_Glow != null)
            {
                m_Glow.SetActive(m_Selected);
            }

            if (m_Selected)
            {
                m_Animation.Play("Glow");
            }
            else
            {
                m_Animation.Stop();
            }

            CheckTransform();
        }

        private void Awake()
        {
            m_Animation = GetComponent<Animation>();
            m_Glow = transform.Find("ChipGlow").gameObject;
        }

        private void Update()
        {
            // Hold timeout: a press at 2.0 s with a delay of 0.5 s fires on the first frame after
            // 2.5 s, and it uses the original touch point.
            if (m_Pressed && (m_DownTime + BetsManager.DragChipDelay < Time.time))
            {
                m_Pressed = false;

                if (OnCreate != null)
                {
                    OnCreate(this, m_Point);
                }

                CheckTransform();
            }
        }

        private void OnDestroy()
        {
            // Removes the three handlers that Init added, so a destroyed chip gets no more
            // touches.
            if (m_Screen.IsNotNULL())
            {
                m_Screen.OnTouchDown -= OnTouchDown;
                m_Screen.OnTouchUp -= OnTouchUp;
                m_Screen.OnTouchMove -= OnTouchMove;
            }
        }
    }
}
