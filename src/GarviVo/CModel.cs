/*
 * Declares two empty classes, CModel and CameraInfo, with no members.
 */
using GarviVo;
 

namespace GarviVo
{
    public class CModel
    {
    }
    

    public class CameraInfo
    {
    }
}
