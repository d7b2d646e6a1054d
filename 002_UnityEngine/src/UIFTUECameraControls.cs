/*
 * Advances tutorial steps from player input on every frame. During Race_CameraRotate it records
 * where a touch or mouse press begins and marks the gesture once the drag is far enough. When that
 * press is released after crossing, it moves to the next step. During Race_CameraToggle it
 * advances as soon as the entire-track camera is active.
 */
using UnityEngine;

public class UIFTUECameraControls : ZalnoviaScreenBase
{
    [SerializeField]
    [Header("FTUE Camera Controls")]
    private float m_screenDeltaToDismiss = 1.0f;

    [SerializeField]
    private FTUESpawner m_ftueSpawner;

    bool didCrossRotateThreshold = false;
    Vector2 originalPosition;
    private void Update()
    {
        if (FTUEConfiguration.IsOnStep(FTUEStep.Race_CameraRotate))
        {
            if((Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
            {
                // Each new press starts with the flag cleared, so every gesture is judged on its
                // own.
                didCrossRotateThreshold = false;
                
                // With one touch the touch position is used, otherwise the mouse position.
                originalPosition = Input.touchCount == 1 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            }

            if((Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved) || Input.GetMouseButton(0))
            {
                if(!didCrossRotateThreshold)
                {
                    Vector2 pos = Input.touchCount == 1 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
                    var deltaBounds = (pos - originalPosition).sqrMagnitude;

                    Debug.Log("Delta: " + deltaBounds);

                    // Example: a press at (100,100) and a pointer now at (103,104) give 9 + 16 =
                    // 25, which crosses the default 1.0.
                    if(deltaBounds >= m_screenDeltaToDismiss)
                    {
                        Debug.Log("CROSSED THRESHOLD: " + deltaBounds);
                        didCrossRotateThreshold = true;
                    }
                }
            }

            if((Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))
            {
                if(didCrossRotateThreshold)
                {
                    // A release without crossing the threshold leaves the step where it is.
                    FTUEConfiguration.Next();
                }
            }
        }

        if (FTUEConfiguration.IsOnStep(FTUEStep.Race_CameraToggle) && RaceManager.CameraController.IsEntireTrackCameraActive)
        {
            FTUEConfiguration.Next();
        }
    }
}
