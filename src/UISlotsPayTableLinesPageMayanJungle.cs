/*
 * Builds the Mayan Jungle paytable page that explains pay lines. The static Create makes the node
 * and calls the protected Create, which gives CreateInfoView a builder for the layout plus the
 * localised title and description text. The layout has two translucent 5×3 grids of box sprites on
 * either side of a central separator. Highlighted cells are drawn as coloured boxes, a good mark
 * sits under the left grid and a bad mark under the right one.
 */
using UnityEngine;

public class UISlotsPayTableLinesPageMayanJungle : UISlotsPayTableItemsBase 
{
	//------------------------------------------------------------------------

    public static UISlotsPayTableLinesPageMayanJungle Create(UINode _Group, string _ID, Rect _Rect)
    {
        var page  = UITools.CreateObject<UISlotsPayTableLinesPageMayanJungle>(_Group, _ID);

        // No payout info is passed; this page shows only the line layouts.
        page.Create(_Rect, SlotsType.MAYAN_JUNGLE, null);
        
        return page;
    }
    
	//------------------------------------------------------------------------
	
    protected override void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        base.Create(_Rect, _SlotsType, _PayoutInfo);
        
        CreateInfoView(RectInLCS, (group, content)=>
        {
            // The container is inset by 15 from the group, and its width is the content width
            // minus 30, leaving a 15 margin on each side.
            var container   = UINode.Create(group, "lines", new Rect(15, 15, content.width - 30, 120), false);

			var box 	   = UIRender.GetStyle("slots_paytable_box");
	        var boxSize    = box.SpriteSize;
	        // Each grid is 5 cells wide and 3 tall in box sprite units; a 30×30 sprite gives
	        // 150×90.
	        var goodWidth  = boxSize.width * 5;
			var badWidth   = boxSize.width * 5;
			var height 	   = boxSize.height * 3;
			
			// The left grid ends 20 left of the container centre and the right grid starts 20
			// right of it, leaving a 40-wide gap for the separator.
			var backLeft = UIImage.Create(container, "background",
				new Rect(container.RectInLCS.center.x - goodWidth - 20, 0, goodWidth, height), box, false);

			// Alpha 96 of 255 makes the backdrop translucent, so the coloured cells stand out.
			backLeft.Color = new Color32(255, 255, 255, 96);

			var leftContent    = UINode.Create(container, "foreground", backLeft.Rect, false);

			leftContent.OptimizeStrategy = UIOptimizeStrategy.Parallel;
			
			var goodColor = SlotsUtils.GetLineTotalColor(Color.green);

			// Left grid: green cells at columns 0–3 on rows 1, 0, 1, 1.
			ColorLineItem(0, 1, goodColor, boxSize, leftContent);
			ColorLineItem(1, 0, goodColor, boxSize, leftContent);
			ColorLineItem(2, 1, goodColor, boxSize, leftContent);
			ColorLineItem(3, 1, goodColor, boxSize, leftContent);

			var goodSize = UIRender.GetStyle("slots_good_mark").SpriteSize;
			
			// The mark is centred under the left grid (centre minus half the grid width minus 20),
			// 10 below the grids.
			UIImage.Create(container, "good_mark", new Rect(container.RectInLCS.center.x - goodWidth / 2 - goodSize.width / 2 - 20,
														 	 height + 10,
														 	 goodSize.width, goodSize.height),
														     UIRender.GetStyle("slots_good_mark"), false);

			var separator = UIRender.GetStyle("slots_paytable_separator");
			// The separator is 10 wide, centred on the container, spans the container height and
			// is shrunk by the style's padding.
			UIImage.Create(container, "separator", separator.Padding.Remove(new Rect(container.RectInLCS.center.x - 5,
				container.RectInLCS.y,
				10,
				container.RectInLCS.height)), separator, false);

			var backRight = UIImage.Create(container, "background",
				new Rect(container.RectInLCS.center.x + 20, 0,badWidth, height), box, false);

			backRight.Color = new Color32(255, 255, 255, 96);
			var rightContent    = UINode.Create(container, "foreground", backRight.Rect, false);
			
			rightContent.OptimizeStrategy = UIOptimizeStrategy.Parallel;
			
			var goodYellowColor = SlotsUtils.GetLineTotalColor(Color.yellow);
			var goodRedColor    = SlotsUtils.GetLineTotalColor(Color.red);

			// Right grid: yellow cells at columns 0, 1, 2 and 4, and column 3 filled red on all
			// three rows.
			ColorLineItem(0, 1, goodYellowColor, boxSize, rightContent);
			ColorLineItem(1, 0, goodYellowColor, boxSize, rightContent);
			ColorLineItem(2, 1, goodYellowColor, boxSize, rightContent);
			ColorLineItem(3, 0, goodRedColor, boxSize, rightContent);
			
			ColorLineItem(3, 1, goodRedColor, boxSize, rightContent);
			ColorLineItem(3, 2, goodRedColor, boxSize, rightContent);
			
			ColorLineItem(4, 1, goodYellowColor, boxSize, rightContent);
			
			var badSize = UIRender.GetStyle("slots_bad_mark").SpriteSize;
		
			// The mark is centred under the right grid; goodWidth equals badWidth here, so the
			// centre matches.
			UIImage.Create(container, "bad_mark", new Rect(container.RectInLCS.center.x + goodWidth / 2 - badSize.width / 2 + 20,
														 	 height + 10,
														 	 badSize.width, badSize.height),
														     UIRender.GetStyle("slots_bad_mark"), false);
            
            return container;
        },       
        new ItemInfoDescription(new[] { new TitleDescriptionPair(Language.Get("SLOTS_ALL_LINES_UPPER"),
																			   Language.Get("SLOTS_ALL_LINES_DESCRIPTION_1"), 0),
                                                new TitleDescriptionPair(string.Empty, Language.Get("SLOTS_ALL_LINES_DESCRIPTION_2"), 0) }, 1, null),
        650f, null, null);
    }
	
	//------------------------------------------------------------------------

	private void ColorLineItem(int _X, int _Y, Color _Color, UISize _ItemSize, UINode _Background)
	{
		// Places a cell at column _X and row _Y in whole sprite sizes; with a 30×30 sprite, (3,2)
		// lands at (90,60).
		var fg = UIImage.Create(_Background, "foreground",
												new Rect(_X * _ItemSize.width,
														 _Y * _ItemSize.height,
													     _ItemSize.width,
													     _ItemSize.height),
														 UIRender.GetStyle("slots_paytable_box"), false);
		fg.Color = _Color; 
	}

	//------------------------------------------------------------------------

}
