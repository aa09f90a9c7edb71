/*
 * On Awake, collects the child transforms whose names start with "Open" or "Closed" into slot
 * arrays, in hierarchy order. It then takes one MeshRenderer from under each open slot to serve as
 * that slot's highlight frame. These arrays are meant to feed PlayerCardHand.Init.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerCardHandSetup : MonoBehaviour
{
	public Transform[] OpenCardsPos { get; private set; }
	public Transform[] ClosedCardsPos { get; private set; }
	public Transform[] CombinationCardsPos { get; private set; }
	public MeshRenderer[] HighlightRenderer { get; private set; }

	void Awake()
	{
		var openCardsPos = new List<Transform>();
		var closedCardsPos = new List<Transform>();

		foreach(Transform child in transform)
		{
			if(child.name.StartsWith("Open"))
				openCardsPos.Add(child);
			if(child.name.StartsWith("Closed"))
				closedCardsPos.Add(child);
		}

		OpenCardsPos = openCardsPos.ToArray();
		ClosedCardsPos = closedCardsPos.ToArray();

		HighlightRenderer = new MeshRenderer[OpenCardsPos.Length];
		for(int i = 0; i < OpenCardsPos.Length; i++)
		{
			// GetComponentInChildren also checks the slot itself, and the entry is null when no
			// renderer exists.
			HighlightRenderer[i] = OpenCardsPos[i].GetComponentInChildren<MeshRenderer>();
		}

		// CombinationCardsPos stays null when there is no child named "Combination".
		var combination = transform.Find("Combination");
		if(combination != null)
		{
			var combinationCardsPos = new List<Transform>();
			foreach(Transform child in combination.transform)
			{
				combinationCardsPos.Add(child);
			}
			CombinationCardsPos = combinationCardsPos.ToArray();
		}
	}
}
