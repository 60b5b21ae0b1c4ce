/*
 * Holds shared sentinel values meaning not set, platform and colour-count constants, a shared
 * random generator, and small data holder types whose fields start at those sentinels.
 */
using System;
using System.Collections.Generic;

namespace GarviVo
{
    public class Globals
    {
        /// <summary>
        /// Used as field defaults, such as lastYear in CLogging and m_clientID below, so an unset
        /// field reads -99.
        /// </summary>
        public const int iNOTSET = -99;
        public const float fNOTSET = -99f;
        public const double dNOTSET = -99;
        public const string PATHNOTSET = "PATHNOTSET";

        public static int    m_junk = 1;
    }

    public class Consts
    {
        public const bool USE_OPENGL = false;

        public static int m_platformType = PLATFORMTYPEnotSet;
        public const int PLATFORMTYPEnotSet = 0;
        public const int PLATFORMTYPEwindows = 1;
        public const int PLATFORMTYPEandroid = 2;

        public const int NUM_MENU_BUTTON_FADE_COLOURS = 10;
        public const int NUM_BUTTON_ALWAYS_CHANGING_COLOURS = 10;


        //random number code:
        protected static int m_seed = DateTime.Now.Ticks.GetHashCode();
        /// <summary>
        /// Static initializers run in text order, so m_seed must stay above m_rand; placed below
        /// it, m_rand would be seeded with 0.
        /// </summary>
        public static Random m_rand = new Random(m_seed);
    }

    public class Junk
    {
        public static int a = 1;
    }

    public class CLock
    {
    }

    public class StringList
    {
        public List<String> strings = new List<String>();
    }

    public class CONFIRMEDCLIENTENTRY
    {
        /// <summary>
        /// Stays at -99 until a client id is assigned, with m_confirmedEntry false.
        /// </summary>
        public int m_clientID = Globals.iNOTSET;
        public Boolean m_confirmedEntry = false;
    }

    public class SERVER_FORM_COLUMN_HEADING
    {
        public string m_columnText = "";
        public int m_columnWidth  = Globals.iNOTSET;

        public SERVER_FORM_COLUMN_HEADING(string text, int width)
        {
            m_columnText = text;
            m_columnWidth = width;
        }
    }

    public class TournEntrantsSummary
    {
        public int m_tournID = Globals.iNOTSET;
        public int m_numEntrants = Globals.iNOTSET;

        public TournEntrantsSummary()
        {
        }

        public TournEntrantsSummary(int tournID, int numEntrants)
        {
            m_tournID = tournID;
            m_numEntrants = numEntrants;
        }
        
        /// <summary>
        /// Copies both int fields, so later changes to src do not affect the new object.
        /// </summary>
        public TournEntrantsSummary(TournEntrantsSummary src)
        {
            m_tournID     = src.m_tournID;
            m_numEntrants = src.m_numEntrants;
        }
    }

        public class CModel
        {
        }

        public class CameraInfo
        {
        }
}//end namespace GarviVo
