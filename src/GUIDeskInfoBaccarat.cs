/*
 * A tablet-style info panel for one baccarat table that shows a statistics board, advances its
 * view on a timer, and reacts to taps and swipes. Init hooks the table screen's touch events and
 * the global stat-updated event, starts the NextLayout coroutine, then calls the base Init. A
 * press on this panel records a DragReqest and pauses the timer. On release, a tap opens the
 * statistics dialog and a swipe flips the board, and either way the timer restarts. Stat updates
 * for this table's ID replace the board data and set m_Changed, so LateUpdate re-renders;
 * DoDestroy unhooks every handler.
 */
using static ExternalApp;
using UnityEngine;
using System.Collections;

public class GUIDeskInfoBaccarat : GUIDeskInfoTablet
{
	/// <summary>
	/// Seconds between automatic board advances in NextLayout.
	/// </summary>
	private const int NEXT_VIEW_TIME = 7;

	private Baccarat	m_Bcc		= null;
	private ulong		m_TableID	= 0;

	private DragReqest			m_DragRequest	= null;
	private UIBccTablo			m_Tablo			= null;
	private bool				m_Changed		= false;
	private BaccaratStatInfo	m_StatInfo		= null;

	public GUIDeskInfoBaccarat()
		: base()
	{
	}

	#region Initialization

	public void Init(Baccarat _Bcc, BaccaratStatInfo _StatInfo)
	{
		m_Bcc		= _Bcc;
		m_StatInfo	= _StatInfo;
		// Cached so BaccaratStatUpdated can ignore updates that belong to other tables.
		m_TableID	= _Bcc.Session.Table.ID;

		m_Bcc.Screen.OnTouchUp += OnTouchUp;
		m_Bcc.Screen.OnTouchDown += OnTouchDown;

		EventSink.BaccaratStatUpdated += BaccaratStatUpdated;

		// Forces one RenderLayout on the next LateUpdate even if the board is not moving.
		m_Changed = true;

		// Started by name so that StopCoroutine("NextLayout") in OnTouchDown can pause it.
		StartCoroutine("NextLayout");

		Init();
	}

	protected override void CreateUI(UINode _Group, Rect _Rect)
	{
		m_Tablo = UIBccTablo.Create(_Group, "bcc_tablo", _Rect, m_StatInfo, GetBets());
		m_Tablo.Show();
		// Shifts the board 100 units along z and keeps its x and y.
		m_Tablo.gameObject.transform.position = new Vector3(m_Tablo.gameObject.transform.position.x, m_Tablo.gameObject.transform.position.y, m_Tablo.gameObject.transform.position.z + 100f);
	}

	#endregion

	#region Input

	private void OnTouchUp(UIEvent _Event)
	{
		if (m_Bcc.IsNotNULL())
		{
			// The request exists only if the press began on this panel, so releases of presses
			// that started elsewhere store nothing.
			if (m_DragRequest != null)
			{
				m_DragRequest.TouchUpPoint = _Event.Position;
			}

			if (Pressed(_Event.Position))
			{
				// A tap means no drag was started, or the finger moved 10 screen pixels or less.
				// The timer is restarted only when a drag had paused it.
				if (m_DragRequest == null || !m_DragRequest.Moved())
				{
					if (m_DragRequest != null)
					{
						StartCoroutine("NextLayout");
					}

					m_DragRequest = null;
					
					UIDialogBccStat.Instantiate((m_Bcc.Session.Table as BaccaratTableInfo).Stat, m_Bcc, false);
				}
			}
			
			// A swipe is handled even if the release lands outside the panel; when the tap branch
			// has already cleared the request, this is skipped.
			if (m_DragRequest != null && m_DragRequest.Moved())
			{
				bool left_to_right = m_DragRequest.LeftToRight();

				Next(left_to_right, true);
				
				m_DragRequest = null;

				StartCoroutine("NextLayout");
			}
		}
	}
	
	private void OnTouchDown(UIEvent _Event)
	{
		// Only presses that hit this panel start a drag and pause the timer.
		if (Pressed(_Event.Position))
		{
			m_DragRequest = new DragReqest();
			m_DragRequest.TouchDownPoint = _Event.Position;

			StopCoroutine("NextLayout");
		}
	}

	#endregion

	#region Events

	private void BaccaratStatUpdated(BaccaratStatUpdatedEventArgs _Arg = null)
	{
		if (_Arg == null)
		{
			Print.LogError("BaccaratStatUpdatedEventArgs is null");

			return;
		}

		if (m_TableID != _Arg.TableID)
		{
			return;
		}

		UpdateInfo(_Arg.Stat);
	}

	#endregion

	#region Layout

	private IEnumerator NextLayout()
	{
		while (true)
		{
			// With NEXT_VIEW_TIME 7, the board advances left to right, non-manually, every 7
			// seconds until stopped.
			yield return new WaitForSeconds(NEXT_VIEW_TIME);

			Next();
		}
	}

	private void Next(bool _LeftToRight = true, bool _Manual = false)
	{
		m_Tablo.Next(_LeftToRight, false, _Manual);
	}

	#endregion

	#region Utility

	private void LateUpdate()
	{
		if (m_Tablo.IsNotNULL())
		{
			// Re-renders every frame while the board animates, and once after a data change.
			if (m_Tablo.Moving || m_Changed)
			{
				RenderLayout();

				m_Changed = false;
			}
		}
	}
	
	protected override void DoDestroy()
	{
		base.DoDestroy();

		if (m_Bcc.IsNotNULL() && m_Bcc.Screen.IsNotNULL())
		{
			m_Bcc.Screen.OnTouchUp	 -= OnTouchUp;
			m_Bcc.Screen.OnTouchDown -= OnTouchDown;
		}

		EventSink.BaccaratStatUpdated -= BaccaratStatUpdated;
	}

	private Bets GetBets()
	{
		// Falls back to Bets(0, 0) when the session, table or category is null.
		return m_Bcc.Session == null || m_Bcc.Session.Table == null || (m_Bcc.Session.Table as BaccaratTableInfo).Category == null ? new Bets(0, 0) : (m_Bcc.Session.Table as BaccaratTableInfo).Category.Bets;
	}

	private void UpdateInfo(BaccaratStatInfo _StatInfo)
	{
		m_StatInfo = _StatInfo;
		m_Tablo.UpdateStat(m_StatInfo);		
		m_Changed = true;
	}

	private bool Pressed(Vector2 _ScreenPos)
	{
		// Converts the UI-camera world position to screen pixels, then casts a ray from the game's
		// GUI camera against the button and object layers.
		Vector2 point = UICamera.Camera.WorldToScreenPoint(  _ScreenPos);
		
		CollisionManager.HitInfo hit_info = CollisionManager.Raycast(m_Bcc.GUICamera.Camera.ScreenPointToRay(point), Layers.GetFlags(m_Bcc.LayerButton),Layers.GetFlags(m_Bcc.ObjectsLayer));

		if (hit_info != null && hit_info.Layer == m_Bcc.LayerButton)
		{
			GUIDeskInfoBaccarat button = (GUIDeskInfoBaccarat)hit_info.Collision.gameObject.GetComponent<GUIDeskInfoBaccarat>();
			// True only if the hit collider belongs to this same panel, so other panels on the
			// button layer do not react.
			if (button != null && button == this)
			{
				return true;
			}
		}

		return false;
	}

	#endregion

	private class DragReqest
	{
		public Vector3 TouchDownPoint;
		public Vector3 TouchUpPoint;

		public bool Moved()
		{
			// A zero point is treated as never set, which means no movement.
			if (TouchDownPoint == Vector3.zero || TouchUpPoint == Vector3.zero)
			{
				return false;
			}

			Vector2 point1 = UICamera.Camera.WorldToScreenPoint(  TouchDownPoint);
			Vector2 point2 = UICamera.Camera.WorldToScreenPoint(  TouchUpPoint);

			// The threshold is 10 screen pixels; for example, down at (100,200) and up at
			// (104,203) is 5 pixels apart, so it counts as a tap.
			return Vector2.Distance(point1, point2) > 10;
		}

		public bool LeftToRight()
		{
			Vector2 point1 = UICamera.Camera.WorldToScreenPoint(  TouchDownPoint);
			Vector2 point2 = UICamera.Camera.WorldToScreenPoint(  TouchUpPoint);

			// True when the release is left of the press; for example, down at x=300 and up at
			// x=200 gives -100 < 0, so true.
			return (point2 - point1).x < 0;
		}
	}
}
