// Stand-in for Cinemachine: virtual cameras and a target group that keep their settings (nothing
// moves a real camera headless).
using System;
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField] int m_Priority = 10;

        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public Target[] m_Targets = new Target[0];
    }
}
