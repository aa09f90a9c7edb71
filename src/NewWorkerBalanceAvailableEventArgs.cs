/*
 * Carries a worker balance under the Work event type but has no visual form. HasValidView returns
 * false for every style, so CreateView always returns null.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class NewWorkerBalanceAvailableEventArgs : ServerEventArgs
{
	public NewWorkerBalanceAvailableEventArgs()
	{
	}

	public NewWorkerBalanceAvailableEventArgs(double _Balance) : base(false)
	{
		this.Balance = _Balance;
	}

	public double Balance { get; set; }

	[XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Work;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return false;
	}

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style, int _IndexInList = 0)
	{
		if (!this.HasValidView(_Style))
		{
			return null;
		}
		return null;
	}
}
