/*
 * Runtime atlas base with an AtlasSize of 2048, growth and new-atlas behaviour switched on, and a
 * StraightPacker. It raises one static textureRebuild event, shared by all instances, when images
 * are cleared. If a subclass sets m_MuteRebuildEvent, m_RebuildRequest instead records that a
 * rebuild is owed until InvokeRebuildEvent runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SingleAtlas : UIRuntimeAtlas
{
	private static CustomEventList m_EventHandler = new CustomEventList();
	
	protected bool m_MuteRebuildEvent;
	protected bool m_RebuildRequest;

	protected SingleAtlas() : base()
	{}

	public static event Action textureRebuild
	{
		add{ m_EventHandler.Event += value; }
		remove{ m_EventHandler.Event -= value; }
	}
	
	/// <summary>
	/// Reads the first entry of m_AtlasList, so at least one atlas must exist.
	/// </summary>
	public Texture TextureForMaterial { get { return m_AtlasList[0].Atlas.Texture; } }
	
	protected override int AtlasSize { get { return 2048; } }
	protected override bool GrowUpBehaviour { get { return true; } }
	protected override bool NewAtlasBehaviour { get { return true; } }
	
	public virtual UIAtlasRect GetSprite(string _StyleName)
	{
		if(!m_Sprites.ContainsKey(_StyleName))
		{
			return null;
		}
		return m_Sprites[_StyleName];
	}
	protected override void OnImageLoaded(TexturePackOrder _Item, bool _Failed)
	{
		if(_Failed)
		{
			ClearImagesFromMemory();
		}
	}

	protected override void OnImageClear()
	{
		if(!m_MuteRebuildEvent)
		{
			InvokeRebuildEvent();
		}
		else
		{
			m_RebuildRequest = true;
		}
	}
	
	protected override IEnumerable<UIAtlasRect> FreeableSprites()
	{
		yield return null;
	}
	
	protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
	{
		return new StraightPacker(_Width, _Height);
	}
	
	protected void InvokeRebuildEvent()
	{
		m_RebuildRequest = false;
		m_EventHandler.InvokeEvent();
	}

	/// <summary>
	/// Only an entry that is present, non-null and Valid counts as loaded.
	/// </summary>
	protected bool StyleIsLoaded(string _Name)
	{
		if(!m_Sprites.ContainsKey(_Name))
		{
			return false;
		}
		if(m_Sprites[_Name] == null)
		{
			return false;
		}
		if(!m_Sprites[_Name].Valid)
		{
			return false;
		}
		return true;
	}
}
