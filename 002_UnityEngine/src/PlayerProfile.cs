/*
 * Supplies the profile shown for a user: the real player, rebuilt from save data, or a random
 * entry from a fixed list of fake users.
 */
using UnityEngine;
using System;

[System.Serializable]
public class OtherUser
{
    public string m_username;
    public Sprite m_profilePic;
    public int m_flagCount;
}

[CreateAssetMenu(menuName = "F1/Prototype/Player Profile")]
public class PlayerProfile : ScriptableObject
{
    [SerializeField]
    private bool m_isPlayer;

    [SerializeField]
    private OtherUser m_current;

    [SerializeField]
    private Sprite m_defaultProfilePic;

    public OtherUser[] m_fakeUsers;

    public OtherUser Current
    {
        get
        {
            // For the player, the entry is created once with the default picture, and its name and
            // flag count are refreshed from the save on every read.
            if (m_isPlayer)
            {
                if (m_current == null)
                {
                    m_current = new OtherUser();
                    m_current.m_profilePic = m_defaultProfilePic;
                }
                m_current.m_flagCount = ZalnoviaSaveManager<Save>.Current.FlagTotal();
                m_current.m_username = ZalnoviaSaveManager<Save>.Current.m_playerName;
            }
            return m_current;
        }
    }

    public OtherUser PickRandomFakeUser()
    {
        // Integer Range excludes its upper bound, so indices span 0 to Length-1, and an empty
        // array throws.
        m_current = m_fakeUsers[UnityEngine.Random.Range(0, m_fakeUsers.Length)];
        return m_current;
    }
}
