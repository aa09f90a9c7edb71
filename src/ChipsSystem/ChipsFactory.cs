/*
 * Creates chips and chip stacks from loaded prefabs and parents them. Each instance takes the
 * factory's layer and is initialised with a shared label character size. Init must be called
 * first, because it stores the cost provider and derives that size from the longest compact cost
 * string across all ChipType values. The size scales with label length so longer amounts get
 * smaller text.
 */
using System;
using UnityEngine;

namespace ChipsSystem
{
    public class ChipsFactory : MonoBehaviour
    {
        public const float CHIP_HEIGHT = 0.04f;

        private IChipInfoProvider m_Provider;
        private float m_CharSize;

        public ChipsFactory()
        {
        }

        //----------------------------------------------------------------

        public IChipInfoProvider Provider
        {
            get { return m_Provider; }
        }

        //----------------------------------------------------------------

        public void Init(IChipInfoProvider _Provider)
        {
            m_Provider = _Provider;
            m_CharSize = GetLabelCharSize(GetMaxLength(_Provider), 0.35f);
        }

        public Chip InstantiateChip(ChipType _Type, PlayerAvatar _Player, float _ChipScale = 1.0f)
        {
            // Takes the cost from the provider for this type, then uses the explicit-cost
            // overload.
            return InstantiateChip(_Type, m_Provider.GetChipCostByType(_Type), _Player, _ChipScale);
        }

        public Chip InstantiateChip(ChipType _Type, long _Cost, PlayerAvatar _Player, float _ChipScale = 1.0f)
        {
            // Create new instance
            GameObject instance = (GameObject)Instantiate(ResourceManager.Load("ChipInstance"));
            instance.transform.parent = transform;
            instance.SetLayer(gameObject.layer, true);
            // Create and init chip
            Chip chip = instance.GetComponent<Chip>();
            chip.Init(_Type, _Cost, _Player, _ChipScale, CHIP_HEIGHT, m_CharSize);
            return chip;
        }

        public ChipStack InstantiateStack(Transform _Parent, Vector3 _Position, Quaternion _Rotation, int _ChipsLimit,
            IChipExchanger _Exchanger, float _ChipScale, ChipStack.GetLabelValue _GetLabelValue = null,
            Comparison<Chip> _SortComparator = null)
        {
            // Create new instance
            GameObject instance = (GameObject)Instantiate(ResourceManager.Load("ChipStack"));
            instance.transform.parent = _Parent;
            instance.SetLayer(gameObject.layer, true);
            // Create and init chip stack
            ChipStack stack = instance.GetComponent<ChipStack>();
            stack.Init(this, _Position, _Rotation, _ChipsLimit, _Exchanger, _ChipScale, m_CharSize, _GetLabelValue, _SortComparator);
            return stack;
        }

        private static int GetMaxLength(IChipInfoProvider _Provider)
        {
            int maxLen = 0;
            // Scans every ChipType value to find the longest label any standard chip will need.
            foreach (ChipType type in Enum.GetValues(typeof(ChipType)))
            {
                string str = Utility.CashToCompactString(_Provider.GetChipCostByType(type));
                if (str.Length > maxLen)
                {
                    maxLen = str.Length;
                }
            }
            return maxLen;
        }

        private static float GetLabelCharSize(int _MaxLen, float _BaseCharacterSize)
        {
            const float baseLen = 3.5f;

            float range = _BaseCharacterSize;
            // Shrinks text by CHIP_HEIGHT per character beyond 3.5 and grows it below that.
            // Example: a 5-character maximum gives 0.35 + 0.04 × (3.5 − 5) = 0.29, and a
            // 3-character maximum gives 0.37.
            float mod = CHIP_HEIGHT * (baseLen - _MaxLen);
            return range + mod;
        }
    }
}
