// Stand-in for the Tobii IVT classifier's (Tobii.Ivt.dll) imported point types.
namespace Tobii.Ivt.import
{
    public struct Point2Df
    {
        public float X, Y;
        public Point2Df(float x, float y) { X = x; Y = y; }
    }

    public struct Point3Df
    {
        public float X, Y, Z;
        public Point3Df(float x, float y, float z) { X = x; Y = y; Z = z; }
    }
}
