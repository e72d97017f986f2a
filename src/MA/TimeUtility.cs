
/*
 * Holds a scaling factor: 10,000,000 units of 100 nanoseconds make one second.
 */
namespace MA
{
    class TimeUtility
    {
        public const long HundredsNsFactor = 10000000;
    }
}
