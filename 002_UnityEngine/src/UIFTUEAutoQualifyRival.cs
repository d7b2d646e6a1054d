/*
 * When the screen transitions in, it fills four portraits. The first two show the player team's
 * drivers and the last two show the opponent team's drivers, each taken from SeriesList loadouts.
 */
using System;

public class UIFTUEAutoQualifyRival : ZalnoviaScreenBase
{
    [UnityEngine.SerializeField]
    [UnityEngine.Header("FTUE Auto Qualify Rival")]
    private DriverPortrait m_playerDriver0;
    [UnityEngine.SerializeField]
    private DriverPortrait m_playerDriver1;
    [UnityEngine.SerializeField]
    private DriverPortrait m_rivalDriver0;
    [UnityEngine.SerializeField]
    private DriverPortrait m_rivalDriver1;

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
        /// The frame comes from the rarity sprite in Palette, and the picture is loaded from
        /// Resources by the driver's Icon path.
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
        this.m_playerDriver0.SetDriver(playerLoadout.Driver1);
        this.m_playerDriver1.SetDriver(playerLoadout.Driver2);

        // The rival pair is filled the same way as the player pair, using the Team.Opponent
        // loadout.
        var rivalLoadout = SeriesList.Instance.GetTeamLoadout(Team.Opponent);
        this.m_rivalDriver0.SetDriver(rivalLoadout.Driver1);
        this.m_rivalDriver1.SetDriver(rivalLoadout.Driver2);
    }
}
