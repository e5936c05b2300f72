/*
 * Applies the serialized colour to each object in AnimationLinesController's AnimatedPoints on
 * request. Awake publishes this component as Instance and OnDestroy clears it, so callers can use
 * Instance only while this object lives.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Torsatra.Settings
{
    public class Settings : MonoBehaviour
    {
        [SerializeField] private Color animationPointsColor = Color.red;

        public static Settings Instance;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Colours every line's start marker; a marker's alpha is kept, so a dimmed one stays
        /// dimmed.
        /// </summary>
        public void AnimationPointsColor()
        {
            foreach (GameObject point in AnimationLinesController.Instance.AnimatedPoints)
            {
                Image image = point.GetComponent<Image>();
                // Points without an Image component are skipped instead of throwing.
                if (image != null)
                {
                    image.color = new Color(animationPointsColor.r, animationPointsColor.g, animationPointsColor.b, image.color.a);
                }
            }
        }

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
