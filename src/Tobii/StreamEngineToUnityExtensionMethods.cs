/*
 * Converts vectors between Unity and Stream Engine vector types. Some conversions copy the
 * components unchanged; others negate x, and some also scale by 1000 or 0.001 to move between
 * metres and millimetres. The array overloads apply the matching single-vector conversion to each
 * element and return a new array of the same length.
 */
using Tobii.StreamEngine;
using UnityEngine;

namespace Tobii
{
    public static class StreamEngineToUnityExtensionMethods
    {
        public static TobiiVector3 AsTobiiVector(this Vector3 vec)
        {
            return new TobiiVector3 {x = vec.x, y = vec.y, z = vec.z};
        }

        /// <summary>
        /// Negates x and scales metres to millimetres, so (0.1, 0.2, 0.3) becomes (-100, 200, 300).
        /// AsUnityVectorWithTransformToUnitySpace reverses this exactly.
        /// </summary>
        public static TobiiVector3 AsTobiiVectorWithTransformToTobiiSpace(this Vector3 vec)
        {
            return new TobiiVector3 {x = -1 * vec.x * 1000, y = vec.y * 1000, z = vec.z * 1000};
        }

        public static TobiiVector3[] AsTobiiVectorWithTransformToTobiiSpace(this Vector3[] vectors)
        {
            // An empty input gives an empty result, and the source array is never modified.
            TobiiVector3[] tobiiVectors = new TobiiVector3[vectors.Length];
            for (int i = 0; i < vectors.Length; i++)
            {
                tobiiVectors[i] = AsTobiiVectorWithTransformToTobiiSpace(vectors[i]);
            }
            return tobiiVectors;
        }

        public static TobiiVector3[] AsRawTobiiVectors(this Vector3[] vectors)
        {
            var tobiiVectors = new TobiiVector3[vectors.Length];
            for (int i = 0; i < vectors.Length; i++)
            {
                tobiiVectors[i] = AsRawTobiiVector(vectors[i]);
            }
            return tobiiVectors;
        }

        public static TobiiVector2[] AsRawTobiiVectors(this Vector2[] vectors)
        {
            var tobiiVectors = new TobiiVector2[vectors.Length];
            for (int i = 0; i < vectors.Length; i++)
            {
                tobiiVectors[i] = new TobiiVector2 {x = vectors[i].x, y = vectors[i].y};
            }
            return tobiiVectors;
        }

        /// <summary>
        /// Negates x and scales millimetres to metres, so (-100, 200, 300) becomes (0.1, 0.2, 0.3).
        /// </summary>
        public static Vector3 AsUnityVectorWithTransformToUnitySpace(this TobiiVector3 vec)
        {
            return new Vector3 {x = -1 * vec.x * 0.001f, y = vec.y * 0.001f, z = vec.z * 0.001f};
        }

        /// <summary>
        /// Only scales the components and keeps the sign of x, unlike
        /// AsUnityVectorWithTransformToUnitySpace.
        /// </summary>
        public static Vector3 AsUnityVectorFromMillimeterToMeter(this TobiiVector3 vec)
        {
            return new Vector3 {x = vec.x * 0.001f, y = vec.y * 0.001f, z = vec.z * 0.001f};
        }

        /// <summary>
        /// Flips the x axis but does not scale, so the result stays in the tracker's units.
        /// </summary>
        public static Vector3 AsUnityVector(this TobiiVector3 vec)
        {
            return new Vector3 {x = -1 * vec.x, y = vec.y, z = vec.z};
        }

        public static Vector2 AsRawUnityVector(this TobiiVector2 vec)
        {
            return new Vector2 {x = vec.x, y = vec.y};
        }

        public static Vector3 AsRawUnityVector(this TobiiVector3 vec)
        {
            return new Vector3 {x = vec.x, y = vec.y, z = vec.z};
        }

        public static TobiiVector3 AsRawTobiiVector(this Vector3 vec)
        {
            return new TobiiVector3 {x = vec.x, y = vec.y, z = vec.z};
        }

        /// <summary>
        /// Applies the same x negation as AsUnityVector to a Unity vector. Applying it twice
        /// returns the original vector.
        /// </summary>
        public static Vector3 InUnitySpace(this Vector3 vec)
        {
            return new Vector3 {x = -1 * vec.x, y = vec.y, z = vec.z};
        }

        public static TobiiVector3 Subtract(this TobiiVector3 a, TobiiVector3 b)
        {
            return new TobiiVector3 {x = a.x - b.x, y = a.y - b.y, z = a.z - b.z};
        }
    }
}
