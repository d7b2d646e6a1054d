/*
 * Keeps a 100-entry weekly division leaderboard inside the current save data. CreateLeaderboard
 * seeds 99 randomly named rivals plus the player and a seven-day window, and LoadLeaderboard
 * restores the division from the saved index. UpdateScores derives rival gold from rank and
 * elapsed hours, and ApplyPlayerWinnings adds the player's race gold. Once the window has ended,
 * Complete moves the division, grants a crate and starts a fresh board. Each score change is
 * followed by a descending sort, so list index plus one is the standings position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "F1/Prototype/Leaderboard Data")]
public class Leaderboard : ScriptableObject {

    [SerializeField]
    private Divisions divisionLibrary;

    /// <summary>
    /// Not serialized; it stays unset until LoadLeaderboard or CreateLeaderboard runs, and Complete
    /// and GetReward read it.
    /// </summary>
    private DivisionsData division;

    [SerializeField]
    private CrateInventory m_crateInventory;

    [SerializeField]
    private FakeUsernames m_fakeUsernames;

    public DivisionsData CurrentDivisionsData
    {
        get { return division; }
    }

    public List<LeaderboardEntry> GetEntries() {
        return SaveManager.Current.m_leaderboard;
    }

    public LeaderboardEntry GetEntry(int index) {
        var entries = GetEntries();
        // An index equal to Count passes this check and yields null below; only larger or negative
        // indices throw.
        if (index > entries.Count || index < 0) {
            throw new ArgumentException($"Trying to get out of bounds leaderboard entry {index}");
        }
        return index >= entries.Count ? null : entries[index];
    }

    public int GetPlayerPosition() {
        var entries = GetEntries();

        // Scans in list order, so the result is a standings position only on a sorted list.
        // Returns a 1-based rank, or -1 when no entry is flagged as the player.
        for (var i = 0; i < entries.Count; i++) {
            if (entries[i].m_isPlayer) {
                return i + 1;
            }
        }

        Debug.LogError("Couldn't find player in leaderboard");
        return -1;
    }

    public void LoadLeaderboard() {

        var current = (Division)SaveManager.Current.m_currentDivision;
        // Single throws if no library entry, or more than one, has this division.
        division = divisionLibrary.dataArray.Single(x => x.DIVISION == current);
        // The rivals' gold catches up with the hours passed since the last start.
        UpdateScores();

    }

    public void CreateLeaderboard(DivisionsData data) {

        var entries = new List<LeaderboardEntry>();
        SaveManager.Current.m_currentDivision = (int)data.DIVISION;
        division = data;
        // Names are drawn with replacement, so rivals may share a name.
        for (var i = 0; i < 99; i++) {
            entries.Add(new LeaderboardEntry(
                m_fakeUsernames.dataArray[UnityEngine.Random.Range(0, m_fakeUsernames.dataArray.Length)].Name,
                0,
                false
            ));
        }

        entries.Add(new LeaderboardEntry(SaveManager.Current.m_playerName, 0, true));

        SaveManager.Current.m_leaderboard = entries;
        SaveManager.Current.m_divisionStartTime = DateTime.Now;
        SaveManager.Current.m_divisionEndTime = DateTime.Now + TimeSpan.FromSeconds(60 * 60 * 24 * 7);

        // All gold is 0 here and OrderByDescending is stable, so the player, added last, stays at
        // position 100.
        Sort();

        SaveManager.Current.m_lastLeaderboardPosition = GetPlayerPosition();
        SaveManager.Save();
    }

    public void ApplyPlayerWinnings(int amount, int flags, int series) {

        // Amounts may be negative and totals are clamped at zero. Series values other than F1 and
        // F2 change no flags.
        SaveManager.Current.SetSoftCurrency(Math.Max(0,SaveManager.Current.SoftCurrency + amount), "RaceWinnings");

        switch (series) {
            case (int)SeriesLibrary.Factions.F1:
                SaveManager.Current.m_series1Flags = Math.Max(0, SaveManager.Current.m_series1Flags + flags);
                break;
            case (int)SeriesLibrary.Factions.F2:
                SaveManager.Current.m_series2Flags = Math.Max(0, SaveManager.Current.m_series2Flags + flags);
                break;
        }

        // The rivals' gold moves with the hours passed before the player's gold is added.
        UpdateScores();

        var playerPosition = GetPlayerPosition() - 1;

        SaveManager.Current.m_leaderboard[playerPosition].m_gold =
            Math.Max(SaveManager.Current.m_leaderboard[playerPosition].m_gold + amount, 0);

        SaveManager.Save();

        Sort();
    }

    public void Complete() {
        if (!HasEnded)
            return;
        Debug.Log("Completed division");

        var playerPosition = GetPlayerPosition();
        // Promotion needs a nonzero slot count, a position within it, and a division index below
        // the library's last.
        if (division.Promotionslots > 0 && playerPosition <= division.Promotionslots &&
            SaveManager.Current.m_currentDivision < divisionLibrary.dataArray.Length-1) {

            SaveManager.Current.m_currentDivision++;
        }

        if (division.Relegationslots > 0 && playerPosition >= division.Relegationslots &&
            SaveManager.Current.m_currentDivision > 0) {
            SaveManager.Current.m_currentDivision--;
        }

        // The reward is granted before CreateLeaderboard replaces the division field, so it reads
        // the ended division's Rewardslots; CreateLeaderboard's save keeps the crate.
        if (playerPosition <= division.Rewardslots) {

            if (playerPosition == 1) {
                m_crateInventory.AddCrate(CrateType.Epic);
            } else if (playerPosition == 2) {
                m_crateInventory.AddCrate(CrateType.Gold);
            } else {
                m_crateInventory.AddCrate(CrateType.Standard);
            }
        }

        // Reads the possibly changed division index, so the new board belongs to the promoted or
        // relegated division.
        CreateLeaderboard(divisionLibrary.dataArray[SaveManager.Current.m_currentDivision]);
    }

    public CrateType GetReward(int position) {

        // Positions 1 and 2 return before Rewardslots is checked, so they yield Epic and Gold
        // whatever Rewardslots is.
        if (position == 1) {
            return CrateType.Epic;
        }

        if (position == 2) {
            return CrateType.Gold;
        }

        if (position <= division.Rewardslots) {
            return CrateType.Standard;
        }

        return CrateType.None;
    }

    public bool HasEnded => DateTime.Now >= SaveManager.Current.m_divisionEndTime;

    private void Sort() {
        SaveManager.Current.m_leaderboard = SaveManager.Current.m_leaderboard.OrderByDescending(x => x.m_gold).ToList();
    }

    public void UpdateScores() {
        // Elapsed time is capped at the division's end, so rival gold stops growing once the week
        // is over.
        var timeElapsed = DateTime.Now - SaveManager.Current.m_divisionStartTime;

        if (DateTime.Now > SaveManager.Current.m_divisionEndTime)
            timeElapsed = SaveManager.Current.m_divisionEndTime - SaveManager.Current.m_divisionStartTime;

        var hoursNominees = (int)timeElapsed.TotalHours;

        for (var i = 0; i < SaveManager.Current.m_leaderboard.Count; i++) {
            if (SaveManager.Current.m_leaderboard[i].m_isPlayer)
                continue;

            // Counts how many thresholds the index is under. Index 0 scores 11, index 5 scores 7,
            // index 60 scores 1, and index 69 or later scores 0. The player's slot still takes up
            // an index.
            var position = 0;
            if (i < 69)
                position++;
            if (i < 50)
                position++;
            if (i < 40)
                position++;
            if (i < 30)
                position++;
            if (i < 20)
                position++;
            if (i < 10)
                position++;
            if (i < 6)
                position++;
            if (i < 4)
                position++;
            if (i < 3)
                position++;
            if (i < 2)
                position++;
            if (i < 1)
                position++;

            // Multiplying before dividing keeps the integer result. Index 0 after 40 whole hours
            // gives 11*40/20 = 22, so 440000 gold; after 1 hour, 11/20 truncates to 0.
            position *= hoursNominees;
            position /= 20;

            // Gold is overwritten, not added to, so a rival's total depends only on its current
            // rank and elapsed hours.
            SaveManager.Current.m_leaderboard[i].m_gold = position * 20000;
        }

        Sort();
    }
}

public class LeaderboardEntry {

    public string m_playerName;
    public int m_gold;
    public bool m_isPlayer;

    public LeaderboardEntry(string name, int gold, bool isPlayer) {
        m_playerName = name;
        m_gold = gold;
        m_isPlayer = isPlayer;
    }
}
