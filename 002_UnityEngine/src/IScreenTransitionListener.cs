// This is the generic interface the Screen script
// uses to talk to listeners generally

public interface IScreenTransitionListener {
    /// <summary>
    /// The payload is untyped and may be anything the caller passes.
    /// </summary>
    void RefreshContent(object payload);

    void OnWillTransitionIn();
    void OnHasTransitionedIn();
    void OnWillTransitionOut();
    void OnHasTransitionedOut();
}
