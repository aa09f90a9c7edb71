using System;

/// <summary>
/// The player's progress towards the next level.
/// </summary>
public class ExperienceUpdatedEventArgs : EventArgs
{
	public ExperienceUpdatedEventArgs(float _Progress)
	{
		Progress = _Progress;
	}

	public float Progress { get; private set; }
}
