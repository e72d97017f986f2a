using System;
using System.Runtime.InteropServices;

namespace MA.Utility
{
  public class GDI32Dll
  {
       /// <summary>
       /// Deletes a unmanaged resource.
       /// </summary>
       /// <param name="hObject">A pointe to the unmanaged resource to delete.</param>
       /// <returns>Nonzero on success; otherwise 0.</returns>
       [DllImport("gdi32",CharSet=CharSet.Auto)]
       public static extern int DeleteObject(IntPtr hObject);


       /// <summary>
       /// Deletes an icon from memory.
       /// </summary>
       /// <param name="hObject">A pointer to the icon to clear from memory.</param>
       /// <returns>Nonzero on success; otherwise 0.</returns>
       [DllImport("user32.dll", CharSet = CharSet.Auto)]
       public static extern int DestroyIcon(IntPtr hObject);
  }
}
