/*
 * Holds one first-time-user tutorial step as serializable data and turns it into UI events on the
 * global event router. PrepareNextScreen sets the race pause flag from the step, routes a screen
 * change, then opens the step's overlay. CloseOverlays later routes the matching close event.
 * Overlay events are sent only when the overlay is not None.
 */
using RoboRyanTron.SearchableEnum;
using System;

using UnityEngine;

    [Serializable]
    public class FTUEStepConfig
    {
[Tooltip("This will only be used when rendering the steps in the editor, for easier maintenance")]
        public string id;
        [SearchableEnum]public FTUEStep m_step;
        [SerializeField][SearchableEnum]private ScreenNames m_screenName;
        [SearchableEnum]public OverlayNames m_overlayName;
        public RaceManager.F1RaceMode m_raceMode;
        public bool m_pauseGame = false;
        public bool m_canResumeFromHere = false;
        public string m_analyticsEventOnBegin = string.Empty ;
        public string m_analyticsEventOnComplete = string.Empty ;
        /// <summary>
        /// Change the current screen and open the overlay in the config
        /// </summary>
        public void PrepareNextScreen()
        {
            // This is assigned rather than only set when true, so a step with m_pauseGame false
            // unpauses a race paused by an earlier step.
            RaceManager.IsPaused = m_pauseGame;
            Debug.Log($"Preparing ftue step {m_step} screen: {m_screenName} with overlay: {m_overlayName}");
            EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.GoToScreen, m_screenName);
            AddOverlaysToCurrentScreen();
        }

        public void AddOverlaysToCurrentScreen()
        {
            if (m_overlayName!= OverlayNames.None)
                EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.OpenOverlay, m_overlayName);
        }

        /// <summary>
        /// Close the overlay in the config
        /// </summary>
        public void CloseOverlays()
        {
            if (m_overlayName != OverlayNames.None)
                EventRouter.Global.RouteEvent(ZalnoviaUIEventCode.CloseOverlay, m_overlayName);
        }
    }
