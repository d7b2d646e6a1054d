/*
 * Contract for receiving worksheet entries as an untyped, non-generic sequence.
 */
using System.Collections;

public interface IGoogleWorksheet
{
    void SetEntries(IEnumerable entries);
}
