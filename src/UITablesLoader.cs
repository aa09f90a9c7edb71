/*
 * Shows a loading overlay over a table list while the lobby reloads, and switches the lobby skin
 * when the controller's pro mode differs from the one last applied. CreateLoader either plays a
 * splash first or goes straight to CreateSimpleLoader. That method records the mode, applies the
 * skin and, while loading is still pending, shows the overlay and clears the controller's tables.
 * RemoveLoader hides the overlay and clears the pending flag. The loader registers itself with the
 * controller's TablesLoaders on creation and unregisters on destroy.
 */
using UnityEngine;
using System;


public class UITablesLoader : UINode, IUITablesLoader {
    #region Data

    public static UITablesLoader Create(UINode _Parent, string _ID, Rect _Rect, string _Title, UINode _TableListNode, UILobbyController _Controller, Action<bool> _SwitchSkin) {
        UITablesLoader aUITablesLoader = UITools.CreateObject<UITablesLoader>(_Parent, _ID);
        aUITablesLoader.Create(_Rect, _Title, _TableListNode, _Controller, _SwitchSkin);
        return aUITablesLoader;
    }
    #endregion

    private void Create(Rect _Rect, string _Title, UINode _TableListNode, UILobbyController _Controller, Action<bool> _SwitchSkin) {
        base.Create(_Rect);
        m_SwitchSkin = _SwitchSkin;
        m_Controller = _Controller;
        m_Controller.TablesLoaders.Add(this);
        // The overlay is parented to the table list node, not this node, so DoDestroy removes it
        // explicitly.
        m_Loader = UILoader.Create(_TableListNode, "loader", _TableListNode.RectInLCS, _Title);
    }

    protected override void DoDestroy() {
        if (m_Controller != null) {
            m_Controller.TablesLoaders.Remove(this);
        }

        if (m_Loader.IsNotNULL()) {
            m_Loader.Remove();
        }
    }

    private UILobbyController m_Controller;
    private Action<bool> m_SwitchSkin;
    /// <summary>
    /// Pro mode last applied; null until the first load and again after Initialize.
    /// </summary>
    private bool? m_IsPro;
    private bool m_IsInitialized;

    #region Methods methods
    public void CreateLoader() {
        m_Loading = true;

        // A switch is due when the mode changed or none has been recorded yet.
        bool aSwitch = m_IsPro != m_Controller.IsPro || m_IsPro == null;
        // && binds before ||. The splash plays for a first pro load after Initialize whose long
        // animation has not been seen, or for any real mode change once a mode is recorded.
        if (m_SwitchSkin != null && aSwitch && (m_IsInitialized && m_Controller.IsPro && !Account.instance.ProLongAnimationSeen || m_IsPro != null)) {
            // Passes false for the first pro load whose long animation is unseen, and true
            // otherwise.
            UILobbySplash.Create(this, "splash", RectInLCS, !(!Account.instance.ProLongAnimationSeen && m_Controller.IsPro), CreateSimpleLoader);
            if (!Account.instance.ProLongAnimationSeen) {
                Account.instance.ProLongAnimationSeen = true;
            }
        } else {
            CreateSimpleLoader(aSwitch);
        }
    }

    public void RemoveLoader() {
        m_Loader.gameObject.SetActive(false);
        m_Loading = false;
    }

    /// <summary>
    /// Clearing m_IsPro makes the next CreateLoader treat the mode as switched.
    /// </summary>
    public void Initialize() {
        m_IsInitialized = true;
        m_IsPro = null;
    }

    private void CreateSimpleLoader() {
        CreateSimpleLoader(true);
    }

    private void CreateSimpleLoader(bool _Switched) {
        if (m_Controller == null) { return; }

        m_IsPro = m_Controller.IsPro;

        if (m_SwitchSkin != null && _Switched) {
            m_SwitchSkin(m_IsPro.Value);
        }

        // Runs only if RemoveLoader has not cleared m_Loading since CreateLoader set it.
        if (m_Loading) {
            if (m_Loader.IsNotNULL()) {
                m_Loader.gameObject.SetActive(true);
            }

            m_Controller.RemoveTables();
        }
    }

    #endregion

    #region Members

    private UINode m_Loader;
    private bool m_Loading = true;

    #endregion
}
