using System;
using UnityEngine;

namespace Torsatra.WorkingRegion
{
    /// <summary>
    /// Playback settings; the values themselves are kept with the open project.
    /// </summary>
    public class AnimationProperties : MonoBehaviour
    {
        [SerializeField] private int fps = 24;

        public static AnimationProperties Instance;
        public int FPS => fps;
        public AnimationPropertiesData AnimationPropertiesData => ProjectManager.Instance.Data.animationPropertiesData;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }
    }

    /// <summary>
    /// seconds must be positive. mode 1 is ping-pong; easing is 0, 1 or 2.
    /// </summary>
    [Serializable]
    public class AnimationPropertiesData
    {
        public float seconds = 2f;
        public bool isReverseAnimation;
        public int mode;
        public int easing;
    }
}
