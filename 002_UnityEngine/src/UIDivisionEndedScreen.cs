/*
 * Shows the result at the end of a division. It clears old prize icons, reads the player's
 * leaderboard position and current division, and works out promotion, relegation or neither. It
 * then shows the resulting division and spawns a crate icon if the position earns a reward.
 * ClickContinue completes the leaderboard and then returns to the home screen.
 */
using System.Linq;
using UnityEngine;

public class UIDivisionEndedScreen : ZalnoviaScreenBase
{
    [SerializeField]
    private ZalnoviaText m_previousDivisionLabel;

    [SerializeField]
    private ZalnoviaImage m_previousDivisionIcon;

    [SerializeField]
    private ZalnoviaText m_positionLabel;

    [SerializeField]
    private ZalnoviaText m_nextDivisionLabel;

    [SerializeField]
    private ZalnoviaImage m_nextDivisionIcon;

    [SerializeField]
    private GameObject m_promotion;

    [SerializeField]
    private GameObject m_missedpromotion;

    [SerializeField]
    private GameObject m_relegation;

    [SerializeField]
    private GameObject m_cratePrefab;

    [SerializeField]
    private Transform m_prizesTransform;

    [SerializeField]
    private Leaderboard m_leaderboard;

    [SerializeField]
    private Sprite[] m_divisionSprites;

    [SerializeField]
    private ZalnoviaText m_noPrizeLabel;

    public override void RefreshContent(object payload)
    {
        base.RefreshContent(payload);

        // Destroy takes effect at the end of the frame, so the children can still be enumerated
        // safely while they are queued.
        foreach (Transform prize in m_prizesTransform)
        {
            Destroy(prize.gameObject);
        }

        int position = m_leaderboard.GetPlayerPosition();
        var currentDivision = m_leaderboard.CurrentDivisionsData.DIVISION;
        var nextDivision = currentDivision;

        // The enum's integer value indexes m_divisionSprites, so the array must follow the
        // Division enum order.
        m_previousDivisionIcon.sprite = m_divisionSprites[(int)currentDivision];
        m_previousDivisionLabel.text = currentDivision.ToString();
        m_positionLabel.text = string.Format("{0} | {1}", position, m_leaderboard.GetEntries().Count);

        // With 3 promotion slots, position 2 is promoted. Relegation applies from the
        // Relegationslots position downwards, except in Beginner.
        bool promotion = position <= m_leaderboard.CurrentDivisionsData.Promotionslots;
        bool relegation = position >= m_leaderboard.CurrentDivisionsData.Relegationslots && !(m_leaderboard.CurrentDivisionsData.DIVISION == Division.Beginner);

        m_promotion.SetActive(promotion);
        m_relegation.SetActive(relegation);
        // In Legend, the missed-promotion object is left in whatever state it already had.
        if (currentDivision != Division.Legend)
        {
            m_missedpromotion.SetActive(!promotion && !relegation);
        }

        if (promotion)
        {
            // This moves one step along the enum, so promotion and relegation depend on the
            // divisions being declared in consecutive order.
            nextDivision = (Division)((int)nextDivision + 1);
        }
        else if (relegation)
        {
            nextDivision = (Division)((int)nextDivision - 1);
        }
        
        m_nextDivisionIcon.sprite = m_divisionSprites[(int)nextDivision];
        m_nextDivisionLabel.text = nextDivision.ToString();
        CrateType crateType = m_leaderboard.GetReward(position);
        if (crateType != CrateType.None)
        {
            m_noPrizeLabel.gameObject.SetActive(false);
            // Only the generic prefab is spawned. The reward's crate type is not passed to it.
            Instantiate(m_cratePrefab, m_prizesTransform);
        }
        else
        {
            m_noPrizeLabel.gameObject.SetActive(true);
        }
    }

    public void ClickContinue()
    {
        // The leaderboard is completed before navigating away from this screen.
        m_leaderboard.Complete();
        EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, ScreenNames.HomeScreen);
    }
}
