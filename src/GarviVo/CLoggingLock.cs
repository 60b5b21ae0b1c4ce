/*
 * Declares an empty class; CLogging uses one instance as its lock object.
 */
namespace GarviVo
{
    public class CLoggingLock
    {
    }
}
