/*
 * TeamInfo groups a team's cars with a display name and a score, which other code writes through
 * the public m_score field. TeamScoreComparer orders teams by higher score first. Ties go to the
 * lower combined race rank of the first two cars, then to the lower combined track distance of
 * those cars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeamInfo
{
    public int m_score;
    string m_name;
    Team m_team;
    AICar[] m_cars;

    public TeamInfo(Team team, AICar[] cars)
    {
        m_team = team;
        m_cars = cars;

        // Each Team value gets a fixed display name; a value with no case leaves m_name, and so
        // Name, null.
        switch (team)
        {
            case Team.Player:
                m_name = "Player";
                break;
            case Team.Opponent:
                m_name = "Opponent";
                break;
            case Team.Mercedes:
                m_name = "Schaffner Industries";
                break;
            case Team.Ferrari:
                m_name = "Treviso Corsa";
                break;
            case Team.Redbull:
                m_name = "Kowloon Motors";
                break;
            case Team.Forceindia:
                m_name = "Sabia Bank";
                break;
            case Team.Williams:
                m_name = "Windsor Engineering";
                break;
            case Team.Renault:
                m_name = "Elan Sport";
                break;
            case Team.Tororosso:
                m_name = "Apex MTR";
                break;
            case Team.Haas:
                m_name = "High Octane";
                break;
            case Team.Mclaren:
                m_name = "Richards Racing";
                break;
            case Team.Sauber:
                m_name = "Vision Telecoms";
                break;
            case Team.Safety:
                m_name = "Safety";
                break;
        }
    }

    public Team Team
    {
        get
        {
            return m_team;
        }
    }

    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public AICar[] Cars
    {
        get
        {
            return m_cars;
        }
    }
}

public class TeamScoreComparer : IComparer<TeamInfo>
{
    public int Compare(TeamInfo x, TeamInfo y)
    {
        // The tie-breaks read Cars[0] and Cars[1], so each compared team needs at least two cars.
        // For example, two teams both on 10 points with ranks 1+4=5 against 2+6=8 puts the first
        // team ahead.
        if (x.m_score == y.m_score)
        {
            int x_teamRank = x.Cars[0].RaceRank + x.Cars[1].RaceRank;
            int y_teamRank = y.Cars[0].RaceRank + y.Cars[1].RaceRank;

            if (x_teamRank == y_teamRank)
            {
                return (x.Cars[0].TrackDistance + x.Cars[1].TrackDistance).CompareTo(y.Cars[0].TrackDistance + y.Cars[1].TrackDistance);
            }
            else
            {
                return x_teamRank.CompareTo(y_teamRank);
            }
        }

        // The arguments are swapped so higher scores sort first: 12 against 10 returns a negative
        // value.
        return y.m_score.CompareTo(x.m_score);
    }
}
