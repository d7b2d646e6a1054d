/*
 * Copies the current profile's name, flag count and picture into its widgets each time the object
 * is enabled, and does nothing when no profile is assigned. Later profile changes are not picked
 * up until the next enable.
 */
using UnityEngine;

public class UIPlayerInfo : MonoBehaviour
{
    [SerializeField]
    private ZalnoviaImage m_profileImage;

    [SerializeField]
    private ZalnoviaText m_playerName;

    [SerializeField]
    private ZalnoviaText m_flagCount;

    [SerializeField]
    private PlayerProfile m_playerProfile;

    private void OnEnable()
    {
        if (m_playerProfile == null)
        {
            return;
        }

        m_playerName.text = m_playerProfile.Current.m_username;
        m_flagCount.text = m_playerProfile.Current.m_flagCount.ToString();
        m_profileImage.sprite = m_playerProfile.Current.m_profilePic;
    }
}
