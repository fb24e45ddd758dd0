// Stand-in for Unity's ColorUtility (UnityEngine). Holds only what src/ calls.
namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>
        /// Parses "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA" (hex digits, any case; alpha defaults to opaque).
        /// On failure color is left at default(Color) and false is returned.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default(Color);
            // A string without a leading '#' fails here, unlike Unity, which also accepts colour
            // names such as red or black.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#')
            {
                return false;
            }
            string hex = htmlString.Substring(1);
            byte r, g, b, a = 255;
            switch (hex.Length)
            {
                case 3:
                case 4:
                    {
                        int[] d = new int[hex.Length];
                        for (int i = 0; i < hex.Length; i++)
                        {
                            d[i] = HexDigit(hex[i]);
                            if (d[i] < 0)
                            {
                                return false;
                            }
                        }
                        r = (byte)(d[0] * 17);
                        g = (byte)(d[1] * 17);
                        b = (byte)(d[2] * 17);
                        if (hex.Length == 4)
                        {
                            a = (byte)(d[3] * 17);
                        }
                        break;
                    }
                case 6:
                case 8:
                    {
                        int[] bytes = new int[hex.Length / 2];
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            int hi = HexDigit(hex[i * 2]);
                            int lo = HexDigit(hex[i * 2 + 1]);
                            if (hi < 0 || lo < 0)
                            {
                                return false;
                            }
                            bytes[i] = hi * 16 + lo;
                        }
                        r = (byte)bytes[0];
                        g = (byte)bytes[1];
                        b = (byte)bytes[2];
                        if (bytes.Length == 4)
                        {
                            a = (byte)bytes[3];
                        }
                        break;
                    }
                default:
                    return false;
            }
            color = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
            return true;
        }

        private static int HexDigit(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            return -1;
        }
    }
}
