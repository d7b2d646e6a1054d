using System;
using System.Collections.Generic;

/// <summary>
/// One commentary line set. Messages are format strings filled with up to four context strings, and
/// LastLinePlayed (runtime only) walks through them in turn. Duration is in seconds.
/// </summary>
[Serializable]
public class CommentaryComment
{
    public ECommentId CommentId;
    public string Title;
    public List<string> Messages = new List<string>();
    public int Priority;
    public float Duration;

    [NonSerialized]
    public int LastLinePlayed;
}
