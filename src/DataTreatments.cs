/*
 * Converts vectors, rotations and colours to and from save text. Each component is written with
 * the round-trip "R" format in the invariant culture. Parsing that text in the invariant culture
 * gives the same float back, whatever the machine's locale.
 */
using System.Globalization;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Vectors, rotations and colours written in saves as numbers joined by ':' ("1.5:0:-2").
    /// </summary>
    public static class DataTreatments
    {
        public static string Vector3ToString(Vector3 vector) => Join(vector.x, vector.y, vector.z);
        public static string QuaternionToString(Quaternion quaternion) => Join(quaternion.x, quaternion.y, quaternion.z, quaternion.w);
        public static string ColorToString(Color color) => Join(color.r, color.g, color.b, color.a);

        public static Vector3 StringToVector3(string text)
        {
            float[] values = Split(text, 3);
            return new Vector3(values[0], values[1], values[2]);
        }

        public static Quaternion StringToQuaternion(string text)
        {
            float[] values = Split(text, 4);
            return new Quaternion(values[0], values[1], values[2], values[3]);
        }

        public static Color StringToColor(string text)
        {
            float[] values = Split(text, 4);
            return new Color(values[0], values[1], values[2], values[3]);
        }

        private static string Join(params float[] values)
        {
            string[] texts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // "R" keeps enough digits to read back the exact float, and the invariant culture
                // writes "." as the decimal point.
                texts[i] = values[i].ToString("R", CultureInfo.InvariantCulture);
            }
            return string.Join(":", texts);
        }

        private static float[] Split(string text, int count)
        {
            float[] values = new float[count];
            // Missing components stay 0 and extra ones are ignored: "1.5:2" read as a Vector3
            // gives (1.5, 2, 0), and null or empty text gives all zeros.
            string[] texts = string.IsNullOrEmpty(text) ? new string[0] : text.Split(':');
            for (int i = 0; i < count && i < texts.Length; i++)
            {
                // float.Parse throws on a component that is not a number, so such text stops the
                // read instead of giving 0.
                values[i] = float.Parse(texts[i], CultureInfo.InvariantCulture);
            }
            return values;
        }
    }
}
