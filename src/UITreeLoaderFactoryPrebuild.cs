/*
 * Maps UI type names to their Deserialize functions, so a node can be built from a type name given
 * the loader, a node and a property dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UITreeLoaderFactoryPrebuild
{
    public static Dictionary<string, Func<UITreeLoader, UINode, Dictionary<string, object>, UINode>> Factory { get; private set; }

    static UITreeLoaderFactoryPrebuild()
    {
        // Only seven names are registered. A name such as "UILabel" has no entry, and looking it
        // up with the indexer would throw KeyNotFoundException.
        Factory = new Dictionary<string, Func<UITreeLoader, UINode, Dictionary<string, object>, UINode>>
        {
            { "UIButton", UIButton.Deserialize },
            { "UIImage", UIImage.Deserialize },
            { "UINode", UINode.Deserialize },
            { "UIText", UIText.Deserialize },
            { "UIAnimator", UIAnimator.Deserialize },
            { "UIPlayerAvatar", UIPlayerAvatar.Deserialize },
            { "UIPlayerNick", UIPlayerNick.Deserialize }
        };
    }
}
