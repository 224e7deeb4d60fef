// Stand-in for the console's gamer services (sign-in, marketplace, message box), which do not exist off the
// console. Only the members the game calls are here. Nobody is ever signed in, the store always answers
// trial (unpaid) and never sells, and a message box is written to the console.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public abstract class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        public string Gamertag { get; protected set; }
    }

    public class SignedInGamer : Gamer
    {
        public AvatarDescription Avatar { get; } = new AvatarDescription();
    }

    public class SignedInGamerCollection
    {
        /// <summary>The gamer signed in on that controller, or null: without the console's sign-in, nobody is.</summary>
        public SignedInGamer this[PlayerIndex index] => null;
    }

    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        /// <summary>The store has no record of a purchase, so the game is a trial; only a test may set it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            if (Gamer.SignedInGamers[player] == null)
                throw new InvalidOperationException("No profile is signed in on controller " + player + ", so the marketplace cannot be shown.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
            MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text + " [" + string.Join(", ", buttons) + "]");
            TaskCompletionSource<int?> box = new TaskCompletionSource<int?>(state);
            box.SetResult(focusButton);
            callback?.Invoke(box.Task);
            return box.Task;
        }
    }
}
