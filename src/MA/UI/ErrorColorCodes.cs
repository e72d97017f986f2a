/*
 * Named float codes for error states: warnings and errors are negative, no error is positive,
 * undefined is zero.
 */
namespace MA.UI
{
    internal class ErrorColorCodes
    {
        public const float Warning = -1;
        public const float ErrorNonFatal = -2;
        public const float ErrorFatal = -3;
        public const float NoError = 1;
        public const float Undefined = 0;
        public const float Null = -10;
    }
}
