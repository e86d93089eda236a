/*
 * Supplies an IAsyncResult whose members are all null or false, so it never reports completion or
 * a wait handle.
 */
using System;
using System.Threading;

namespace ForceCom
{
    class DummyAsyncResult : IAsyncResult
    {

        // Public Properties
        #region PublicProperties

        public Object AsyncState => null;

        public WaitHandle AsyncWaitHandle => null;

        public bool CompletedSynchronously => false;

        public bool IsCompleted => false;

        #endregion

    }
}
