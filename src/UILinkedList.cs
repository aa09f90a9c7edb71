/*
 * Stacks its active children one after another along one axis and resizes itself to fit them. Each
 * linked child's size change calls CommitChanges. That call reruns SortByOrder, then bounds this
 * node to its children along the stacking axis while keeping its current extent on the other axis.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILinkedList : UINode
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    private Direction m_Direction;

    public static UILinkedList Create(UINode _Group, string _ID, Rect _Rect, Direction _Direction)
    {
        UILinkedList linkedList = UITools.CreateObject<UILinkedList>(_Group, _ID);
        linkedList.Create(_Rect, _Direction);
        return linkedList;
    }

    public void Create(Rect _Rect, Direction _Direction)
    {
        base.Create(_Rect);
        m_Direction = _Direction;
        OptimizeStrategy = UIOptimizeStrategy.Parallel;
    }

    public void SortByOrder()
    {
        // Positions accumulate in the order GetChilds returns. Inactive children are skipped and
        // take no space.
        float position = 0f;
        List<UINode> childs = GetChilds();
        foreach (UINode item in childs)
        {
            if (!item.IsActiveSelf)
            {
                continue;
            }
            Rect rect = item.Rect;
            switch (m_Direction)
            {
            case Direction.Horizontal:
                // In horizontal mode a zero-width child is still placed but adds nothing. In
                // vertical mode a child needs a positive height, so a zero-height child keeps its
                // old y.
                if (rect.width >= 0f)
                {
                    rect.x = position;
                    item.Rect = rect;
                    position += rect.width;
                }
                break;
            case Direction.Vertical:
                if (rect.height > 0f)
                {
                    rect.y = position;
                    item.Rect = rect;
                    position += rect.height;
                }
                break;
            }
        }
    }

    public override void LinkChild(UINode _Child)
    {
        base.LinkChild(_Child);
        // Every link adds this handler, so resizing any linked child restacks the whole list.
        _Child.OnChangeSize += CommitChanges;
    }

    public void CommitChanges()
    {
        SortByOrder();
        switch (m_Direction)
        {
        case Direction.Horizontal:
            // The seed bounds fix y at the node's current yMin and yMax. They start x at the
            // opposite extremes, so only the children's rects can set the horizontal extent.
            ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, RectInLCS.yMin), new Vector2(float.MinValue, RectInLCS.yMax));
            break;
        case Direction.Vertical:
            ApplyBoundChildRectToSelf(new Vector2(RectInLCS.xMin, float.MaxValue), new Vector2(RectInLCS.xMax, float.MinValue));
            break;
        }
    }
}
