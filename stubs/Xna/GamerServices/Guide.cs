// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide (the Xbox Guide overlay),
// which MonoGame does not have. Nothing is shown: every dialog completes at once. The game
// stays a trial: IsTrialMode answers true for every start, SimulateTrialMode and the
// marketplace change nothing, and only a test's own call (SetTrialMode, internal) may.
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool s_isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return s_isTrialMode; }
        }

        /// <summary>Kept for the callers; the trial stays in force whatever it is set to.</summary>
        public static bool SimulateTrialMode { get; set; }

        /// <summary>No overlay is ever shown: every dialog below completes when it is asked for.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>For the tests only: the one way to leave (or re-enter) trial mode.</summary>
        internal static void SetTrialMode(bool isTrialMode)
        {
            s_isTrialMode = isTrialMode;
        }

        /// <summary>The marketplace is not there: no purchase is ever made.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>Signs a local gamer in on each of the first paneCount pads that has none.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            for (int i = 0; i < paneCount && i < 4; i++)
                SignedInGamer.SignIn((PlayerIndex)i);
        }

        static Action s_closedDialogs;

        /// <summary>The keyboard "dialog" returns the default text.</summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            return Closed(defaultText, callback, state);
        }

        /// <summary>As with XNA's dialogs, a dialog's callback comes after the call has returned:
        /// on the next GamerServicesDispatcher.Update.</summary>
        static IAsyncResult Closed(object value, AsyncCallback callback, object state)
        {
            IAsyncResult result = CompletedResult.Complete(value, null, state);
            if (callback != null)
                s_closedDialogs += () => callback(result);
            return result;
        }

        internal static void RaiseClosedDialogs()
        {
            Action closed = s_closedDialogs;
            s_closedDialogs = null;
            if (closed != null)
                closed();
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((CompletedResult)result).Value;
        }

        /// <summary>The one storage device is chosen at once.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            return Closed(StorageDevice.Default, callback, state);
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Closed(StorageDevice.Default, callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }
    }

    /// <summary>An asynchronous call of the stand-ins that has already completed with its value.</summary>
    internal sealed class CompletedResult : IAsyncResult
    {
        readonly ManualResetEvent m_done = new ManualResetEvent(true);

        CompletedResult(object value, object state)
        {
            Value = value;
            AsyncState = state;
        }

        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return m_done; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        internal static CompletedResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult(value, state);
            if (callback != null)
                callback(result);
            return result;
        }
    }
}
