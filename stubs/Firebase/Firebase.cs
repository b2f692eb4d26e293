// Stand-in for the Firebase SDK (app, auth, messaging; not available here): every task completes at once and succeeds; no message ever arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal Credential(string idToken)
        {
            IdToken = idToken;
        }

        internal string IdToken { get; private set; }
    }

    public static class GoogleAuthProvider
    {
        public static Credential GetCredential(string idToken, string accessToken)
        {
            // The access token is dropped and only the ID token is kept, while the Firebase SDK
            // builds the credential from both.
            return new Credential(idToken);
        }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        private static readonly FirebaseAuth s_DefaultInstance = new FirebaseAuth();

        public static FirebaseAuth DefaultInstance
        {
            get { return s_DefaultInstance; }
        }

        // Signs in at once with a user made up from the credential.
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            // An ID token "abc" gives UserId "firebase-abc", and DisplayName is always "Player",
            // where Firebase returns the account's own uid and name.
            return Task.FromResult(new FirebaseUser { UserId = "firebase-" + credential.IdToken, DisplayName = "Player" });
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    // No push service here: the events are kept but never raised.
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
