/*
 * Declares the span-window types and the racing state. RacingSpan entries form the window of
 * upcoming spans, and SpanBlockers packs which cars occupy each lateral slot of a span.
 * UpdateObstacles writes the blockers, AvoidObstacles reads them to move the Line values, and
 * UpdateDriving shifts the window as spans are passed.
 */
using UnityEngine;


public partial class AICar : MonoBehaviour
{
    //race helpers
    protected struct RacingSpan
    {
        /// <summary>
        /// Seconds to reach this span at the current speed; UpdateDriving sets it for look-ahead
        /// braking.
        /// </summary>
        public float Time;
        /// <summary>
        /// Lateral position across the span, with 0 at the left edge and 1 at the right. Garage
        /// steering uses values outside this range.
        /// </summary>
        public float Line;
        public short TrackSpan;
        /// <summary>
        /// Corner speed limit from GetMaxSpeedForCorner, fixed when the entry is created.
        /// </summary>
        public float MaxSpeed;

        public SpanBlockers Blocked;
    };

    protected struct SpanBlockers
    {
        /// <summary>
        /// Twelve 5-bit slots packed into one ulong (60 bits). Each slot holds a car index plus 1,
        /// so an empty slot of 0 reads as −1, and indices from 0 to 30 fit.
        /// </summary>
        private ulong bits;

        public void Clear()
        {
            bits = 0;
        }

        public bool IsClear => bits == 0ul;

        public int Count => 12; // double that bits-per-chunk...

        public int this[int i]
        {
            get => (int)((bits >> (i * 5)) & 0x1Ful) - 1;
            // Clears the slot's 5 bits before writing value + 1. For example, setting slot 2 to
            // car 4 writes 5 into bits 10 to 14.
            set => bits = (bits & ~(0x1Ful << (i * 5))) | ((ulong)(value + 1) << (i * 5));
        }

        public bool IsPitGarage
        {
            // All 64 bits set marks the garage. Every slot then reads 30, so each slot also counts
            // as occupied.
            get => bits == 0xfffffffffffffffful;
            set
            {
                if (value)
                    bits = 0xfffffffffffffffful;
                else
                    bits = 0ul;
            }
        }

        public void Merge(SpanBlockers other)
        {
            // Bitwise union: a slot that is non-empty in either set stays non-empty.
            bits |= other.bits;
        }
    };

    /// <summary>
    /// Thirty upcoming spans, with entry 0 the next span to reach. The array is null until InitRace
    /// and after OnDisable.
    /// </summary>
    protected RacingSpan[] m_racingLine;
    /// <summary>
    /// The span most recently passed, which is the start point of UpdateTrackSpeedAndDistance's
    /// interpolation.
    /// </summary>
    protected RacingSpan m_passedLine;
    protected int m_passedPassedTrackSpan;

    protected int m_lap;
    protected float m_lapTime;
    protected float m_lastLapTime;
    protected float m_bestLapTime;

    protected float m_raceTime;

    protected AITrackPoint MyPitStopPoint;
    protected int MyPitStopPointIndex;

    protected AICar m_slowDownForCar;
    protected AICar m_blockedByCar;

    /// <summary>
    /// The car this one was asked by AvoidObstacles to defend against. RaceUpdate clears it when
    /// m_carToBlockTime runs out.
    /// </summary>
    protected AICar m_carToBlock;
    protected float m_carToBlockTime;
    protected float m_blockingLine; // Draw line in gizmos

    protected bool m_retired;
    protected bool m_inGarage;
    protected float m_retiredRemoveDelay;

    /// <summary>
    /// Seconds left to pull aside for a teammate. m_pitWait holds a car in its box. m_boostTime
    /// counts down through zero, and its negative values time the wait since the last boost.
    /// </summary>
    protected float m_pullOver;
    protected float m_pitWait;
    protected float m_boostTime;

    protected bool m_tooLittleFuel;
    protected bool m_tooMuchFuel;
    protected bool m_tyreWarning;
    protected bool m_rainWarning;

    protected float m_moveBackToPitsDelay;

    protected float m_stuckTime;
    protected float m_engineModeTime;
    protected EEngineMode m_prevEngineMode;

    /// <summary>
    /// Per car index, the position in that car's own window used while it is followed across later
    /// spans; −1 when it is not followed.
    /// </summary>
    private int[] openCarRacingLineIndex = new int[32];

    protected AITrack m_track;
}
