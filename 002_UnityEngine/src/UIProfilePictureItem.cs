/*
 * One thumbnail in the profile picture list. Show stores its sprite and a selection callback, and
 * a pointer click passes the item back through that callback. SetSelected frames the item white
 * when chosen and grey otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIProfilePictureItem : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private ZalnoviaImage m_frameImage;

    [SerializeField]
    private ZalnoviaImage m_pictureImage;

    private Sprite m_sprite;
    private System.Action<UIProfilePictureItem> onSelect;

    public Sprite Sprite { get { return m_sprite; } }

    public void Show(Sprite sprite, System.Action<UIProfilePictureItem> onSelect)
    {
        m_sprite = sprite;
        this.onSelect = onSelect;
        m_pictureImage.sprite = sprite;
    }

    public void SetSelected(bool isSelected)
    {
        m_frameImage.color = isSelected ? Color.white : Color.grey;
    }

    /// <summary>
    /// Show must have run first; until then onSelect is null and this call throws.
    /// </summary>
    public void Select()
    {
        onSelect(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Select();
    }
}
