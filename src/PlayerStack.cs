/*
 * Keeps the chips placed on one spot and manages the pooled visual stack that draws them. While
 * the spot is shown and has chips, a stack is taken from the creator callback; otherwise it is
 * handed back through the utilize callback. Add, Remove, Clear, Show and Hide raise the Invalid
 * flag, and CheckSize raises StackChagned, for outside code to read and reset. UpdateStack chooses
 * up to the chip limit of visible chips, shared among owners by value, and passes their count and
 * colours to the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerStack
{
    TableChipStack m_Chips = new TableChipStack();
    private ChipCreatorManager.ChipStack m_Stack;
    /// <summary>
    /// Called on demand to obtain a stack. The matching callback below returns it once it is no
    /// longer needed.
    /// </summary>
    private Func<ChipCreatorManager.ChipStack> m_StackCreator;
    private Action<ChipCreatorManager.ChipStack> m_UtilizeStack;
    private Func<List<Chip>, string> m_GetTextForChips;
    private Func<List<Chip>, GameObject> m_LabelCreator;
    /// <summary>
    /// Maps a chip's index in the list to its world position. Remove uses it to close gaps.
    /// </summary>
    private Func<int, Vector3> m_GetChipPos;

    /// <summary>
    /// Maximum number of chips GetVisibleChips hands to the stack.
    /// </summary>
    private int m_ChipsLimit;

    public bool CanShow { get; private set; }
    public GameObject Label { get; private set; }

    public TableChipStack Chips { get { return m_Chips; } }
    public int Count { get { return m_Chips.Count; } }
    public ChipCreatorManager.ChipStack Stack { get { return m_Stack; } }
    public bool Invalid { get; set; }
    public bool StackChagned { get; set; }
    public float Phase { get; set; }
    public int Place { get; set; }
    /// <summary>
    /// Reading Tilt creates a stack when none exists, even while CanShow is false.
    /// </summary>
    public Vector3 Tilt
    {
        get
        {
            if (Stack == null)
            {
                InitStack();
            }

            return Stack.Tilt;
        }
    }

    /// <summary>
    /// Sums the values of non-null chips in a long, so large totals do not wrap as an int would.
    /// </summary>
    public long Cost
    {
        get
        {
            var _Sum = 0L;
            var _Chips = m_Chips.GetGeneralList();
            foreach (var chip in _Chips)
            {
                if (chip != null)
                {
                    _Sum += chip.Cost;
                }
            }

            return _Sum;
        }
    }

    public PlayerStack(Func<ChipCreatorManager.ChipStack> _StackCreator, Action<ChipCreatorManager.ChipStack> _UtilizeStack, Func<List<Chip>, string> _GetTextForChips,
                       Func<List<Chip>, GameObject> _LabelCreator, Func<int, Vector3> _GetChipPos, int _ChipsLimit)
    {
        // Starts fully faded in. InitStack reapplies Phase to every stack it creates or keeps.
        Phase = 1f;
        m_StackCreator = _StackCreator;
        m_UtilizeStack = _UtilizeStack;
        m_GetTextForChips = _GetTextForChips;
        m_LabelCreator = _LabelCreator;
        m_GetChipPos = _GetChipPos;
        m_ChipsLimit = _ChipsLimit;
    }

    /// <summary>
    /// When asked to reposition, each remaining chip is given the position for its new index.
    /// Removing index 1 of three chips moves the old index 2 to position 1. Unlike Add, this does
    /// not call CheckSize, so an emptied spot keeps its stack until CheckSize, Show or Hide runs.
    /// </summary>
    public bool Remove(Chip _Chip, bool _InvalidateChipsPos = false)
    {
        if (m_Chips.Remove(_Chip))
        {
            if (_InvalidateChipsPos)
            {
                for (var i = 0; i < m_Chips.Count; ++i)
                {
                    var _Chip2 = m_Chips.GetGeneralList()[i];
                    var _Pos = m_GetChipPos(i);
                    _Chip2.SetPos(_Pos);
                }
            }

            SetInvalid();
            return true;
        }

        return false;
    }

    public void Add(Chip _Chip)
    {
        m_Chips.Add(_Chip);
        SetInvalid();
        CheckSize();
    }
    public Quaternion GetInputRot()
    {
        // The quaternion on the right is applied first, so the input is turned -90° about X and
        // then by the stack's tilt.
        return Quaternion.Euler(Tilt) * Quaternion.Euler(-90f, 0f, 0f);
    }

    public bool ThereAreOnlyOwnChips()
    {
        // Also true for an empty list, because Find then returns null.
        return Chips.GetGeneralList().Find(_Obj => _Obj.Owner == null || _Obj.Owner.Info.ID != Account.instance.ID) == null;
    }

    public List<Chip> GetChipsByOwner(ulong _PlayerId)
    {
        var _Chips = new List<Chip>();
        var _Enum = Chips.GetGeneralList().GetEnumerator();
        while (_Enum.MoveNext())
        {
            var chip = _Enum.Current;

            if (chip == null)
            {
                continue;
            }

            if (chip.Owner == null)
            {
                continue;
            }

            if (chip.Owner.Info.ID == _PlayerId)
            {
                _Chips.Add(chip);
            }
        }

        return _Chips;
    }
    public List<Chip> GetActiveChips()
    {
        var _Chips = new List<Chip>();
        var _Enum = Chips.GetGeneralList().GetEnumerator();
        while (_Enum.MoveNext())
        {
            var chip = _Enum.Current;

            if (chip == null)
            {
                continue;
            }

            if (chip.IsEnabled)
            {
                _Chips.Add(chip);
            }
        }

        return _Chips;
    }

    /// <summary>
    /// With no chips, Show creates no stack. The phase is then only stored and is applied later by
    /// InitStack.
    /// </summary>
    public void Fade(float _Phase)
    {
        Phase = _Phase;

        if (m_Stack == null)
        {
            Show();
        }

        if (m_Stack != null)
        {
            m_Stack.Fade(_Phase);
        }
    }

    public void Clear()
    {
        // The loop ends only as each Chip.Remove takes that chip out of this list.
        while (m_Chips.Count != 0)
        {
            m_Chips.GetGeneralList()[0].Remove();
        }

        CheckSize();
        SetInvalid();
    }

    public void Hide()
    {
        CanShow = false;
        Utilize();
        SetInvalid();
    }

    public void Show()
    {
        CanShow = true;
        CheckSize();
        SetInvalid();
    }

    public void UpdateChipPos()
    {
        foreach (var chip in m_Chips.GetGeneralList())
        {
            if (chip != null)
            {
                chip.DoUpdate();
            }
        }
    }

    /// <summary>
    /// The first call creates the label, and later calls only rewrite its TextMesh text. With no
    /// stack, the new label is destroyed at once. Unity's overloaded null check then treats Label
    /// as null, so the next call creates it again.
    /// </summary>
    public void InvalidateLabel()
    {
        if (m_GetTextForChips == null || m_LabelCreator == null)
        {
            return;
        }

        var _Chips = Chips.GetGeneralList();
        if (Label == null)
        {
            Label = m_LabelCreator(_Chips);
        }
        else
        {
            Label.GetComponent<TextMesh>().text = m_GetTextForChips(_Chips);
        }

        if (Label != null)
        {
            if (m_Stack != null)
            {
                m_Stack.Label = Label;
            }
            else
            {
                MonoBehaviour.DestroyImmediate(Label);
            }
        }
    }

    public void CheckSize()
    {
        if (m_Chips.Count > 0 && CanShow)
        {
            InitStack();
        }
        else
        {
            Utilize();
        }

        // Set on every call, whether or not the stack changed.
        StackChagned = true;
    }

    public void UpdateStack(Vector3 _Pos)
    {
        if (m_Stack == null)
        {
            return;
        }

        var _List = GetVisibleChips();
        // Only the X and Z of the position are passed on.
        m_Stack.SetAttribs(_Pos.x, _Pos.z, _List.Count, m_Stack.ChipsToColors(_List));
    }

    /// <summary>
    /// At or under the limit, all non-null chips are returned, with chips of non-account owners
    /// first and the account's own chips last. Over the limit, owner groups are sorted by total
    /// value, cheapest first. Each group gets a share of the remaining slots in proportion to its
    /// value. Example: limit 10, group A worth 100 with 3 chips, group B worth 900 with 20 chips. A
    /// gets 10*100/1000 = 1. B gets (10-1)*900/(1000-100) = 9, for 10 in all.
    /// </summary>
    private List<Chip> GetVisibleChips()
    {
        var _Res = new List<Chip>();
        var _Chips = m_Chips.GetGeneralList();
        var _ActiveChipsCount = _Chips.Count(_Chip => _Chip != null);
        var _ChipsCost = _Chips.Sum(_Chip => _Chip != null ? _Chip.Cost : 0);

        if (_ActiveChipsCount <= m_ChipsLimit)
        {
            _Res.AddRange(_Chips.FindAll(_Chip => _Chip != null && (_Chip.Owner == null || !_Chip.Owner.Info.IsAccount)));
            _Res.AddRange(_Chips.FindAll(_Chip => _Chip != null && _Chip.Owner != null && _Chip.Owner.Info.IsAccount));
        }
        else
        {
            var _Groups = _Chips.FindAll(_Chip => _Chip != null).GroupBy(_Chip => _Chip.Owner != null ? _Chip.Owner.Info : null, _Chip => _Chip, (_PlayerInfo, _GroupChips) =>
            {
                return new { PlayerInfo = _PlayerInfo, Chips = _GroupChips.ToList() };
            });
            var _OwnerChips = _Groups.OrderBy(_Group => _Group.Chips.Sum(_Chip => _Chip.Cost)).ToList();

            // Keyed by owner ID (0 for the chips with no owner), so the chip counts assume distinct
            // owner groups have distinct IDs.
            var _Chips2Leave = new Dictionary<ulong, int>();
            var _LeavedChipsCount = 0;
            var _LeavedChipsCost = 0L;
            var _Num = 0;
            for (var i = 0; i < _OwnerChips.Count; ++i)
            {
                var _OwnerChip = _OwnerChips[i];
                var _OthersChipsCount = _OwnerChips.Skip(i + 1).Sum(_OwnerChips2 => _OwnerChips2.Chips.Count);
                var _CurOwnerChipsCost = _OwnerChip.Chips.Sum(_Chip => _Chip.Cost);

                // The integer division truncates toward zero. Max(1, ...) below keeps every group
                // from getting zero chips.
                var _Num2Leave = Convert.ToInt32((m_ChipsLimit - _LeavedChipsCount) * _CurOwnerChipsCost / (_ChipsCost - _LeavedChipsCost));
                _Num2Leave = Math.Max(1, _Num2Leave);

                    // If the later groups hold too few chips to fill what remains of the limit,
                    // this group must take the difference.
                    _Num2Leave = Math.Max(_Num2Leave, (m_ChipsLimit - _LeavedChipsCount) - _OthersChipsCount);

                // No group can show more chips than it has.
                _Num2Leave = Math.Min(_Num2Leave, _OwnerChip.Chips.Count);

                    // Keeps one slot in reserve for each group still to be handled. In the
                    // example, A is capped at 10 - 1 = 9.
                    _Num2Leave = Math.Min(_Num2Leave, (m_ChipsLimit - _LeavedChipsCount) - (_Groups.Count() - (_Num + 1)));

                _Chips2Leave[_OwnerChip.PlayerInfo != null ? _OwnerChip.PlayerInfo.ID : 0] = _Num2Leave;

                _LeavedChipsCost += _CurOwnerChipsCost;
                _LeavedChipsCount += _Num2Leave;
                ++_Num;
            }

            var _OtheOwnerChips = _Groups.Where(_Group => _Group.PlayerInfo == null || !_Group.PlayerInfo.IsAccount);
            var _Enum = _OtheOwnerChips.GetEnumerator();
            while (_Enum.MoveNext())
            {
                var _OwnerChip = _Enum.Current;
                var _Num2Leave = _Chips2Leave[_OwnerChip.PlayerInfo != null ? _OwnerChip.PlayerInfo.ID : 0];
                // Takes the last Num2Leave chips of the group, keeping the order they had in the
                // list.
                _Res.AddRange(_OwnerChip.Chips.Skip(_OwnerChip.Chips.Count - _Num2Leave).Take(_Num2Leave));
            }

            // The account's group is added after all others, so its chips always end the result.
            var _AccOwnerChip = _Groups.FirstOrDefault(_Group => _Group.PlayerInfo != null && _Group.PlayerInfo.IsAccount);
            if (_AccOwnerChip != null)
            {
                var _Num2Leave = _Chips2Leave[_AccOwnerChip.PlayerInfo.ID];
                _Res.AddRange(_AccOwnerChip.Chips.Skip(_AccOwnerChip.Chips.Count - _Num2Leave).Take(_Num2Leave));
            }
        }

        return _Res;
    }

    private void Utilize()
    {
        // With no utilize callback, the stack is kept instead of being dropped.
        if (m_Stack == null || m_UtilizeStack == null)
        {
            return;
        }

        m_UtilizeStack(m_Stack);
        // Clearing the reference lets CheckSize or InitStack fetch a fresh stack later.
        m_Stack = null;

        if (Label != null)
        {
            MonoBehaviour.DestroyImmediate(Label);
        }
    }

    private void InitStack()
    {
        if (m_Stack == null)
        {
            m_Stack = m_StackCreator();
            // A newly fetched stack is reset to zero height before use.
            m_Stack.SetHeight(0, null);
            SetInvalid();
        }

        m_Stack.Fade(Phase);
    }

    private void SetInvalid()
    {
        Invalid = true;
    }
}
