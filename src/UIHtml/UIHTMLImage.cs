/*
 * Image element whose size comes from the style or defaults to 400 on each side. When the uistyle
 * attribute names a known UI style, it draws that style. Otherwise it loads the src address,
 * either as its own texture or as a prefetched web image, and optional highlight or fade overlays
 * are added after the image.
 */
using System.IO;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
    public class UIHTMLImage : UIHTMLNode
    {
        private enum EFFECT
        {
            NONE,
            HIGHLIGHT,
            FADE
        }

        private EFFECT m_Effect;
        private string m_HrefAttr;
        private DOM m_DOM;
        private bool m_OwnAtlas;
        /// <summary>
        /// Name of a UI style to draw instead of loading src; empty means load src.
        /// </summary>
        private string m_ImageUIStyle = string.Empty;

        public UIHTMLImage()
        {
        }

        /// <summary>
        /// Reads src, uistyle, effect and ownAtlas from the element. The effect names are matched
        /// case-insensitively, and any other effect value leaves NONE.
        /// </summary>
        public static UIHTMLImage Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
        {
            UIHTMLImage result = UITools.CreateObject<UIHTMLImage>(_Group, "htmlimg");
            result.Create(new Rect(0f, 0f, 0f, 0f));

            result.OptimizeStrategy = UIOptimizeStrategy.Follow;
            result.m_DOM = _DOM;

            result.InitDefaultParams(_TextNode, _DOM);
            result.m_HrefAttr = _TextNode.GetAttributeValue("src", string.Empty);
            result.m_ImageUIStyle = _TextNode.GetAttributeValue("uistyle", string.Empty);

            string effect = _TextNode.GetAttributeValue("effect", "none");
            if (effect.ToLowerInvariant() == "highlight")
            {
                result.m_Effect = EFFECT.HIGHLIGHT;
            }
            if (effect.ToLowerInvariant() == "fade")
            {
                result.m_Effect = EFFECT.FADE;
            }

            string ownAtlasTmp = _TextNode.GetAttributeValue("ownAtlas", "false");
            // Only the exact lowercase string "true" enables the texture path.
            result.m_OwnAtlas = ownAtlasTmp == "true";

            return result;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            // Without a style width the image is 400 wide, whatever width is available.
            return NodeStyle.Width == 0f ? 400f : NodeStyle.Width;
        }

        protected override float CalcHeight(float _Width)
        {
            // Without a style height the image defaults to 400.
            return NodeStyle.Height == 0f ? 400f : NodeStyle.Height;
        }

        protected override void AdjustWidthForChilds()
        {
        }

        protected override void AdjustHeightForChilds()
        {
        }

        public override void CalcRectForChilds()
        {
            // The rect is captured here and reused by the asynchronous load callback.
            var rect = new Rect(0, 0, Width, Height);
            var style = string.IsNullOrEmpty(m_ImageUIStyle) ? null : UIRender.GetStyle(m_ImageUIStyle);
            if (style == null)
            {
                var uri = m_DOM.URI();
                // A src containing "://" is used as is; otherwise it is appended to the default
                // scheme plus the DOM's URI, so "/a.png" becomes scheme + URI + "/a.png".
                var url = m_HrefAttr.Contains("://") ? m_HrefAttr : string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}{1}", uri, m_HrefAttr);
                if (m_OwnAtlas)
                {
                    ResourceManager.instance.Load(ResourceFiles.ResourceFileType.Texture, url, false, UISuffixSet.None, _Result =>
                    {
                        // The load can finish after this node is destroyed, so the callback checks
                        // for that before adding anything.
                        if (this.IsNULL())
                            return;
                        var file = _Result as ResourceFiles.TextureFile;
                        if (file == null || file.Texture == null)
                        {
                            Print.LogError("Couldn't load image!");
                            return;
                        }
                        // Overlays are added only after the texture arrives, so a failed load
                        // leaves neither image nor effect.
                        UITextureImage.Create(this, "img", rect, file.Texture.Ptr, UIScaleMode.StretchToFill, UIReflectType.None, true);
                        PostProcessImage();
                    }, false);
                }
                else
                {
                    //WARNING!! WARNING!!
                    //Dont use LoadImage in HTML it causes multiple Create-Destroy
                    UIWebImage.Create(this, "webimage", rect, AtlasManager.instance.PrefetchGenericImage(url, (int)Width, false), false, true, UIScaleMode.ScaleToFit, UIReflectType.None, UIWebImage.FadeAnimationType.FADE_IN_FADE_OUT);
                    PostProcessImage();
                }
            }
            else
            {
                UIImage.Create(this, "img", rect, style, false);
                PostProcessImage();
            }
        }

        /// <summary>
        /// Adds the overlay matching m_Effect as a full-size child; if the named style is missing,
        /// nothing is added.
        /// </summary>
        private void PostProcessImage()
        {
            if (m_Effect == EFFECT.HIGHLIGHT)
            {
                UIStyle style = UIRender.GetStyle("Card_highlight");
                if (style != null)
                {
                    UIImage.Create(this, "card_highlight", new Rect(0f, 0f, Width, Height), style, false);
                }
            }
            if (m_Effect == EFFECT.FADE)
            {
                UIStyle style = UIRender.GetStyle("Card_dark");
                if (style != null)
                {
                    UIImage darkImg = UIImage.Create(this, "Card_dark", new Rect(0f, 0f, Width, Height), style, false);
                    // The fade overlay is drawn at 30% opacity.
                    darkImg.SetAlpha(0.3f);
                }
            }
        }

        protected override void UpdateChildNodesPlacementsInternal()
        {
        }
    }
}
