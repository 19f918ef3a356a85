// Stand-in for XNA's Gamer, SignedInGamer and its sign-in events (Xbox profiles), which
// MonoGame does not have. One local gamer (not on Xbox LIVE, so no purchases) is signed in on
// PlayerIndex.One at start; Guide.ShowSignIn signs in more. The SignedIn events are raised by
// GamerServicesDispatcher.Update, as the Xbox raised them, for the start's gamer too.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public string Gamertag { get; protected set; }
        public object Tag { get; set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return SignedInGamer.All; }
        }
    }

    public class SignedInGamer : Gamer
    {
        static readonly List<SignedInGamer> s_signedIn = new List<SignedInGamer>();
        internal static readonly SignedInGamerCollection All = new SignedInGamerCollection(s_signedIn);
        static readonly Queue<SignedInGamer> s_pendingSignIns = new Queue<SignedInGamer>();

        static SignedInGamer()
        {
            SignIn(PlayerIndex.One);
        }

        SignedInGamer(PlayerIndex index)
        {
            PlayerIndex = index;
            Gamertag = "Player" + ((int)index + 1);
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; private set; }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        /// <summary>Signs a local gamer in on the pad unless one is there; the event follows in the next Update.</summary>
        internal static void SignIn(PlayerIndex index)
        {
            if (All[index] != null)
                return;
            SignedInGamer gamer = new SignedInGamer(index);
            s_signedIn.Add(gamer);
            s_signedIn.Sort((a, b) => a.PlayerIndex.CompareTo(b.PlayerIndex));
            s_pendingSignIns.Enqueue(gamer);
        }

        /// <summary>For the tests: signs the gamer on the pad out and raises SignedOut.</summary>
        internal static void SignOut(PlayerIndex index)
        {
            SignedInGamer gamer = All[index];
            if (gamer == null)
                return;
            s_signedIn.Remove(gamer);
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }

        internal static void RaisePendingEvents()
        {
            while (s_pendingSignIns.Count > 0)
            {
                SignedInGamer gamer = s_pendingSignIns.Dequeue();
                if (SignedIn != null)
                    SignedIn(null, new SignedInEventArgs(gamer));
            }
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list)
            : base(list)
        {
        }

        /// <summary>The gamer signed in on the pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in Items)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    /// <summary>A local profile's privileges: with no Xbox LIVE account it may not buy content.</summary>
    public class GamerPrivileges
    {
        /// <summary>For the tests only: lets the local gamers buy (the marketplace still sells nothing).</summary>
        internal static bool TestAllowPurchaseContent;

        public bool AllowPurchaseContent
        {
            get { return TestAllowPurchaseContent; }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
