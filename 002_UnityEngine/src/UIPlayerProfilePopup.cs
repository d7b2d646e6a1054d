/*
 * Profile editing popup. On Awake it builds one selectable thumbnail per configured picture. It
 * then writes name edits and picture picks into the live profile. Each edit routes
 * ProfileDataChanged so subscribers such as UIPlayerBar redraw, then refreshes the popup's own
 * name field and large picture.
 */
using UnityEngine;

public class UIPlayerProfilePopup : ZalnoviaScreenBase
{
    [SerializeField]
    private PlayerProfile m_playerProfile;

    [SerializeField]
    private ZalnoviaImage m_profilePicture;

    [SerializeField]
    private ZalnoviaInputField m_profileName;

    [SerializeField]
    private Transform m_profilePicturesParent;

    [SerializeField]
    private GameObject m_profilePictureTemplate;

    [SerializeField]
    private Sprite[] m_profilePictures;

    /// <summary>
    /// The thumbnail currently framed as selected. It stays null when no configured sprite matches
    /// the profile picture and nothing has been picked yet.
    /// </summary>
    private UIProfilePictureItem m_currentPictureItem;

    protected override void Awake()
    {
        base.Awake();
        ShowProfileImages();
    }

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);
        updateFromUserData();
    }

    public void UpdatePlayerName()
    {
        string name = m_profileName.text;
        // The name is written both to the save data and to the live profile so the two stay in
        // step, and saved so it lasts past a restart.
        ZalnoviaSaveManager<Save>.Current.m_playerName = name;
        m_playerProfile.Current.m_username = name;
        SaveManager.Save();

        EventRouter.Global.RouteEvent(F1EventCode.ProfileDataChanged);
        updateFromUserData();
    }

    /// <summary>
    /// The chosen picture goes only to the live profile. Unlike the name, it is not copied into
    /// save data or saved here.
    /// </summary>
    private void updateProfileImage(UIProfilePictureItem item)
    {
        m_playerProfile.Current.m_profilePic = item.Sprite;
        if (m_currentPictureItem != null)
        {
            m_currentPictureItem.SetSelected(false);
        }
        m_currentPictureItem = item;
        m_currentPictureItem.SetSelected(true);

        EventRouter.Global.RouteEvent(F1EventCode.ProfileDataChanged);
        updateFromUserData();
    }

    /// <summary>
    /// Called from Awake. Each call instantiates a further full set of thumbnails under
    /// m_profilePicturesParent. Every copy is activated explicitly, so the template itself can stay
    /// inactive.
    /// </summary>
    public void ShowProfileImages()
    {
        foreach (var item in m_profilePictures)
        {
            var newInstance = Instantiate(m_profilePictureTemplate, m_profilePicturesParent);
            var pictureItem = newInstance.GetComponent<UIProfilePictureItem>();
            // This compares sprite references, so the saved picture must be one of these exact
            // assets to start out selected.
            var isSelectedPic = m_playerProfile.Current.m_profilePic == item;

            newInstance.SetActive(true);
            pictureItem.Show(item, updateProfileImage);
            pictureItem.SetSelected(isSelectedPic);
            if (isSelectedPic)
            {
                m_currentPictureItem = pictureItem;
            }
        }
    }

    private void updateFromUserData()
    {
        m_profileName.text = m_playerProfile.Current.m_username;
        m_profilePicture.sprite = m_playerProfile.Current.m_profilePic;
    }
}
