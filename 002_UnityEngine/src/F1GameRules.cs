using UnityEngine;

/// <summary>
/// Scene object that holds the game's data assets and hands them out. The series list and card
/// library are held here only so they load with it (their OnEnable sets their Instance): nothing
/// else references them before the first screen.
/// </summary>
public class F1GameRules : MonoBehaviour
{
    static F1GameRules m_instance;

    [SerializeField]
    F1GameRulesData m_rules;
    [SerializeField]
    SeriesList m_seriesList;
    [SerializeField]
    CardLibrary m_cardLibrary;

    /// <summary>
    /// The rewarded-ad offer; null hides it.
    /// </summary>
    public WTEPromotion WTEPromotion;
    [Tooltip("Track forced on every race when set (FTUE override); it must be in Rules.Tracks")]
    public F1TrackData PlayTrack;

    public static F1GameRules Instance { get { return m_instance; } }
    public static F1GameRulesData Rules { get { return m_instance.m_rules; } }
    public static ZalnoviaScreenManager ScreenManager { get { return ZalnoviaScreenManager.Instance; } }

    void Awake()
    {
        m_instance = this;
    }

    /// <summary>
    /// rank is 1-based (1 = first place), as RankScores counts it. A car not ranked yet (rank 99,
    /// as in qualifying before its first lap) scores nothing.
    /// </summary>
    public static int GetScoreForRank(int rank)
    {
        return rank < Rules.RankScores.Length ? Rules.RankScores[rank] : 0;
    }
}
