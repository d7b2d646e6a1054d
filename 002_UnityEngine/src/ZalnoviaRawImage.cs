/*
 * A RawImage subclass that adds no members, so it behaves as RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZalnoviaRawImage : RawImage
{
}
