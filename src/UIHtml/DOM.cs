/*
 * Builds a UI tree from an HTML string and lays it out over several frames so a large document
 * does not stall one frame. The static Create stores the source and URL; the caller must then run
 * ParseCoroutine. That coroutine loads the document with HtmlAgilityPack, takes the alignment from
 * the body's inline direction style and builds the root body node. It then runs parsing one
 * iteration per frame, followed by width, height and child-rect passes over every descendant under
 * a per-frame time budget. Finally it sizes itself to the root and follows the root's later height
 * changes, raising OnSizeChanged each time.
 */
using System;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UIHtml
{
	public class DOM : UINode
	{

		public enum ERROR
		{
			NONE,
			PARSE_ERROR
		};

		/// <summary>
		/// Added to the current time to set the next yield deadline in the three layout passes.
		/// </summary>
		private const float CREATION_TIME_OUT =  (1 / 15.0f ); // 66 ms 

		private string 			m_Src;
		private string			m_Url;
		private UIHTMLBody		m_Root;
		private ERROR			m_Error = ERROR.NONE;

		public  event Action	OnSizeChanged;


		public ERROR				Error { get { return m_Error; } }
		public ALIGN				Align { get; private set; }


		public static DOM Create(UINode _Group, string _Src, string _Url = null) 
		{
			var control = UITools.CreateObject<DOM>(_Group, "DOM");
			control.Create(_Group.RectInLCS, _Src, _Url);
			return control;
		}

		public IEnumerator ParseCoroutine(UINode _Iterator) {
			
			try {
				var doc = new HtmlDocument();
				doc.Load(new StringReader(m_Src));

				// With no body element this is null, so the next calls throw and the catch reports
				// PARSE_ERROR.
				HtmlNode body = doc.DocumentNode.Descendants().FirstOrDefault(node => node.Name == "body");

				Align = ALIGN.LEFT;

				var direction = GetDirectionStyle(body);

				if (!string.IsNullOrEmpty(direction))
				{
					if (direction == "right")
						Align = ALIGN.RIGHT;
					else
						Align = ALIGN.LEFT;
				}

				m_Root = UIHTMLBody.Create(this, body, this);
			}
			catch (Exception e) {
				Print.LogError("Build dom exception: " + e.Message);
				m_Error = ERROR.PARSE_ERROR;
				yield break;
			}

			// ParseIteration returns true once parsing is finished; each unfinished step costs one
			// frame.
			bool parseDone = false;
			while (!parseDone) {
				try {
					parseDone = m_Root.ParseIteration();
				}
				catch (Exception ex) {
                    Print.LogError("Parse dom exception: " + ex.Message);
                    m_Error = ERROR.PARSE_ERROR;
                    yield break;
				}
				yield return null;
			}
			
			var childs = new List<UIHTMLNode>();
			m_Root.GetChilds(ref childs);

			// The deadline starts at the current time, so the first check after any elapsed time
			// yields and then moves the deadline CREATION_TIME_OUT ahead; later nodes run until it
			// passes again.
			float yieldTime = Time.realtimeSinceStartup; 
			foreach (var node in childs) {
				node.CalcDirtyWidth(Rect.width); 

				if (Time.realtimeSinceStartup > yieldTime) {
					yieldTime = Time.realtimeSinceStartup + CREATION_TIME_OUT;	
					yield return null;
				}
			}
			m_Root.AdjustWidth(); // when iterators get level up we need to recalc width so iterator will conter with new value

			yieldTime = Time.realtimeSinceStartup;
			foreach (var node in childs) {
				node.CalcDirtyHeight();

				if (Time.realtimeSinceStartup > yieldTime) {
					yieldTime = Time.realtimeSinceStartup + CREATION_TIME_OUT;	
					yield return null;
				}
			}
			m_Root.AdjustHeight(); // when iterators get level up we need to recalc height so iterator will conter with new height

			yieldTime = Time.realtimeSinceStartup;
			foreach (var node in childs) {
				node.CalcRectForChilds();
				if (Time.realtimeSinceStartup > yieldTime) {
					yieldTime = Time.realtimeSinceStartup + CREATION_TIME_OUT;	
					yield return null;
				}
			}


			// Keeps the position and takes the root's laid-out width and height.
			Rect = new Rect(Rect.x, Rect.y, m_Root.Width, m_Root.Height);
			yield return null;

			m_Root.UpdateChildNodesPlacements();
			yield return null;

			// Subscribed only after layout, so later root size changes update the height; the
			// direct call syncs now and notifies listeners.
			m_Root.OnSizeChanged += this.OnChangeSizeDOM;
			OnChangeSizeDOM();
		}
			
		private void Create(Rect _Rect, string _Src, string _Url) {
			base.Create(_Rect);
			m_Src	= _Src;
			m_Url	= _Url;
			m_Error	= ERROR.NONE;
		}

		/// <summary>
		/// Splits the inline style on ';' and each entry on ':'. For "color:red; direction: RTL"
		/// the second entry trims to key "direction" and value "rtl", giving "right". Any other
		/// direction value gives "left", the first direction entry wins, and no entry gives null.
		/// </summary>
		private string GetDirectionStyle(HtmlNode _Node)
		{
			var style = _Node.GetAttributeValue("style", string.Empty);

			string[] list = style.Split(new string[] { ";" }, StringSplitOptions.None);

			if (list == null)
				return null;

			for (int index = 0; index < list.Length; index++)
			{
				var item = list[index];

				if (item == null)
					continue;

				string[] valuesInItem = item.Split(new string[] { ":" }, StringSplitOptions.None);

				if (valuesInItem.Length <= 1)
					continue;

				var key = valuesInItem[0];
				var value = valuesInItem[1];

				if (key != null && value != null)
				{
					if (key.Trim().ToLowerInvariant() == "direction")
					{
						if (value.Trim().ToLowerInvariant() == "rtl")
							return "right";
						else
							return "left";
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Turns line breaks, tabs and double quotes into backslash escapes, so a line break
		/// becomes the two characters \n.
		/// </summary>
		private string ToVar(string _Src)
		{
			_Src = _Src.Replace("\n", "\\n");
			_Src = _Src.Replace("\t", "\\t");
			_Src = _Src.Replace("\"","\\\"");
			return _Src;
		}

		/// <summary>
		/// Returns only the host part of the URL, or empty when none was given; new Uri throws on a
		/// relative or malformed string.
		/// </summary>
		public string URI() {
			return (string.IsNullOrEmpty(m_Url)) ? string.Empty : new Uri(m_Url).Host;
		}

		private void OnChangeSizeDOM()
		{
			// Width stays fixed; only the height follows the root.
			Rect = new Rect(Rect.x, Rect.y, Rect.width, m_Root.Height);

			if (OnSizeChanged != null)
				OnSizeChanged();
		}
	}
}
