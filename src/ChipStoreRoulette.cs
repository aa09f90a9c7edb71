/*
 * Builds and holds the roulette table's chip-stack managers: one for bet cells, one per player
 * seat, one for payouts, one for the chip tray and one for static bank chips. InitStacks runs the
 * setups in a fixed sequence, and each setup reuses a child of the given name when one exists or
 * else creates, parents and names a new manager. Callers take stacks from the Create methods and
 * return them through the Utilize methods, each of which then re-sorts the cell, seat and payout
 * groups through UpdateMeshBatching.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChipStoreRoulette : ChipStore, ICellChipsStacks
{
  private Roulette        m_Roulette;
  private ChipCreatorManager m_CellStacksManager;
  private ChipCreatorManager m_PayoutStacksManager;
  private ChipCreatorManager m_TrayStackManager;
  private ChipCreatorManager m_BankStaticChipsManager;
  private int                m_PlayersStackCount;

  /// <summary>
  /// Seat managers are keyed by seat index, from 0 to m_PlayersStackCount - 1, and filled in
  /// InitOwnCellStacks.
  /// </summary>
  private ChipStacksManagersCollection m_PlayersStacksManagers = new ChipStacksManagersCollection();

  protected override void DoDestroy()
  {
    base.DoDestroy();

    if (m_PlayersStacksManagers != null)
    {
      m_PlayersStacksManagers.Clear();
    }
    m_CellStacksManager = null;
    m_PayoutStacksManager = null;
    m_TrayStackManager = null;
    m_BankStaticChipsManager = null;
  }

  public void Init(Roulette _Roulette, int _PlaysStackCount)
  {
    // These are stored before Init(_Roulette) so they are set when the stack setup runs:
    // InitOwnCellStacks reads the seat count, and the tray and bank setups read m_Roulette.
    m_Roulette = _Roulette;
    m_PlayersStackCount = _PlaysStackCount;
    Init(_Roulette);
  }

  protected override float GetCharacterSize(int _MaxLen, float _BaseCharacterSize)
  {
    // Adds 0.04 for each character under 3.5 and removes 0.04 for each character over it. With a
    // base of 1.0, a 5-character label gives 1.0 + 0.04 * (3.5 - 5) = 0.94, and a 2-character
    // label gives 1.06.
    float baseSize = _BaseCharacterSize;
    float baseLen = 3.5f;
    float deltaSize = 0.04f;
    float addSize = deltaSize * (baseLen - (float)_MaxLen);
    return baseSize + addSize;
  }

  protected override void InitStacks()
  {
    base.InitStacks();
    m_StackMaterial.renderQueue = 3002;
    m_TrayStackMaterial.renderQueue = 3002;
    InitCellStacks();
    InitOwnCellStacks();
    InitTrayStacks();
    InitBankStaticChipStacks();
    InitPayoutsStacks();
  }

  private void InitPayoutsStacks()
  {
    Vector3 basePos = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();
    // The same m_StackMaterial instance feeds every setup except the tray, so each setup sets
    // direction up and grow direction 0 again before using it.
    m_StackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
    m_StackMaterial.SetFloat("_GrowDirection", 0.0f);
    // If no PayoutStacks child exists, a new manager is made below and given that name, so later
    // Find calls locate it.
    Transform payoutStacks = transform.Find("PayoutStacks");
    if (payoutStacks != null)
    {
      m_PayoutStacksManager = payoutStacks.GetComponent<ChipCreatorManager>();
      m_PayoutStacksManager.Init(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
    }
    if (m_PayoutStacksManager == null)
    {
      m_PayoutStacksManager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
      m_PayoutStacksManager.transform.parent = transform;
      m_PayoutStacksManager.transform.position = transform.position;
      m_PayoutStacksManager.name = "PayoutStacks";
    }
    m_PayoutStacksManager.InitGroups(new int[]{30});
  }

  private void InitCellStacks()
  {
    Vector3 basePos = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();
    m_StackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
    m_StackMaterial.SetFloat("_GrowDirection", 0.0f);
    Transform cellStacks = transform.Find("CellStacks");
    if (cellStacks != null)
    {
      m_CellStacksManager = cellStacks.GetComponent<ChipCreatorManager>();
      m_CellStacksManager.Init(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
    }
    if (m_CellStacksManager == null)
    {
      m_CellStacksManager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
      m_CellStacksManager.transform.parent = transform;
      m_CellStacksManager.transform.position = transform.position;
      m_CellStacksManager.name = "CellStacks";
    }
    m_CellStacksManager.InitGroups(new int[]{64,128});
  }

  private void InitOwnCellStacks()
  {
    Vector3 basePos = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();
    m_StackMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
    m_StackMaterial.SetFloat("_GrowDirection", 0.0f);
    Transform trans = transform;
    // Each seat gets its own manager, named PlayersStacks0, PlayersStacks1 and so on. With a count
    // of 0 none are made, and CreateOwnStack then returns null for every place.
    for (int i = 0; i < m_PlayersStackCount; ++i)
    {
      string name = "PlayersStacks" + i;
      Transform playerStacksTrans = trans.Find(name);
      ChipCreatorManager playerStacksManager = null;
      if (playerStacksTrans != null)
      {
        playerStacksManager = playerStacksTrans.GetComponent<ChipCreatorManager>();
        playerStacksManager.Init(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
      }
      else
      {
        playerStacksManager = ChipCreatorManager.Instantiate(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
        playerStacksManager.transform.parent = trans;
        playerStacksManager.transform.position = trans.position;
        playerStacksManager.name = name;
      }
      // The loop index is the seat key that is later passed to CreateOwnStack and
      // UtilizeOwnCellStack.
      m_PlayersStacksManagers.Add(i, playerStacksManager);
      playerStacksManager.InitGroups(new int[] { 64, 128 });
      playerStacksManager.gameObject.layer = trans.gameObject.layer;
    }
  }

  private void InitBankStaticChipStacks()
  {
    if (m_Roulette.IsNULL())
    {
      return;
    }

    Vector3 basePos = new Vector3(0.0f, 1.0f, 0.0f) * ChipAnimatorBase.GetBaseY();
    // This copy has render queue 0 instead of the 3002 set on m_StackMaterial. It is used only
    // when a new bank manager is instantiated.
    Material staticMaterial = new Material(m_StackMaterial);
    staticMaterial.shader = m_StackMaterial.shader;
    staticMaterial.renderQueue = 0;
    staticMaterial.SetVector("_Direction", new Vector3(0.0f, 1.0f, 0.0f));
    staticMaterial.SetFloat("_GrowDirection", 0.0f);
    Transform initBankStaticChipStacks = transform.Find("StaticStacks");
    if (initBankStaticChipStacks != null)
    {
      m_BankStaticChipsManager = initBankStaticChipStacks.GetComponent<ChipCreatorManager>();
      m_BankStaticChipsManager.Init(m_StackMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
    }
    if (m_BankStaticChipsManager == null)
    {
      m_BankStaticChipsManager = ChipCreatorManager.Instantiate(staticMaterial, m_StackMesh, basePos, Vector3.zero, 0.04f, m_ChipMaterial);
      m_BankStaticChipsManager.transform.parent = transform;
      m_BankStaticChipsManager.transform.position = transform.position;
      m_BankStaticChipsManager.name = "StaticStacks";
    }
    m_BankStaticChipsManager.InitGroups(new int[] { 20 });

    int colorIndex = 0;
    // Each configured place gets one 13-chip stack, and every chip in that stack uses the same
    // colour index.
    foreach (Transform tr in m_Roulette.TableConfig.StaticChipsPlaces)
    {
      ChipCreatorManager.ChipStack staticStack = m_BankStaticChipsManager.GetStack(tr.position);
      List<int> columns = new List<int>();
      for (int i = 0; i < 13; ++i)
      {
        columns.Add(colorIndex);
      }
      staticStack.SetHeight(13, columns.ToArray());
      staticStack.SetPos(tr.position);
      ++colorIndex;
      // In a single session the index wraps at 5, so seven places get 0, 1, 2, 3, 4, 0, 1.
      // Otherwise it keeps counting up.
      if (m_Roulette.Session.IsSingle)
      {
        colorIndex = colorIndex % 5;
      }
    }
  }

  private void InitTrayStacks()
  {
    if (m_Roulette.IsNULL())
    {
      return;
    }

    // The rotated mesh is built from copies of the prefab's arrays, because Unity's Mesh array
    // getters return copies, so the prefab itself is left unrotated.
    m_TrayStackMesh = new Mesh();
    Vector3[] verts = m_TrayStackPrefab.vertices;
    Vector3[] norms = m_TrayStackPrefab.normals;
    Vector2[] uvs = m_TrayStackPrefab.uv;
    int[] tris = m_TrayStackPrefab.triangles;

    m_TrayStackMesh.Clear();
    // This rotates each vertex and normal -90 degrees about X; for example, (0, 1, 0) becomes (0,
    // 0, -1).
    Vector3 rotate = new Vector3(-90.0f, 0.0f, 0.0f);
    for (int i = 0; i < verts.Length; ++i)
    {
      verts[i] = Quaternion.Euler(rotate) * verts[i];
      norms[i] = Quaternion.Euler(rotate) * norms[i];
    }

    // Vertices are assigned before triangles so that the triangle indices refer to vertices that
    // already exist.
    m_TrayStackMesh.vertices = verts;
    m_TrayStackMesh.normals = norms;
    m_TrayStackMesh.uv = uvs;
    m_TrayStackMesh.triangles = tris;
    // Tray stacks use a direction along X, unlike the upward direction used by the other managers.
    m_TrayStackMaterial.SetVector("_Direction", new Vector3(1.0f, 0.0f, 0.0f));
    m_TrayStackMaterial.SetFloat("_GrowDirection", 0.0f);
    Transform tr1 = transform.Find("TrayStacks");
    if (tr1 != null)
    {
      m_TrayStackManager = tr1.GetComponent<ChipCreatorManager>();
      // The tray manager is based at the player's own chip tray, with a -90 degree Z rotation and
      // 0.03 where the other managers get 0.04.
      m_TrayStackManager.Init(m_TrayStackMaterial, m_TrayStackMesh, m_Roulette.TableConfig.ActiveConfig.OwnChipTray.transform.position, new Vector3(0.0f, 0.0f, -90.0f), 0.03f, m_ChipMaterial);
    }
    if (m_TrayStackManager == null)
    {
      m_TrayStackManager = ChipCreatorManager.Instantiate(m_TrayStackMaterial, m_TrayStackMesh, m_Roulette.TableConfig.ActiveConfig.OwnChipTray.transform.position, new Vector3(0.0f, 0.0f, -90.0f), 0.03f, m_ChipMaterial);
      m_TrayStackManager.transform.parent = transform;
      m_TrayStackManager.transform.position = transform.position;
      m_TrayStackManager.name = "TrayStacks";
    }
    m_TrayStackManager.InitGroups(new int[]{20});
  }

  public void UtilizeCellStack(ChipCreatorManager.ChipStack _ChipStack)
  {
    m_CellStacksManager.UtilizeStack(_ChipStack);

    // Tray and bank managers are not re-sorted by this call.
    UpdateMeshBatching();
  }

  public void UtilizeOwnCellStack(int _Place, ChipCreatorManager.ChipStack _ChipStack)
  {
    // An unregistered seat index is ignored, but the re-sort still runs.
    m_PlayersStacksManagers.UtilizeStack(_Place, _ChipStack);

    UpdateMeshBatching();
  }

  public void UtilizePayoutStack(ChipCreatorManager.ChipStack _ChipStack)
  {
    m_PayoutStacksManager.UtilizeStack(_ChipStack);

    UpdateMeshBatching();
  }
  public void UtilizeTrayStack(ChipCreatorManager.ChipStack _ChipStack)
  {
    m_TrayStackManager.UtilizeStack(_ChipStack);
    UpdateMeshBatching();
  }

  /// <summary>
  /// Calls SortGroups(true) on the cell and payout managers and, through the collection, on every
  /// seat manager.
  /// </summary>
  public void UpdateMeshBatching()
  {
    m_CellStacksManager.SortGroups(true);
    m_PlayersStacksManagers.SortGroups();
    m_PayoutStacksManager.SortGroups(true);
  }

  public ChipCreatorManager.ChipStack CreateTrayStack(Vector3 _Pos)
  {
    return m_TrayStackManager.GetStack(_Pos);
  }

  public ChipCreatorManager.ChipStack CreatePayoutStack(Vector3 _Pos)
  {
    return m_PayoutStacksManager.GetStack(_Pos);
  }

  public ChipCreatorManager.ChipStack CreateStack(Vector3 _Pos)
  {
    return m_CellStacksManager.GetStack(_Pos);
  }

  public ChipCreatorManager.ChipStack CreateOwnStack(int _Place, Vector3 _Pos)
  {
    // Returns null when no manager is registered for the seat index.
    return m_PlayersStacksManagers.GetStack(_Place, _Pos);
  }
}
