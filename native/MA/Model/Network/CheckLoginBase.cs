/*
 * Holds a protected native checker pointer and disposes through Dispose(bool), suppressing
 * finalization.
 */
using System;

namespace MA.Model.Network
{
    public partial class CheckLoginBase : IDisposable
    {
        protected unsafe ZenviLix.Facade.CheckLoginBase* checker;
        public CheckLoginBase()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
