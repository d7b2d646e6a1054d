/*
 * Contract that puts one settable flag, WasJustAdded, on each implementing object.
 */
using UnityEngine;

public interface ICloneAndDeprecate {
    bool WasJustAdded {get;set;}
}
