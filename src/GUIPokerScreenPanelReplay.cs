/*
 * An abstract replay control bar shared by the HD and SD layouts. Create subscribes to the replay
 * player's play state and the recorder's list changes, and DoDestroy removes both handlers before
 * the base teardown. A subclass supplies placeholder nodes and calls CreateButtons, which wraps
 * each present node in a UIButton and then syncs play/pause visibility and prev/next availability.
 * Navigation closes the current replay table and instantiates a new PokerReplay with the same
 * recorder.
 */
using UnityEngine;

public abstract class GUIPokerScreenPanelReplay : UINode
{

    #region Static

    public static GUIPokerScreenPanelReplay Create(UINode _Parent, Rect _Rect, PokerReplay _Table)
    {
        GUIPokerScreenPanelReplay _this;
        // The concrete subclass follows AppConfig.IS_HD, and both go through the virtual Create
        // below.
        if (AppConfig.IS_HD)
            _this = UITools.CreateObject<GUIPokerScreenPanelReplayHD>(_Parent, "GUIPokerScreenPanelReplayHD");
        else
            _this = UITools.CreateObject<GUIPokerScreenPanelReplaySD>(_Parent, "GUIPokerScreenPanelReplaySD");
        _this.Create(_Rect, _Table);
        return _this;
    }
    #endregion

    #region Variables

    protected PokerReplay Table { get; private set; }
    #endregion

    #region Virtuals

    public virtual void Create(Rect _Rect, PokerReplay _Table)
    {
        base.Create(_Rect);
        Table = _Table;

        // These handlers are detached in DoDestroy so the player and recorder stop calling into a
        // destroyed panel.
        Table.Player.OnPlaying += ReplayPlayer_OnPlaying;
        Table.Recorder.OnListChanged += ReplayRecorder_OnListChanged;
    }

    protected override void DoDestroy()
    {
        Table.Player.OnPlaying -= ReplayPlayer_OnPlaying;
        Table.Recorder.OnListChanged -= ReplayRecorder_OnListChanged;
        base.DoDestroy();
    }
    #endregion

    #region Callbacks

    private void ReplayPlayer_OnPlaying(bool _Playing)
    {
        // Play and pause take turns in the same role: only pause shows while playing, and only
        // play shows otherwise. Each is switched only when CreateButtons wrapped its node.
        if (PlayButton.IsNotNULL())
            PlayNode.gameObject.SetActive(!_Playing);
        if (PauseButton.IsNotNULL())
            PauseNode.gameObject.SetActive(_Playing);
    }

    private void ReplayRecorder_OnListChanged()
    {
        // Previous and next are enabled only when the recorder holds a replay before or after the
        // one being played.
        ButtonSetEnabled(PrevNode, Table.Recorder.PreviousOf(Table.Player.Replay) != null);
        ButtonSetEnabled(NextNode, Table.Recorder.NextOf(Table.Player.Replay) != null);
    }

    private void ButtonSetEnabled(UINode _Button, bool _Enabled)
    {
        Print.LogWarning("ButtonSetEnabled: " + _Button.gameObject.name + " : " + _Enabled);
        // Disabled buttons are drawn at half alpha and stop receiving events.
        _Button.Color = _Enabled ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, 0.5f);
        _Button.IgnoreEvents = !_Enabled;
    }
    #endregion

    #region Create Buttons

    /// <summary>
    /// These are placeholder nodes a subclass assigns before calling CreateButtons, and a null one
    /// gets no button. ListNode has no config here, so it is never wrapped.
    /// </summary>
    protected virtual UINode PrevNode { get; set; }
    protected virtual UINode PlayNode { get; set; }
    protected virtual UINode PauseNode { get; set; }
    protected virtual UINode StopNode { get; set; }
    protected virtual UINode NextNode { get; set; }
    protected virtual UINode CloseNode { get; set; }
    protected virtual UINode ListNode { get; set; }

    /// <summary>
    /// These are set through each config's Assign callback when the matching node exists.
    /// </summary>
    private UIButton PrevButton { get; set; }
    private UIButton PlayButton { get; set; }
    private UIButton PauseButton { get; set; }
    private UIButton StopButton { get; set; }
    private UIButton NextButton { get; set; }
    private UIButton CloseButton { get; set; }


    protected class ButtonConfig
    {
        public UINode Node;
        public string Name;
        public System.Action Action;
        public System.Action<UIButton> Assign;
        public UIStyle Style;
        public string Text;
    };

    protected void CreateButtons()
    {
        // Configs
        ButtonConfig[] configs = new[] {
            new ButtonConfig {
                Node = PrevNode,
                Name = "prev_button",
                Action = delegate {
                    // The replay and recorder are captured before Table.Close, so the new
                    // PokerReplay gets the same recorder and the neighbour of the replay that was
                    // playing.
                    Replay replay = Table.Player.Replay;
                    ReplayRecorder recorder = Table.Recorder;
                    Table.Close(false);
                    PokerReplay.Instantiate(Table.GameID, recorder.PreviousOf(replay), recorder);
                },
                Assign = b => { PrevButton = b; }
            },
            new ButtonConfig {
                Node = PlayNode,
                Name = "play_button",
                Action = delegate {
                    // An unfinished replay just resumes, while a finished one is reopened through
                    // a new table.
                    if (!Table.Player.Finished)
                        Table.Player.Play();
                    else {
                        Replay replay = Table.Player.Replay;
                        ReplayRecorder recorder = Table.Recorder;
                        Table.Close(true);
                        PokerReplay.Instantiate(Table.GameID, replay, recorder);
                    }
                },
                Assign = b => { PlayButton = b; }
            },
            new ButtonConfig {
                Node = PauseNode,
                Name = "pause_button",
                Action = Table.Player.Pause,
                Assign = b => { PauseButton = b; }
            },
            new ButtonConfig {
                Node = StopNode,
                Name = "stop_button",
                Action = delegate {
                    Replay replay = Table.Player.Replay;
                    ReplayRecorder recorder = Table.Recorder;
                    Table.Close(true);
                    // Stop reloads the same replay but passes false so the new table does not
                    // start playing.
                    PokerReplay.Instantiate(Table.GameID, replay, recorder, false /* Don't start playing */);
                },
                Assign = b => { StopButton = b; }
            },
            new ButtonConfig {
                Node = NextNode,
                Name = "next_button",
                Action = delegate {
                    Replay replay = Table.Player.Replay;
                    ReplayRecorder recorder = Table.Recorder;
                    Table.Close(false);
                    // Next mirrors prev, using the recorder's following entry.
                    PokerReplay.Instantiate(Table.GameID, recorder.NextOf(replay), recorder);
                },
                Assign = b => { NextButton = b; }
            },
            new ButtonConfig {
                Node = CloseNode,
                Name = "close_button",
                Action = () => Table.Close(false),
                Assign = b => { CloseButton = b; }
            },
        };

        //Buttons
        foreach (ButtonConfig config in configs)
        {
            // Each present node gets a button with no text and no style, covering the node's rect
            // and running the config's action.
            if (config.Node.IsNotNULL())
            {
                config.Assign(UIButton.Create(config.Node,
                    config.Name,
                    config.Node.RectInLCS, string.Empty, UIStyle.none, config.Action));
            }
        }

        // The initial state is synced by calling both handlers directly, since no event has fired
        // yet.
        ReplayPlayer_OnPlaying(Table.Player.Playing);
        ReplayRecorder_OnListChanged();
    }
    #endregion

    protected bool Playing
    {
        get { return Table.Player.Playing; }
    }
}
