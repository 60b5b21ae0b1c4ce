/*
 * Declares an empty class with no fields or methods.
 */
namespace GarviVo
{
    public class CLock
    {
    }
}
