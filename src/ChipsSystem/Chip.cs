/*
 * A single chip object. It keeps its type, cost and owner, and mirrors them on a text label and on
 * the renderer's material properties. Init must run first: it creates the renderer reference and
 * property block that Visible, Alpha and the shader setup use. The public rotation properties hide
 * a separate spin about the chip's up axis. That spin is set through AngleAxisUp and kept when the
 * outward rotation is reassigned. Appearance is chosen by offsetting texture coordinates. The row
 * comes from the owner's chip colour or else from the chip type, and a column and line shift mark
 * owned chips.
 */
using System;
using UnityEngine;

namespace ChipsSystem
{
    public class Chip : MonoBehaviour
    {
        /// <summary>
        /// Used as the UV step between colour rows. It is also the X offset applied to chips drawn
        /// with a player colour.
        /// </summary>
        private const float CHIP_OFFSET = 0.1953125f;
        private const float LINE_OFFSET = 0.025390625f;
        private bool m_Visible = true;
        private PlayerAvatar m_Player;
        private long m_Cost;
        private ChipType m_Type;
        private bool m_HasLabel;
        private float m_AngleAxisUp;
        /// <summary>
        /// Spin about the up axis, applied on top of any rotation set through Rotation or
        /// LocalRotation.
        /// </summary>
        private Quaternion m_LocalRotation;
        private float m_NormalHeight;
        [SerializeField] private TextMesh m_Label;

        private MaterialPropertyBlock m_Properties;
        private Renderer m_Renderer;
        private float m_Alpha;

        public Chip()
        {
        }

        //-------------------------------Properties-------------------------

        public bool HasLabel
        {
            // Starts false, so the label stays hidden after Init until this is set.
            get
            {
                return m_HasLabel;
            }
            set
            {
                if (m_HasLabel != value)
                {
                    m_HasLabel = value;
                    if (m_Label != null)
                    {
                        m_Label.gameObject.SetActive(HasLabel);
                    }
                }
            }
        }
        public PlayerAvatar Player
        {
            get
            {
                return m_Player;
            }
            // Always refreshes the label text, even when the same player is assigned again.
            set
            {
                m_Player = value;
                if (m_Label != null)
                {
                    m_Label.text = ChipUtils.GetChipText(Player,Cost);
                }
            }
        }
        public long Cost
        {
            get
            {
                return m_Cost;
            }
            set
            {
                // Rewrites the label only when the value changes.
                if (m_Cost != value)
                {
                    m_Cost = value;
                    if (m_Label != null)
                    {
                        m_Label.text = ChipUtils.GetChipText(Player, Cost);
                    }
                }
            }
        }
        public ChipType Type
        {
            get
            {
                return m_Type;
            }
        }
        public Transform Parent
        {
            get
            {
                return transform.parent;
            }
            set
            {
                transform.parent = value;
            }
        }
        public Vector3 Position
        {
            get
            {
                return transform.position;
            }
            set
            {
                transform.position = value;
            }
        }
        public Quaternion Rotation
        {
            get
            {
                // Strips the spin so callers see only the outward rotation they set. The setter
                // adds the spin back.
                return transform.rotation * Quaternion.Inverse(m_LocalRotation);
            }
            set
            {
                transform.rotation = value * m_LocalRotation;
            }
        }
        public float Scale
        {
            get
            {
                return transform.localScale.x;
            }
            set
            {
                transform.localScale = value * Vector3.one;
            }
        }
        public Vector3 LocalPosition
        {
            get
            {
                return transform.localPosition;
            }
            set
            {
                transform.localPosition = value;
            }
        }
        public Quaternion LocalRotation
        {
            get
            {
                return transform.localRotation * Quaternion.Inverse(m_LocalRotation);
            }
            set
            {
                transform.localRotation = value * m_LocalRotation;
            }
        }
        public float AngleAxisUp
        {
            get
            {
                return m_AngleAxisUp;
            }
            set
            {
                // Reads the outward rotation before changing the spin, then reassigns it. The chip
                // therefore turns about its own up axis while its overall orientation stays the
                // same.
                Quaternion rot = this.Rotation;
                m_AngleAxisUp = value;
                this.m_LocalRotation = Quaternion.AngleAxis(AngleAxisUp, Vector3.up);
                this.Rotation = rot;
            }
        }
        public bool Visible
        {
            get
            {
                return m_Visible;
            }
            set
            {
                m_Visible = value;
                m_Renderer.enabled = Visible;
            }
        }
        public float Height
        {
            get
            {
                // Example: CHIP_HEIGHT 0.04 at scale 0.5 gives 0.02.
                return m_NormalHeight * Scale;
            }
        }

        public float Alpha
        {
            get { return m_Alpha; }
            set
            {
                // Skips near-equal values so the property block is not re-sent to the renderer for
                // no visible change.
                if (!Mathf.Approximately(value, m_Alpha))
                {
                    m_Alpha = value;
                    m_Properties.SetFloat("_Alpha", m_Alpha);
                    m_Renderer.SetPropertyBlock(m_Properties);
                }
            }
        }

        //------------------------------------------------------------------

        public void Init(ChipType _Type, long _Cost, PlayerAvatar _Player, float _ChipScale, float _NormalHeight, float _CharSize)
        {
            // Reset before Rotation is assigned below, because that setter multiplies by this
            // spin.
            m_LocalRotation = Quaternion.identity;
            m_Renderer = GetComponent<MeshRenderer>();
            m_Properties = new MaterialPropertyBlock();

            m_Type = _Type;
            m_Cost = _Cost;
            m_Player = _Player;
            m_NormalHeight = _NormalHeight;

            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            Scale = _ChipScale;
            m_Label.characterSize = _CharSize;
            m_Label.text = ChipUtils.GetChipText(Player, Cost);
            m_Label.gameObject.SetActive(HasLabel);
            // Runs last, after type, player and visibility are known, since it reads all of them
            // to pick the texture cell.
            InitMesh();
        }
        public void Utilize()
        {
            Destroy(this.gameObject);
        }

        private void InitMesh()
        {
            m_Renderer.enabled = Visible;

            // A player colour above zero takes priority, and its row is that colour minus one.
            // Example: ChipColor 3 gives row 2. Without a player colour, the chip type value minus
            // one is used.
            int color = Player != null && Player.ChipColor > 0 ? Player.ChipColor - 1 : (int)Type - 1;
            bool inactive = Player != null && Player.ChipColor > 0;
            m_Alpha = 1.0f;
            SetAttribute(color, inactive, m_Alpha);

        }

        private void SetAttribute(int _Color, bool _Opponent, float _Alpha)
        {
            m_Properties.SetFloat("_UVOffsetX", _Opponent ? CHIP_OFFSET : 0.0f);
            // Example: row 2 of a player-coloured chip gives a Y offset of 2 × CHIP_OFFSET +
            // LINE_OFFSET and an X offset of CHIP_OFFSET.
            m_Properties.SetFloat("_UVOffsetY", _Color * CHIP_OFFSET + (_Opponent ? LINE_OFFSET : 0.0f));
            m_Properties.SetFloat("_Alpha", _Alpha);
            m_Renderer.SetPropertyBlock(m_Properties);
        }
    }
}
