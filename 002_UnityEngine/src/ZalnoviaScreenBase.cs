/*
 * Typed screen data: RefreshContent casts the payload to T, leaves m_data null when the cast
 * fails, and calls OnDataReceived only when a T arrived.
 */
using UnityEngine;

public class ZalnoviaScreenData
{
}

public class ZalnoviaScreenBase<T> : ZalnoviaScreenBase
    where T : ZalnoviaScreenData
{
    protected T m_data;

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);
        m_data = payload as T;
        if (HasData)
        {
            OnDataReceived(m_data);
        }
    }

    protected virtual void OnDataReceived(T data)
    {
    }

    public bool HasData
    {
        get { return m_data != null; }
    }
}
