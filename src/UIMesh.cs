/*
 * Builds a Unity mesh of quads from configs, each holding sprites, a color, position and UV
 * offsets, and a submesh index. Generate writes four vertices per sprite, in config order, into
 * shared vertex, UV, secondary UV and color arrays. It also adds six indices per sprite to that
 * config's submesh, optionally mirrors all vertices, then uploads everything. UpdateColor rewrites
 * only the colors using the same ordering, so it needs configs matching the last Generate.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UIMesh {

	/// <summary>
	/// Mesh is the submesh index; when UseMask is set, the color is multiplied by each sprite's
	/// ColorMask.
	/// </summary>
	public class Config {
		public Color Color = Color.white;
		public Vector3 PosOffs = Vector3.zero;
		public Vector2 TexOffs = Vector2.zero;
		public List<UIQuad> Sprites;
		public int Mesh;
		public bool UseMask;
	}

	public static void UpdateColor (Mesh _Mesh, List<UIMesh.Config> _Configs, ref Color[] _Colors) {
		int spritesCount = 0;
		foreach (UIMesh.Config config in _Configs) {
			if (config != null) {
				// Null configs are skipped here and in the loop below, so they add no vertices.
				spritesCount += config.Sprites.Count;
			}
		}

		// An existing array is reused as is, so it must hold at least four entries per sprite, as
		// the one Generate returns does.
		if (_Colors == null) {
			_Colors = new Color[spritesCount * 4];
		}

		int processedSprites = 0;
		foreach (UIMesh.Config config in _Configs) {
			if (config == null) continue;
			for (int s = 0; s < config.Sprites.Count; s++) {
				int i = processedSprites + s;
				Color color = config.Color;
				if (config.UseMask) {
					// Multiplies component-wise: white times (1, 0, 0, 0.5) gives (1, 0, 0, 0.5).
					color *= config.Sprites[s].ColorMask;
				}
				_Colors[i * 4 + 0] = color;
				_Colors[i * 4 + 1] = color;
				_Colors[i * 4 + 2] = color;
				_Colors[i * 4 + 3] = color;
			}
			processedSprites += config.Sprites.Count;
		}

		_Mesh.colors = _Colors;
	}

	public static int Generate (Mesh _Mesh, UIReflectType _Reflect, List<UIMesh.Config> _Configs, ref Color[] _Color) {
		int spritesCount = 0;
		// The highest submesh index plus one, and at least one.
		int meshes = CountMeshes(_Configs);

		foreach (UIMesh.Config config in _Configs) {
			if (config != null) {
				spritesCount += config.Sprites.Count;
			}
		}

		Vector3[] verts = new Vector3[spritesCount * 4];
		Vector2[] uvs = new Vector2[spritesCount * 4];
		Vector2[] dats = new Vector2[spritesCount * 4];
		// Always replaced by a new array and handed back through ref, for later use with
		// UpdateColor.
		_Color = new Color[spritesCount * 4];

		// First counts sprites per submesh. Two sprites in submesh 0 and three in submesh 1 give
		// {2, 3}, so index arrays of 12 and 18 entries.
		int[] tris = new int[meshes];
		foreach (UIMesh.Config config in _Configs) {
			if (config != null) {
				tris[config.Mesh] += config.Sprites.Count;
			}
		}
		int[][] trs = new int[meshes][];
		for (int i = 0; i < meshes; i++) {
			trs[i] = new int[tris[i] * 6];
		}

		int processedSprites = 0;
		int[] spritesIndex = new int[meshes];
		foreach (UIMesh.Config config in _Configs) {
			if (config == null) continue;
			int idx = config.Mesh;
			for (int s = 0; s < config.Sprites.Count; s++) {
				// i is the sprite's place across all configs and selects vertices i*4 to i*4+3.
				// spritesIndex counts sprites within one submesh's own index array.
				int i = processedSprites + s;
				UIQuad sprite = config.Sprites[s];
				Color color = config.Color;
				if (config.UseMask) {
					color *= sprite.ColorMask;
				}
				_Color[i * 4 + 0] = color;
				_Color[i * 4 + 1] = color;
				_Color[i * 4 + 2] = color;
				_Color[i * 4 + 3] = color;
				// UV corners go to vertices 0 to 3 in the order top-left, bottom-left,
				// bottom-right, top-right.
				uvs[i * 4 + 0] = sprite.TopLeftUV + config.TexOffs;
				uvs[i * 4 + 1] = sprite.BottomLeftUV + config.TexOffs;
				uvs[i * 4 + 2] = sprite.BottomRightUV + config.TexOffs;
				uvs[i * 4 + 3] = sprite.TopRightUV + config.TexOffs;
				dats[i * 4 + 0] = sprite.ExtData;
				dats[i * 4 + 1] = sprite.ExtData;
				dats[i * 4 + 2] = sprite.ExtData;
				dats[i * 4 + 3] = sprite.ExtData;
				float left = sprite.Position.xMin;
				float right = sprite.Position.xMax;
				float down = sprite.Position.yMin;
				float up = sprite.Position.yMax;
				// Positions go left-down, left-up, right-up, right-down; the config offset is
				// added before rotating about the sprite's pivot.
				verts[i * 4 + 0] = GetPosition(new Vector3(left, down, 0f) + config.PosOffs, sprite);
				verts[i * 4 + 1] = GetPosition(new Vector3(left, up, 0f) + config.PosOffs, sprite);
				verts[i * 4 + 2] = GetPosition(new Vector3(right, up, 0f) + config.PosOffs, sprite);
				verts[i * 4 + 3] = GetPosition(new Vector3(right, down, 0f) + config.PosOffs, sprite);

				if (trs[idx].Length <= spritesIndex[idx] * 6) {
					Print.LogError("m: "+idx+" Count: "+trs[idx].Length+" IndexSrpite: "+spritesIndex[idx]);
				}

				// Two triangles per quad, (0, 1, 3) and (3, 1, 2) relative to its first vertex;
				// sprite i = 2 gives 8, 9, 11 and 11, 9, 10.
				trs[idx][spritesIndex[idx] * 6 + 0] = i * 4 + 0;
				trs[idx][spritesIndex[idx] * 6 + 1] = i * 4 + 1;
				trs[idx][spritesIndex[idx] * 6 + 2] = i * 4 + 3;
				trs[idx][spritesIndex[idx] * 6 + 3] = i * 4 + 3;
				trs[idx][spritesIndex[idx] * 6 + 4] = i * 4 + 1;
				trs[idx][spritesIndex[idx] * 6 + 5] = i * 4 + 2;
				spritesIndex[idx]++;
			}
			processedSprites += config.Sprites.Count;
		}

		// Applying reflect
		if (_Reflect != UIReflectType.None) {
			ReflectVertices(_Reflect, verts);
		}

		// Clearing first drops the old triangles, so assigning a vertex array of a different size
		// doesn't clash with indices into the old one.
		_Mesh.Clear();
		_Mesh.vertices = verts;
		_Mesh.uv = uvs;
		_Mesh.uv2 = dats;
		_Mesh.colors = _Color;

		_Mesh.subMeshCount = meshes;
		for (int i = 0; i < meshes; i++) {
			_Mesh.SetTriangles(trs[i], i);
		}

		_Mesh.RecalculateBounds();
		// Four vertices per sprite, so 3 sprites return 12.
		return verts.Length;
	}

	private static Vector3 GetPosition (Vector3 _Origin, UIQuad _Sprite) {
		// Subtracts the pivot, rotates, then adds the pivot back; with pivot (0, 0), a 90° turn
		// about z maps (1, 0) to (0, 1).
		if (_Sprite.Rotation != null) {
			return _Sprite.Rotation.Value * (_Origin - ExtensionVector.ToVector3(_Sprite.Pivot, 0f)) + ExtensionVector.ToVector3(_Sprite.Pivot, 0f);
		}
		return _Origin;
	}

	private static int CountMeshes(List<UIMesh.Config> _Configs) {
		int cont = 1;
		foreach (UIMesh.Config config in _Configs) {
			if (config == null) continue;
			// Indices 0 and 2 give 3; a list with no non-null config gives 1.
			if (cont < config.Mesh + 1) cont = config.Mesh + 1;
		}
		return cont;
	}

	private static void ReflectVertices (UIReflectType _Reflect, Vector3[] _Vertices) {
		Vector3 boundsMin = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
		Vector3 boundsMax = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
		// The bounds cover every vertex of every submesh, so the mirror is about the centre of the
		// whole mesh.
		foreach (Vector3 v in _Vertices) {
			boundsMin = Vector3.Min(boundsMin, v);
			boundsMax = Vector3.Max(boundsMax, v);
		}

		for (int i = 0; i < _Vertices.Length; i++) {
			Vector3 tmpV = _Vertices[i];
			switch (_Reflect) {
			case UIReflectType.Horizontal:
				// Mirrors x within the bounds: x' = max - x + min, so with bounds 0 to 10, x = 2
				// becomes 8.
				tmpV.x = boundsMax.x - tmpV.x + boundsMin.x;
				break;

			case UIReflectType.Vertical:
				tmpV.y = boundsMax.y - tmpV.y + boundsMin.y;
				break;
			}
			_Vertices[i] = tmpV;
		}
	}

}
