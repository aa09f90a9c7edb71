using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of a ChipCreatorManager: a fixed number of stack places drawn as one mesh. Each chip
/// is a copy of the stack mesh turned by the manager's angles (and its own small turn), with
/// its colour index in uv2.x and its stack's fade in uv2.y for the stack shader.
/// </summary>
public class ChipCreatorCell
{
	#region Variables

	private readonly ChipCreatorManager m_Manager;
	private readonly OneCellChips[] m_Places;
	private readonly List<ChipCreatorManager.ChipStack> m_Stacks = new List<ChipCreatorManager.ChipStack>();
	private GameObject m_Object;
	private Mesh m_Mesh;

	#endregion

	#region Properties

	public ChipCreatorManager Manager { get { return m_Manager; } }
	public int Index { get; private set; }
	public int Capacity { get { return m_Places.Length; } }
	public bool Dirty { get; set; }

	public int FreeCount
	{
		get
		{
			int count = 0;
			foreach (OneCellChips place in m_Places)
				if (!place.InUse)
					count++;
			return count;
		}
	}

	public ChipCreatorManager.ChipStack[] ActiveStacks { get { return m_Stacks.ToArray(); } }

	public Mesh Mesh { get { return m_Mesh; } }

	#endregion

	#region Operations

	public ChipCreatorCell(ChipCreatorManager _Manager, int _Index, int _Capacity)
	{
		m_Manager = _Manager;
		Index = _Index;
		m_Places = new OneCellChips[Mathf.Max(1, _Capacity)];
		for (int i = 0; i < m_Places.Length; i++)
			m_Places[i] = new OneCellChips(this);

		m_Object = new GameObject("Group" + _Index);
		m_Object.layer = _Manager.gameObject.layer;
		m_Object.transform.parent = _Manager.transform;
		m_Object.transform.localPosition = Vector3.zero;
		m_Object.transform.localRotation = Quaternion.identity;
		m_Mesh = new Mesh();
		m_Object.AddComponent<MeshFilter>().sharedMesh = m_Mesh;
		m_Object.AddComponent<MeshRenderer>().sharedMaterial = _Manager.StackMaterial;
	}

	public ChipCreatorManager.ChipStack Take()
	{
		ChipCreatorManager.ChipStack stack = new ChipCreatorManager.ChipStack(this, TakePlaces(1));
		Attach(stack);
		return stack;
	}

	/// <summary>
	/// Marks _Count free places as used; the caller checked that there are enough.
	/// </summary>
	public OneCellChips[] TakePlaces(int _Count)
	{
		List<OneCellChips> places = new List<OneCellChips>();
		foreach (OneCellChips place in m_Places)
		{
			if (places.Count == _Count)
				break;
			if (place.InUse)
				continue;
			place.InUse = true;
			place.Clear();
			places.Add(place);
		}
		return places.ToArray();
	}

	public void Attach(ChipCreatorManager.ChipStack _Stack)
	{
		if (!m_Stacks.Contains(_Stack))
			m_Stacks.Add(_Stack);
		Dirty = true;
	}

	public void Release(ChipCreatorManager.ChipStack _Stack, OneCellChips[] _Places)
	{
		foreach (OneCellChips place in _Places)
			place.InUse = false;
		m_Stacks.Remove(_Stack);
		Dirty = true;
	}

	/// <summary>
	/// A stack of _Amount chips: with _Counted the stack keeps the colours it has (new chips
	/// repeat the top one), else every chip takes the first colour.
	/// </summary>
	public void CreateStack(long _Amount, ChipCreatorManager.ChipStack _Stack, bool _Counted)
	{
		_Stack.SetHeight((int)Mathf.Clamp(_Amount, 0, int.MaxValue), _Counted ? _Stack.Colors : null);
	}

	public void Rebuild()
	{
		Dirty = false;
		Mesh stackMesh = m_Manager.StackMesh;
		m_Mesh.Clear();
		if (stackMesh == null)
			return;

		Vector3[] chipVertices = stackMesh.vertices;
		Vector3[] chipNormals = stackMesh.normals;
		Vector2[] chipUV = stackMesh.uv;
		int[] chipTriangles = stackMesh.triangles;

		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<Vector2> uv2 = new List<Vector2>();
		List<int> triangles = new List<int>();

		Vector3 origin = m_Object.transform.position;
		Quaternion tilt = Quaternion.Euler(m_Manager.Euler);
		Vector3 grow = m_Manager.GrowDirection * m_Manager.ChipHeight;
		foreach (OneCellChips place in m_Places)
		{
			if (!place.InUse || place.Height == 0 || place.Alpha <= 0f)
				continue;
			for (int i = 0; i < place.Height; i++)
			{
				Quaternion rotation = tilt * Quaternion.AngleAxis(ChipCreatorManager.ChipStack.GetChipAngle(i, place.Height), Vector3.up);
				Vector3 offset = place.Position - origin + grow * i;
				int first = vertices.Count;
				for (int v = 0; v < chipVertices.Length; v++)
				{
					vertices.Add(rotation * chipVertices[v] + offset);
					normals.Add(v < chipNormals.Length ? rotation * chipNormals[v] : Vector3.up);
					uv.Add(v < chipUV.Length ? chipUV[v] : Vector2.zero);
					uv2.Add(new Vector2(place.Colors[i], place.Alpha));
				}
				foreach (int index in chipTriangles)
					triangles.Add(first + index);
			}
		}

		m_Mesh.vertices = vertices.ToArray();
		m_Mesh.normals = normals.ToArray();
		m_Mesh.uv = uv.ToArray();
		m_Mesh.uv2 = uv2.ToArray();
		m_Mesh.triangles = triangles.ToArray();
	}

	public void Destroy()
	{
		m_Stacks.Clear();
		if (m_Object != null)
			Object.Destroy(m_Object);
		m_Object = null;
	}

	#endregion
}
