/*
 * Shared "not set" markers (-99 for numeric types, a marker string for paths) and program-wide
 * constants, including a platform selector and one Random seeded from the clock when the type
 * initializes.
 */
using System;

namespace GarviVo
{
    public class Globals
    {
        public const int iNOTSET = -99;
        public const float fNOTSET = -99.0f;
        public const double dNOTSET = -99.0;
        public const string PATHNOTSET = "PATHNOTSET";
        public static int m_junk = 1;
    }

    public class Consts
    {
        public const bool USE_OPENGL = false;

        public const int PLATFORMTYPEnotSet = 0;
        public const int PLATFORMTYPEwindows = 1;
        public const int PLATFORMTYPEandroid = 2;
        public static int m_platformType = PLATFORMTYPEnotSet;

        static protected int m_seed = System.DateTime.Now.Ticks.GetHashCode();
        static public Random m_rand = new Random(m_seed);

        public const int NUM_MENU_BUTTON_FADE_COLOURS = 10;
        public const int NUM_BUTTON_ALWAYS_CHANGING_COLOURS = 10;
    }
}
