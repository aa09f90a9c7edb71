/*
 * Stores the chip slot layout of each tray place and paints stack colors for all places into one
 * renderer through shader arrays. Each slot index above zero maps to one array element that holds
 * places 0 to 3 in a Vector4 and place 4 in a float, so five places share one material property
 * block. SetChip only records values and raises a flag, and LateUpdate uploads at most once per
 * frame. Awake must run before SetChip, since it sizes the arrays to the longest place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChipsSystem
{
    public class TrayMaster : MonoBehaviour
    {
        [SerializeField]
        private TrayChips[] m_TrayChips;

        /// <summary>
        /// Length of the longest slot array; each color list gets one element per slot.
        /// </summary>
        private int m_MaxLength;

        private bool m_ColorsChanged;

        private readonly List<Vector4> m_Colors = new List<Vector4>();

        private readonly List<float> m_Colors2 = new List<float>();

        private readonly List<Vector4> m_ColorsTemp = new List<Vector4>();

        private readonly List<float> m_Colors2Temp = new List<float>();

        private MaterialPropertyBlock m_Properties;

        private Renderer m_Renderer;

        private void Awake()
        {
            m_Renderer = GetComponent<Renderer>();
            m_Properties = new MaterialPropertyBlock();

            m_MaxLength = -1;
            foreach (TrayChips positions in m_TrayChips)
            {
                m_MaxLength = Mathf.Max(positions.Chips.Length, m_MaxLength);
            }
            for (int i = 0; i < m_MaxLength; i++)
            {
                m_Colors.Add(Vector4.zero);
                m_Colors2.Add(0);
                m_ColorsTemp.Add(Vector4.zero);
                m_Colors2Temp.Add(0);
            }

            // Marks slots 1 to Length of each place with the Unknown type's color.
            for (int i = 0; i < m_TrayChips.Length; i++)
            {
                for (int j = 0; j < m_TrayChips[i].Chips.Length; j++)
                {
                    SetChip(i, j + 1, ChipType.Unknown);
                }
            }
        }

        private void LateUpdate()
        {
            if (m_ColorsChanged && m_Renderer != null)
            {
                m_Properties.SetVectorArray("_Color0123Places", m_ColorsTemp);
                m_Properties.SetFloatArray("_Color4Places", m_Colors2Temp);
                m_Renderer.SetPropertyBlock(m_Properties);
                m_ColorsChanged = false;
            }
        }

        /// <summary>
        /// Indices past the last slot resolve to the last slot.
        /// </summary>
        public Vector3 GetChipPosition(int _Place, int _Index)
        {
            if (_Index >= m_TrayChips[_Place].Chips.Length)
            {
                return GetChipPosition(_Place, m_TrayChips[_Place].Chips.Length - 1);
            }

            return m_TrayChips[_Place].Chips[_Index].Position;
        }

        public Quaternion GetChipRotation(int _Place, int _Index)
        {
            if (_Index >= m_TrayChips[_Place].Chips.Length)
            {
                return GetChipRotation(_Place, m_TrayChips[_Place].Chips.Length - 1);
            }

            return m_TrayChips[_Place].Chips[_Index].Rotation;
        }

        public void Clear(int _Place)
        {
            // Runs to Length inclusive because SetChip indices are one-based and index 0 is
            // ignored there.
            for (int i = 0; i <= m_TrayChips[_Place].Chips.Length; i++)
            {
                SetChip(_Place, i, ChipType.Unknown);
            }
        }

        /// <summary>
        /// Number of slots at a place; PlayerTray uses one less as its Capacity.
        /// </summary>
        public int GetChipsLimit(int _Place)
        {
            return m_TrayChips[_Place].Chips.Length;
        }

        /// <summary>
        /// Index 0 is skipped and the rest shift down by one, so slot 1 is array element 0. A
        /// negative color is stored as 2, and any other is scaled by a fixed factor. _Place picks
        /// the channel, and places above 4 keep the old values.
        /// </summary>
        public void SetChip(int _Place, int _Index, int _Color)
        {
            if (_Index == 0)
            {
                return;
            }

            --_Index;

            float chip = (_Color < 0) ? 2 : _Color * 0.1953125f;
            Vector4 result = m_Colors.Count <= _Index ? Vector4.zero : m_Colors[_Index];
            float result2 = m_Colors2.Count <= _Index ? 0 : m_Colors2[_Index];

            switch (_Place)
            {
                case 0:
                    result.x = chip;
                    break;
                case 1:
                    result.y = chip;
                    break;
                case 2:
                    result.z = chip;
                    break;
                case 3:
                    result.w = chip;
                    break;
                case 4:
                    result2 = chip;
                    break;
            }

            // Both list pairs receive the same values; the Temp lists are what LateUpdate uploads.
            m_Colors[_Index] = result;
            m_ColorsTemp[_Index] = result;
            m_Colors2[_Index] = result2;
            m_Colors2Temp[_Index] = result2;
            m_ColorsChanged = true;
        }

        public void SetChip(int _Place, int _Index, ChipType _ChipType)
        {
            SetChip(_Place, _Index, (int)_ChipType - 1);
        }

        public void InitPositions(TrayChips[] _TrayChipTransforms, Material _Material)
        {
            m_TrayChips = _TrayChipTransforms;
        }
    }
}
