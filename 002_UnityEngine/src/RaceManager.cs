/*
 * Runs one race scene through a single registered instance that static members reach: it holds the
 * track, weather, commentary, camera and ambient audio, switches between qualifying and real-time
 * racing, and steps the car simulation each frame. Setup must run first: it finds the AITrack,
 * activates and initialises the cars, picks weather from the current series and caches the camera
 * and post-processing references. OnCountdownComplete then selects driver 0, switches to RealTime
 * (which resets stats, tuning, lap and sector counters) and starts the track. From there Update
 * drives time-warped substeps, periodic rank refreshes and weather, while cars call back
 * CarHasFinishedLap, CarHasFinishedSector and CarHasRetired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zalnovia;
using Zalnovia.Analytics;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

/// <summary>
/// Many static accessors read m_instance without a null check, so they assume a RaceManager has
/// already been enabled. A few, such as HasInstance, HasTrackData, Weather, CameraController,
/// SelectedDriver and GetRaceMode, return a fallback when no instance exists.
/// </summary>
public class RaceManager : MonoBehaviour
{
        /// <summary>
        /// Multiplied by the per-weather rate from F1GameRules and the frame time in UpdateWeather.
        /// For example, a rate of 2 held for one second adds 2 × 0.015 = 0.03 wetness, so a dry
        /// track needs about 33 seconds to reach the clamp at 1.
        /// </summary>
        const float k_baseWetnessRate = 0.015f;

        public static RaceManager Instance { get { return m_instance; } }

        protected F1TrackData m_trackData;
        /// <summary>
        /// This is the guard for TrackData, whose getter and setter dereference the instance with
        /// no check.
        /// </summary>
        public static bool HasTrackData { get { return m_instance != null && m_instance.m_trackData != null; } }
        public static F1TrackData TrackData
        {
                get { return m_instance.m_trackData; }
                set { m_instance.m_trackData = value; }
        }

        /// <summary>
        /// Default names passed as the leading or trailing party in the FinalLap, TwoLapsToGo and
        /// FirstLapOver commentary lines.
        /// </summary>
        protected string m_localPlayerName = "YOU";
        public static string LocalPlayerName
        {
                get { return m_instance.m_localPlayerName; }
                set { m_instance.m_localPlayerName = value; }
        } 
        protected string m_remotePlayerName = "RIVAL";
        public static string RemotePlayerName
        {
                get { return m_instance.m_remotePlayerName; }
                set { m_instance.m_remotePlayerName = value; }
        } 

        /// <summary>
        /// None is the mode until the first SetRaceMode call, and it is what GetRaceMode reports
        /// when no instance exists. Update only simulates in Qualifying or RealTime.
        /// </summary>
        public enum F1RaceMode
        {
                None = -1,
                Qualifying = 0,
                RealTime = 1,
        }

        [SerializeField]
        private WeatherSystem m_weatherSystem;
        
        [SerializeField]
        private MeshRenderer m_trackRenderer;
        /// <summary>
        /// Holds a per-renderer copy made in OnEnable, so the gloom tint set in UpdateWeatherFX
        /// changes only this scene's track and not the shared material asset.
        /// </summary>
        private Material m_trackMat;
        
        [SerializeField]
        private MeshRenderer m_landscapeRenderer;
        private Material m_landscapeMat;
        
        [SerializeField]
        private MeshRenderer m_finishLineRenderer;
        private Material m_finishLineMat;
        /// <summary>
        /// The finish line's original colour, captured in OnEnable. SlowMoFinishCoroutine fades
        /// from white back to this colour.
        /// </summary>
        private Color m_finishLineColor;

        [SerializeField]
        private ParticleSystem m_rainFalling;

        [SerializeField]
        private ParticleSystem m_rainOnLens;

        public MeshRenderer TrackRenderer
        {
                get { return m_trackRenderer; }
                set { m_trackRenderer = value; }
        }

        [SerializeField]
        private MeshFilter m_trackDiagramMeshFilter;
        public MeshFilter TrackDiagramMeshFilter
        {
                get { return m_trackDiagramMeshFilter; }
                set { m_trackDiagramMeshFilter = value; }
        }

        /// <summary>
        /// Unity's object-to-bool test treats a destroyed renderer the same as an unassigned one,
        /// so both cases give null.
        /// </summary>
        public Transform FinishLine { get { return m_finishLineRenderer ? m_finishLineRenderer.transform : null; } }

        private Commentary m_commentary;

        private CameraController m_cameraController;

        [SerializeField]
        private int m_lapCount = 16;
        /// <summary>
        /// Recomputed in StartRace as one plus the number of StartSector track points.
        /// </summary>
        private int m_sectorCount;

        private AudioSource m_raceAmbientSound;
        /// <summary>
        /// UpdateRaceAudio moves the volume toward this value at one volume unit per second, in
        /// either direction.
        /// </summary>
        private float m_raceAudioTargetVolume;

        private static RaceManager m_instance;

        private AITrack m_track;
        private float m_trackWetness;
        private float m_raceRealTime;
        /// <summary>
        /// Counts outstanding safety-car requests. CarHasRetired increments it and
        /// MoveRetiredCarFromTrack decrements it under the same lap test, so each retirement nets
        /// to zero once the car is moved off the track.
        /// </summary>
        public static  int WantSafetyCar { get { return m_instance.m_wantSafetyCar; } set { m_instance.m_wantSafetyCar = value; } }
        private int m_wantSafetyCar;
        private bool m_isSafetyCarActive;
        public static bool IsSafetyCarActive
        {
                get { return m_instance && m_instance.m_isSafetyCarActive; }
                set
                {
                        // Commentary only plays when the state actually changes, so setting the
                        // same value again stays silent.
                        if (m_instance.m_isSafetyCarActive != value)
                        {
                                m_instance.m_isSafetyCarActive = value;
                                if (value)
                                {
                                        // Each local car gets its own SafetyCarOut feedback (index
                                        // 1 for the second car) unless it is already flagged to
                                        // pit. This requires both local player cars to exist.
                                        if (!GetLocalPlayerCar(0).DoPitStop) Commentary.PlayFeedback(EFeedbackId.SafetyCarOut);
                                        if (!GetLocalPlayerCar(1).DoPitStop) Commentary.PlayFeedback(EFeedbackId.SafetyCarOut, 1);
                                }
                                else Commentary.PlayCommentary(ECommentId.SafetyCarIn);
                        }
                }
        }

        /// <summary>
        /// Set by PlayFinishedLapCommentary when the leader reaches the final lap, and cleared
        /// again in StartRace.
        /// </summary>
        public static bool IsFinalLap { get; protected set; }

        [SerializeField]
        private GameObject m_cameraGameObject;

        /// <summary>
        /// Walks every track slot and skips empty ones. The yaw is applied only when showing, so
        /// hiding leaves each sprite's last yaw in place. StartQualify calls this with show set and
        /// a yaw of zero.
        /// </summary>
        public static void ShowCarSprites(bool show, float yaw)
        {
                for (int j = m_instance.m_track.NumCars - 1; j >= 0; j --)
                {
                        AICar l_car = m_instance.m_track.GetCar(j);
                        if (l_car != null)
                        {
                                l_car.ShowSprites(show);
                                if (show) l_car.SetSpriteYaw(yaw);
                        }
                }
        }

        [SerializeField]
        private GameObject m_cameraFollowTarget;
        public static GameObject CameraTarget { get { return m_instance.m_cameraFollowTarget; } }

        /// <summary>
        /// When a driver switch sets chromaPing to 1, UpdateChroma decays it by dt and lerps
        /// intensity from chromaInitialIntensity toward 5. For example, 0.25 s after a switch ping
        /// is 0.75, so intensity is initial + 0.75 × (5 − initial); it returns to the initial value
        /// after one second.
        /// </summary>
        private ChromaticAberrationModel m_chromaticAberrationModel;
        private float chromaInitialIntensity;
        private float chromaPing;

        /// <summary>
        /// The per-session budget of player-started qualifying laps; StartQualify restores it and
        /// Qualify(int, …) spends it.
        /// </summary>
        public const int k_maxQualifyLaps = 5;
        /// <summary>
        /// The stored value only moves in UpdateWeather, which runs inside Update's RealTime loop
        /// and once from SetupInternal when the race starts in rain.
        /// </summary>
        public static float TrackWetness
        {
                get
                {
                        if (GetRaceMode() == F1RaceMode.Qualifying) return 0f; // No wetness in qualifying.
                        return m_instance.m_trackWetness;
                }
        }

        /// <summary>
        /// Reports Sunny whenever there is no weather system or weather is disabled. GetNextWeather
        /// applies the same fallback but reads through the static instance.
        /// </summary>
        protected WeatherType GetWeather()
        {
                if (m_weatherSystem == null || m_weatherEnabled == false) return WeatherType.Sunny;
                return m_weatherSystem.GetWeather();
        }

        protected WeatherType GetNextWeather()
        {
                if (m_instance.m_weatherSystem == null || m_weatherEnabled == false) return WeatherType.Sunny;
                return m_instance.m_weatherSystem.GetNextWeather();
        }

        public static WeatherSystem Weather
        {
                get { if (m_instance == null) return null; return m_instance.m_weatherSystem; }
        }

        public static WeatherType CurrentWeather
        {
                get { 
                                // In qualifying, the weather comes from the rules and not from the
                                // weather system, so race weather has no effect on qualifying
                                // conditions.
                                if(GetRaceMode() == F1RaceMode.Qualifying) return F1GameRules.Rules.QualificationWeather; 
                                return m_instance.GetWeather(); }
        }

        public static WeatherType NextWeather
        {
                get 
                { 
                        // During qualifying the "next" weather is the weather system's present
                        // state, which previews race conditions rather than an upcoming change.
                        if(GetRaceMode() == F1RaceMode.Qualifying) return m_instance.GetWeather();
                        return m_instance.GetNextWeather(); 
                }
        }

        public static float PercentageChanceOfRain
        {
                get
                {
                        // Missing or disabled weather is reported as no chance of rain.
                        if (m_instance.m_weatherSystem == null || m_weatherEnabled == false) return 0.0f;
                        return m_instance.m_weatherSystem.PercentageChanceOfRain;
                }
        }
        public static float TimeToNextWeather
        {
                get
                {
                        // The large fallback means "never" in practice. ChooseBestTyresForWeather
                        // and the rain warning compare it against lap times, so it never counts as
                        // imminent.
                        if (m_instance.m_weatherSystem == null || m_weatherEnabled == false) return 1000000.0f;
                        return m_instance.m_weatherSystem.GetTimeToNextWeather();
                }
        }
        public static float TimeToNextRain
        {
                get
                {
                        if (m_instance.m_weatherSystem == null || m_weatherEnabled == false) return 1000000.0f;
                        return m_instance.m_weatherSystem.GetTimeToNextRain();
                }
        }

        public static AITrack Track { get { return m_instance.m_track; } }
        public static Commentary Commentary { get { return m_instance.m_commentary; } }

        public static CameraController CameraController
        {
                get { return m_instance == null ? null : m_instance.m_cameraController; }
        }

        private bool m_isFTUE;
        public static bool IsFTUE
        {
                get { return m_instance.m_isFTUE; }
                set { m_instance.m_isFTUE = value; }
        }
        public static int LapCount
        {
                get { return m_instance.m_lapCount; }
                set { m_instance.m_lapCount = value; }
        }

        public static int SectorCount { get { return m_instance.m_sectorCount; } }

        /// <summary>
        /// Static, so the paused state outlives any single instance. The setter pauses or resumes
        /// ambient audio only in RealTime mode; Update still advances UpdateChroma while paused.
        /// </summary>
        private static bool m_isPaused;
        public static bool IsPaused
        {
                get
                {
                        return m_isPaused;
                }
                set
                {
                        m_isPaused = value;
                        if (m_instance != null && GetRaceMode() == F1RaceMode.RealTime)
                        {
                                if (m_isPaused) m_instance.StopRaceAudio();
                                else m_instance.StartRaceAudio();
                        }
                }
        }

        /// <summary>
        /// Finished cars keep lapping, and the finishing lap reports CurrentLap as LapCount + 1, so
        /// the value is clamped. For example, with 16 laps and CurrentLap 17 this returns 16; with
        /// no selected car it returns 0.
        /// </summary>
        public static int SelectedDriverCurrentLap
        {
                get
                {
                        AICar car = GetLocalPlayerCar(m_instance.m_selectedDriver);
                        if (car) return Math.Min(car.CurrentLap, LapCount);
                        else return 0;
                }
        }

        public static AICar SelectedPlayerCar
        {
                get
                {
                        return GetLocalPlayerCar(m_instance.m_selectedDriver);
                }
        }

        /// <summary>
        /// The local driver slot, 0 or 1, passed to GetLocalPlayerCar; OnSelectDriver changes it.
        /// </summary>
        public int m_selectedDriver;
        public static int SelectedDriver
        {
                get
                {
                        return m_instance == null ? 0 : m_instance.m_selectedDriver;
                }
        }

        /// <summary>
        /// Invoked from CarFinishedQualifyingLap with the last lap time, the driver index and the
        /// new qualifying rank. DriverCompletedSector receives only the driver index.
        /// </summary>
        public static Action<float, int, int> QualifyingLapCallback;
        public static Action<int> DriverCompletedSector;

        /// <summary>
        /// The instance is registered only if none is set, so a second RaceManager does not replace
        /// the first. The weather flag is reset on every enable.
        /// </summary>
        private void OnEnable()
        {
                if (m_instance == null) m_instance = this;
                // The flag is static, so each track starts with weather on; the tutorial's practice
                // race turns it off once its track is loaded.
                m_weatherEnabled = true;

                // Guarantees at least one lap, so the LapCount − 1 and LapCount + 1 comparisons in
                // the lap callbacks stay meaningful.
                if (LapCount < 1) LapCount = 1;

                if (m_trackRenderer)
                {
                        // Each renderer gets its own material copy, so later tint and colour
                        // changes stay local to this scene.
                        m_trackMat = new Material(m_trackRenderer.sharedMaterial);
                        m_trackRenderer.material = m_trackMat;
                }

                if (m_landscapeRenderer)
                {
                        m_landscapeMat = new Material(m_landscapeRenderer.sharedMaterial);
                        m_landscapeRenderer.material = m_landscapeMat;
                }

                if (m_finishLineRenderer)
                {
                        m_finishLineMat = new Material(m_finishLineRenderer.sharedMaterial);
                        m_finishLineRenderer.material = m_finishLineMat;
                        m_finishLineColor = m_finishLineMat.color;
                }

                // Each returned subscription is kept in m_eventSubscriptions, which OnDisable
                // clears. The handlers cast their parameter directly, so a sender must pass the
                // shape each handler expects (a bare int for SwitchDriver, object[] for the
                // others) or the cast throws.
                m_eventSubscriptions.Add(
                        EventRouter.Global.Subscribe(OnSelectDriver, MultiplayerEventCode.SwitchDriver)
                );

                m_eventSubscriptions.Add(
                        EventRouter.Global.Subscribe(OnChangeDrivingStyle, MultiplayerEventCode.SetDrivingStyle)
                );

                m_eventSubscriptions.Add(
                        EventRouter.Global.Subscribe(OnChangeTires, MultiplayerEventCode.SetTires)                
                );

                m_eventSubscriptions.Add(
                        EventRouter.Global.Subscribe(OnIgnoreDriverFeedback, MultiplayerEventCode.IgnoreDriverFeedback)
                );

                m_eventSubscriptions.Add(
                        EventRouter.Global.Subscribe(OnAcceptDriverFeedback, MultiplayerEventCode.AcceptDriverFeedback)
                );

                if (m_instance == null) m_instance = this;
        }

        void OnDisable()
        {
                m_eventSubscriptions.Clear();
        }
        /// <summary>
        /// Expects object[] whose element 0 is the local car index (0 or 1).
        /// </summary>
        private void OnIgnoreDriverFeedback(Enum enumvalue, object parameter)
        {
                object[] args = (object[])parameter;
                int carIndex = (int)args[0];

                m_commentary.DismissCurrentFeedback(carIndex);
        }

        /// <summary>
        /// Expects object[] { car index, EFeedbackActionId }. The advice counter rises for every
        /// acceptance, even when the chosen action ends up changing nothing.
        /// </summary>
        private void OnAcceptDriverFeedback(Enum enumvalue, object parameter)
        {
                object[] args = (object[])parameter;
                int carIndex = (int)args[0];
                EFeedbackActionId action = (EFeedbackActionId)args[1];

                PlayerStat_NumAdviceTaken++;
                m_commentary.AcceptCurrentFeedback(carIndex);
                AICar car = GetLocalPlayerCar(carIndex);

                switch (action)
                {
                        // Steps the engine down one level: Overtake goes to Neutral style and
                        // Neutral goes to Conserve. A car already in Low is left as it is.
                        case EFeedbackActionId.SlowDown:
                                {
                                        if (car.CurrentEngineMode == EEngineMode.Overtake) car.SetDrivingStyle(EDrivingStyle.Neutral);
                                        else if (car.CurrentEngineMode == EEngineMode.Neutral) car.SetDrivingStyle(EDrivingStyle.Conserve);
                                }
                                break;
                        // Attack is chosen only if fuel at Overtake consumption outlasts the
                        // remaining race distance; otherwise a car in Low steps up to Neutral when
                        // Neutral fuel suffices. For example, with 10 units remaining, an Overtake
                        // range of 8 and a Neutral range of 12, a car in Low moves to Neutral.
                        case EFeedbackActionId.SpeedUp:
                                {
                                        if (car.GetRemainingFuelDistance(EEngineMode.Overtake) > car.RemainingRaceDistance) car.SetDrivingStyle(EDrivingStyle.Attack);
                                        else if (car.CurrentEngineMode == EEngineMode.Low && car.GetRemainingFuelDistance(EEngineMode.Neutral) > car.RemainingRaceDistance) car.SetDrivingStyle(EDrivingStyle.Neutral);
                                }
                                break;
                        case EFeedbackActionId.PitStop:
                                {
                                        // A dry pit call only opens the pit options for this car
                                        // and lets the player choose, whereas PitStopWet below
                                        // commits wet tyres and the stop immediately.
                                        EventRouter.Global.RouteEvent(F1EventCode.OpenPitOptions, carIndex);
                                }
                                break;
                        case EFeedbackActionId.PitStopWet:
                                {
                                        car.NextPitTyres = ETyreType.Wet;
                                        car.DoPitStop = true;
                                }
                                break;
                }
        }

        /// <summary>
        /// The order matters here. Selecting driver 0 first attaches the camera follow target to
        /// that car. SetRaceMode(RealTime) then runs StartRace to reset stats, tuning profiles and
        /// sector counts before the track starts racing. An immediate rank update supplies rankings
        /// before the first periodic refresh two seconds later.
        /// </summary>
        public static void OnCountdownComplete()
        {
                m_instance.OnSelectDriver(MultiplayerEventCode.SwitchDriver, 0);
                SetRaceMode(F1RaceMode.RealTime);                
                Track.StartRace();
                Track.RaceRankUpdate();
                m_instance.m_commentary.StartRace();

                EventRouter.Global.RouteEvent(MultiplayerEventCode.RaceStarted);
        }

        public static void ForfeitRace()
        {
                if (m_instance != null && Track != null)
                {
                        Track.ForfeitRace();
                }
        }

        public static void InitRace()
        {
                if (m_instance != null && Track != null)
                {
                        Track.InitRace();
                }
        }

        /// <summary>
        /// Starts nearly silent at 0.001 and fades in. At one unit per second in UpdateRaceAudio,
        /// it reaches the 0.3 target after about 0.3 s.
        /// </summary>
        private void StartRaceAudio()
        {
                if (m_raceAmbientSound)
                {
                        m_raceAmbientSound.volume = 0.001f;
                        m_raceAudioTargetVolume = 0.3f;
                        m_raceAmbientSound.Play();
                }
        }

        /// <summary>
        /// Rewinds to the start before fading in, so each race begins the ambient clip from the
        /// top.
        /// </summary>
        private void RestartRaceAudio()
        {
                if (m_raceAmbientSound)
                {
                        m_raceAmbientSound.time = 0.0f;
                        StartRaceAudio();
                }
        }

        private void UpdateRaceAudio(float dt)
        {
                if (m_raceAmbientSound && m_raceAmbientSound.isPlaying)
                {
                        // Each step is capped at the target so the volume never overshoots.
                        // Because Update returns early while paused, no fade happens during a
                        // pause.
                        if (m_raceAmbientSound.volume < m_raceAudioTargetVolume) m_raceAmbientSound.volume = Mathf.Min(m_raceAmbientSound.volume + dt, m_raceAudioTargetVolume);
                        else if (m_raceAmbientSound.volume > m_raceAudioTargetVolume) m_raceAmbientSound.volume = Mathf.Max(m_raceAmbientSound.volume - dt, m_raceAudioTargetVolume);
                }
        }

        /// <summary>
        /// Only pauses the source. When unpausing, StartRaceAudio resets the volume to 0.001, so
        /// the sound fades back in.
        /// </summary>
        private void StopRaceAudio()
        {
                if (m_raceAmbientSound)
                {
                        m_raceAmbientSound.Pause();
                }
        }

        public static bool HasInstance { get { return m_instance != null; } }
        /// <summary>
        /// Destroys the whole GameObject at once; OnDestroy then clears the static instance if it
        /// was this one.
        /// </summary>
        public static void DestroyInstance()
        {
                if (m_instance != null)
                {
                        DestroyImmediate(m_instance.gameObject);
                }
        }

        /// <summary>
        /// The follow target is destroyed explicitly because OnSelectDriver reparents it under a
        /// car, so it need not still be a child of this object. The instance is cleared only when
        /// it points at this component.
        /// </summary>
        private void OnDestroy()
        {
                DestroyImmediate(m_cameraFollowTarget.gameObject);

                if (m_instance == this)
                        m_instance = null;
        }

        /// <summary>
        /// Wet tyres are chosen when rain is due sooner than the car's best qualifying lap.
        /// Otherwise, with randomising on, Range(0, 16) yields 0–15 and values 9–15 pick Hard, so
        /// Hard comes up in 7 of 16 draws and Soft in the rest.
        /// </summary>
        public static ETyreType ChooseBestTyresForWeather(AICar car, bool randomiseDryTyres)
        {
                if (TimeToNextRain < car.BestQualifyingLapTime) return ETyreType.Wet;
                if (randomiseDryTyres)
                {
                        int r = UnityEngine.Random.Range(0, 16);
                        if (r > 8) return ETyreType.Hard;
                }
                return ETyreType.Soft;
        }

        /// <summary>
        /// Counts cars of the given team that are flagged to pit, skipping empty track slots.
        /// </summary>
        public static int GetNumCarsWantingToPitForTeam(Team team)
        {
                var track = Track;
                int num = 0;
                for (int i = 0; i < track.NumCars; i++)
                {
                        var car = track.GetCar(i);
                        if (car != null && car.Team == team && car.DoPitStop)
                                num++;
                }
                return num;
        }

        /// <summary>
        /// Chroma runs before the pause check so a driver-switch flash still decays while paused.
        /// Sprite billboarding at the end also runs in every unpaused mode.
        /// </summary>
        void Update()
        {
                float dt = Time.deltaTime;
                UpdateChroma(dt);
                if (IsPaused) return;
                UpdateRaceAudio(dt);
                if (m_raceMode == F1RaceMode.RealTime)
                {
                        // A one-shot RaceStart line fires on the frame the race clock crosses one
                        // second, naming the pole car (qualifying rank 1). It depends on StartRace
                        // resetting the clock to zero.
                        if (m_raceRealTime < 1f && m_raceRealTime + dt >= 1f)
                        {
                                Commentary.PlayCommentary(ECommentId.RaceStart, GetCarAtQualifyingRank(1).DriverName, TrackData.GrandPrixName);
                        }
                        m_raceRealTime += dt;
                        // Rankings refresh once per second of real time. Adding 1 rather than
                        // resetting keeps that cadence when a frame overshoots, and StartRace sets
                        // the first refresh at 2 s.
                        m_nextUpdateRank -= dt;
                        if (m_nextUpdateRank <= 0f)
                        {
                                m_nextUpdateRank += 1f;
                                m_track.RaceRankUpdate();
                                EventRouter.Global.RouteEvent(F1EventCode.RankingsUpdated);
                        }
                        // The warp is split into whole substeps so each simulation step stays
                        // small. For example, a TimeWarp of 3.4 gives 3 steps of dt × 1.133, which
                        // simulates dt × 3.4 in total. Weather advances once per substep.
                        int iters = (int)(F1GameRules.Rules.TimeWarp + 0.5f);
                        float divDt = dt * F1GameRules.Rules.TimeWarp / iters;
                        for (int i = iters - 1; i >= 0; --i)
                        {
			        UpdateWeather();
                                m_track.RaceFixedUpdate(divDt, false);
                                m_track.RaceUpdate(divDt, false, true);
                        }
                }
                else if (m_raceMode == F1RaceMode.Qualifying)
                {
                        // QualifyingTimeWarp speeds up qualifying on top of the base warp; slow
                        // motion drops that extra factor and keeps only the base TimeWarp.
                        float warp = F1GameRules.Rules.TimeWarp * F1GameRules.Rules.QualifyingTimeWarp;
                        if (QualifyingSlowMo)
                        {
                                warp = F1GameRules.Rules.TimeWarp;
                        }
                        // Unlike the RealTime branch, at least one step always runs here. For
                        // example, a warp of 0.3 rounds to 0 steps, becomes 1 step, and that step
                        // has divDt = dt × 0.3.
                        int iters = (int)(warp + 0.5f);
                        float divDt = dt * warp;
                        if (iters > 1) divDt /= iters;
                        else iters = 1;
                        for (int i = iters - 1; i >= 0; --i)
                        {
                                m_track.RaceFixedUpdate(divDt, true);
                                // Only the last substep (i == 0) passes true as RaceUpdate's third
                                // argument; the earlier substeps pass false.
                                m_track.RaceUpdate(divDt, true, i == 0);
                        }
                        m_nextUpdateRank -= dt;
                        if (m_nextUpdateRank <= 0f)
                        {
                                // Qualifying ranks refresh every 0.2 s and raise no
                                // RankingsUpdated event, unlike the race branch.
                                m_nextUpdateRank += 0.2f;
                                m_track.RaceRankUpdate();
                        }
                }

                // In RealTime, every sprite under the camera follow target is turned to face the
                // camera each frame. In other modes those sprites are hidden.
                foreach (SpriteRenderer spr in m_cameraFollowTarget.GetComponentsInChildren<SpriteRenderer>())
                {
                        if (m_raceMode == F1RaceMode.RealTime)
                        {
                                Quaternion r = Quaternion.LookRotation(spr.transform.position - m_cameraGameObject.transform.position, Vector3.up);
                                spr.gameObject.transform.rotation = r;
                                spr.enabled = true;
                        }
                        else
                        {
                                spr.enabled = false;
                        }
                }
        }

        public static void Setup() { m_instance.SetupInternal(); }
        /// <summary>
        /// Order matters: the track is cleared and baked before cars register, cars are initialised
        /// before SetUpTeams, and the camera followers need the first local car, which exists only
        /// after car Init.
        /// </summary>
        private void SetupInternal()
        {
                m_track = GetComponentInChildren<AITrack>();
                // Unregistering first lets Setup run again on the same track without duplicate
                // cars.
                m_track.UnregisterAllCars();
                m_track.Bake();

                {
                        // A random race entry from the current series can replace the serialized
                        // weather system with its own. The chosen system is initialised here and
                        // again below, after the cars are set up.
                        var ser = SeriesList.Instance.CurrentSeries;
                        SeriesRaceData buffer = null;
                        if (ser.m_raceDatas.Length > 0)
                        {
                                buffer = ser.m_raceDatas[UnityEngine.Random.Range(0, ser.m_raceDatas.Length)];
                                if (buffer.Weather != null) m_weatherSystem = buffer.Weather;
                        }
                        if (m_weatherSystem) m_weatherSystem.Init();
                }

                // Holds one counter per team value, so each car gets the next driver number within
                // its team; for example, two cars of team 3 get 0 and 1. Team values must stay
                // below 16.
                int[] drivers = new int[16];
                foreach (var go in SceneManager.GetActiveScene().GetRootGameObjects())
                {
                        // Inactive objects are included so cars left disabled by an earlier FTUE
                        // setup are found and switched back on.
                        var cars = go.GetComponentsInChildren<AICar>(true);
                        foreach (var car in cars)
                        {
                                // In the tutorial, remote player cars are disabled before Init, so
                                // they are never registered with the track.
                                if(IsFTUE && car.Type == ECarType.RemotePlayer)
                                {
                                        //disable
                                        car.gameObject.SetActive(false);
                                        continue;
                                }
                                car.gameObject.SetActive(true);
                                car.Init(m_track, drivers[((int)car.Team)]++);
                        }

                        // Commentary is looked for on root objects only; if several roots carry
                        // one, the last found is kept.
                        var commentary = go.GetComponent<Commentary>();
                        if (commentary != null)
                        {
                                m_instance.m_commentary = commentary;
                        }
                }

                m_track.SetUpTeams();
                m_cameraController = GetComponentInChildren<CameraController>();
                m_raceAmbientSound = GetComponentInChildren<AudioSource>();

                // Each track-side camera is handed the first local car, the one the race camera
                // starts on.
                AICar prev = GetLocalPlayerCar(0);
                // Inactive followers are included; each is set up even when no local car exists,
                // but it only gets a target if one does.
                foreach (var follower in GetComponentsInChildren<CameraSplineFollower>(true))
                {
                        follower.Setup();
                        if (prev != null) follower.SetCameraTarget(prev);
                }

                m_raceRealTime = 0f;
                if (m_weatherSystem) m_weatherSystem.Init();
                // Starting in rain makes the track fully wet at once, and one UpdateWeather call
                // starts the rain effects and gloom before the first frame. CurrentWeather goes
                // through GetRaceMode, so in Qualifying mode the rules' qualification weather
                // makes this choice instead.
                if (CurrentWeather == WeatherType.LightRain ||
                    CurrentWeather == WeatherType.HeavyRain)
                {
                        m_trackWetness = 1f;
                        this.UpdateWeather();
                }
                if (m_cameraGameObject != null)
                {
                        PostProcessingBehaviour postBehaviour = m_cameraGameObject.GetComponent<PostProcessingBehaviour>();
                        if (postBehaviour != null)
                        {
                                // The profile's intensity at setup is kept as the resting value
                                // that UpdateChroma lerps back to after each flash.
                                m_chromaticAberrationModel = postBehaviour.profile.chromaticAberration;
                                if (m_chromaticAberrationModel != null)
                                {
                                        ChromaticAberrationModel.Settings settings = m_chromaticAberrationModel.settings;
                                        chromaInitialIntensity = settings.intensity;
                                        m_chromaticAberrationModel.settings = settings;
                                }
                        }
                }
        }

        /// <summary>
        /// Resets the player's lap budget to k_maxQualifyLaps and gives every car a cleared best
        /// lap and the neutral profile before qualifying begins.
        /// </summary>
        public static void StartQualify()
        {
                QualifyingSlowMo = false;
                var track = m_instance.m_track;
                ShowCarSprites(true, 0.0f);
                track.StartQualify(false);
                m_instance.m_remainingQualifyLaps = k_maxQualifyLaps;
                for (int i = 0; i < track.NumCars; i++)
                {
                        track.GetCar(i).ResetBestLap();
                        track.GetCar(i).SetNeutralProfile();
                }
        }

        /// <summary>
        /// Runs qualifying in instant form. Unlike StartQualify, it leaves car sprites, the lap
        /// budget and tuning profiles untouched, clearing only best laps.
        /// </summary>
        public static void StartInstantQualify()
        {
                var track = m_instance.m_track;
                QualifyingSlowMo = false;
                track.StartQualify(/*instant*/true);
                for (int i = 0; i < track.NumCars; i++) track.GetCar(i).ResetBestLap();
        }

        /// <summary>
        /// Stops the car's run, re-ranks, and notifies listeners of the lap time and rank. Slow
        /// motion follows only for auto-qualifying cars of the two player types.
        /// </summary>
        private void CarFinishedQualifyingLap(AICar car)
        {
                car.StopQualify(true);
	        Track.UpdateQualifyRanks(false);

                if (QualifyingLapCallback != null) QualifyingLapCallback.Invoke(car.LastLapTime, car.MyDriverIndex, car.QualifyingRank);
                bool doSlowMo = car.m_autoQualifying && (car.Type == ECarType.LocalPlayer || car.Type == ECarType.RemotePlayer);
                if (doSlowMo) StartCoroutine(SlowMoFinishCoroutine(car));
        }

        /// <summary>
        /// Uses unscaled time, so the flash lasts the configured interval regardless of
        /// Time.timeScale. The lerp factor falls from 1 to 0, fading from white to the original
        /// colour; with a 1 s interval, the line is 75% white after 0.25 s. Color.Lerp clamps the
        /// last negative factor, so it ends exactly on the original. While running, the track's
        /// solo-simulated car is set to this car.
        /// </summary>
        IEnumerator SlowMoFinishCoroutine(AICar car)
        {
                float flash = F1GameRules.Rules.SlowMoFinishInterval;
                m_track.m_soloSimulatedCar = car;
                Debug.Log("focus on " + car.Team + " " + car.MyDriverIndex);
                while (flash > 0f)
                {
                        flash -= Time.unscaledDeltaTime;
                        m_finishLineMat.color = Color.Lerp(m_finishLineColor, Color.white, flash / F1GameRules.Rules.SlowMoFinishInterval);
                        yield return new WaitForEndOfFrame();
                }
                m_track.m_soloSimulatedCar = null;
        }

        /// <summary>
        /// Static, and cleared by both qualifying starts. While set, Update drops the
        /// QualifyingTimeWarp factor.
        /// </summary>
        public static bool QualifyingSlowMo;

        private void StartRace()
        {
                m_raceRealTime = 0f;
                RestartRaceAudio();

                // reset metric
                PlayerStat_NumAdviceTaken = 0;
                PlayerStat_NumPitStops = 0;
                PlayerStat_NumStrategyChanges = 0;
                PlayerStat_WeatherChanges = 0;

                // Every non-local car takes the tuning profile of the faster local car when that
                // car's best lap beats its own; local cars take their own best-lap tuning. For
                // example, with local times 82.1 and 81.7 and an AI time of 82.0, the first test
                // fails and the AI copies the second local car. If the faster local car is slower
                // than the AI car, nothing is copied.
                for (int i = 0; i < m_track.NumCars; i++)
                {
                        AICar car = m_track.GetCar(i);
                        if (car.Type != ECarType.LocalPlayer)
                        {
                                AICar firstCar = GetLocalPlayerCar(0);
                                AICar secondCar = GetLocalPlayerCar(1);
                                if (firstCar.BestLapTime < secondCar.BestLapTime)
                                {
                                        if(firstCar.BestLapTime < car.BestLapTime)
                                        {
                                                // the first player car is the best
                                                car.CopyProfile(firstCar);
                                        }
                                }
                                else if(secondCar.BestLapTime < car.BestLapTime)
                                {
                                        // the second player car is the best
                                        car.CopyProfile(secondCar);
                                }
                        }
                        else
                        {
                                car.SetBestLapTuningProfile();
                        }
                }

                // Best laps are cleared only after the profile comparison above, which needs the
                // qualifying times.
                for (int i = 0; i < m_track.NumCars; i++)
                        m_track.GetCar(i).ResetBestLap();

                m_nextUpdateRank = 2f;
                m_firstLapCompleteLocalPlayer = 0;
                m_firstLapCompleteRemotePlayer = 0;

                m_raceBestLapTime = 0f;
                m_rainWarning = false;
                m_hasRained = false;
                IsFinalLap = false;
                // Counts one more sector than there are StartSector markers; for example, two
                // markers give three sectors.
                m_sectorCount = 1;
                for (int i = 0; i < Track.NumPoints; i++)
                {
                        if (Track.GetPointType(i) == AITrackPoint.EType.StartSector) m_sectorCount++;
                }

                // Seeds Unity's random generator from the sum of the device identifier's
                // characters plus the current tick count. The long-to-int cast keeps only the low
                // 32 bits, so each race start draws a different sequence.
                string buffer = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                int rseed = 0;
                for (int i = 0; i < buffer.Length; i++) rseed += (int)buffer[i];
                rseed += (int)System.DateTime.UtcNow.Ticks;
                UnityEngine.Random.InitState(rseed);

                ZalnoviaSingleton<AnalyticsCollector>.Get.RaceStarted();
        }

        /// <summary>
        /// A linear search over track slots; it returns null if no car holds that rank. Ranks start
        /// at 1, as the race-start commentary's use of rank 1 shows.
        /// </summary>
        public static AICar GetCarAtQualifyingRank(int rank)
        {
                for (int i = 0; i < m_instance.m_track.NumCars; i++)
                {
                        AICar car = m_instance.m_track.GetCar(i);
                        if (car != null && car.QualifyingRank == rank)
                        {
                                return car;
                        }
                }
                return null;
        }

        public static AICar GetCarAtRaceRank(int rank)
        {
                for (int i = 0; i < m_instance.m_track.NumCars; i++)
                {
                        AICar car = m_instance.m_track.GetCar(i);
                        if (car != null && car.RaceRank == rank)
                        {
                                return car;
                        }
                }
                return null;
        }

        /// <summary>
        /// Returns the track index of the nth car of the given type in track order. For example,
        /// with types [AI, Local, AI, Local] and driverIndex 1, it returns 3. Indexes outside 0–1
        /// throw, and a missing car or track returns −1.
        /// </summary>
        public static int GetPlayerCarIndex(ECarType carType, int driverIndex)
        {
                if (driverIndex < 0 || driverIndex > 1)
                {
                        throw new System.ArgumentOutOfRangeException($"Player only has 2 cars, tried to get player car {driverIndex}");
                }

                int playerCarCount = 0;
                if (m_instance != null && m_instance.m_track != null)
                {
                        for (int i = 0; i < m_instance.m_track.NumCars; i++)
                        {
                                AICar car = m_instance.m_track.GetCar(i);
                                if (car.Type == carType)
                                {
                                        if (playerCarCount++ == driverIndex)
                                        {
                                                return i;
                                        }
                                }
                        }
                }
                return -1;
        }

        public static AICar GetLocalPlayerCar(int driverIndex)
        {
                int index = GetPlayerCarIndex(ECarType.LocalPlayer, driverIndex);
                if (index < 0)
                {
                        return null;
                }
                return m_instance.m_track.GetCar(index);
        }

        public static AICar GetRivalPlayerCar(int driverIndex)
        {
                int index = GetPlayerCarIndex(ECarType.RemotePlayer, driverIndex);
                if (index < 0)
                {
                        return null;
                }
                return m_instance.m_track.GetCar(index);
        }

        public static AICar GetSafetyCar()
        {
                int index = GetPlayerCarIndex(ECarType.SafetyCar, 0);
                if (index < 0)
                {
                        return null;
                }
                return m_instance.m_track.GetCar(index);
        }

        /// <summary>
        /// Takes a raw track slot index, not a driver index, and is passed to the track unchecked.
        /// </summary>
        public static AICar GetCar(int index)
        {
                return m_instance.m_track.GetCar(index);
        }

        /// <summary>
        /// Only forwards the driver index; the car argument is not used.
        /// </summary>
        public static void CarHasFinishedSector(AICar car, int driverIndex)
        {
                if (DriverCompletedSector != null)
                        DriverCompletedSector(driverIndex);
        }

        /// <summary>
        /// In qualifying, every finished lap goes to CarFinishedQualifyingLap. In a race, lap
        /// commentary plays first, and a car that has finished switches to Conserve.
        /// </summary>
        public static void CarHasFinishedLap(AICar car, int driverIndex)
        {
                if (m_instance == null) return;
                if (GetRaceMode() == F1RaceMode.Qualifying)
                {
                        m_instance.CarFinishedQualifyingLap(car);
                }
                else
                {
                        m_instance.PlayFinishedLapCommentary(car);

                        // Only local cars hide feedback and raise DriverFinished, which carries
                        // the driver index and final race rank.
                        if (car.HasFinishedRace())
                        {
                                if (car.Type == ECarType.LocalPlayer)
                                {
                                        EventRouter.Global.RouteEvent(MultiplayerEventCode.HideDriverFeedback, driverIndex);
                                        EventRouter.Global.RouteEvent(F1EventCode.DriverFinished, new object[] { driverIndex, car.RaceRank });
                                }
                                
                                car.SetDrivingStyle(EDrivingStyle.Conserve);
                        }
 
                        // RaceFinished is raised once, from the finishing lap of whichever local car
                        // completes the pair (finished cars go on lapping). Retirements reach the same
                        // check through MoveRetiredCarFromTrack.
                        if (car.Type == ECarType.LocalPlayer && car.CurrentLap == LapCount + 1 && HasPlayerFinished())
                        {
                                EventRouter.Global.RouteEvent(MultiplayerEventCode.RaceFinished);

                                // Turns the ambient track down to 0.05, and UpdateRaceAudio fades
                                // it there.
                                if(m_instance.m_raceAmbientSound) m_instance.m_raceAudioTargetVolume = 0.05f;

                                // The save's finished-race count and analytics are updated only on
                                // this lap path.
                                ZalnoviaSaveManager<Save>.Current.m_racesFinished++;
                                // record metrics
                                ZalnoviaSingleton<AnalyticsCollector>.Get.RaceComplete(Track.Result);
                        }
                }
        }

        /// <summary>
        /// Compares the best (lowest) rank on each side, starting from 99. Ties, or no cars on
        /// either side, return false; for example, local best 3 against remote best 2 gives false.
        /// </summary>
        public bool IsLocalPlayerLeadingRemotePlayer()
        {
                int localBestRank = 99;
                int remoteBestRank = 99;
                for (int i = m_track.NumCars - 1; i >= 0; i--)
                {
                        AICar car = m_track.GetCar(i);
                        if (car.Type == ECarType.LocalPlayer) localBestRank = Mathf.Min(localBestRank, car.RaceRank);
                        else if (car.Type == ECarType.RemotePlayer) remoteBestRank = Mathf.Min(remoteBestRank, car.RaceRank);
                }
                return localBestRank < remoteBestRank;
        }

        /// <summary>
        /// Does nothing during the tutorial's practice race. The leader's FinalLap and TwoLapsToGo
        /// lines name whichever side is ahead first.
        /// </summary>
        private void PlayFinishedLapCommentary(AICar car)
        {
                if (FTUEConfiguration.IsFTUEInPracticeRace()) return;

                // Keyed to the leader's CurrentLap. With 16 laps, CurrentLap 15 gives TwoLapsToGo
                // and 16 gives FinalLap and sets IsFinalLap; finishing later reports 17.
                if (car.RaceRank == 1)
                {
                        if (car.CurrentLap == LapCount)
                        {
                                if (IsLocalPlayerLeadingRemotePlayer()) m_commentary.PlayCommentary(ECommentId.FinalLap, LocalPlayerName, RemotePlayerName);
                                else m_commentary.PlayCommentary(ECommentId.FinalLap, RemotePlayerName, LocalPlayerName);
                                IsFinalLap = true;
                        }
                        else if (car.CurrentLap == LapCount - 1)
                        {
                                if (IsLocalPlayerLeadingRemotePlayer()) m_commentary.PlayCommentary(ECommentId.TwoLapsToGo, LocalPlayerName, RemotePlayerName);
                                else m_commentary.PlayCommentary(ECommentId.TwoLapsToGo, RemotePlayerName, LocalPlayerName);
                        }
                }

                // Each side counts its cars passing the CurrentLap == 1 callback. The line plays
                // once, when a side's second car gets there before both of the other side's cars
                // have.
                if (car.CurrentLap == 1)
                {
                        if (car.Type == ECarType.LocalPlayer)
                        {
                                m_firstLapCompleteLocalPlayer++;
                                if (m_firstLapCompleteLocalPlayer == 2 && m_firstLapCompleteRemotePlayer < 2) m_commentary.PlayCommentary(ECommentId.FirstLapOver, LocalPlayerName, RemotePlayerName);
                        }
                        else if (car.Type == ECarType.RemotePlayer)
                        {
                                m_firstLapCompleteRemotePlayer++;
                                if (m_firstLapCompleteRemotePlayer == 2 && m_firstLapCompleteLocalPlayer < 2) m_commentary.PlayCommentary(ECommentId.FirstLapOver, RemotePlayerName, LocalPlayerName);
                        }
                }

                // A zero best time means none has been recorded yet, so the first lap always sets
                // it. Laps are announced only once CurrentLap exceeds 2; for example, 83.456 s
                // formats as 1:23.45 with the hundredths truncated.
                if (m_raceBestLapTime <= 0f || car.LastLapTime < m_raceBestLapTime)
                {
                        m_raceBestLapTime = car.LastLapTime;
                        if (car.CurrentLap > 2)
                        {
                                int seconds = (int)m_raceBestLapTime;
                                string lapTime = string.Format("{0}:{1:00}.{2:00}", seconds / 60, seconds % 60, (int)((m_raceBestLapTime - Mathf.Floor(m_raceBestLapTime)) * 100f));
                                m_commentary.PlayCommentary(ECommentId.NewBestLap, car.DriverName, car.RaceRankString, (car.CurrentLap - 1).ToString(), lapTime);
                        }
                }
        }

        public static void CarHasRetired(AICar car, int driverIndex)
        {
                EventRouter.Global.RouteEvent(F1EventCode.DriverRetired, driverIndex);

                // A retirement only requests the safety car if the car was not already on the
                // final lap. MoveRetiredCarFromTrack takes the request back with the same check.
                if(car.CurrentLap < LapCount) WantSafetyCar++;
        }

        /// <summary>
        /// Sends the car to the garage and withdraws the safety-car request if the retirement made
        /// one. When both local cars are now finished or retired, ranks are refreshed before
        /// RaceFinished is raised.
        /// </summary>
        public static void MoveRetiredCarFromTrack(AICar car)
        {
                car.MoveToGarage();
                if (car.CurrentLap < LapCount) WantSafetyCar--;
                if (car.Type == ECarType.LocalPlayer && HasPlayerFinished())
                {
                        Track.RaceRankUpdate();
                        EventRouter.Global.RouteEvent(MultiplayerEventCode.RaceFinished);
                }
        }

        /// <summary>
        /// Only the driver-index overload of Qualify spends this budget; StartQualify resets it.
        /// </summary>
        private int m_remainingQualifyLaps = k_maxQualifyLaps;
        public static int RemainingQualifyLaps { get { return m_instance.m_remainingQualifyLaps; } }

        /// <summary>
        /// Refuses with an error log once the budget is spent. Otherwise it spends one lap and
        /// qualifies the local car in that driver slot.
        /// </summary>
        public static void Qualify(int driver, ETyreType tyres, EAerodynamics aero, float aeroFactor, EGearing gearing, float gearingFactor)
        {
                if (m_instance.m_remainingQualifyLaps <= 0)
                {
                        Debug.LogError("Player has run out of qualifying laps");
                        return;
                }
                m_instance.m_remainingQualifyLaps--;

                Qualify(GetLocalPlayerCar(driver), tyres, aero, aeroFactor, gearing, gearingFactor);
        }

        /// <summary>
        /// A None choice keeps the car's current setting, and each factor is applied only together
        /// with a non-None choice. This overload spends no lap budget.
        /// </summary>
        public static void Qualify(AICar car, ETyreType tyres, EAerodynamics aero, float aeroFactor, EGearing gearing, float gearingFactor)
        {
                if (tyres != ETyreType.None) car.CurrentTyres = tyres;
                if (aero != EAerodynamics.None) { car.CurrentAerodynamics = aero; car.CurrentAerodynamicsFactor = aeroFactor; }
                if (gearing != EGearing.None) { car.CurrentGearing = gearing; car.CurrentGearingFactor = gearingFactor; }  
                car.StartQualify();
        }

        // ============================ F1 EMULATION ============================

        public static int PlayerStat_NumAdviceTaken { get; set; }
        public static int PlayerStat_NumStrategyChanges { get; set; }
        public static int PlayerStat_NumPitStops { get; set; }
        public static int PlayerStat_WeatherChanges { get; set; }

        /// <summary>
        /// Public and static, and reset to true by OnEnable. While false, the weather getters
        /// report Sunny and no rain, and UpdateWeather keeps the track dry.
        /// </summary>
        public static bool m_weatherEnabled = true;
        private F1RaceMode m_raceMode = F1RaceMode.None;

        /// <summary>
        /// Leaving Qualifying stops qualifying on the track and reports the analytics event.
        /// Entering RealTime always runs StartRace, even from RealTime. Moving from RealTime to
        /// None pauses ambient audio, and Qualifying to Qualifying does nothing.
        /// </summary>
        public static void SetRaceMode(F1RaceMode raceMode)
        {
                if (m_instance != null)
                {
                        if (m_instance.m_raceMode == F1RaceMode.Qualifying && raceMode != F1RaceMode.Qualifying)
                        {
                                Track.StopQualify();
                                ZalnoviaSingleton<AnalyticsCollector>.Get.QualifyingComplete();
                        }
                        var previous = m_instance.m_raceMode;
                        m_instance.m_raceMode = raceMode;
                        if (raceMode == F1RaceMode.RealTime)
                        {
                                m_instance.StartRace();
                        }
                        else if (raceMode == F1RaceMode.Qualifying)
                        {
                        }
                        else if (previous == F1RaceMode.RealTime)
                        {
                                m_instance.StopRaceAudio();
                        }
                }
        }

        private void UpdateChroma(float dt)
        {
                // Inactive until a driver switch pings it. The lerp factor falls from 1 to 0 over
                // one second, and the last step writes the initial intensity back.
                if (m_chromaticAberrationModel != null && chromaPing > 0f)
                {
                        chromaPing = Mathf.Max(0f, chromaPing - dt);
                        ChromaticAberrationModel.Settings settings = m_chromaticAberrationModel.settings;
                        settings.intensity = Mathf.Lerp(chromaInitialIntensity, 5f, chromaPing);
                        m_chromaticAberrationModel.settings = settings;
                }
        }

        /// <summary>
        /// The parameter is a bare int slot (0 or 1). The flash fires only on a real change, during
        /// a race, while the whole-track camera is off. The follow target is reparented on every
        /// call, which is how OnCountdownComplete attaches it to driver 0 even though 0 is already
        /// selected.
        /// </summary>
        private void OnSelectDriver(Enum enumvalue, object parameter)
        {
                int index = (int)parameter;
                if (index != m_selectedDriver)
                {
                        m_selectedDriver = index;
                        if (m_raceMode == F1RaceMode.RealTime && m_cameraController.IsEntireTrackCameraActive == false) chromaPing = 1.0f;
                }

                AICar car = GetLocalPlayerCar(m_selectedDriver);
                if(car != null && m_cameraFollowTarget != null)
                {
                        m_cameraFollowTarget.transform.SetParent(car.transform);
                        m_cameraFollowTarget.transform.localPosition = Vector3.zero;
                }
        }

        /// <summary>
        /// A strategy change is counted only when the style differs. With a network player, the
        /// change goes through it using the car's track index; otherwise it is applied to the local
        /// car directly.
        /// </summary>
        private void OnChangeDrivingStyle(Enum enumvalue, object parameter)
        {
                object[] args = (object[])parameter;
                int carIndex = (int)args[0];
                EDrivingStyle drivingStyle = (EDrivingStyle)args[1];

                AICar car = GetLocalPlayerCar(carIndex);
                if (car.CurrentDrivingStyle != drivingStyle) PlayerStat_NumStrategyChanges++;

                NetworkPlayer localPlayer = NetworkPlayer.GetLocalPlayer();
                if (localPlayer != null)
                {
                        localPlayer.SetDrivingStyle(drivingStyle, car.CarIndex);
                }
                else
                {
                        GetLocalPlayerCar(carIndex).SetDrivingStyle(drivingStyle);
                }
        }

        private List<RouterSubscription> m_eventSubscriptions = new List<RouterSubscription>();

        /// <summary>
        /// Only logs and raises TyresOrPitUpdated with 0 as its argument; the tyre value is not
        /// applied to any car here.
        /// </summary>
        private void OnChangeTires(Enum enumvalue, object parameter)
        {
                object[] args = (object[])parameter;
                int carIndex = (int)args[0];
                ETyreType tyres = (ETyreType)args[1];

                Debug.Log($"Set tires {carIndex} : {tyres}");
                EventRouter.Global.RouteEvent(MultiplayerEventCode.TyresOrPitUpdated, 0);
        }

        /// <summary>
        /// All three next-pit choices are overwritten on every call, so omitted ones go back to
        /// None.
        /// </summary>
        public static void SetPitState(bool state, int driverIndex, ETyreType tyres = ETyreType.None, EAerodynamics aero = EAerodynamics.None, EGearing gearing = EGearing.None)
        {
                AICar car = GetLocalPlayerCar(driverIndex);
                car.NextPitTyres = tyres;
                car.NextPitAerodynamics = aero;
                car.NextPitGearing = gearing;
                car.DoPitStop = state;
        }

        /// <summary>
        /// carIndex is a track slot index; only the upper bound is checked against the number of
        /// cars.
        /// </summary>
        public static void SetDrivingStyle(EDrivingStyle drivingStyle, int carIndex)
        {
                if (m_instance != null && carIndex < m_instance.m_track.NumCars)
                {
                        m_instance.m_track.GetCar(carIndex).SetDrivingStyle(drivingStyle);
                }
        }

        /// <summary>
        /// The byte is used directly as a track slot index, not resolved through GetLocalPlayerCar.
        /// </summary>
        public static void SetTyreType(ETyreType tyreType, byte driverIndex)
        {
                AICar car = m_instance.m_track.GetCar(driverIndex);
                car.CurrentTyres = tyreType;
        }

        /// <summary>
        /// True only when each of the two local cars has either finished or retired; both cars must
        /// exist.
        /// </summary>
        public static bool HasPlayerFinished()
        {
                if (m_instance != null)
                {
                        AICar car1 = GetLocalPlayerCar(0);
                        AICar car2 = GetLocalPlayerCar(1);
                        return (car1.HasFinishedRace() || car1.HasRetired) && (car2.HasFinishedRace() || car2.HasRetired);
                }
                return false;
        }

        /// <summary>
        /// Shortens the race to the highest local lap (at least 1). For example, with local cars on
        /// laps 5 and 4, LapCount becomes 5, and the CurrentLap == LapCount + 1 finish check is met
        /// at the lead local car's next line crossing.
        /// </summary>
        public static void DebugPlayerFinishRace()
        {
                int maxLap = 1;
                if (m_instance != null)
                {
                        for (int i = 0; i < m_instance.m_track.NumCars; i++)
                        {
                                AICar car = m_instance.m_track.GetCar(i);
                                if (car.Type == ECarType.LocalPlayer)
                                {
                                        maxLap = Mathf.Max(maxLap, car.CurrentLap);
                                }
                        }
                }
                LapCount = maxLap;
        }

        public static F1RaceMode GetRaceMode()
        {
                if (m_instance != null)
                {
                        return m_instance.m_raceMode;
                }
                return F1RaceMode.None;
        }

        /// <summary>
        /// Created lazily by UpdateWeatherFX as a copy of the scene skybox and installed in
        /// RenderSettings, so exposure and tint changes leave the skybox asset untouched.
        /// </summary>
        private Material skyMat;

        protected float m_nextUpdateRank; // countdown until next rank update

        /// <summary>
        /// Counts of local and remote cars that have passed the CurrentLap == 1 callback; StartRace
        /// resets both, and two from one side triggers FirstLapOver.
        /// </summary>
        protected int m_firstLapCompleteLocalPlayer;
        protected int m_firstLapCompleteRemotePlayer;

        /// <summary>
        /// Zero means no race lap recorded yet; StartRace resets it.
        /// </summary>
        protected float m_raceBestLapTime;

        /// <summary>
        /// m_rainWarning holds the previous call's rain-soon state so the warning plays only when
        /// that state first turns on; m_hasRained suppresses it for the rest of the race after any
        /// rain.
        /// </summary>
        protected bool m_rainWarning;
        protected bool m_hasRained;

        private void UpdateWeather()
        {
                var rainedThisFrame = false;
                if (m_weatherEnabled && m_weatherSystem)
                {
                        // Weather before and after advancing is compared so each transition is
                        // counted once in PlayerStat_WeatherChanges.
                        var last = m_weatherSystem.GetWeather();
                        m_weatherSystem.Advance(Time.deltaTime);
                        var current = m_weatherSystem.GetWeather();

                        if (current != last)
                        {
                                PlayerStat_WeatherChanges++;
                        }

                        switch (current)
                        {
                                case WeatherType.Sunny:
                                        {
                                                m_trackWetness += F1GameRules.Rules.SunnyWetnessRate * k_baseWetnessRate * Time.deltaTime;
                                                break;
                                        }
                                case WeatherType.PartlyCloudy:
                                        {
                                                m_trackWetness += F1GameRules.Rules.PartlyCloudyWetnessRate * k_baseWetnessRate * Time.deltaTime;
                                                break;
                                        }
                                case WeatherType.Cloudy:
                                        {
                                                m_trackWetness += F1GameRules.Rules.CloudyWetnessRate * k_baseWetnessRate * Time.deltaTime;
                                                break;
                                        }
                                case WeatherType.LightRain:
                                        {
                                                m_trackWetness += F1GameRules.Rules.LightRainWetnessRate * k_baseWetnessRate * Time.deltaTime;
                                                rainedThisFrame = true;
                                                break;
                                        }
                                case WeatherType.HeavyRain:
                                        {
                                                m_trackWetness += F1GameRules.Rules.HeavyRainWetnessRate * k_baseWetnessRate * Time.deltaTime;
                                                rainedThisFrame = true;
                                                break;
                                        }
                        }
                        // The clamp keeps wetness within 0–1 whatever sign the rules' rates have.
                        m_trackWetness = Mathf.Clamp01(m_trackWetness);
                }
                else
                {
                        // With no weather system or weather disabled, the track stays fully dry.
                        m_trackWetness = 0;
                }

                m_hasRained |= rainedThisFrame;
                UpdateWeatherFX(rainedThisFrame);
                // Rain counts as soon when it is due within half of car 0's best qualifying lap;
                // for example, a 90 s best lap gives a 45 s window.
                bool rainSoon = TimeToNextRain > 0f && TimeToNextRain < m_track.GetCar(0).BestQualifyingLapTime * 0.5f;
                if (rainSoon && !m_rainWarning && !m_hasRained)
                {
                        m_commentary.PlayCommentary(ECommentId.AboutToRain);
                }
                m_rainWarning = rainSoon;
        }

        /// <summary>
        /// Needs the weather system and both rain particle systems assigned. Gloom (0–1) lowers
        /// skybox exposure from 1 to 0.3, darkens the sky tint from grey 94 to black, and dims the
        /// track and landscape from white to grey 128; gloom 0.5 gives exposure 0.65. Rain
        /// particles start or stop only when the raining state changes.
        /// </summary>
        void UpdateWeatherFX(bool isRaining)
        {
                float gloomFactor = m_weatherSystem.GetGloomFactor();
                // update skybox
                if (skyMat == null)
                {
                        skyMat = new Material(RenderSettings.skybox);
                        skyMat.name = "Skybox Instance";
                        RenderSettings.skybox = skyMat;
                }
                RenderSettings.skybox.SetFloat("_Exposure", Mathf.Lerp(1.0f, 0.3f, gloomFactor));
                RenderSettings.skybox.SetColor("_SkyTint", Color.Lerp(new Color32(94, 94, 94, 255), new Color32( 0, 0, 0, 255 ), gloomFactor));

                var gloomTint = Color.Lerp(new Color32(255, 255, 255, 255), new Color32(128, 128, 128, 255), gloomFactor);
                if (m_landscapeMat)
                {
                        m_landscapeMat.SetColor("_Tint", gloomTint);
                }
                if (m_trackMat)
                {
                        m_trackMat.SetColor("_Tint", gloomTint);
                }                        
                if (!m_rainFalling.isPlaying && isRaining == true)
                {
                        m_rainFalling.Play();
                        m_rainOnLens.Play();
                }
                else if (m_rainFalling.isPlaying && isRaining == false)
                {
                        m_rainFalling.Stop();
                        m_rainOnLens.Stop();
                }
        }
}
