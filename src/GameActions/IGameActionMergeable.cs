/*
 * Declares an action whose TryMerge reports whether another mergeable action was merged.
 */
using UnityEngine;

namespace GameActions
{
    public interface IGameActionMergeable
    {
        bool TryMerge(IGameActionMergeable _Action);
    }
}
