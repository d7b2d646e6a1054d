/*
 * A RectMask2D subclass with no added members; it masks as RectMask2D does.
 */
using UnityEngine;

public class ZalnoviaRectMask2D : UnityEngine.UI.RectMask2D
{
}
