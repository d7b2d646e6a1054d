/*
 * Contract for an object that receives a sequence of ScriptableObject worksheets in a single call.
 */
using System.Collections.Generic;
using UnityEngine;
public interface IGoogleSheetRoot
{
    void SetWorkSheets(IEnumerable<ScriptableObject> worksheets);
}
