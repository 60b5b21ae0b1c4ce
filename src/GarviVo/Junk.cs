/*
 * Declares a class holding one public static integer, initially 1.
 */
namespace GarviVo
{
    public class Junk
    {
        public static int a = 1;
    }
}
