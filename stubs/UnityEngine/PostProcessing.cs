// Stand-in for Unity's Post Processing Stack (v1): a camera's profile and its chromatic aberration
// settings, kept as values (nothing is drawn headless).
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
    }

    [Serializable]
    public class ChromaticAberrationModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            public float intensity;
        }

        [SerializeField] Settings m_Settings;

        public Settings settings { get { return m_Settings; } set { m_Settings = value; } }
    }
}
