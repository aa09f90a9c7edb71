using UnityEngine;

/// <summary>
/// The shader level the device runs at: the games' benchmarks set it, and it caps the level of
/// detail of every shader.
/// </summary>
public static class GraphicSettings
{
	private static ShaderLevelType m_ShaderLevel = ShaderLevelType.UNKNOWN;

	/// <summary>
	/// UNKNOWN (no benchmark yet) leaves every shader level allowed.
	/// </summary>
	public static ShaderLevelType ShaderLevel
	{
		get { return m_ShaderLevel; }
		set
		{
			m_ShaderLevel = value;
			Shader.globalMaximumLOD = (int)value;
		}
	}

	/// <summary>
	/// Called once at start, before any game's settings load their benchmark.
	/// </summary>
	public static void Init()
	{
		ShaderLevel = ShaderLevelType.UNKNOWN;
	}
}
