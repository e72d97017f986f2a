/*
 * Wraps native objects in managed classes that own their unmanaged memory and release it through
 * IDisposable. GCServicePipe holds a pointer to a native ServicePipe and deletes it on Dispose.
 * GCBackupQueueContainerTree allocates 160 native bytes and builds the tree in that block. It
 * forwards its count, size, clear, reset and lock calls to NativeModule together with that
 * pointer, then destructs and frees the tree on Dispose. After Dispose the pointer is null, and
 * the forwarding methods pass that null on.
 */
using System;
using System.Runtime.InteropServices;
using ZenviLix;

namespace ZenviLix
{
    public class GCServicePipe : MA.Model.ServicePipe, IDisposable
    {
        unsafe private ServicePipe* servicePipe;

        /// <summary>
        /// Memory is released only when disposing is true; a call with false does nothing.
        /// </summary>
        protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) 
        {
            if (disposing)
            {
                NativeModule.delete(servicePipe);
                // Clearing the field makes a second Dispose pass null instead of the already freed
                // address.
                servicePipe = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

public class GCBackupQueueContainerTree: MA.IQueueContainer, MA.Model.ICrawlingState, IDisposable
{
    unsafe private NativeBackupQueueContainerTree* nativeTree;

    unsafe public GCBackupQueueContainerTree()
    {
        // Allocation and construction are separate steps: this gets 160 raw bytes, and the tree is
        // built in them below.
        NativeBackupQueueContainerTree *nativeContainerPointer = (NativeBackupQueueContainerTree*)NativeModule.@new(160ul);
        NativeBackupQueueContainerTree *container;
        try
        {
            // If allocation returned null, no constructor runs and the object ends up with a null
            // tree rather than throwing.
            container = nativeContainerPointer != null ? NativeModule.ConstructBackupQueueContainerTree(nativeContainerPointer) : null;
        }
        catch
        {
            // If construction throws, the raw block is freed before rethrowing so it does not
            // leak, and nativeTree is never assigned.
            NativeModule.delete(nativeContainerPointer);
            throw;
        }

        nativeTree = container;
    }

    virtual public unsafe long Count { get { return NativeModule.GetCount(nativeTree); } }

    virtual public unsafe long GetCount(MA.Model.FileClass fileType) { return NativeModule.GetCount(nativeTree, fileType); }

    virtual public unsafe long NumItemsBackedUp { get { return NativeModule.GetNumItemsBackedUp(nativeTree); } }

    virtual public unsafe long GetNumItemsBackedUp(MA.Model.FileClass fileClass) { return NativeModule.GetNumItemsBackedUp(nativeTree, fileClass); }

    virtual public unsafe long GetTotalSize() { return NativeModule.GetTotalSize(nativeTree); }

    virtual public unsafe void Clear() { NativeModule.Clear(nativeTree); }

    virtual public unsafe void ResetFailures() { NativeModule.ResetFailures(nativeTree); }

    /// <summary>
    /// Returns the raw pointer without handing over ownership; it dangles once Dispose frees the
    /// tree.
    /// </summary>
    public unsafe NativeBackupQueueContainerTree* GetNativeTree() { return nativeTree; }

    /// <summary>
    /// AcquireLock and ReleaseLock are not paired automatically here; each acquire needs a matching
    /// release from the caller.
    /// </summary>
    virtual public unsafe void AcquireLock() { NativeModule.AcquireLock(nativeTree); }

    virtual public unsafe void ReleaseLock() { NativeModule.ReleaseLock(nativeTree); }

    unsafe protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // The destructor runs on the live block before delete releases its memory, the reverse
            // of the allocate-then-construct order in the constructor; the null check skips both
            // after a failed allocation or a repeated Dispose.
            if (nativeTree != null)
            {                                                 
                NativeModule.DestructBackupQueueContainerTree(nativeTree);
                NativeModule.delete(nativeTree);
                nativeTree = null;
            }
        }
    }
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
