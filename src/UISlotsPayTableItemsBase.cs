/*
 * Builds the paytable panels for a slot game. Static factories pick a subclass by SlotsType,
 * create it under a parent node and run Create. Create centres the node within at most 940 units
 * of width and makes the icon atlas that DoDestroy removes. Subclasses then call the row builders,
 * which split a rect into cells and draw a frame, a sprite icon, payout count/value rows or
 * title/description text. Description layouts run in two passes: rects and padding are first
 * written into each ItemInfoDescription, then fitted font sizes are measured against them. Every
 * builder relies on m_SlotsType and m_Atlas, so Create must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class UISlotsPayTableItemsBase : UINode
{
    /// <summary>
    /// Pairs a slot symbol with a scale factor for its icon; both payout and bonus entries use it.
    /// </summary>
    protected class ItemInfo
    {
        public readonly SlotsItemInfo Item;
        public readonly float IconScale;

        public ItemInfo(SlotsItemInfo _Item, float _IconScale)
        {
            Item = _Item;
            IconScale = _IconScale;
        }

        /// <summary>
        /// Scales the rect about its centre. For example, a 100x100 rect at (0,0) with IconScale
        /// 0.8 gives an 80x80 rect at (10,10). A scale above 1 gives negative offsets, so the icon
        /// spills out evenly on all sides. A scale of roughly 1 returns the input untouched.
        /// </summary>
        public Rect GetScaledRect(Rect _IconRect)
        {
            if (Mathf.Approximately(IconScale, 1f))
            {
                return _IconRect;
            }

            float scaledWidth = _IconRect.width * IconScale;
            float scaledHeight = _IconRect.height * IconScale;
            float offsetX = (_IconRect.width  - scaledWidth) / 2f;
            float offsetY = (_IconRect.height - scaledHeight) / 2f;

            return new Rect(_IconRect.x + offsetX, _IconRect.y + offsetY, scaledWidth, scaledHeight);
        }
    }

    protected class PaytableItemInfo : ItemInfo
    {
        /// <summary>
        /// Each row is one payout line: column 0 is the count shown on the left and column 1 is the
        /// payout value. CreatePayoutTable reads both columns, so the second dimension needs at
        /// least two entries.
        /// </summary>
        public readonly int[,]  PayOut;

        public PaytableItemInfo(SlotsItemInfo _Item, int[,] _PayOut, float _IconScale = 1f): base(_Item, _IconScale)
        {
            PayOut = _PayOut;
        }
    }

    protected class BonusItemInfo : ItemInfo
    {
        public readonly ItemInfoDescription Description;

        public BonusItemInfo(SlotsItemInfo _Item, ItemInfoDescription _Description, float _IconScale = 1f) : base(_Item, _IconScale)
        {
            Description = _Description;
        }
    }

    /// <summary>
    /// Describes text laid out in ColumnCount columns. Rect and Padding are settable because the
    /// layout code writes the item's rect and adds the icon or content height to Padding.top before
    /// fitting fonts.
    /// </summary>
    protected class ItemInfoDescription
    {
        public ItemInfoDescription(
            TitleDescriptionPair[] _Info,
            int _ColumnCount,
            int[] _SeparatorIndexes,
            Rect _Rect,
            RectOffs _Padding)
        {
            // Null arrays become empty ones, so the Count, Where and Contains calls in the layout
            // code always have an array to work on.
            Info = _Info ?? new TitleDescriptionPair[] { };
            ColumnCount = _ColumnCount;
            SeparatorIndexes = _SeparatorIndexes ?? new int[] { };
            Rect = _Rect;
            Padding = _Padding;
        }

        /// <summary>
        /// Starts with a zero rect and zero padding; CreateBonusItemsViews or CreateInfoView
        /// assigns the real rect later.
        /// </summary>
        public ItemInfoDescription(TitleDescriptionPair[] _Info, int _ColumnCount = 1, int[] _SeparatorIndexes = null) :
            this(_Info, _ColumnCount, _SeparatorIndexes, Rect.zero, RectOffs.zero) { }

        public ItemInfoDescription(string _Title, string _Description) :
            this(new TitleDescriptionPair[] { new TitleDescriptionPair(_Title, _Description) }) { }

        public int ColumnCount { get; private set; }
        /// <summary>
        /// Column indexes at whose left edge CreateItemDescription draws a separator.
        /// </summary>
        public int[] SeparatorIndexes { get; private set; }
        public TitleDescriptionPair[] Info { get; private set; }
        public Rect Rect { get; set; }
        public RectOffs Padding { get; set; }
    }

    protected class TitleDescriptionPair
    {
        public TitleDescriptionPair(string _Title, string _Description, int _Column = 0)
        {
            Title = _Title;
            Description = _Description;
            Column = _Column;
        }

        public string Title { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// Zero-based column index; a pair whose Column is ColumnCount or more is neither measured
        /// nor drawn.
        /// </summary>
        public int Column { get; private set; }
    }

    /// <summary>
    /// Caps the width of the whole view; Create centres the node inside the wider rect.
    /// </summary>
    private const float MAX_WIDTH = 940f;
    private const int   ATLAS_ITEM_SIZE = 156;

    /// <summary>
    /// Layout sizes for bonus items; 40 for a title row appears as a literal in the text code,
    /// while the title text itself is 35 tall.
    /// </summary>
    private const float MAX_BONUS_ITEM_WIDTH    = 300f;
    private const float MAX_BONUS_ICON_SIZE     = 156f;
    private const float BONUS_ITEM_TITLE_HEIGHT = 35f;
    private const float ITEM_DESCR_TOP_OFFSET   = 5f;

    private const float MAX_HIGH_ICON_SIZE = 121f;
    private const float MAX_LOW_ITEM_SIZE  = 180f;
    private const float LOW_ITEMS_SPACING  = 10f;
    private const float HIGH_ITEMS_SPACING = 20f;
    private const float BONUS_ITEMS_SPACING = 20f;

    /// <summary>
    /// Both fields are set in Create and passed to every icon sprite the builders make.
    /// </summary>
    private SlotsType           m_SlotsType;
    private SlotsAtlasManager   m_Atlas;

    /// <summary>
    /// Returns null when the payout info is null or the SlotsType has no case here. Otherwise it
    /// creates the matching subclass with _Group and _ID and runs its Create with the payout info.
    /// </summary>
    public static UISlotsPayTableItemsBase CreateItemCostView(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        if (_PayoutInfo == null)
        {
            return null;
        }

        UISlotsPayTableItemsBase view;

        switch(_SlotsType)
        {
            case SlotsType.GENIES:       view = UITools.CreateObject<UISlotsPayTableItemsGenies>(_Group, _ID); break;
            case SlotsType.CLEOPATRA:    view = UITools.CreateObject<UISlotsPayTableItemsCleopatra>(_Group, _ID); break;
            case SlotsType.BUFFALO:      view = UITools.CreateObject<UISlotsPayTableItemsBuffalo>(_Group, _ID); break;
            case SlotsType.DIAMOND_RUSH: view = UITools.CreateObject<UISlotsPayTableItemsDiamondRush>(_Group, _ID); break;

            case SlotsType.MAYAN_JUNGLE:    view = UITools.CreateObject<UISlotsPayTableItemsMayanJungle>(_Group, _ID); break;
            case SlotsType.UNICORN_KINGDOM: view = UITools.CreateObject<UISlotsPayTableItemsUnicornKingdom>(_Group, _ID); break;
            case SlotsType.GRAND_FINAL: view = UITools.CreateObject<UISlotsPayTableItemsGrandFinal>(_Group, _ID); break;
            default: return null;
        }

        view.Create(_Rect, _SlotsType, _PayoutInfo);

        return view;
    }

    /// <summary>
    /// Uses the same SlotsType dispatch as CreateItemCostView, but for the bonus subclasses, and
    /// passes null payout info.
    /// </summary>
    public static UISlotsPayTableItemsBase CreateBonusItemView(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType)
    {
        UISlotsPayTableItemsBase view;

        switch (_SlotsType)
        {
            case SlotsType.GENIES:       view = UITools.CreateObject<UISlotsPayTableBonusItemsGenies>(_Group, _ID); break;
            case SlotsType.CLEOPATRA:    view = UITools.CreateObject<UISlotsPayTableBonusItemsCleopatra>(_Group, _ID); break;
            case SlotsType.BUFFALO:      view = UITools.CreateObject<UISlotsPayTableBonusItemsBuffalo>(_Group, _ID); break;
            case SlotsType.DIAMOND_RUSH: view = UITools.CreateObject<UISlotsPayTableBonusItemsDiamondRush>(_Group, _ID); break;

            case SlotsType.MAYAN_JUNGLE:    view = UITools.CreateObject<UISlotsPayTableBonusItemsMayanJungle>(_Group, _ID); break;
            case SlotsType.UNICORN_KINGDOM: view = UITools.CreateObject<UISlotsPayTableBonusItemsUnicornKingdom>(_Group, _ID); break;

            case SlotsType.GRAND_FINAL:  view = UITools.CreateObject<UISlotsPayTableBonusItemsGrandFinal>(_Group, _ID); break;
            default:        return null;
        }

        view.Create(_Rect, _SlotsType, null);

        return view;
    }

    /// <summary>
    /// Builds the same view class for every SlotsType; the type only selects the atlas made in
    /// Create.
    /// </summary>
    public static UISlotsPayTableItemsBase CreateJackpotView(UINode _Group, string _ID, Rect _Rect, SlotsType _SlotsType)
    {
        UISlotsPayTableItemsBase view = UITools.CreateObject<UISlotsPayTableJackpotView>(_Group, _ID);
        view.Create(_Rect, _SlotsType, null);
        return view;
    }

    /// <summary>
    /// Removes the atlas after the base teardown; the null check covers a node that is destroyed
    /// before Create has run.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();

        if (m_Atlas != null)
        {
            m_Atlas.Remove();
        }
    }

    protected virtual void Create(Rect _Rect, SlotsType _SlotsType, SlotsPayoutInfo _PayoutInfo)
    {
        // A 1200-wide rect gives a width of 940 and an x shifted by 130, so the view is centred;
        // narrower rects are used as they are.
        float width = Math.Min(MAX_WIDTH, _Rect.width);
        var rect = new Rect(_Rect.x + (_Rect.width - width) / 2f, _Rect.y, width, _Rect.height);
        base.Create(rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;

        m_SlotsType = _SlotsType;

        // The atlas is built for the 156-unit bonus icon size.
        m_Atlas = SlotsAtlasManager.CreateAtlas(MAX_BONUS_ICON_SIZE, m_SlotsType);
    }

    protected void CreateHighItemsViews(Rect _Rect, PaytableItemInfo[] _Infos)
    {
        // Cells are equal, with 20-unit gaps. For example, a width of 700 with 3 items gives
        // (700-40)/3 = 220, with cells at x 0, 240 and 480.
        float itemWidth = (_Rect.width - (_Infos.Length - 1) * HIGH_ITEMS_SPACING) / _Infos.Length;

        for (int i = 0; i < _Infos.Length; i++)
        {
            PaytableItemInfo info = _Infos[i];
            Rect rect = new Rect(_Rect.x + (i > 0 ? i * (itemWidth + HIGH_ITEMS_SPACING) : 0), _Rect.y, itemWidth, _Rect.height);
            CreateHighItemView(rect, info);
        }
    }

    protected void CreateLowItemsViews(Rect _Rect, PaytableItemInfo[] _Infos)
    {
        // The cell size is capped at 180 or at 1.38 times the height; a height of 100 gives 138.
        float itemSize = Math.Min(MAX_LOW_ITEM_SIZE, _Rect.height * 1.38f);
        float totalWidth = Math.Min(_Rect.width, ((_Infos.Length - 1) * LOW_ITEMS_SPACING + _Infos.Length * itemSize));

        itemSize = (totalWidth - (_Infos.Length - 1) * LOW_ITEMS_SPACING) / _Infos.Length;

        // The offset centres the row, and one frame is drawn behind the whole row.
        var offset = (_Rect.width - totalWidth) / 2f;

        CreateFrame(this, new Rect(_Rect.x + offset, _Rect.y, totalWidth, _Rect.height));

        for (int i = 0; i < _Infos.Length; i++)
        {
            PaytableItemInfo info = _Infos[i];
            Rect itemRect = new Rect(_Rect.x + offset, _Rect.y, itemSize, _Rect.height);
            CreateLowItemView(itemRect, info);

            // Separators fill the 10-unit gap between neighbouring cells only, so there is none
            // after the last cell.
            if (i < _Infos.Length - 1)
            {
                var sepRect = new Rect(_Rect.x + offset + itemSize, _Rect.y, LOW_ITEMS_SPACING, _Rect.height);
                CreateSeparator(this, sepRect);
            }

            offset += itemSize + LOW_ITEMS_SPACING;
        }
    }

    protected void CreateBonusItemsViews(
        Rect _Rect, BonusItemInfo[] _Infos,
        float _FrameTopOffsetMultiplier = 0.3f,
        UIStyle _TitleStyle = null, UIStyle _DescriptionStyle = null,
        float _MaxItemWidth = MAX_BONUS_ITEM_WIDTH
    )
    {
        // Summing the columns makes a multi-column item proportionally wider than a single-column
        // one.
        var totalColumns = _Infos.Sum(_Info => _Info.Description.ColumnCount);

        // For example, a width of 900 with items of 1 and 2 columns gives (900-20)/3 = 293.3,
        // which is under the 300 cap. The total is then 20+880 = 900, so the offset is 0.
        var itemWidth = Math.Min(_MaxItemWidth, (_Rect.width - (_Infos.Length - 1) * BONUS_ITEMS_SPACING) / totalColumns);

        var totalWidth = (_Infos.Length - 1) * BONUS_ITEMS_SPACING + totalColumns * itemWidth;
        var offset = (_Rect.width - totalWidth) / 2f;

        // The icon size comes from the whole rect width, not from the cell, and every item shares
        // it.
        var iconSize = Math.Min(_Rect.width - 20f, MAX_BONUS_ICON_SIZE);

        foreach (var info in _Infos)
        {
            var itemRect = new Rect(_Rect.x + offset, _Rect.y, itemWidth * info.Description.ColumnCount, _Rect.height);
            info.Description.Rect = itemRect;

            // Adds the icon height to the top padding so that the text and the font fitting start
            // below the icon. Running this twice on the same info adds it twice.
            var padding = info.Description.Padding;
            padding.top += iconSize;
            info.Description.Padding = padding;

            offset += BONUS_ITEMS_SPACING + itemWidth * info.Description.ColumnCount;
        }

        // Fitting over all descriptions at once gives every item the same title and description
        // font size. It needs the rects and padding written in the loop above.
        var titleStyle = GetFitStyleForTitle(_TitleStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_title"), _Infos.Select(_Info => _Info.Description).ToArray());
        var descriptionStyle = GetFitStyleForDescription(_DescriptionStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_description"), _Infos.Select(_Info => _Info.Description).ToArray());

        foreach (var info in _Infos)
        {
            this.CreateBonusItemView(info.Description.Rect, info, _FrameTopOffsetMultiplier, titleStyle, descriptionStyle, iconSize);
        }
    }

    /// <summary>
    /// Returns null when the symbol has no payout entry. The item builders use each array element
    /// directly, so callers filter these out first.
    /// </summary>
    protected PaytableItemInfo CreatePayTableItem(SlotsPayoutInfo _PayoutInfo, char _Symbol, float _IconScale = 1f)
    {
        if (!_PayoutInfo.Info.ContainsKey(_Symbol))
        {
            return null;
        }

        return new PaytableItemInfo(new SlotsItemInfo(_Symbol), _PayoutInfo.Info[_Symbol], _IconScale);
    }

    /// <summary>
    /// Works like a bonus item, but a callback supplies the content instead of an icon. The width
    /// is capped and centred, and the frame covers the whole container.
    /// </summary>
    protected void CreateInfoView(
        Rect _Rect, Func<UINode, Rect, UINode> _CreateCustomContent, ItemInfoDescription _Description,
        float _MaxItemWidth, UIStyle _TitleStyle = null, UIStyle _DescriptionStyle = null)
    {
        float width = Math.Min(_MaxItemWidth, _Rect.width);
        float offset = (_Rect.width - width) / 2f;

        var itemCont = UINode.Create(this, "item", new Rect(_Rect.x + offset, _Rect.y, width, _Rect.height), false);
        CreateFrame(itemCont, itemCont.RectInLCS);

        if (_CreateCustomContent != null)
        {
            // The returned node's y plus its height pushes the text below the custom content.
            var content = _CreateCustomContent(itemCont, itemCont.RectInLCS);

            var padding = _Description.Padding;
            // The text starts below the custom content. The content's y is added to the top
            // padding along with its height.
            padding.top += content.Rect.y + content.Rect.height;
            _Description.Padding = padding;
        }

        // The rect is set before the fit calls because they measure against it.
        _Description.Rect = itemCont.RectInLCS;

        var titleStyle = GetFitStyleForTitle(_TitleStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_title"), new[] { _Description });
        var descriptionStyle = GetFitStyleForDescription(_DescriptionStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_description"), new[] { _Description });

        CreateItemDescription(itemCont, itemCont.RectInLCS, _Description, titleStyle, descriptionStyle);
    }

    /// <summary>
    /// The icon is at most 121 and the frame starts 0.44 of the icon size down. The payout table is
    /// an icon-wide column under the icon, aligned to its top rather than centred.
    /// </summary>
    private void CreateHighItemView(Rect _Rect, PaytableItemInfo _Info)
    {
        CreateSingleItemView(_Rect, _Info, MAX_HIGH_ICON_SIZE, (_Node, _ContentRect, _IconSize) =>
        {
            CreatePayoutTable(_Node,
                new Rect(_ContentRect.x + (_ContentRect.width - _IconSize) / 2, _ContentRect.y + _IconSize, _IconSize, _ContentRect.height),
                _Info,
                false
            );
        }, 0.44f);
    }

    private void CreateLowItemView(Rect _Rect, PaytableItemInfo _Info)
    {
        // The icon takes half the cell width on the left and is centred vertically; the payout
        // table fills the right half, also centred vertically. The container is named after the
        // item type.
        var itemContainer = UINode.Create(this, _Info.Item.ItemType, _Rect, false);

        float iconSize = _Rect.width * 0.5f;
        var rect = new Rect(0, (_Rect.height - iconSize) / 2f, iconSize, iconSize);

        var scaledRect = _Info.GetScaledRect(rect);

        UISlotsSprite.Create(itemContainer,
            "icon",
            scaledRect,
            m_SlotsType,
            _Info.Item,
            m_Atlas
        );

        CreatePayoutTable(itemContainer,
            new Rect(itemContainer.RectInLCS.width * 0.5f, 0, itemContainer.RectInLCS.width * 0.5f, itemContainer.RectInLCS.height), _Info, true);
    }

    private void CreatePayoutTable(UINode _Group, Rect _Rect, PaytableItemInfo _Info, bool _VerticalCentered)
    {
        // Rows are 30 tall. When centred, a 150-tall rect with 3 rows gives a 90-tall table
        // starting 30 down.
        int valueCount = _Info.PayOut.GetLength(0);
        float valueHeight = 30f;
        float valueTableHeight = valueHeight * valueCount;

        float topOffset = _Rect.y + (_VerticalCentered ? (_Rect.height - valueTableHeight) / 2f : 0);

        UIStyle textStyle = UIRender.GetStyle("slots_paytable_items_count");
        UIStyle valueStyle = UIRender.GetStyle("slots_paytable_items_payout");

        float firstColumnWidth = 0;
        float secondVolumeWidth = 0;

        // The value column is as wide as the widest payout text, capped at 60% of the width, and
        // the count column takes the rest. With a width of 100, a widest text of 45 gives 45/55,
        // and a widest text of 80 is capped to 60/40.
        for (int i = 0; i < valueCount; i++)
        {
            secondVolumeWidth = Math.Min(_Rect.width * 0.6f, Math.Max(secondVolumeWidth, valueStyle.CalcScreenWidth(_Info.PayOut[i, 1].ToString())));
            firstColumnWidth = _Rect.width - secondVolumeWidth;
        }

        for (int i = 0; i < valueCount; i++)
        {
            var lineTopOffset = topOffset + i * valueHeight;

            UIText.Create(_Group, "count", new Rect(_Rect.x, lineTopOffset, firstColumnWidth, valueHeight), _Info.PayOut[i, 0].ToString(), textStyle);
            UIText.Create(_Group, "payout", new Rect(_Rect.x + firstColumnWidth, lineTopOffset, secondVolumeWidth, valueHeight), _Info.PayOut[i, 1].ToString(), valueStyle);
        }
    }

    private void CreateSingleItemView(
        Rect _Rect,
        ItemInfo _ItemInfo, float _MaxIconSize,
        Action<UINode, Rect, float> _CreateContent, float _FrameTopOffsetMultiplier = 0.3f, float? _IconSize = null)
    {
        var itemContainer = UINode.Create(this, _ItemInfo.Item.ItemType, _Rect, false);

        // An explicit icon size wins; otherwise it is the width less 20, capped at the maximum.
        float iconSize = _IconSize ?? Math.Min(_Rect.width - 20f, _MaxIconSize);
        var rect = new Rect(itemContainer.RectInLCS.x + (itemContainer.RectInLCS.width - iconSize) / 2, itemContainer.RectInLCS.y, iconSize, iconSize);

        // The frame starts partway down the icon so the icon overlaps its top edge; an icon of 121
        // with 0.44 puts the frame top 53.24 down.
        var frameTopOffset = iconSize * _FrameTopOffsetMultiplier;

        CreateFrame(itemContainer, new Rect(
            itemContainer.RectInLCS.x,
            itemContainer.RectInLCS.y + frameTopOffset,
            itemContainer.RectInLCS.width,
            itemContainer.RectInLCS.height - frameTopOffset)
        );

        var scaledRect = _ItemInfo.GetScaledRect(rect);

        UISlotsSprite.Create(itemContainer,
            "icon",
            scaledRect,
            m_SlotsType,
            _ItemInfo.Item,
            m_Atlas
        );

        // The callback gets the container's local rect and the unscaled icon size.
        _CreateContent?.Invoke(itemContainer, itemContainer.RectInLCS, iconSize);
    }

    private void CreateBonusItemView(
        Rect _Rect,
        BonusItemInfo _BonusItemInfo,
        float _FrameTopOffsetMultiplier = 0.3f,
        UIStyle _TitleStyle = null, UIStyle _DescriptionStyle = null,
        float? _IconSize = null
    )
    {
        CreateSingleItemView(_Rect, _BonusItemInfo, MAX_BONUS_ICON_SIZE, (_Node, _ContentRect, _RealIconSize) =>
            {
                CreateItemDescription(_Node, _ContentRect, _BonusItemInfo.Description, _TitleStyle, _DescriptionStyle);
            }, _FrameTopOffsetMultiplier, _IconSize);
    }

    private void CreateItemDescription(UINode _Group, Rect _Rect, ItemInfoDescription _ItemDescription, UIStyle _TitleStyle = null, UIStyle _DescriptionStyle = null)
    {
        UIStyle titleStyle = _TitleStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_title");
        UIStyle descriptionStyle = _DescriptionStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_description");

        // For example, a width of 600 with 2 columns and 20 horizontal padding gives a column
        // width of 280; column x is column*300 plus the left padding.
        var columnWidth = _Rect.width / _ItemDescription.ColumnCount - _ItemDescription.Padding.Horizontal;

        for (int column = 0; column < _ItemDescription.ColumnCount; column++)
        {
            var offsetY = _ItemDescription.Padding.top;
            var x = column * (columnWidth + _ItemDescription.Padding.Horizontal) + _ItemDescription.Padding.left;

            // Pairs in a column are stacked downward in array order, starting at Padding.top.
            foreach (var pair in _ItemDescription.Info.Where(_Info => _Info.Column == column))
            {
                // Height is 40 for a title when one is present, plus the measured description
                // height at the fitted font size, plus the style's vertical padding.
                var height = (
                    (string.IsNullOrEmpty(pair.Title) ? 0f : 40f) +
                    descriptionStyle.CalcHeight(pair.Description, columnWidth - descriptionStyle.Padding.horizontal, true) +
                    descriptionStyle.Padding.vertical
                );
                CreateItemDescription(_Group, new Rect(_Rect.x + x, _Rect.y + offsetY, columnWidth, height), pair.Title, pair.Description, titleStyle, descriptionStyle);

                offsetY += height;
            }

            if (_ItemDescription.SeparatorIndexes.Contains(column))
            {
                // Draws a 10-wide separator 5 units left of the column's x, spanning the padded
                // height; index 0 puts it at the first column's left edge.
                CreateSeparator(_Group, new Rect(_Rect.x + x - 5, _Rect.y + _ItemDescription.Padding.top, LOW_ITEMS_SPACING, _Rect.height - _ItemDescription.Padding.Vertical));
            }
        }
    }

    /// <summary>
    /// The title is 35 tall and sits 5 below the top. When a title is present the description
    /// starts 40 lower and fills the rest of the height.
    /// </summary>
    private void CreateItemDescription(UINode _Group, Rect _Rect, string _Title, string _Description, UIStyle _TitleStyle = null, UIStyle _DescriptionStyle = null)
    {
        bool hasTitle = !string.IsNullOrEmpty(_Title);

        if (hasTitle)
        {
            UIText.Create(_Group,
                "title",
                new Rect(_Rect.x, _Rect.y + ITEM_DESCR_TOP_OFFSET, _Rect.width, BONUS_ITEM_TITLE_HEIGHT),
                _Title,
                _TitleStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_title")
            );
        }

        if (!string.IsNullOrEmpty(_Description))
        {
            UIText.Create(_Group,
                "description",
                new Rect(
                    _Rect.x,
                    _Rect.y + ITEM_DESCR_TOP_OFFSET + (hasTitle ? 40f : 0),
                    _Rect.width,
                    _Rect.height - ITEM_DESCR_TOP_OFFSET - (hasTitle ? 40f : 0)
                ),
                _Description,
                _DescriptionStyle ?? UIRender.GetStyle("slots_paytable_bonusitem_description")
            );
        }
    }

    private void CreateSeparator(UINode _Group, Rect _Rect)
    {
        var style = UIRender.GetStyle("slots_paytable_separator");
        // The separator style's padding is trimmed off the rect before the image is created.
        UIImage.Create(_Group, "separator", style.Padding.Remove(_Rect), style);
    }

    private void CreateFrame(UINode _Group, Rect _Rect)
    {
        UIImage.Create(_Group, "frame", _Rect, UIRender.GetStyle("slots_paytable_frame"));
    }

    /// <summary>
    /// Copies the style with FitText off and lowers FontSize by one until every column's joined
    /// text fits or the minimum is reached. The copy is shared and only shrinks, so it ends at the
    /// size the tightest column allows.
    /// </summary>
    private UIStyle GetFitStyleForDescription(UIStyle _BaseStyle, ItemInfoDescription[] _Infos)
    {
        var style = new UIStyle(_BaseStyle) { FitText = false };

        foreach (var info in _Infos)
        {
            for (int column = 0; column < info.ColumnCount; column++)
            {
                if (info.Info.Count(_Info => _Info.Column == column) == 0)
                {
                    continue;
                }

                // A column's descriptions are joined with newlines and measured as one block.
                var maxText = string.Join(Environment.NewLine, info.Info.Where(_Info => _Info.Column == column).Select(_Info => _Info.Description).ToArray());
                // The available height subtracts 5 per pair and 40 per titled pair, matching the
                // offsets CreateItemDescription uses.
                var maxRect = new UISize(
                    info.Rect.width / info.ColumnCount - _BaseStyle.Padding.horizontal - info.Padding.Horizontal,
                    info.Rect.height - 5f * info.Info.Count(_Info => _Info.Column == column) - 40f * info.Info.Count(_Info => _Info.Column == column && !string.IsNullOrEmpty(_Info.Title)) - _BaseStyle.Padding.vertical - info.Padding.Vertical
                );

                while (style.FontSize > style.FontSizeMinimum && style.CalcHeight(maxText, maxRect.width, true) > maxRect.height)
                {
                    style.FontSize--;
                }
            }
        }

        return style;
    }

    /// <summary>
    /// Shrinks the font until each title fits on one line within the column width. The inner loop
    /// checks every title of the description against each non-empty column's width.
    /// </summary>
    private UIStyle GetFitStyleForTitle(UIStyle _BaseStyle, ItemInfoDescription[] _Infos)
    {
        var style = new UIStyle(_BaseStyle) { FitText = false };

        foreach (var info in _Infos)
        {
            for (int column = 0; column < info.ColumnCount; column++)
            {
                if (info.Info.Count(_Info => _Info.Column == column) == 0)
                {
                    continue;
                }

                var maxRect = new UISize(
                    info.Rect.width / info.ColumnCount - _BaseStyle.Padding.horizontal - info.Padding.Horizontal,
                    BONUS_ITEM_TITLE_HEIGHT - _BaseStyle.Padding.vertical
                );

                foreach (var title in info.Info.Select(_Info => _Info.Title))
                {
                    while (style.FontSize > style.FontSizeMinimum && style.CalcWidth(title) > maxRect.width)
                    {
                        style.FontSize--;
                    }
                }
            }
        }

        return style;
    }
}
