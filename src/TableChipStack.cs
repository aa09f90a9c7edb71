/*
 * Holds an ordered list of chips for one stack on the table, with index 0 as the bottom and the
 * last entry as the top. It offers bulk operations over those chips: visibility, labels, moving
 * chips between cells, transfer to a tray, disposal and vertical position fix-up. Several of these
 * skip chips whose Valid() is false. The methods that move chips through cells loop over a copy of
 * the list, so the loop holds even if the cell calls change this stack.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class TableChipStack : ICloneable
{
    private List<Chip> m_Chips = new List<Chip>();
    public TableChipStack()
    {
        this.m_Chips = new List<Chip>();
    }

    public int Count
    {
        get{
            return this.m_Chips.Count;
        }
    }

    public BccCellType TargetCellType
    {
        get;
        set;
    }

    /// <summary>
    /// Returns the live list, not a copy; the bet update actions read it directly, and later
    /// changes to the stack show up in it.
    /// </summary>
    public List<Chip> GetGeneralList()
    {
        return this.m_Chips;
    }

    public void SetInvisible(bool _Invisible)
    {
        for (int i = 0; i < this.m_Chips.Count; i++)
        {
            Chip c = this.m_Chips[i];
            c.Invisible = _Invisible;
            // Sets both the Invisible flag and the game object's active state, so hidden chips are
            // also deactivated.
            c.gameObject.SetActive(!_Invisible);
        }
    }

    public void SetVisibleTopLabel()
    {
        if(this.m_Chips == null || this.m_Chips.Count < 1)
            return;

        Chip chip = this.m_Chips[this.m_Chips.Count - 1];
        chip.LabelDisabled = false;
    }

    public void SetCell(BaseCell _Cell)
    {
        // A copy is iterated so the loop holds even if the cell calls below change m_Chips. Chips
        // with no owner are added under place index 0, and a null cell simply detaches each chip.
        List<Chip> t = this.m_Chips.ToList();
        for (int i = 0; i < t.Count; i++)
        {
            Chip c = t[i];
            if(!c.Valid())   
                continue;

            if(c.Cell != null)
                c.Cell.RemoveChip(c);

            if(_Cell == null)
                c.Cell = null;
            else
                _Cell.AddChip(c.Owner == null ? 0 : c.Owner.PlaceIndex, c);
        }
    }
    
    public Chip Get(int _Index)
    {
        return this.m_Chips[_Index];
    }

    /// <summary>
    /// Enables the label on the chip highest in world space, not on the last chip in the list. The
    /// search starts from chip 0's height and index even if chip 0 is not valid.
    /// </summary>
    public void EnableLableTopChip()
    {
        if(this.m_Chips.Count < 1)
            return;

        int topIndex = 0;
        float y = this.m_Chips[0].transform.position.y;
        for (int i = 0; i < this.m_Chips.Count; i++)
        {
            Chip c = this.m_Chips[i];
            if(!c.Valid())
                continue;

            float y2 = c.transform.position.y;
            if(y2 > y)
            {
                y = y2;
                topIndex = i;
            }
        }

        this.m_Chips[topIndex].LabelDisabled = false;
    }

    public void Clear()
    {
        this.m_Chips.Clear();
    }

    public void SetParent(Transform _Parent)
    {
        for (int i = 0; i < this.m_Chips.Count; i++)
        {
            Chip c = this.m_Chips[i];
            if(!c.Valid())
                continue;

            this.m_Chips[i].transform.parent = _Parent;
        }
    }

    public void Add(Chip _Chip)
    {
        this.m_Chips.Add(_Chip);
    }

    public bool Remove(Chip _Chip)
    {
        return this.m_Chips.Remove(_Chip);
    }

    public void Utilize()
    {
        // Valid chips are utilized from a copy, and then the list is emptied, so invalid entries
        // are dropped as well.
        List<Chip> t = this.m_Chips.ToList();
        foreach (Chip ch in t)
        {
            if(!ch.Valid())
                continue;

            ch.Utilize();
        }
        this.m_Chips.Clear();
    }

    /// <summary>
    /// If the bottom chip sits below _MinY, every chip is shifted up by the gap. Example: a bottom
    /// chip at 0.2 with _MinY 0.5 gives dif -0.3, so all chips rise by 0.3.
    /// </summary>
    public void FixYPosition(float _MinY)
    {
        if(this.m_Chips.Count > 0)
        {
            float dif = this.m_Chips[0].transform.position.y - _MinY;
            if(dif < 0.0f)
            {
                foreach (Chip c in this.m_Chips)
                    c.transform.position -= dif * Vector3.up;
            }
        }
    }

    public Chip BottomChip()
    {
        if(this.m_Chips.Count == 0)
            return null;
        return this.m_Chips[0];
    }

    public Chip TopChip()
    {
        if(this.m_Chips.Count == 0)
            return null;
        return this.m_Chips[this.m_Chips.Count - 1];
    }

    public void SetLabelTextFoStack(ChipStore _ChipStore)
    {
        if(this.m_Chips == null || this.m_Chips.Count == 0)
            return;

        // The label text for the whole stack is placed on the top chip.
        string text = _ChipStore.GetTextForStackLabel(this.m_Chips);
        this.m_Chips[this.m_Chips.Count - 1].SetText(text);
    }

    /// <summary>
    /// Each valid chip is hidden and removed, and a chip of the same owner and type is appended to
    /// the tray; the list itself is not cleared.
    /// </summary>
    public void AddChipToTheTray(IChipTray _Tray)
    {
        for (int i = 0; i < this.m_Chips.Count; i++)
        {
            Chip c = this.m_Chips[i];
            if(!c.Valid())
                continue;
            c.Invisible = true;
            c.LabelDisabled = true;
            c.Remove();
            _Tray.AddChipInTheEnd(c.Owner, c.Type, false, false);
        }
    }

    public void RemoveAllChips()
    {
        for (int i = 0; i < this.m_Chips.Count; i++)
        {
            Chip c = this.m_Chips[i];
            c.Remove();
        }
    }

    /// <summary>
    /// Both lists are copied first, and all chips leave their cells before any are added crosswise,
    /// so neither cell takes the other's chips while its own are still being removed.
    /// </summary>
    public void SwapWith(TableChipStack _WithStack, BaseCell _Cell, BaseCell _WithCell)
    {
        List<Chip> own = this.m_Chips.ToList();
        List<Chip> with = _WithStack.m_Chips.ToList();

        for (int i = 0; i < own.Count; i++)
        {
            Chip c = own[i];
            _Cell.RemoveChip(c);
        }

        for (int i = 0; i < with.Count; i++)
        {
            Chip c = with[i];
            _WithCell.RemoveChip(c);
        }

        for (int i = 0; i < with.Count; i++)
        {
            Chip c = with[i];
            _Cell.AddChip(c.Owner == null ? 0 : c.Owner.PlaceIndex, c);
        }

        for (int i = 0; i < own.Count; i++)
        {
            Chip c = own[i];
            _WithCell.AddChip(c.Owner == null ? 0 : c.Owner.PlaceIndex, c);
        }
    }

    /// <summary>
    /// Shallow copy: the new stack holds the same Chip objects in a separate list.
    /// </summary>
    public object Clone()
    {
        TableChipStack s = new TableChipStack();
        s.m_Chips.AddRange(this.m_Chips);
        return s;
    }
}
