/*
 * Every test starts from TestScreen.Create with the rules below, which resets the engine and
 * builds a fresh 1024x768 screen, so no test sees another's scene. From there the tests drive
 * widgets in one of two ways: by an engine input script and frame runs, or by calling their
 * methods directly. They check input routing, wrapping and right-to-left layout, glyph spacing,
 * HTML block building and the objects list's handling of late replies. The helpers build a
 * wrapping style, read laid-out lines as strings and run a coroutine to its end without frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The UI jobs through a screen of the engine stand-in: input routing, text layout, the HTML DOM
    /// and the async list.
    /// </summary>
    [Collection("Engine")]
    public class UiSceneTests
    {
        // ")" and "。" may not start a line, "(" may not end one.
        const string LINE_BREAK_RULES = "rules\n)\u3002\n(\n";

        #region Scene

        /// <summary>
        /// Builds a new style from the registered test_text style and sets Wrap on that new style,
        /// not on the one GetStyle returns.
        /// </summary>
        static UIStyle WrappingStyle()
        {
            return new UIStyle(UIRender.GetStyle("test_text")) { WrapStyle = UIStyle.WrapStyles.Wrap };
        }

        /// <summary>
        /// Turns each laid-out line into its string, so a test can compare plain arrays, including
        /// a trailing space a break leaves on a line.
        /// </summary>
        static string[] Lines(UIText _Text)
        {
            return System.Array.ConvertAll(_Text.Lines, _Line => _Line.ToString());
        }

        #endregion

        #region Input

        [Fact]
        public void TapFromTheEngineInputClicksTheButtonUnderItOnly()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            int clicks = 0;
            UIButton.Create(root, "ok", new Rect(100f, 100f, 200f, 50f), "OK", UIRender.GetStyle("test_button"), () => clicks++);

            // Screen y runs up and UI y down: the button's middle (200, 125) is screen (200, 643).
            Engine.SetInputScript(new[] { "tap 200 643", "wait 0.2", "tap 600 100" });
            // Forty frames cover both taps and the 0.2 second wait between them. The second tap at
            // screen y 100 is UI y 668, far below the button's rows 100 to 150, so it must not
            // count.
            Engine.Run(40);

            Assert.Equal(1, clicks);
        }

        [Fact]
        public void DragInAScaledListMovesItsContentWithTheFinger()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            UINode zoomed = UINode.Create(root, "zoomed", new Rect(0f, 0f, 512f, 384f));
            // At scale 2 the list's 400x100 units cover 800x200 screen pixels, which is why a
            // pixel move halves into units.
            zoomed.transform.localScale = new Vector3(2f, 2f, 1f);
            UIDraggable list = UIDraggable.Create(zoomed, "list", new Rect(0f, 0f, 400f, 100f), new Vector2(1f, 0f), UIDraggable.DraggableBehavior.None);
            list.Restrict = false;
            UINode.Create(list.Movable, "row", new Rect(0f, 0f, 1000f, 100f));
            Engine.Run(5);

            // The press and the drag's ten moves, before its release: the finger goes 200 pixels
            // right, which is 100 units inside the twice-scaled list.
            Engine.SetInputScript(new[] { "drag 100 668 300 668" });
            Engine.Run(11);

            // Pressed is still true because the eleven frames end before the release. The offset
            // is compared to one decimal place.
            Assert.True(list.Pressed);
            Assert.Equal(100f, list.Movable.Offset.x, 1);
        }

        #endregion

        #region Text

        [Fact]
        public void TextWrapsAtTheStyleWidthByTheLineBreakRules()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);

            UIText words = UIText.Create(root, "words", new Rect(0f, 0f, 120f, 200f), "alpha beta gamma delta", WrappingStyle());
            // The break comes after the space, so the space stays at the end of the first line.
            Assert.Equal(new[] { "alpha beta ", "gamma delta" }, Lines(words));

            // Five 16-wide glyphs fit a line, but the full stop may not start one, so the glyph
            // before it goes down with it.
            UIText glyphs = UIText.Create(root, "glyphs", new Rect(0f, 0f, 80f, 200f), "\u3042\u3044\u3046\u3048\u304A\u3002\u304B\u304D", WrappingStyle());
            Assert.Equal(new[] { "\u3042\u3044\u3046\u3048", "\u304A\u3002\u304B\u304D" }, Lines(glyphs));
        }

        [Fact]
        public void GlyphTextKeepsItsSpacingWhenItsTextChanges()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            // Factor 2 doubles the 40-wide glyphs and the 10 gap.
            UIGlyphText text = UIGlyphText.Create(root, "glyphs", new Rect(0f, 0f, 400f, 100f), "12", false, TextAnchor.MiddleLeft, _Symbol => UIRender.GetStyle("multiview_lock"), "0123456789", 10f, 2f);

            // The text changes after creation, and the factor given at creation must still apply
            // to the new glyphs.
            text.Text = "34";

            // With factor 2 each glyph is 40 * 2 = 80 wide and the gap is 10 * 2 = 20, so one
            // glyph's start is 100 after the previous one's.
            Assert.Equal(100f, text.Glyhps[1].Rect.x - text.Glyhps[0].Rect.x, 1);
        }

        [Fact]
        public void GlyphTextCentresOnlyTheGlyphsItShows()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            UIGlyphText text = UIGlyphText.Create(root, "glyphs", new Rect(0f, 0f, 400f, 100f), "123", false, TextAnchor.MiddleCenter, _Symbol => UIRender.GetStyle("multiview_lock"), "0123456789", 10f);

            // Two 40-wide glyphs and one 10 gap: 90 wide, centred in 400.
            text.Text = "45";

            // The left edge is (400 - 90) / 2 = 155. If the hidden third glyph still counted, the
            // width would be 3 * 40 + 2 * 10 = 140 and the edge (400 - 140) / 2 = 130.
            Assert.Equal(155f, text.Glyhps[0].Rect.x, 1);
        }

        [Fact]
        public void RightToLeftTextIsReorderedForDisplay()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);

            UIText text = UIText.Create(root, "rtl", new Rect(0f, 0f, 500f, 100f), "\u05E9\u05DC\u05D5\u05DD abc", WrappingStyle());

            // The lines come back in display order: the right-to-left characters appear reversed
            // and the Latin run keeps its order, now on the left.
            Assert.Equal(new[] { "abc \u05DD\u05D5\u05DC\u05E9" }, Lines(text));
        }

        [Fact]
        public void RightToLeftTextKeepsEachBracketPairWhole()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);

            // A nested pair followed by another pair, two sibling pairs inside one, and an opening
            // bracket that is never closed before a closed pair.
            string[] lines = {
                "\u05D0 (\u05D1 (\u05D2) \u05D3) \u05D4 (\u05D5)",
                "\u05D0 (\u05D1 (\u05D2) (\u05D3)) \u05D4",
                "\u05D0 (\u05D1 [\u05D2] \u05D3" };
            // Each string gets its own 900-wide text, so it stays on one line and [0] takes that
            // only line.
            string[] shown = System.Array.ConvertAll(lines, _Line => Lines(UIText.Create(root, "rtl", new Rect(0f, 0f, 900f, 100f), _Line, WrappingStyle()))[0]);

            // In display order each closed pair keeps its inner text together. In the third case
            // the square pair stays whole, while the unclosed opening bracket is paired with
            // nothing.
            Assert.Equal(new[] {
                "(\u05D5) \u05D4 (\u05D3 (\u05D2) \u05D1) \u05D0",
                "\u05D4 ((\u05D3) (\u05D2) \u05D1) \u05D0",
                "\u05D3 [\u05D2] \u05D1( \u05D0" }, shown);
        }

        #endregion

        #region HTML

        [Fact]
        public void HtmlDomBuildsParagraphTableListAndImageBlocksFromAPage()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            UINode page = UINode.Create(root, "page", new Rect(0f, 0f, 600f, 400f));
            var dom = UIHtml.DOM.Create(page, "<html><body><p>Hello world</p><table><tr><td>a</td><td>b</td></tr></table>" +
                "<ul><li>one</li><li>two</li></ul><img src=\"http://127.0.0.1/none.png\" width=\"10\" height=\"10\"/></body></html>");

            // Run drives the parse to its end within this call, so the DOM is complete before the
            // assertions below.
            Run(dom.ParseCoroutine(page));

            Assert.Equal(UIHtml.DOM.ERROR.NONE, dom.Error);
            UIHtml.UIHTMLBody body = dom.GetComponentInChildren<UIHtml.UIHTMLBody>();
            var blocks = new List<System.Type>();
            foreach (UINode child in body.GetChilds())
            {
                blocks.Add(child.GetType());
            }
            // One block per element of the body, in the page's order: paragraph, table, list,
            // image.
            Assert.Equal(new[] { typeof(UIHtml.UIHTMLText), typeof(UIHtml.UIHTMLTable), typeof(UIHtml.UIHTMLList), typeof(UIHtml.UIHTMLImage) }, blocks);
        }

        [Fact]
        public void HtmlImageWithOnlyAWidthTakesTheDefaultHeight()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            UINode page = UINode.Create(root, "page", new Rect(0f, 0f, 600f, 400f));
            var dom = UIHtml.DOM.Create(page, "<html><body><img src=\"http://127.0.0.1/none.png\" width=\"120\"/></body></html>");

            Run(dom.ParseCoroutine(page));

            UIHtml.UIHTMLImage image = dom.GetComponentInChildren<UIHtml.UIHTMLImage>();
            // The given width of 120 is kept, and the height falls back to 400.
            Assert.Equal(new Vector2(120f, 400f), image.Size);
        }

        /// <summary>
        /// Steps the routine to its end. When a step yields another IEnumerator, that one is run to
        /// its end before the outer one goes on. Any other yielded value is passed over without
        /// waiting.
        /// </summary>
        static void Run(IEnumerator _Routine)
        {
            while (_Routine.MoveNext())
            {
                if (_Routine.Current is IEnumerator)
                {
                    Run((IEnumerator)_Routine.Current);
                }
            }
        }

        #endregion

        #region Objects list

        [Fact]
        public void ObjectsListDropsAReplyOlderThanTheLastRequest()
        {
            UINode root = TestScreen.Create(LINE_BREAK_RULES);
            var replies = new List<UIObjectsList.ResponseDelegate>();
            var queries = new List<int>();
            UIObjectsList list = UIObjectsList.Create(root, "list", new Rect(0f, 0f, 300f, 300f),
                (_Query, _QueryID, _Reset, _Response) => { replies.Add(_Response); queries.Add(_QueryID); },
                (_Group, _Style, _Item, _Index) => null, null);

            // Each search calls the query delegate, which records the reply callback and the query
            // id it was given, so the two requests carry separate ids.
            list.SearchManual("first", true);
            list.SearchManual("second", true);

            // This reply answers the first query, which the second has superseded, so the list
            // drops it and Items stays null.
            replies[0](new ArrayList { "stale" }, queries[0], true);
            Assert.Null(list.Items);

            // The reply to the latest query is accepted whole, in the order given.
            replies[1](new ArrayList { "fresh", "newer" }, queries[1], true);
            Assert.Equal(new ArrayList { "fresh", "newer" }, list.Items);
        }

        #endregion
    }
}
