/*
 * Maps a seat place number to the ChipCreatorManager holding that seat's stacks and forwards
 * lookups, releases and sorting to it. Unknown places are skipped on release and give null on
 * lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChipStacksManagersCollection
{
  private Dictionary<int, ChipCreatorManager> m_StacksByPlaces = new Dictionary<int, ChipCreatorManager>();

  public ChipStacksManagersCollection()
  {
  }

  public void Clear()
  {
    m_StacksByPlaces.Clear();
  }

  public void Add(int _Place, ChipCreatorManager _Manager)
  {
    // Adding a place that is already present replaces its manager instead of throwing.
    if (!m_StacksByPlaces.ContainsKey(_Place))
    {
      m_StacksByPlaces.Add(_Place, _Manager);
    }
    else
    {
      m_StacksByPlaces[_Place] = _Manager;
    }
  }

  public void UtilizeStack(int _Place, ChipCreatorManager.ChipStack _Stack)
  {
    if (!m_StacksByPlaces.ContainsKey(_Place))
    {
      return;
    }

    m_StacksByPlaces[_Place].UtilizeStack(_Stack);
  }

  public void SortGroups()
  {
    foreach (KeyValuePair<int, ChipCreatorManager> val in m_StacksByPlaces)
    {
      val.Value.SortGroups(true);
    }
  }

  public ChipCreatorManager.ChipStack GetStack(int _Place, Vector3 _Pos)
  {
    if (!m_StacksByPlaces.ContainsKey(_Place))
    {
      return null;
    }

    ChipCreatorManager.ChipStack stack = m_StacksByPlaces[_Place].GetStack(_Pos);
    // Reapplies the manager object's current layer through ExtensionGameObject.SetLayer right
    // after the stack is fetched.
    ExtensionGameObject.SetLayer(m_StacksByPlaces[_Place].gameObject, m_StacksByPlaces[_Place].gameObject.layer, true);
    return stack;
  }
}
