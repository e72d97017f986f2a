/*
 * Declares opaque value types that give native C++ classes a managed name and a fixed byte size.
 * Managed code can declare pointers to them and pass them around, while only native code reads
 * their contents. Each struct has one private field and a StructLayout Size; the Size, not the
 * field, sets how many bytes the type spans. All are internal, so they stay inside this assembly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

/// <summary>
/// The long field covers only the first 8 of the 36 bytes; the remaining bytes exist only through
/// the Size value, and most structs below follow the same pattern.
/// </summary>
[NativeCppClass]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[DebugInfoInPDB]
internal struct NativeBlock36
{
	private long data;
}
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(65)]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 38)]
internal struct NativeBlock38
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 39)]
[NativeCppClass]
[UnsafeValueType]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
internal struct NativeBlock39
{
	private long data;
}
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[UnsafeValueType]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 42)]
internal struct NativeBlock42
{
	private long data;
}
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44
{
	private long data;
}
[MiscellaneousBits(65)]
[NativeCppClass]
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 45)]
internal struct NativeBlock45
{
	private long data;
}
[MiscellaneousBits(65)]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 46)]
[DebugInfoInPDB]
internal struct NativeBlock46
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 49)]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
[NativeCppClass]
internal struct NativeBlock49
{
	private long data;
}
[NativeCppClass]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 53)]
[DebugInfoInPDB]
internal struct NativeBlock53
{
	private long data;
}
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 54)]
internal struct NativeBlock54
{
	private long data;
}
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct NativeBlock56
{
	private long data;
}
[DebugInfoInPDB]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 60)]
[MiscellaneousBits(65)]
internal struct NativeBlock60
{
	private long data;
}
[DebugInfoInPDB]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 100)]
[MiscellaneousBits(65)]
internal struct NativeBlock100
{
	private long data;
}
/// <summary>
/// NativeBlock20A and NativeBlock20B have identical layout, Size 20 with one int, yet are separate
/// types. A pointer to one cannot be used as a pointer to the other without an explicit cast.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[NativeCppClass]
internal struct NativeBlock20A
{
	private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
internal struct NativeBlock28A
{
	private int data;
}
/// <summary>
/// Same pairing as the 20-byte and 28-byte blocks: NativeBlock12A and NativeBlock12B each span 12
/// bytes, with the int field covering the first 4.
/// </summary>
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct NativeBlock12A
{
	private int data;
}
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct NativeBlock20B
{
	private int data;
}
[MiscellaneousBits(65)]
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
[DebugInfoInPDB]
internal struct NativeBlock28B
{
	private int data;
}
[DebugInfoInPDB]
[MiscellaneousBits(65)]
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12B
{
	private int data;
}
/// <summary>
/// Here the long field fills all 8 bytes, so Size and field agree. CAutoLock and CCritSec are the
/// only structs in this file marked MiscellaneousBits(64) instead of 65.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct CAutoLock
{
	private long data;
}
[DebugInfoInPDB]
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[MiscellaneousBits(64)]
internal struct CCritSec
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[MiscellaneousBits(65)]
[NativeCppClass]
[DebugInfoInPDB]
internal struct ComputeScoreVisitor
{
	private long data;
}
/// <summary>
/// Smallest type here: 4 bytes, exactly the size of its int field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[DebugInfoInPDB]
[NativeCppClass]
[MiscellaneousBits(65)]
internal struct HWND__
{
	private int data;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
internal struct ValidateVisitor
{
	private long data;
}
/// <summary>
/// At 16 bytes this is twice the size of ComputeScoreVisitor and ValidateVisitor, so the three
/// visitor types cannot be swapped where sizes matter.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
[MiscellaneousBits(65)]
[DebugInfoInPDB]
internal struct VisitorGetItems
{
	private long data;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(65)]
internal struct _EXCEPTION_POINTERS
{
	private long data;
}
