/*
 * Callbacks for the start, repeat, pressure change and end of a rapid action, each given the
 * action type, a custom string and the source object; only RapidActionStart returns a value, a
 * bool.
 */
using UnityEngine;

public interface IRapidActionListener {
    bool RapidActionStart(RapidActionType action, string custom, GameObject source);
    void RapidActionEnd(RapidActionType action, string custom, GameObject source);
    void RapidAction(RapidActionType action, string custom, GameObject source);
    void RapidActionPressure(RapidActionType action, float pressure, string custom, GameObject source);
}
