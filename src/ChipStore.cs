/*
 * Pools chip GameObjects for a table. Init stores the cost provider, builds own and opponent chip
 * meshes from atlas offsets, pre-creates 1000 hidden chips into a queue and builds the stack mesh.
 * CreateChip takes a chip from the queue and sets its mesh, cost and label for a player, and
 * UtilizeChip resets a chip and puts it back. Update tops the queue up over later frames. Init has
 * to run before CreateChip, because the provider and the mesh arrays are only set there.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public abstract class ChipStore : MonoBehaviour {
	/// <summary>
	/// Update refills the queue while it holds fewer chips than this; DYNAMIC_CHIPS_NUM is both the
	/// default refill size and the level above which PrefetchChips adds nothing.
	/// </summary>
	protected const int ONE_SHOT_EMIT_NUM = 50;
	protected const int DYNAMIC_CHIPS_NUM = 200;

	#region protected members
	/// <summary>
	/// Holds hidden, disabled chips: CreateChip dequeues from it and UtilizeChip enqueues into it.
	/// </summary>
	protected Queue<Chip> m_ChipStore = new Queue<Chip>();

	/// <summary>
	/// Filled by InitChipMeshes with five meshes each; they are indexed by chip type minus one, or
	/// by an opponent's ChipColor.
	/// </summary>
	Mesh[] m_OpponentChips;
	Mesh[] m_OwnChips;
	Mesh[] m_OpponentChipsSmall;
	protected Mesh[] m_OwnChipsSmall;

	[SerializeField]
	protected Mesh m_ChipMesh;
	[SerializeField]
	protected Mesh m_ChipSmallMesh;
	[SerializeField]
	protected GameObject m_ChipShadow;
	[SerializeField]
	protected GameObject m_ChipLabel;
	[SerializeField]
	protected Material m_ChipMaterial;
	[SerializeField]
	protected Material m_FakeChipMaterial;

	/// <summary>
	/// Set as the last step of Init; until then Update does nothing.
	/// </summary>
	bool m_Inited = false;
	/// <summary>
	/// Read from the label prefab in Init; CreateChip resets every handed-out label to this size.
	/// </summary>
	protected float m_DefaultLabelSize;

	protected IChipInfoData m_ChipInfoProvier;
	#endregion protected members

	#region ChipStack
	[SerializeField]
	Mesh m_StackPrefab;
	protected Mesh m_StackMesh;
	[SerializeField]
	protected Material m_StackMaterial;

	[SerializeField]
	protected Mesh m_TrayStackPrefab;
	protected Mesh m_TrayStackMesh;
	[SerializeField]
	protected Material m_TrayStackMaterial;

	[SerializeField]
	Shader m_LabelShader;
	#endregion ChipStack

	#region properties
	public GameObject ChipShadow {
		get { return m_ChipShadow; }
	}
	public GameObject ChipLabel {
		get { return m_ChipLabel; }
	}

	protected Mesh[] OwnChips {
		get {
			return m_OwnChips;
		}
	}

	protected Mesh[] OwnChipSmall {
		get {
			return m_OwnChipsSmall;
		}
	}
	#endregion properties

	#region methods
	/// <summary>
	/// Runs from OnDestroy. Afterwards m_ChipStore is null, so CreateChip, UtilizeChip or
	/// PrefetchChips would throw if called later.
	/// </summary>
	virtual protected void DoDestroy() {
		m_ChipShadow = null;
		m_StackMaterial = null;
		m_TrayStackMaterial = null;
		m_ChipMaterial = null;

		while (m_ChipStore.Count > 0) {
			m_ChipStore.Dequeue();
		}
		m_ChipStore.Clear();
		m_ChipStore = null;

		m_ChipMesh = null;
		m_ChipSmallMesh = null;
		m_ChipShadow = null;
		m_ChipLabel = null;
		m_StackPrefab = null;
		m_TrayStackPrefab = null;

		if (m_OpponentChips != null) {
			for (int i = 0; i < m_OpponentChips.Length; ++i) {
				m_OpponentChips[i] = null;
			}
		}
		if (m_OwnChips != null) {
			for (int i = 0; i < m_OwnChips.Length; ++i) {
				m_OwnChips[i] = null;
			}
		}
		if (m_OpponentChipsSmall != null) {
			for (int i = 0; i < m_OpponentChipsSmall.Length; ++i) {
				m_OpponentChipsSmall[i] = null;
			}
		}
		if (m_OwnChipsSmall != null) {
			for (int i = 0; i < m_OwnChipsSmall.Length; ++i) {
				m_OwnChipsSmall[i] = null;
			}
		}
	}

	#region abstract methods
	abstract protected float GetCharacterSize(int _MaxLen, float _BaseCharacterSize);
	#endregion abstract methods

	#region MonoBehaviour
	void OnDestroy() {
		DoDestroy();
	}

	ChipType m_PrevChipType = ChipType.Red;
	/// <summary>
	/// The counter moves forward one ChipType value per frame, modulo Num. On the frame where it
	/// equals Red the refill is skipped, so refills of 100 happen only on the other frames while
	/// fewer than 50 chips are queued.
	/// </summary>
	void Update() {
		if (!m_Inited) {
			return;
		}

		// call PrefetchChips to avoid provide empty chip
		ChipType cur = (ChipType)(((int)m_PrevChipType + 1) % (int)ChipType.Num);
		m_PrevChipType = cur;
		if (cur != ChipType.Red && m_ChipStore.Count < ONE_SHOT_EMIT_NUM) {
			PrefetchChips(100);
		}
	}
	#endregion MonoBehaviour

	/// <summary>
	/// Chips final height.
	/// </summary>
	/// <returns>The height.</returns>
	virtual public float ChipHeight() {
		// Labels are placed 0.001 above this height so they sit over the chip's top face.
		return 0.04f;
	}

	#region chip store
	/// <summary>
	/// The provider is stored before PrefetchChips because every prefetched chip's label asks it
	/// for the longest nominal text length. m_Inited is set last, so Update cannot refill a
	/// half-initialised store.
	/// </summary>
	virtual protected void Init(IChipInfoData _ChipInfoProvider) {
		this.m_ChipInfoProvier = _ChipInfoProvider;

		m_DefaultLabelSize = m_ChipLabel.GetComponent<TextMesh>().characterSize;
		InitChipMeshes();

		// ここでChpをプールに入れている.
		PrefetchChips(1000);

		InitStacks();

		m_Inited = true;
	}

	public void SetFakeMaterial(Chip _Chip) {
		_Chip.GetComponent<Renderer>().material = m_FakeChipMaterial;
	}

	public virtual Chip CreateChip(PlayerBase _Player, ChipType _ChipType, bool _Small = false) {
		// With fewer than 20 chips left, 100 more are created first, so the Dequeue below does not
		// hit an empty queue.
		if (m_ChipStore.Count < 20) {
			PrefetchChips(100);
		}

		// Chipが足りなくなったら, Chipを作成する
		Chip chip = m_ChipStore.Dequeue();

		chip.Owner = _Player;
		chip.Type = _ChipType;
		// The mesh arrays hold five entries from index 0, so _ChipType must convert to an int from
		// 1 to 5.
		int typeInt = (int)_ChipType - 1;

		//  相手マテリアル色
		if (_Player != null && _Player is PlayerRoulette && _Player.Info.ID != Account.instance.ID) {
			typeInt = (_Player as PlayerRoulette).ChipColor;
		}

		// The opponent meshes are used only when a player is given and the IDs differ; a null
		// player gets the own meshes.
		if (!_Small) {
			if (chip != null && _Player != null && _Player.Info.ID != Account.instance.ID) {
				chip.GetComponent<MeshFilter>().mesh = m_OpponentChips[typeInt];
			} else {
				chip.GetComponent<MeshFilter>().mesh = m_OwnChips[typeInt];
			}
		} else {
			if (chip != null && _Player != null && _Player.Info.ID != Account.instance.ID) {
				chip.GetComponent<MeshFilter>().mesh = m_OpponentChipsSmall[typeInt];
			} else {
				chip.GetComponent<MeshFilter>().mesh = m_OwnChipsSmall[typeInt];
			}
		}
		chip.transform.localScale = Vector3.one;

		// save label rotation, set chip's default place, restore label rotation
		Quaternion labelRot = Quaternion.identity;
		if (chip.Label != null) {
			labelRot = chip.Label.transform.rotation;
		}
		chip.transform.rotation = Quaternion.identity;
		chip.transform.Rotate(DefaultChipAngle());

		if (chip != null && _Player != null && _Player is PlayerRoulette) {
			chip.OpponentsColor = (_Player as PlayerRoulette).ChipColor;
		}

		// UtilizeChip sets Cost back to OriginCost when the chip is returned.
		chip.OriginCost = chip.Cost = m_ChipInfoProvier.GetChipCostByType(_ChipType);
		if (chip.Label != null) {
			chip.SetLabelRotation(labelRot);

			// ここで金額表示.
			UpdateLabelColor(chip.Label.GetComponent<TextMesh>(), GetChipLabelColor(chip), Utility.CashToCompactString(m_ChipInfoProvier.GetChipCostByType(chip.Type)));
			// This overrides the GetCharacterSize result that CreateChipLabel gave the label at
			// prefetch time.
			chip.Label.GetComponent<TextMesh>().characterSize = m_DefaultLabelSize;
		}
		chip.ChipStore = this;
		chip.Small = _Small;
		chip.InStore = false;

		chip.Enable(true);
		chip.LabelDisabled = false;
		chip.Invisible = false;

		chip.gameObject.SetLayer(gameObject.layer, true);

		return chip;
	}

	//Chipを作る
	public Chip PrefetchChip() {
		GameObject chipObj = new GameObject("Chip");
		chipObj.AddComponent<MeshFilter>();
		chipObj.AddComponent<MeshRenderer>();

		chipObj.GetComponent<Renderer>().sharedMaterial = m_ChipMaterial;

		chipObj.AddComponent<Chip>();

		chipObj.SetActive(true);

		if (chipObj != null) {
			// These shared materials are m_ChipMaterial itself, so the queue is set on that one
			// material for every chip. Labels use 3003, which draws them after the chips.
			Material[] materials = chipObj.GetComponent<MeshRenderer>().sharedMaterials;
			foreach (Material m in materials) {
				m.renderQueue = 3002;
			}
		}

		chipObj.transform.position = transform.position;
		chipObj.transform.parent = transform;
		chipObj.transform.rotation = Quaternion.identity;
		chipObj.transform.Rotate(DefaultChipAngle());

		Chip chip = chipObj.GetComponent<Chip>();
		chip.Label = CreateChipLabel(0, chip.transform, chip.transform.position + (ChipHeight() + 0.001f) * Vector3.up, GetChipLabelColor(chip));

		chip.InStore = true;
		chip.Invisible = true;
		chip.LabelDisabled = true;

		chip.Enable(false);
		chip.gameObject.SetLayer(gameObject.layer, true);

		return chip;
	}

	// Create Label
	public virtual GameObject CreateChipLabel(double _Nominal, Transform _Parent, Vector3 _Pos, string _Color) {
		GameObject label = GameObject.Instantiate(ChipLabel) as GameObject;

		label.SetLayer(gameObject.layer, true);

		label.GetComponent<Renderer>().sharedMaterial.shader = m_LabelShader;

		TextMesh tm = label.GetComponent<TextMesh>();

		int maxChipNominalTextLength = m_ChipInfoProvier.GetMaxChipNominalTextLength();
		tm.characterSize = GetCharacterSize(maxChipNominalTextLength, tm.characterSize);

		label.transform.position = _Pos;
		label.GetComponent<TextMesh>().text = Utility.CashToCompactString(_Nominal);
		UpdateLabelColor(label.GetComponent<TextMesh>(), _Color, Utility.CashToCompactString(_Nominal));
		label.GetComponent<Renderer>().sharedMaterial.renderQueue = 3003;
		label.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		label.transform.parent = _Parent;

		return label;
	}

	/// <summary>
	/// A null chip also gets black.
	/// </summary>
	virtual public string GetChipLabelColor(Chip _Chip) {
		if (_Chip != null && _Chip.OwnerID == Account.instance.ID) {
			return "white";
		} else {
			return "black";
		}
	}

	//Chip に入っている情報をもとにもどして, 倉庫に戻す
	public void UtilizeChip(Chip _Chip) {
		//ChipStoreに追加
		m_ChipStore.Enqueue(_Chip);

		//Chipの情報を初期化
		_Chip.EnableShadow(false);
		_Chip.Cost = _Chip.OriginCost;
		_Chip.FakeCost = 0;
		_Chip.GetComponent<Renderer>().enabled = true;
		_Chip.GetComponent<Renderer>().material = m_ChipMaterial;
		_Chip.transform.position = transform.position;
		_Chip.transform.rotation = Quaternion.identity;
		_Chip.transform.Rotate(DefaultChipAngle());
		_Chip.Cell = null;
		_Chip.Owner = null;
		_Chip.InStore = true;
		if (_Chip.transform.parent != transform) {
			_Chip.transform.parent = transform;
		}

		//Chipの無効化
		_Chip.Enable(false);
		_Chip.Invisible = true;
		_Chip.LabelDisabled = true;
	}

	/// <summary>
	/// If any chips belong to the local account, the label shows the sum of their costs; otherwise
	/// it shows only the top chip's cost. Example: own chips of 100 and 50 plus an opponent chip of
	/// 200 give 150. The colour always follows the top chip.
	/// </summary>
	virtual public string GetTextForStackLabel(List<Chip> _Chips) {
		if (_Chips == null) {
			return "0";
		}

		//一番上にあるチップ(山の一番上に積んである)
		Chip topChip = GetTopChip(_Chips);

		if (topChip != null) {
			double sum = 0;
			List<Chip> chips = _Chips.FindAll((Chip _Chip) => {
				return (_Chip != null && _Chip.Owner != null && _Chip.Owner.Info != null && _Chip.Owner.Info.ID == Account.instance.ID);
			});
			if (chips.Count > 0) {
				foreach (Chip chip in chips) {
					if (chip != null)
						sum += chip.Cost;
				}
			} else {
				//このDocのオーナーが違う場合は、topChipの金額が最終
				sum = topChip.Cost;
			}

			return string.Format("<color={0}>{1}</color>", GetChipLabelColor(topChip), Utility.CashToCompactString(sum));
		}
		return "0";
	}

	//Chipスタックの上に表示するラベル
	public GameObject GetLabel(List<Chip> _Chips) {
		if (_Chips == null) {
			return null;
		}

		GameObject ret = null;

		Chip topChip = GetTopChip(_Chips);
		if (topChip == null) {
			return null;
		}

		ret = CreateChipLabel(0, transform, topChip.transform.position + (ChipHeight() + 0.001f) * Vector3.up, GetChipLabelColor(topChip));
		ret.GetComponent<TextMesh>().text = GetTextForStackLabel(_Chips);

		return ret;
	}
	#endregion chip store

	#region static utils
	public static Vector3 DefaultChipAngle() {
		// X -90 lays the chip flat. Integer Random.Range excludes its upper bound, so the spin is
		// a whole number from -90 to 89 degrees.
		return new Vector3(-90, 0, UnityEngine.Random.Range(-90, 90));
	}

	public static Quaternion ChipLabelDefaultRotation() {
		return ChipLabelRotation(0.0f);
	}

	public static Quaternion ChipLabelToPlayerRotation(PlayerBase _Player) {
		return ChipLabelRotation(ChipLabelToPlayerAngle(_Player));
	}

	public static float ChipLabelToPlayerAngle(PlayerBase _Player) {
		// For example, PlaceIndex 1 gives 0 degrees and 3 gives 90.
		return (_Player.PlaceIndex - 1) * 45;
	}
	#endregion static utils
	#endregion methods

	#region protected methods
	/// <summary>
	/// A count of zero or less means 200. Nothing is added once the queue holds more than 200, but
	/// one call may push it past that: 150 queued plus 100 gives 250.
	/// </summary>
	protected void PrefetchChips(int _Count = -1) {
		int count = 0;

		if (_Count > 0) {
			count = _Count;
		} else {
			count = DYNAMIC_CHIPS_NUM;
		}

		if (m_ChipStore.Count > DYNAMIC_CHIPS_NUM) {
			return;
		}

		for (int i  = 0; i < count; i++) {
			m_ChipStore.Enqueue(PrefetchChip());
		}
	}

	virtual protected void InitStacks() {
		InitStackMesh();
	}
	#endregion protected methods

	#region private methods
	/// <summary>
	/// Types 0 to 4 become own meshes and 5 to 9 become opponent meshes. Each copies the template
	/// geometry and shifts its UVs to one atlas cell. Own chips sit in column x 0 with y = type ×
	/// 200/1024, so type 3 gets 0.5859375. Opponent chips sit at x 200/1024 with y = 26/1024 +
	/// (type % 5) × 200/1024, so type 7 gets 0.416015625.
	/// </summary>
	void InitChipMeshes() {
		const float chipSize = 200.0f / 1024.0f;
		const float chipSmallMarginY = 26.0f / 1024.0f;

		var ownMeshList = new List<Mesh>();
		var ownMeshSmallList = new List<Mesh>();
		var opMeshList = new List<Mesh>();
		var opMeshSmallList = new List<Mesh>();
		int[] order = {0, 1, 2, 3, 4, 5, 6, 7, 8, 9};
		foreach (int type in order) {
			bool isOwn = type < 5;
			Mesh mesh = new Mesh();
			Mesh smallMesh = new Mesh();
			mesh.Clear();
			smallMesh.Clear();

			// ここで, アトラス内の契約位置を決めている.
			Vector2[] uv = new Vector2[m_ChipMesh.uv.Length];
			Vector2[] uvSmall = new Vector2[m_ChipSmallMesh.uv.Length];
			Vector2 offset = Vector2.zero;
			if (!isOwn) {
				offset.x = chipSize;
				offset.y = chipSmallMarginY + (type % 5) * chipSize;
			} else {
				offset.y = type * chipSize;
			}
			for (int i = 0; i < m_ChipMesh.uv.Length; ++i) {
				uv[i] = m_ChipMesh.uv[i] + offset;
			}
			for (int i = 0; i < m_ChipSmallMesh.uv.Length; ++i) {
				uvSmall[i] = m_ChipSmallMesh.uv[i] + offset;
			}

			mesh.vertices = m_ChipMesh.vertices;
			mesh.normals = m_ChipMesh.normals;
			mesh.uv = uv;
			mesh.triangles = m_ChipMesh.triangles;

			smallMesh.vertices = m_ChipSmallMesh.vertices;
			smallMesh.normals = m_ChipSmallMesh.normals;
			smallMesh.uv = uvSmall;
			smallMesh.triangles = m_ChipSmallMesh.triangles;
			if (isOwn) {
				ownMeshList.Add(mesh);
				ownMeshSmallList.Add(smallMesh);
			} else {
				opMeshList.Add(mesh);
				opMeshSmallList.Add(smallMesh);
			}
		}

		m_OwnChips = ownMeshList.ToArray();
		m_OpponentChips = opMeshList.ToArray();
		m_OwnChipsSmall = ownMeshSmallList.ToArray();
		m_OpponentChipsSmall = opMeshSmallList.ToArray();
	}

	void InitStackMesh() {
		m_StackMesh = new Mesh();

		// Mesh accessors return copies, so rotating these arrays leaves the prefab mesh unchanged.
		var vertices = m_StackPrefab.vertices;
		var normals = m_StackPrefab.normals;
		var uv = m_StackPrefab.uv;
		var tris = m_StackPrefab.triangles;
		m_StackMesh.Clear();

		// This is the same -90 degree X tilt that DefaultChipAngle gives chips.
		Vector3 rot = new Vector3(-90, 0, 0);
		for (int i = 0; i < vertices.Length; ++i) {
			vertices[i] = Quaternion.Euler(rot) * vertices[i];
			normals[i] = Quaternion.Euler(rot) * normals[i];
		}

		m_StackMesh.vertices = vertices;
		m_StackMesh.normals = normals;
		m_StackMesh.uv = uv;
		m_StackMesh.triangles = tris;
	}
	#endregion private methods

	#region protected static methods
	protected void UpdateLabelColor(TextMesh _Label, string _Color, string _Text) {
		_Label.text = string.Format("<color={0}>{1}</color>", _Color, _Text);
	}
	#endregion protected static methods

	#region private static methods
	/// <summary>
	/// Returns the chip with the greatest world y, skipping nulls. Because the comparison is &gt;=,
	/// a tie goes to the later chip in the list. An empty or all-null list gives null.
	/// </summary>
	private static Chip GetTopChip(List<Chip> _Chips) {
		if (_Chips == null) {
			return null;
		}

		Chip topChip = null;
		foreach (var c in _Chips) {
			if (c != null) {
				if (topChip == null || c.transform.position.y >= topChip.transform.position.y) {
					topChip = c;
				}
			}
		}

		return topChip;
	}

	private static Quaternion ChipLabelRotation(float _Angle) {
		return Quaternion.Euler(90, _Angle, 180);
	}
	#endregion private static methods
}
