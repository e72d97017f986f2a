/*
 * NativeUtility.c - stand-in for NativeUtility.dll, the program's own Windows helper
 * library, built as libNativeUtility.so and reached from C# through the <dllmap> of
 * App.config.
 *
 * IsDeviceUSB(char driveLetter, BOOL *success)
 *     On Windows it asks the device stack whether drive "X:" sits on a USB bus. Windows
 *     drive letters do not exist here, so no drive can be looked up: it sets *success
 *     to FALSE (the query could not be made) and returns FALSE.
 */
typedef int BOOL;

BOOL IsDeviceUSB(char DriveLetter, BOOL *success)
{
    (void)DriveLetter;
    if (success)
        *success = 0;
    return 0;
}
