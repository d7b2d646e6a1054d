/*
 * Callback that receives the RectTransform found for a given tag string.
 */
using UnityEngine;
public interface ITagSearcher {
    void OnFoundTarget(RectTransform target, string tag);
}
