/*
 * Keeps emoji images in one shared atlas, created as a singleton from the static constructor and
 * registered in Awake. Strings pass their emoji hunks to RequestSymbolsIntexture, which records
 * each one and packs the unloaded ones through GenerateStyles, loading every image from an Emoji
 * resource path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using HashSet = System.Collections.Generic.HashSet<CharHunk>;

[ExecuteInEditMode]
public class Emoji : SingleAtlas
{
    public static Emoji instance;

    private const int EMOJI_SIZE = 64;

    static Emoji()
    {
        PluginUtility.CreateSinglton<Emoji>();
    }

    /// <summary>
    /// Every emoji hunk requested so far, kept so the whole set can be packed again after the atlas
    /// is cleared.
    /// </summary>
    private HashSet m_Styles = new HashSet();
   
    void Awake()
    {
        instance = this;
		Init ();
    }
    
	public void RequestSymbolsIntexture(UIString _String)
	{
		// Only emoji not yet in the atlas are collected; passing true makes this the outermost
		// pack pass.
		var hunks = new HashSet();
		
		foreach (var hunk in _String)
		{
			if (hunk.IsEmoji)
			{
				if (!m_Styles.Contains(hunk))
				{
					m_Styles.Add(hunk);
				}

				if (!StyleIsLoaded(hunk.Hunk))
				{
					hunks.Add(hunk);
				}
			}
		}

		GenerateStyles(hunks, true);
    }

	protected override RectanglePacker CrtRectanglePacker (int _Width, int _Height)
	{
		// Rows are EMOJI_SIZE + 2, so 66 pixels high, across the full width.
		return new StraightPacker(_Width, EMOJI_SIZE + 2);
	}

	protected override void Defragmentation (bool _Force = true)
	{
		Print.LogWarning(name + " defragmentation");
		ClearImagesFromMemory();
	}

	void GenerateStyles(HashSet _Hunks, bool _Root)
	{
		// Rebuild events stay muted through the whole pass, nested repack included, and a pending
		// rebuild fires once at the end.
		if (_Root) m_MuteRebuildEvent = true;

		foreach (var hunk in _Hunks)
		{
			if (!StyleIsLoaded(hunk.Hunk))
			{
				var tex = LoadEmojiTex(hunk);
				// A hunk whose texture fails to load is skipped and stays unloaded.
				if (tex == null) continue;
				
				UIAtlasRect sprite;
				if (!m_Sprites.TryGetValue(hunk.Hunk, out sprite))
				{
					m_Sprites.Add(hunk.Hunk, sprite = new UIAtlasRect("emoji_" + hunk.Hunk, UIScaleMode.StretchToFill));
				}
				sprite.Loaded = true;

				FlushImmidiate(new TexturePackOrder(hunk.Hunk, new ResourceManager.TexturePtr(tex, DestroyEmoji), sprite, EMOJI_SIZE));
				
				// Still unloaded after the flush means the atlas was full and got cleared, so
				// the outermost call packs every emoji ever seen again once and this loop stops.
				if (!StyleIsLoaded(hunk.Hunk)) 
				{
					if (_Root) GenerateStyles(m_Styles, false);
					break;
				}
			}
		}

		if (_Root) 
		{
			m_MuteRebuildEvent = false;
			if (m_RebuildRequest) InvokeRebuildEvent();
		}
	}

	void DestroyEmoji(Texture2D _Texture)
	{
		ResourceManager.TexturePtr.UnloadCallback(_Texture);
	}

	Texture2D LoadEmojiTex(CharHunk _Hunk)
	{
		return ResourceManager.Load("Emoji/" +_Hunk.EmojiStyle) as Texture2D;
	}
}
