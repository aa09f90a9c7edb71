/*
 * Represents a single chip object. It holds cost, owner and type data, tracks the BaseCell it is
 * bound to, and drives its own position, shadow and floating text label. While bound to a cell, a
 * real change in cost or enabled state calls the cell's Invalidate, and DoUpdate slides the chip
 * along x in step with the cell's enlarge phase. UpdateLabelPos keeps the label readable from the
 * GUICamera, recomputing only when the chip's rotation changes. Utilize detaches the chip and
 * hands it back to the ChipStore, while Remove destroys it; the ChipStore setter must run before
 * Utilize or before the first shadow is built.
 */
using System;
using UnityEngine;

public class Chip : MonoBehaviour
{
	public long FakeCost { get; set; }

	public GUICamera GUICamera { get; set; }

	public ChipType Type
	{
		get
		{
			return this.m_Type;
		}
		set
		{
			this.m_Type = value;
		}
	}

	public long OriginCost { get; set; }

	public long Cost
	{
		get
		{
			return this.m_Cost;
		}
		set
		{
			// The cell is invalidated only on an actual change, so assigning the same cost again
			// triggers no cell work.
			bool costChanged = this.m_Cost != value;
			this.m_Cost = value;
			if (this.m_Cell != null && costChanged)
			{
				this.m_Cell.Invalidate();
			}
		}
	}

	public PlayerBase Owner
	{
		get
		{
			return this.m_Owner;
		}
		set
		{
			this.m_Owner = value;
			// If the owner or its Info is null, m_OwnerID keeps its previous value rather than
			// being cleared.
			if (this.m_Owner != null && this.m_Owner.Info != null)
			{
				this.m_OwnerID = this.m_Owner.Info.ID;
			}
		}
	}

	public ulong OwnerID
	{
		get
		{
			return this.m_OwnerID;
		}
	}

	public long Wins { get; set; }

	public long Payout { get; set; }

	public int OpponentsColor { get; set; }

	public Vector3 Target { get; set; }

	public Vector3 Source { get; set; }

	public Quaternion TargetRot { get; set; }

	public Quaternion SourceRot { get; set; }

	public bool IsEnabled
	{
		get
		{
			return this.m_Enabled;
		}
	}

	public GameObject Label { get; set; }

	public GameObject Shadow { get; set; }

	public bool LabelDisabled
	{
		get
		{
			// A missing label counts as disabled; an existing label is expected to carry a
			// Renderer.
			return this.Label == null || !this.Label.GetComponent<Renderer>().enabled;
		}
		set
		{
			if (this.Label == null)
			{
				return;
			}
			if (this.LabelDisabled != value)
			{
				this.Label.GetComponent<Renderer>().enabled = !value;
			}
		}
	}

	public Renderer LabelRenderer
	{
		get
		{
			if (this.Label == null)
			{
				return null;
			}
			return this.Label.GetComponent<Renderer>();
		}
	}

	public bool BindToTheCell
	{
		get
		{
			return this.m_Cell != null;
		}
	}

	public BaseCell Cell
	{
		get
		{
			return this.m_Cell;
		}
		set
		{
			this.m_Cell = value;
		}
	}

	public static ChipType[] Types
	{
		get
		{
			return Chip.m_Types;
		}
	}

	public ChipStore ChipStore
	{
		set
		{
			this.m_ChipStore = value;
		}
	}

	public bool Small { get; set; }

	public bool InStore { get; set; }

	public bool Invisible
	{
		get
		{
			return this.m_Invisible;
		}
		set
		{
			this.m_Invisible = value;
			this.GetComponent<Renderer>().enabled = !this.m_Invisible;
		}
	}

	public Animation Animation
	{
		get
		{
			if (this.m_Animation == null)
			{
				this.m_Animation = this.GetComponent<Animation>();
			}
			return this.m_Animation;
		}
	}

	public void EnableShadow(bool _Enable)
	{
		// Repeated calls with the same flag do nothing; m_ShadowEnabled starts false, so the first
		// Enable(true) builds the shadow through MakeShadow.
		if (this.m_ShadowEnabled == _Enable)
		{
			return;
		}
		if (!_Enable)
		{
			if (this.Shadow != null)
			{
				this.Shadow.gameObject.SetActive(false);
			}
			this.m_ShadowEnabled = false;
		}
		else
		{
			if (this.Shadow == null)
			{
				this.MakeShadow();
			}
			this.Shadow.gameObject.SetActive(true);
			this.m_ShadowEnabled = true;
		}
	}

	public void Enable(bool _Enable)
	{
		bool enabledChanged = this.m_Enabled != _Enable;
		this.m_Enabled = _Enable;
		// Disabling also sets Invisible, switching the chip's renderer off; enabling does not undo
		// that, so Invisible must be cleared separately.
		if (!this.m_Enabled)
		{
			this.Invisible = true;
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(true);
		}
		if (this.m_Cell != null && enabledChanged)
		{
			this.m_Cell.Invalidate();
		}
	}

	public void Utilize()
	{
		// A destroyed Unity object compares equal to null, so this catches calls on a chip whose
		// object is already gone.
		if (this == null)
		{
			Print.LogError("Try to utilize null chip");
			return;
		}
		if (this.InStore)
		{
			Print.LogError("Chip is in store already");
			return;
		}
		if (this.m_Cell != null)
		{
			this.m_Cell.RemoveChip(this);
		}
		// m_ChipStore must already have been assigned through the ChipStore property.
		this.m_ChipStore.UtilizeChip(this);
	}

	public void Remove()
	{
		if (this.m_Cell != null)
		{
			this.m_Cell.RemoveChip(this);
		}
		if (this.Label != null)
		{
			UnityEngine.Object.DestroyImmediate(this.Label);
		}
		if (this != null)
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
		}
	}

	public void SetPos(Vector3 _Pos)
	{
		base.transform.position = _Pos;
		// m_OriginalPos supplies the y and z that DoUpdate keeps while moving the chip along x.
		this.m_OriginalPos = _Pos;
	}

	public void DoUpdate()
	{
		if (this.InStore)
		{
			return;
		}
		if (this.BindToTheCell)
		{
			// x is interpolated between the cell's small and enlarged positions by the phase:
			// SmallPos.x 1, EnlargedPos.x 3 and phase 0.5 give 1 + 2 * 0.5 = 2.
			float enlargeOffset = this.m_Cell.EnlargedPos.x - this.m_Cell.m_SmallPos.x;
			float enlargePhase = this.m_Cell.m_EnlargePhase;
			Vector3 b = this.m_Cell.m_SmallPos + new Vector3(enlargeOffset * enlargePhase, 0f, 0f);
			if (base.transform.position.x != b.x)
			{
				base.transform.position = new Vector3(b.x, this.m_OriginalPos.y, this.m_OriginalPos.z);
			}
		}
	}

	public void SetDefaultLabelPos()
	{
		if (this.Label != null && !this.LabelDisabled)
		{
			Transform labelTransform = this.Label.transform;
			labelTransform.localPosition = this.m_LabelUp;
		}
	}

	public void UpdateLabelPos()
	{
		if (this.InStore)
		{
			return;
		}
		if (this.Label != null && !this.LabelDisabled)
		{
			Quaternion rotation = base.transform.rotation;
			Transform labelTransform = this.Label.transform;
			// Label placement is recomputed only when the chip's rotation differs from the one
			// seen on the previous call.
			if (rotation != this.m_LastRotation)
			{
				Vector3 v = this.GUICamera.transform.position - base.transform.position;
				Vector3 forward = base.transform.forward;
				// A positive dot means the chip's forward side faces the camera, so the label sits
				// 0.031 ahead (m_LabelUp); otherwise it sits 0.003 behind (m_LabelDown).
				if (Vector3.Dot(forward, v) > 0f)
				{
					labelTransform.localPosition = this.m_LabelUp;
				}
				else
				{
					labelTransform.localPosition = this.m_LabelDown;
				}
				Vector3 labelForward = labelTransform.forward;
				// When the label's forward points toward the camera, its y angle is flipped by 180
				// through Abs: y 0 becomes 180, y 270 becomes 90.
				if (Vector3.Dot(labelForward, v) > 0f)
				{
					Vector3 localEulerAngles = labelTransform.localEulerAngles;
					Vector3 flippedAngles = new Vector3(localEulerAngles.x, Mathf.Abs(localEulerAngles.y - 180f), localEulerAngles.z);
					if (labelTransform.localEulerAngles != flippedAngles)
					{
						labelTransform.localEulerAngles = new Vector3(localEulerAngles.x, Mathf.Abs(localEulerAngles.y - 180f), localEulerAngles.z);
					}
				}
				this.m_LastRotation = rotation;
			}
		}
	}

	public void SetText(double _Value)
	{
		this.SetText(Utility.CashToCompactString(_Value));
	}

	public void SetText(string _Text)
	{
		// The text is wrapped in a white rich-text color tag; Label must be non-null and carry a
		// TextMesh.
		this.Label.GetComponent<TextMesh>().text = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(Color.white), _Text);
	}

	public void SetLabelRotation(Quaternion _Quaternion)
	{
		this.Label.transform.rotation = _Quaternion;
	}

	private void MakeShadow()
	{
		if (this.Shadow != null)
		{
			this.Shadow.gameObject.SetActive(true);
			return;
		}
		// The shadow is spawned 0.02 above the chip, but reparenting and the zero local offset
		// below move it to the chip's origin.
		GameObject shadow = UnityEngine.Object.Instantiate<GameObject>(this.m_ChipStore.ChipShadow, base.transform.position + new Vector3(0f, 0.02f, 0f), this.m_ChipStore.ChipShadow.transform.rotation);
		// This changes sharedMaterial, so every renderer using that material gets render queue
		// 3001.
		shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
		this.Shadow = shadow;
		this.Shadow.transform.parent = base.transform;
		this.Shadow.transform.localPosition = Vector3.zero;
		this.Shadow.transform.localRotation = Quaternion.identity;
		this.Shadow.SetLayer(base.gameObject.layer, true);
	}

	private void Start()
	{
		this.Wins = 0L;
		this.m_OriginalPos = base.transform.position;
	}

	private BaseCell m_Cell;

	private bool m_Enabled = true;

	private long m_Cost;

	[SerializeField]
	private ChipType m_Type;

	private ChipStore m_ChipStore;

	private Vector3 m_OriginalPos;

	private bool m_Invisible;

	private Animation m_Animation;

	private Vector3 m_LabelUp = Vector3.forward * 0.031f;

	private Vector3 m_LabelDown = -Vector3.forward * 0.003f;

	private Quaternion m_LastRotation;

	/// <summary>
	/// The array object itself is returned by Types, so callers can overwrite its five entries.
	/// </summary>
	private static readonly ChipType[] m_Types = new ChipType[]
	{
		ChipType.Red,
		ChipType.Green,
		ChipType.Blue,
		ChipType.Yellow,
		ChipType.Purple
	};

	private bool m_ShadowEnabled;

	private PlayerBase m_Owner;

	private ulong m_OwnerID;
}
