/// <summary>
/// Layout variants for the baccarat screen, differing in chat placement and buttons.
/// </summary>
public enum BaccaratScreenMode {
    LeftChat,
    RightChat,
    SplitButtons,
    CenterChat,
    CenterChatReflect,
    DownChat,
    OpenChat,
}
