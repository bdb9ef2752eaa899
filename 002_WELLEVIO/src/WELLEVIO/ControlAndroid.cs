/*
 * Every Track overload passes its arguments unchanged to the TrackingAndroid overload with the
 * same parameter list, so callers use Tracking and never reach TrackingAndroid directly.
 * TrackingObject has only an empty constructor and holds no state.
 */
namespace WELLEVIO
{
    public class TrackingObject
    {
        public TrackingObject()
        {
        }
    }

    public static class Tracking
    {
        public static void Track(string name)
        {
            TrackingAndroid.Track(name);
        }

        public static void Track(string name, string key, bool value)
        {
            TrackingAndroid.Track(name, key, value);
        }

        public static void Track(string name, string key, string value)
        {
            TrackingAndroid.Track(name, key, value);
        }

        public static void Track(string name, string key, int value)
        {
            TrackingAndroid.Track(name, key, value);
        }

        public static void Track(string name, string keyA, int valueA, string keyB, string valueB)
        {
            TrackingAndroid.Track(name, keyA, valueA, keyB, valueB);
        }

        /// <summary>
        /// Keys and values stay in pairs in argument order, A through F. Value B is a string and
        /// the other five are ints.
        /// </summary>
        public static void Track(string name, string keyA, int valueA, string keyB, string valueB, string keyC, int valueC, string keyD, int valueD, string keyE, int valueE, string keyF, int valueF)
        {
            TrackingAndroid.Track(name, keyA, valueA, keyB, valueB, keyC, valueC, keyD, valueD, keyE, valueE, keyF, valueF);
        }
    }
}
