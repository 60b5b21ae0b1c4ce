using System.Windows.Forms;

namespace GarviVo
{
    //********************************************************************************
    public class DataFile
    {

        //***************************
        public DataFile()
        {
        }

    }//end of class
}//end of namespace
