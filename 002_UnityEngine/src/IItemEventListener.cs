// This is the generic interface the Item script
// uses to talk to listeners generally

public interface IItemEventListener {
    /// <summary>
    /// Index and IsSelected are read-only, so state only changes through the two toggles.
    /// </summary>
    void ToggleExpanded();
    void ToggleSelected();
    int Index { get; }
    bool IsSelected {get;}
}
