/*
 * Implements AppStateClient with no working operations: loading or updating a slot throws
 * NotImplementedException carrying the message given at construction.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.AppState;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.Native
{
    internal class UnsupportedAppStateClient : AppStateClient
    {
        private readonly string mMessage;

        internal UnsupportedAppStateClient(string message)
        {
            mMessage = Misc.CheckNotNull(message);
        }

        public void LoadState(int slot, OnStateLoadedListener listener)
        {
            // Neither the slot nor the listener is used, and the listener is never called.
            throw new NotImplementedException(mMessage);
        }

        public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
        {
            throw new NotImplementedException(mMessage);
        }
    }
}
