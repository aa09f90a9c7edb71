/*
 * Draws a rectangular mask mesh whose stencil material hides controls that sit below it in Z
 * order, and keeps the draw order of all masks in line. Every instance takes a unique index from a
 * shared static pool of 1 to 255, passes it to the stencil shader and returns it on destroy. Each
 * frame, Begin clears every mask's use count, callers mark masks with Use, and End sorts the
 * active masks by Z and sets each material's render queue. The mesh follows the holder node's
 * rectangle and is rebuilt whenever its size changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 此物件可以控制遮罩,讓ZOrder在它之下的控件不可見
/// </summary>
public class UIClipArea : MonoBehaviour
{
    /// <summary>
    /// 最大遮罩數量
    /// </summary>
    public const int MAX_NUM_CLIP_AREAS = 255;

    /// <summary>
    /// 可用索引
    /// </summary>
    private static Queue<int> m_Indices;

    /// <summary>
    /// 所有遮罩物件
    /// </summary>
    private static List<UIClipArea> m_ClipAreas;

    /// <summary>
    /// 編號
    /// </summary>
    public int Index { get { return m_Index; } }

    /// <summary>
    /// 節點
    /// </summary>
    private UINode m_Holder;

    /// <summary>
    /// 材質
    /// </summary>
    private Material m_Material;

    /// <summary>
    /// 網格過濾器
    /// </summary>
    private MeshFilter m_MeshFilter;

    /// <summary>
    /// 網格渲染器
    /// </summary>
    private MeshRenderer m_MeshRenderer;

    /// <summary>
    /// 編號
    /// </summary>
    private int m_Index;

    /// <summary>
    /// 引用次數
    /// </summary>
    private int m_Refs;

    /// <summary>
    /// 優先
    /// </summary>
    private bool m_First;

    /// <summary>
    /// 執行順序
    /// </summary>
    private int m_Queue = -1;

    /// <summary>
    /// 靜態構建式
    /// </summary>
    static UIClipArea()
    {
        m_Indices = new Queue<int>();
        m_ClipAreas = new List<UIClipArea>();
        // Only 1 to 255 are ever queued, so an m_Index of 0 means that no index was taken.
        for (int i = 1; i <= MAX_NUM_CLIP_AREAS; ++i)
        {
            m_Indices.Enqueue(i);
        }
    }

    /// <summary>
    /// 喚醒時
    /// </summary>
    void Awake()
    {
        // 紀錄物件
        m_Holder = GetComponent<UINode>();
        // Subscribing to size changes keeps the mask quad matched to the node's rectangle.
        if (m_Holder.IsNotNULL())
        {
            m_Holder.OnChangeSize += this.UpdateMesh;
            m_Holder.Thickness = 1;
        }

		// 加入列表
		if (!m_ClipAreas.Contains(this))
		{
			m_ClipAreas.Add(this);
		}

        // 取得索引
        if (m_Indices.Count > 0)
        {
            // The queue is first in, first out, so a returned index is reused only after all the
            // others.
            m_Index = m_Indices.Dequeue();
        }
        else
        {
            // With the pool empty, m_Index stays 0 and the message reports 256 areas.
            Print.LogError("Unsupported number of clip areas: " + (UIClipArea.MAX_NUM_CLIP_AREAS + 1));
        }

        // 建立材質
        m_Material = new Material(Shader.Find("UI/Stencil"));
        // The stencil shader gets this area's index through _ClipMask, so each mask writes its own
        // value.
        m_Material.SetInt("_ClipMask", m_Index);
        // Builds the mesh once now, because no size change event has fired yet.
        UpdateMesh();
    }

    /// <summary>
    /// 刪除時
    /// </summary>
    void OnDestroy()
    {
        if (m_Holder.IsNotNULL())
        {
            // Unsubscribing stops the node from calling UpdateMesh on a destroyed component.
            m_Holder.OnChangeSize -= this.UpdateMesh;
        }

		// 刪除列表
		if (this != null)
		{
			m_ClipAreas.Remove(this);
		}

        // 返還索引
        if (m_Index != 0)
        {
            // Hands the index back to the pool for later areas; 0 is skipped because it was never
            // taken.
            m_Indices.Enqueue(m_Index);
        }
    }

    /// <summary>
    /// 使用
    /// </summary>
    public void Use()
    {
        // Counts uses since the last Begin; UpdateQueue treats a count of zero as the
        // first-priority case.
        ++m_Refs;
    }

    /// <summary>
    /// 開始
    /// </summary>
    public static void Begin()
    {
        foreach(UIClipArea _Clip in m_ClipAreas)
        {
            // Begin must run before the frame's Use calls, or the counts from earlier frames would
            // carry over.
            _Clip.m_Refs = 0;
        }
    }

    /// <summary>
    /// 結束
    /// </summary>
    public static void End()
    {
        // Destroyed or inactive areas are left out, and the rest are sorted by ascending world Z,
        // so each one's list position becomes its queue slot; with Z values of 5, 1 and 3, the
        // area at Z 1 gets 0, at Z 3 gets 1 and at Z 5 gets 2.
        List<UIClipArea> _List = new List<UIClipArea>();
        foreach (UIClipArea _Clip in m_ClipAreas)
        {
            if (_Clip != null && _Clip.gameObject.activeInHierarchy)
            {
                _List.Add(_Clip);
            }
        }
        _List.Sort((_UIClipArea_X, _UIClipArea_Y) =>
        {
            return _UIClipArea_X.transform.position.z.CompareTo(_UIClipArea_Y.transform.position.z);
        });
        for (int i = 0; i < _List.Count; ++i)
        {
            _List[i].UpdateQueue(i);
        }
    }

    /// <summary>
    /// 更新執行順序
    /// </summary>
    private void UpdateQueue(int _Queue)
    {
        // Example: an area with no uses gets 1744 whatever its position, and a used area at
        // position 2 gets 1745 + 2 = 1747; the early return skips reassigning the material when
        // nothing changed.
        bool _First = (m_Refs == 0);
        if (this.m_Queue == _Queue && _First == m_First)
        {
            return;
        }
        this.m_Queue = _Queue;
        this.m_First = _First;
        if (m_Material != null)
        {
            m_Material.renderQueue = m_First ? 1744 : 1745 + m_Queue;
        }
    }

    /// <summary>
    /// 更新網格
    /// </summary>
    private void UpdateMesh()
    {
        if (m_Holder.IsNULL())
        {
            return;
        }

        Rect _Rect = m_Holder.RectInLCS;
        // A rectangle with zero width or height removes the mesh components instead of drawing an
        // empty quad.
        if (_Rect.width != 0 && _Rect.height != 0)
        {
            // 建立物件
            if (m_MeshFilter == null)
            {
                m_MeshFilter = this.gameObject.AddComponent<MeshFilter>();
            }
            if (m_MeshRenderer == null)
            {
                m_MeshRenderer = this.gameObject.AddComponent<MeshRenderer>();
            }
            if (m_MeshFilter.sharedMesh == null)
            {
                m_MeshFilter.sharedMesh = new Mesh();
            }

            // 建立二角面
            float _SX = _Rect.xMin;
            float _BX = _Rect.xMax;
            float _SY = _Rect.yMin;
            float _BY = _Rect.yMax;

            // Vertices are in the order 0 left-bottom, 1 left-top, 2 right-top, 3 right-bottom,
            // and the triangles (0,1,3) and (3,1,2) share the 1–3 diagonal to cover the whole
            // rectangle.
            Vector3 _LeftBottom = new Vector3(_SX, _SY, 0);
            Vector3 _LeftTop = new Vector3(_SX, _BY, 0);
            Vector3 _RightTop = new Vector3(_BX, _BY, 0);
            Vector3 _RightBottom = new Vector3(_BX, _SY, 0);

            m_MeshFilter.sharedMesh.vertices = new Vector3[]
            {
                _LeftBottom, _LeftTop,  _RightTop, _RightBottom,
            };

            // 建立索引
            m_MeshFilter.sharedMesh.triangles = new int[]
            {
                0, 1, 3,
                3, 1, 2,
            };

            // The bounds are centred on the rectangle and have no depth, because the quad lies
            // flat at z 0.
            m_MeshFilter.sharedMesh.bounds = new Bounds(_Rect.center, new Vector3(_Rect.width, _Rect.height, 0));
            m_MeshRenderer.sharedMaterial = m_Material;
        }
        else
        {
            // 移除物件
            if (m_MeshFilter != null)
            {
                // With these components destroyed, the null checks above add them again once the
                // rectangle has size.
                DestroyImmediate(m_MeshFilter);
            }
            if (m_MeshRenderer != null)
            {
                DestroyImmediate(m_MeshRenderer);
            }
        }
    }
}
