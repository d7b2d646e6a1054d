/*
 * When the screen transitions in, it fills two portraits with the player team's Driver1 and
 * Driver2 from SeriesList.
 */
using System;

public class UIFTUEAutoQualifyIntro : ZalnoviaScreenBase
{
    [UnityEngine.SerializeField]
    [UnityEngine.Header("FTUE Auto Qualify Intro")]
    private DriverPortrait m_driver0;
    [UnityEngine.SerializeField]
    private DriverPortrait m_driver1;

    [Serializable]
    public class DriverPortrait
    {
        [UnityEngine.SerializeField]
        private ZalnoviaImage m_frame;
        [UnityEngine.SerializeField]
        private ZalnoviaImage m_image;
        [UnityEngine.SerializeField]
        private ZalnoviaText m_name;

        /// <summary>
        /// The frame sprite comes from Palette by the driver's rarity. The portrait sprite is
        /// loaded from Resources by the path in driver.Icon.
        /// </summary>
        public void SetDriver(DriversData driver)
        {
            m_frame.sprite = Palette.Instance.CardRarityImage(driver.RARITY);
            m_image.sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>(driver.Icon);
            m_name.text = driver.Name;
        }
    }


    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        var playerLoadout = SeriesList.Instance.GetTeamLoadout(Team.Player);
        m_driver0.SetDriver(playerLoadout.Driver1);
        m_driver1.SetDriver(playerLoadout.Driver2);
    }
}
