/*
 * Replaces a color's hue while keeping its alpha, saturation and brightness, through a nested
 * converter between RGB and an HSB model in which hue, saturation and brightness are all scaled to
 * 0..255. SetHue builds a converter from the color, whose constructor fills the fields through
 * SetHSBValues. InternalSetHue recomputes those fields and overwrites Hue, and ToColor maps the
 * fields back to RGB. Every Set and Shift method follows the same pattern of load, adjust, clamp
 * and convert, so an instance's fields hold the last color it processed.
 */
using System;
using System.Windows.Media;

namespace Fenrario.Trinity.Common.Utilities.Extensions
{
    public static class ColorExtensions
    {
        public static Color SetHue(this Color color, float hue)
        {
            var hsbColor = new HSBColor(color);
            // The color this call returns is discarded; SetHue relies on the Hue field it leaves
            // set, and the next line converts again.
            hsbColor.InternalSetHue(color, hue);
            return hsbColor.ToColor();
        }


        /// <summary>
        /// This is a simple class for converting RGB color space to HSB color space and to Hue values in range 0 to 255.
        /// </summary>
        internal class HSBColor
        {
            internal int Alpha { get; set; }
            /// <summary>
            /// Hue is on a 0..255 scale where 255 stands for 360 degrees, so 120 degrees is stored
            /// as 85.
            /// </summary>
            internal float Hue { get; set; }
            internal float Saturation { get; set; }
            internal float Brightness { get; set; }
            internal Color RGBColor { get; set; }

            internal HSBColor(float hue, float saturation, float brightness)
            {
                // Alpha defaults to fully opaque when none is given; each HSB component is clamped
                // into 0..255.
                Alpha = 0xFF;
                Hue = Math.Min(Math.Max(hue, 0f), 255f);
                Saturation = Math.Min(Math.Max(saturation, 0f), 255f);
                Brightness = Math.Min(Math.Max(brightness, 0f), 255f);
            }

            internal HSBColor(int alpha, float hue, float saturation, float brightness)
            {
                Alpha = alpha;
                Hue = Math.Min(Math.Max(hue, 0f), 255f);
                Saturation = Math.Min(Math.Max(saturation, 0f), 255f);
                Brightness = Math.Min(Math.Max(brightness, 0f), 255f);
            }

            internal HSBColor(Color color)
            {
                SetHSBValues(color);
            }

            internal Color ShiftHue(Color color, float hueDelta)
            {
                SetHSBValues(color);
                Hue += hueDelta;
                Hue = Math.Min(Math.Max(Hue, 0f), 255f);
                return ToColor();
            }

            internal Color InternalSetHue(Color color, float hue)
            {
                SetHSBValues(color);
                Hue = hue;
                Hue = Math.Min(Math.Max(Hue, 0f), 255f);
                return ToColor();
            }

            internal Color ShiftSaturation(Color color, float saturationDelta)
            {
                SetHSBValues(color);
                Saturation += saturationDelta;
                Saturation = Math.Min(Math.Max(Saturation, 0f), 255f);
                return ToColor();
            }

            internal Color SetSaturation(Color color, float saturation)
            {
                SetHSBValues(color);
                Saturation = saturation;
                Saturation = Math.Min(Math.Max(Saturation, 0f), 255f);
                return ToColor();
            }

            internal Color ShiftBrightness(Color color, float brightnessDelta)
            {
                SetHSBValues(color);
                Brightness += brightnessDelta;
                Brightness = Math.Min(Math.Max(Brightness, 0f), 255f);
                return ToColor();
            }

            internal Color SetBrightness(Color color, float brightness)
            {
                SetHSBValues(color);
                Brightness = brightness;
                Brightness = Math.Min(Math.Max(Brightness, 0f), 255f);
                return ToColor();
            }

            internal Color ToColor()
            {
                var r = Brightness;
                var g = Brightness;
                var b = Brightness;
                // Zero saturation means grey: all three channels equal Brightness and Hue is
                // ignored.
                if (Saturation != 0)
                {
                    var max = Brightness;
                    // dif is the gap between the largest and smallest channel; for example,
                    // Brightness 200 and Saturation 127.5 give dif 100 and min 100.
                    var dif = Brightness * Saturation / 255f;
                    var min = Brightness - dif;
                    // Hue goes back to degrees, and one of six 60-degree sectors decides which
                    // channel is max, which is min and which ramps linearly between them.
                    var h = Hue * 360f / 255f;

                    if (h < 60f)
                    {
                        r = max;
                        // For example, h 30 with dif 100 and min 100 gives g = 30*100/60+100 =
                        // 150, so the color is (200,150,100).
                        g = h * dif / 60f + min;
                        b = min;
                    }
                    else if (h < 120f)
                    {
                        r = -(h - 120f) * dif / 60f + min;
                        g = max;
                        b = min;
                    }
                    else if (h < 180)
                    {
                        r = min;
                        g = max;
                        b = (h - 120f) * dif / 60f + min;
                    }
                    else if (h < 240)
                    {
                        r = min;
                        g = -(h - 240f) * dif / 60f + min;
                        b = max;
                    }
                    else if (h < 300)
                    {
                        r = (h - 240f) * dif / 60f + min;
                        g = min;
                        b = max;
                    }
                    else if (h <= 360)
                    {
                        r = max;
                        g = min;
                        b = -(h - 360f) * dif / 60 + min;
                    }
                    else
                    {
                        // Only Hue values above 255 reach this branch (h above 360), and they give
                        // black.
                        r = 0;
                        g = 0;
                        b = 0;
                    }
                }

                // Channels are clamped to 0..255 and rounded before the byte casts, so rounding
                // drift cannot wrap around.
                return Color.FromArgb((byte)Alpha,
                    (byte)Math.Round(Math.Min(Math.Max(r, 0f), 255f)),
                    (byte)Math.Round(Math.Min(Math.Max(g, 0f), 255f)),
                    (byte)Math.Round(Math.Min(Math.Max(b, 0f), 255f)));
            }

            internal void SetHSBValues(Color color)
            {
                Alpha = color.A;
                float r = color.R;
                float g = color.G;
                float b = color.B;

                // Brightness becomes the largest channel, and the gap max-min drives both hue and
                // saturation.
                var max = Math.Max(r, Math.Max(g, b));

                var min = Math.Min(r, Math.Min(g, b));

                var dif = max - min;

                if (max > min)
                {
                    // The test order picks the sector offset: green is tested before blue, and red
                    // is the fallback, so a tie between maximum channels goes to green, then to
                    // blue.
                    if (g == max)
                    {
                        Hue = ((b - r) / dif) * 60f + 120f;
                    }
                    else if (b == max)
                    {
                        Hue = ((r - g) / dif) * 60f + 240f;
                    }
                    else if (b > g)
                    {
                        // Red is max and blue exceeds green, so a negative ratio plus 360 puts hue
                        // between 300 and 360 degrees; for example, (255,0,128) gives
                        // -128/255*60+360, about 329.9.
                        Hue = ((g - b) / dif) * 60f + 360f;
                    }
                    else
                    {
                        Hue = ((g - b) / dif) * 60f;
                    }
                    if (Hue < 0)
                    {
                        Hue = Hue + 360f;
                    }
                }
                else
                {
                    // Equal channels are grey, and hue is set to 0.
                    Hue = 0;
                }

                // Degrees are rescaled to 0..255, so about 329.9 degrees becomes about 233.7.
                Hue *= 255f / 360f;

                // Saturation is the gap relative to the largest channel on a 0..255 scale;
                // (255,0,128) gives 255.
                Saturation = (dif / max) * 255f;
                Brightness = max;
            }
        }


    }
}
