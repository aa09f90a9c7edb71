using System;
using UnityEngine;

using Kingdoms.UIExtensions;
using Object = System.Object;

public abstract class UIDialog : UINode
{
    /// <summary>
    /// Tells a dialog how to react when other dialogs are shown or hidden.
    /// </summary>
    public enum BehaviourType
    {
        /// <summary>
        ///  Hide nothing
        /// </summary>
        Nothing,
        /// <summary>
        /// Hide if new dialog will appear
        /// </summary>
        HideIfInvisible,
        /// <summary>
        /// Hide if hidden dialog appear
        /// </summary>
        HideIfHidden,
        /// <summary>
        /// Close if hidden dialog appear
        /// </summary>
        CloseIfHidden
    };

    public abstract string          ID              { get; }
    public abstract void            Hide            ();
    public abstract void            Show            ();
}
