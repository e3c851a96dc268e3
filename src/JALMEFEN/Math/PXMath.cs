/*
 * Static 2D helpers that work in degrees. They convert between an angle and a unit vector on the
 * XY plane, square the sine and cosine of a degree angle, and draw random points in a disc or in a
 * ring between two radii.
 */
using UnityEngine;

namespace JALMEFEN.Math
{
    public static class PXMath
    {
        public const float Deg2Rad = 0.017453292f;
        public const float Rad2Deg = 57.29578f;
        
        public static Vector2 EulerAngleDecomposition(float euler)
        {
            // The +90 shift together with (sin, -cos) gives (cos e, sin e) of the input. For
            // example, euler 0 becomes 90 degrees and returns (1, 0), and euler 90 becomes 180
            // degrees and returns (0, 1).
            var angleRad = (euler + 90) % 360f * Deg2Rad;
            return new Vector2(Mathf.Sin(angleRad), -Mathf.Cos(angleRad));
        }
        
        /// <summary>
        /// Gives the angle of a vector in degrees, in the range 0 to 360, counted from +X toward
        /// +Y.
        /// </summary>
        public static float VectorToEulerAngle(Vector2 vector)
        {
            // Normalizing keeps x within [-1, 1] so Asin is defined. A zero vector stays zero and
            // falls to the default case, which gives 0.
            vector = vector.normalized;
            float vx = vector.x;
            float vy = vector.y;
            float euler;
            switch (vx)
            {
                case > 0 when vy > 0:
                case < 0 when vy > 0:
                    // Upper half: (0.6, 0.8) gives Asin 36.87, so -36.87 + 90 = 53.13, and (-0.6,
                    // 0.8) gives 126.87.
                    euler = (Mathf.Asin(vector.x) * -Rad2Deg) + 90f;
                    break;
                case > 0 when vy < 0:
                case < 0 when vy < 0:
                    // Lower half: (0.6, -0.8) gives 36.87 + 270 = 306.87, and (-0.6, -0.8) gives
                    // 233.13.
                    euler = (Mathf.Asin(vector.x) * Rad2Deg) + 270f;
                    break;
                case 0 when vy > 0:
                    euler = 90;
                    break;
                case 0 when vy < 0:
                    euler = 270;
                    break;
                case < 0 when vy == 0:
                    euler = 180f;
                    break;
                // Reached for the +X axis and for a zero vector.
                default:
                    euler = 0;
                    break;
            }

            return euler;
        }

        public static float AngleFromCoordinate(float x, float y) {
            float angle = Rad2Deg * Mathf.Atan2(y, x);
            // Atan2 returns (-180, 180]. Adding 360 for negative y maps the result into [0, 360),
            // so (0, -1) gives -90 and then 270.
            if (y < 0) angle = (360f + angle);
            return angle;
        }

        public static Vector3 RandomRadiusPoint(float radius)
        {
            // Point drawn from the unit disc and scaled by the radius, with z always 0.
            return Random.insideUnitCircle * radius;
        }

        public static Vector3 RandomTorusPoint(float lowerRadius, float highRadius)
        {
            // The direction comes from a disc sample, and the radius is drawn uniformly between
            // the two bounds, independent of the direction.
            var direction = Random.insideUnitCircle.normalized;
            var radius = Random.Range(lowerRadius, highRadius);
            return direction * radius;
        }

        /// <summary>
        /// Square of the sine of a degree angle. Sin2(x) + Cos2(x) equals 1.
        /// </summary>
        public static float Sin2(float x)
        {
            var rad = x * Deg2Rad;
            return Mathf.Sin(rad) * Mathf.Sin(rad);
        }
        
        public static float Cos2(float x)
        {
            var rad = x * Deg2Rad;
            return Mathf.Cos(rad) * Mathf.Cos(rad);
        }
    }
}
