/*
 * Shrinks this object's width and height on Awake when the screen is wider than normalRatio, so
 * content keeps fitting on wide screens.
 */
using UnityEngine;

namespace Assets.CommonB
{
    public class RatioScaler : MonoBehaviour
    {
        public float normalRatio = 1.34f;

        void Awake()
        {
            // Scaling runs once, so a later change of resolution or orientation is not picked up.
            DoScale();
        }

        float GetCurrentRatio()
        {
            // The float cast keeps the fraction, so 1920x1080 gives 1.78 rather than 1.
            return (float)Screen.width / Screen.height;
        }

        void DoScale()
        {
            float ratio = GetCurrentRatio();

            float scale;
            // Only shrinks, and only on screens wider than normalRatio. E.g. 16:9 (1.78) gives
            // 1.34 / 1.78 ≈ 0.75.
            if (ratio > normalRatio)
            {
                scale = normalRatio / ratio;
            }
            else
            {
                scale = 1;
            }

            var sc = transform.localScale;
            var scnew = sc * scale;
            // Depth scale is kept unchanged.
            scnew.z = sc.z;
            transform.localScale = scnew;
        }
    }
}
