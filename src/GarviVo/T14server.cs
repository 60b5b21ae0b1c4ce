/*
 * Small data holders: a client ID with a confirmation flag, a column heading's text and width, and
 * a TournEntrantsSummary pairing m_tournID with m_numEntrants. Integer fields start at
 * Globals.iNOTSET (-99) until they are set. TournEntrantsSummary can also be built from both
 * values or copied field by field from another instance.
 */
namespace GarviVo
{
    public class CONFIRMEDCLIENTENTRY
    {
        public bool m_confirmedEntry = false;
        public int m_clientID = Globals.iNOTSET;
    }

    public class SERVER_FORM_COLUMN_HEADING
    {
        public SERVER_FORM_COLUMN_HEADING(string text, int width)
        {
            m_columnText = text;
            m_columnWidth = width;
        }
        public string m_columnText = "";
        public int m_columnWidth = Globals.iNOTSET;
    }

    public class TournEntrantsSummary
    {
        public TournEntrantsSummary() { }
        public TournEntrantsSummary(int tournID, int numEntrants)
        {
            m_tournID = tournID;
            m_numEntrants = numEntrants;
        }
        public TournEntrantsSummary(TournEntrantsSummary src)
        {
            m_tournID = src.m_tournID;
            m_numEntrants = src.m_numEntrants;
        }
        public int m_tournID = Globals.iNOTSET;
        public int m_numEntrants = Globals.iNOTSET;
    }
}
