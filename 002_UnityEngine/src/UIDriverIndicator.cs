/*
 * Draws a floating label for one race car. Each FixedUpdate projects the car into the world
 * camera's viewport and places this object at the matching point in front of the UI camera. It
 * offsets the info panel, nudges it away from other indicators using a static list they all share,
 * eases it toward the result, and draws a line to it. It then updates rank, tyres, sectors and the
 * selection highlight. When the car cannot be shown, the indicator hides and removes itself from
 * the shared list. SetCarToFollow must be called first, and SetCamera is optional because
 * Camera.main is used as a fallback.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class UIDriverIndicator : MonoBehaviour
{
    /// <summary>
    /// These are viewport fractions. In the whole-track camera, a car beyond 72% of the width or
    /// 85% of the height gets its panel offset flipped toward the screen centre.
    /// </summary>
    const float kHorizontalThreshold = 0.72f;
    const float kVerticalThreshold = 0.85f;
    const float kIndicatorHeight = 5.0f;

#pragma warning disable CS0108
    [SerializeField]
    private PlayerProfile m_player;

    [SerializeField]
    private PlayerProfile m_rival;

    [SerializeField]
    private RectTransform m_driverInfo;

    [SerializeField]
    private ZalnoviaText m_driverNameLabel;

    [SerializeField]
    private ZalnoviaText m_positionLabel;

    [SerializeField]
    private UITyreIcon m_tyreIcon;

    [SerializeField]
    private GameObject m_selectedHighlight;

    [SerializeField]
    private bool m_isQualifing;

    private AICar m_carToFollow;

    [SerializeField,Header("Sectors")]
    private ZalnoviaImage[] m_sectors;

    [SerializeField]
    private Color m_sectorActive;
    [SerializeField]
    private Color m_sectorInactive;

    [SerializeField, Header("Out of Screen Indicator")]
    private RectTransform m_driverOutIndicator;

    [SerializeField]
    private RectTransform m_driverOutArrow;

    [SerializeField]
    private ZalnoviaImage m_driverProfilePhoto;

    [SerializeField]
    private Vector2 m_paddingX;

    [SerializeField]
    private Vector2 m_paddingY;

    private UILineRenderer m_lineRenderer;
#pragma warning restore CS0108

    public Vector3 TargetPosition { get; protected set; }

    private static Vector3 kInfoOffsetFromCar = new Vector3(5.0f,5.0f,0.0f);
    private bool m_isTrackCamera;

    private Camera m_worldCamera;

    private void Awake()
    {
        m_lineRenderer = GetComponent<UILineRenderer>();
    }

    public void SetCarToFollow(AICar car)
    {
        m_carToFollow = car;

        if (car == null)
            return;

        if (m_driverProfilePhoto != null)
        {
            if (car.Team == Team.Player || car.Team == Team.Opponent)
            {
                // Only player and opponent cars get a profile photo.
                m_driverProfilePhoto.sprite = car.Team == Team.Player ? m_player.Current.m_profilePic : m_rival.Current.m_profilePic;
            }
        }

        if (m_carToFollow.Team == Team.Safety)
        {
            // The "!" stays in place, because the rank update below skips safety cars.
            m_driverNameLabel.text = "Safety Car";
            m_positionLabel.text = "!";
        }
        else
        {
            m_driverNameLabel.text = m_carToFollow.DriverData.Tagname;
        }
    }

    public void SetCamera(Camera camera)
    {
        m_worldCamera = camera;
    }

    void FixedUpdate()
    {
        // A qualifying indicator stays up while the camera controller is disabled. A safety-car
        // indicator shows only while the safety car is active.
        if (m_carToFollow == null ||
            RaceManager.CameraController == null ||
            (!RaceManager.CameraController.CameraEnabled && !m_isQualifing) ||
            !m_carToFollow.IsVisible ||
            m_carToFollow.Team == Team.Safety && !RaceManager.IsSafetyCarActive)
        {
            m_lineRenderer.enabled = false;
            m_driverInfo.gameObject.SetActive(false);
            if (m_driverOutIndicator != null)
            {
                m_driverOutIndicator.gameObject.SetActive(false);
            }
            // Leaving the list stops other indicators from dodging a label that is no longer
            // drawn.
            if (positions.Contains(this))
            {
                positions.Remove(this);
            }
            if (m_selectedHighlight != null)
            {
                m_selectedHighlight.SetActive(false);
            }
            return;
        }
        
        
        bool isTrackCamera = RaceManager.CameraController.IsEntireTrackCameraActive;

        
        if (m_worldCamera == null)
        {
            m_worldCamera = Camera.main;
        }

        if (!positions.Contains(this))
        {
            positions.Add(this);
        }

        m_lineRenderer.enabled = true;
        m_driverInfo.gameObject.SetActive(true);
        if (m_driverOutIndicator != null)
        {
            m_driverOutIndicator.gameObject.SetActive(false);
        }
        
        // The anchor point is one unit above the car's pivot.
        Vector3 worldPoint = m_carToFollow.transform.position + (Vector3.up * 1.0f);
        Vector3 p = m_worldCamera.WorldToViewportPoint(worldPoint);
        Vector3 offset = kInfoOffsetFromCar;
        Vector3 lineOffset = new Vector3(0.0f, 0.0f, 0.0f);
        // A negative z means the point is behind the camera, where the projection would mirror it
        // onto the screen.
        if (p.z < 0)
        {
            m_lineRenderer.enabled = false;
            m_driverInfo.gameObject.SetActive(false);
            positions.Remove(this);
            if (m_selectedHighlight != null)
            {
                m_selectedHighlight.SetActive(false);
            }
            return;
        }

        // This places the point at a fixed depth of 100 in front of the UI camera.
        p.z = 100.0f;
        Vector3 pos = UICameraController.Camera.ViewportToWorldPoint(p);
        transform.position = pos;

        if (isTrackCamera && RaceManager.CameraController != null)
        {
            if (p.x > kHorizontalThreshold)
            {
                offset.x = -offset.x;
            }
        
            if (p.y > kVerticalThreshold)
            {
                offset.y = -offset.y;
            }
        }

        Vector3 newPos = pos + offset;

        // There are three passes over the other indicators' TargetPosition from their last update.
        // The y difference is taken from absolute values. If another label is within 20 units
        // horizontally and 5 vertically, this panel jumps 5 units past it. For example, other y 10
        // and own y 8 give differenceY 2, so y becomes 5. Own y 12 gives differenceY -2, so y
        // becomes 15.
        int loopBreak = 3;
        while (loopBreak-- > 0)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                if (positions[i] == this)
                    continue;

                Vector3 otherPosition = positions[i].TargetPosition;
                float differenceY = Mathf.Abs(otherPosition.y) - Mathf.Abs(newPos.y);
                float differenceX = Mathf.Abs(Mathf.Abs(otherPosition.x) - Mathf.Abs(newPos.x));
                if (differenceX < 20.0f)
                {

                    if (Mathf.Abs(differenceY) < 5.0f)
                    {
                        newPos.y = otherPosition.y + (differenceY < 0 ? 5.0f : -5.0f);
                    }
                }
            }
        }

        // The unsmoothed target is published, so other indicators avoid where this panel is
        // heading rather than where it is now.
        TargetPosition = newPos;
        
        
        // Each step moves 5% of the remaining distance. When the camera mode changes, the panel
        // snaps straight to the target instead of sliding across the screen.
        Vector3 targetPosition = Vector3.Lerp(m_driverInfo.position, newPos, 0.05f);
        if (RaceManager.CameraController != null && m_isTrackCamera != isTrackCamera)
        {
            m_isTrackCamera = isTrackCamera;
            targetPosition = newPos;
        }
        m_driverInfo.position = targetPosition;

        // The line runs from this object's origin, the car anchor, to the panel in local space, so
        // Points needs at least two entries.
        m_lineRenderer.Points[0] = Vector2.zero;
        m_lineRenderer.Points[1] = transform.InverseTransformPoint(targetPosition + lineOffset);
        m_lineRenderer.SetAllDirty();

        if (m_carToFollow.Team != Team.Safety)
        {
            m_positionLabel.text = m_carToFollow.RaceRank.ToString();
        }

        //Update Tyre Details
        if (m_tyreIcon != null)
        {
            m_tyreIcon.TyreType = m_carToFollow.CurrentTyres;
            m_tyreIcon.TyreWear = m_carToFollow.TyreCondition;
        }

        // Update Sectors
        if (m_sectors != null && m_sectors.Length > 0)
        {
            // Every sector up to the current one is lit: with c = 1 and three sectors, sectors 0
            // and 1 are active and sector 2 is inactive.
            int c = m_carToFollow.CurrentSectorInLap;
            for (int sectorIndex = 0; sectorIndex < m_sectors.Length; ++sectorIndex)
            {
                m_sectors[sectorIndex].color = c < sectorIndex ? m_sectorInactive : m_sectorActive;
            }
        }

        if (m_selectedHighlight != null)
        {
            // The highlight is hidden in the whole-track view and shown only for the car
            // RaceManager has selected.
            m_selectedHighlight.SetActive(!m_isTrackCamera && m_carToFollow == RaceManager.SelectedPlayerCar);
        }
    }

    private void OnDisable()
    {
        positions.Remove(this);
    }

    /// <summary>
    /// The list is static, so it is shared by every indicator instance, and entries leave it only
    /// through the removals in this class.
    /// </summary>
    private static System.Collections.Generic.List<UIDriverIndicator> positions = new System.Collections.Generic.List<UIDriverIndicator>();

}
