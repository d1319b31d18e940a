/*
 * Opaque colour presets kept as static fields, readable from anywhere without an instance.
 */
using UnityEngine;

namespace NS_Goku

{
    public static class CustomColors
    {
        public static Color Orange = new Color(0.9f, 0.3f, 0.0f, 1.0f);
        public static Color LightBlue = new Color(0.0f, 0.6f, 0.8f, 1.0f);
        public static Color Purple = new Color(0.8f, 0.0f, 0.8f, 1.0f);
        public static Color Blue = new Color(0.0f, 0.5f, 1.0f, 1.0f);
    }
}
