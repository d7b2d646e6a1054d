/*
 * Shows a crate icon whose tint and open or closed sprite come from the palette for the crate
 * type. The icon refreshes on Start and whenever the type or the open flag is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( ZalnoviaImage ) )]
public class UICrateIcon : MonoBehaviour {
	[SerializeField]
	private CrateType m_crateType;
    [SerializeField]
    private bool m_isOpen;

    private ZalnoviaImage m_image;

	public CrateType CrateType {
		get { return m_crateType; }
		set {
            m_crateType = value;
            Refresh();
		}
	}

    public bool IsOpen {
        get { return m_isOpen; }
        set {
            m_isOpen = value;
            Refresh();
        }
    }

    void Start(){
        Refresh();
    }

    private void Refresh(){
        // Fetched lazily because the setters can call Refresh before Start runs.
        if(m_image == null)
            m_image = GetComponent<ZalnoviaImage>();

        m_image.color = Palette.Instance.Crate( m_crateType );
        m_image.sprite = m_isOpen ? Palette.Instance.CrateIconOpen( m_crateType ) : Palette.Instance.CrateIconClosed(m_crateType);
    }
}
