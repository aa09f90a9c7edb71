/*
 * Builds a node that holds one image per sprite config, each covering the node's rect, and spins
 * and fades those images without end. Create makes the images in config order, then Animate starts
 * one coroutine per config, pairing config i with image i by index. DoEnable calls Animate again
 * so the motion resumes when the node is enabled. Each frame a coroutine rotates its image around
 * the node's world-space center by the angle delegate's result and sets the image's alpha from the
 * alpha delegate; both delegates receive Time.time and Time.deltaTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAnimatedGlow : UINode
{
	public class SpriteConfig
	{
		public UIStyle imageStyle;
		/// <summary>
		/// Receives (time, deltaTime) and returns the degrees to rotate during this frame, since
		/// its result goes straight to RotateAround.
		/// </summary>
		public Func<float, float, float> deltaAngle;
		/// <summary>
		/// Its result is passed directly to SetAlpha each frame, so it sets the absolute alpha
		/// rather than a change to it.
		/// </summary>
		public Func<float, float, float> deltaAlpha;

		public SpriteConfig(UIStyle _imageStyle, Func<float, float, float> _deltaAngle, Func<float, float, float> _deltaAlpha)
		{
			imageStyle = _imageStyle;
			deltaAngle = _deltaAngle;
			deltaAlpha = _deltaAlpha;
		}
	}

	private SpriteConfig[] m_SpriteConfig;
	private List<UIImage> m_Sprites = new List<UIImage>();

	public UIAnimatedGlow()
	{
	}

	public static UIAnimatedGlow Create(UINode _Group, Rect _Rect, SpriteConfig[] _SpriteConfig)
	{
		UIAnimatedGlow node = UITools.CreateObject<UIAnimatedGlow>(_Group, "AnimatedGlow");
		node.Create(_Rect, _SpriteConfig);
		return node;
	}

	public static UIAnimatedGlow Create(UINode _Group, Rect _Rect)
	{
		// Spins at 5 rad/s scaled by sin(2t), floored at 0.5 and converted to degrees. That gives
		// between about 143°/s (2.5 rad/s) and 286°/s. Alpha stays at 1.
		SpriteConfig[] config = new SpriteConfig[]
		{
			new SpriteConfig(
				UIRender.GetStyle("glowing_part3"),
				(time, deltaTime) => deltaTime * 5f * Mathf.Max(Mathf.Sin(time * 2), 0.5f) * 180f / Mathf.PI,
				(time, deltaTime) => 1f)
		};
		UIAnimatedGlow node = UITools.CreateObject<UIAnimatedGlow>(_Group, "AnimatedGlow");
		node.Create(_Rect, config);
		return node;
	}

	private void Create(Rect _rect, SpriteConfig[] _spriteConfig)
	{
		Create(_rect);
		m_SpriteConfig = _spriteConfig;
		foreach (SpriteConfig conf in m_SpriteConfig)
		{
			UIImage sprite = UIImage.Create(this, "image", new Rect(0, 0, Rect.width, Rect.height), conf.imageStyle);
			m_Sprites.Add(sprite);
		}

		Animate();
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		Animate();
	}

	private void Animate()
	{
		// Before Create there is no config. Unity does not start coroutines on an inactive object,
		// so the DoEnable path handles that case later.
		if (m_SpriteConfig == null || !gameObject.activeInHierarchy)
			return;

		int i = 0;
		foreach (SpriteConfig conf in m_SpriteConfig)
		{
			// The index pairing depends on m_Sprites having been filled in the same order as
			// m_SpriteConfig.
			StartCoroutine(EndlessMoving(m_Sprites[i++], conf.deltaAngle, conf.deltaAlpha));
		}
	}

	private IEnumerator EndlessMoving(UIImage _sprite, Func<float, float, float> _deltaAngle, Func<float, float, float> _deltaAlpha)
	{
		while (true)
		{
			// The center is recomputed every frame so the rotation follows the node if it moves.
			Vector3 goCenter = new Vector3(RectInWCS.center.x, RectInWCS.center.y, 0);
			_sprite.gameObject.transform.RotateAround(goCenter, Vector3.forward, _deltaAngle(Time.time, Time.deltaTime));
			_sprite.SetAlpha(_deltaAlpha(Time.time, Time.deltaTime));

			yield return new WaitForEndOfFrame();
		}
	}
}
