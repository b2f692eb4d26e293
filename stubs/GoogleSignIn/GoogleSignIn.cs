// Stand-in for the Google Sign-In plugin (not available here): sign-in completes after a moment with a made-up user, or fails once when a test or the host asks for it.
using System;
using System.Threading.Tasks;

namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestEmail;
        public bool RequestIdToken;
        public bool UseGameSignIn;
    }

    public class GoogleSignInUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Email { get; internal set; }
        public string IdToken { get; internal set; }
    }

    public enum GoogleSignInStatusCode
    {
        SuccessCached = -1,
        Success = 0,
        SignInRequired = 4,
        NetworkError = 7,
        InternalError = 8,
        DeveloperError = 10,
        Error = 13,
        Interrupted = 14,
        Timeout = 15,
        Canceled = 16
    }

    public class GoogleSignIn
    {
        public class SignInException : Exception
        {
            public SignInException(GoogleSignInStatusCode status) : base("Sign-in failed: " + status)
            {
                Status = status;
            }

            public GoogleSignInStatusCode Status { get; private set; }
        }

        private static readonly GoogleSignIn s_DefaultInstance = new GoogleSignIn();

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance
        {
            get { return s_DefaultInstance; }
        }

        // Set only by tests or the host: the next SignIn or SignInSilently fails with this status, then the switch resets.
        public static GoogleSignInStatusCode? NextSignInFails { get; set; }

        // The account picker answers after a moment, as a player's tap does: the Firebase check the game starts in the same call ends first.
        public Task<GoogleSignInUser> SignIn()
        {
            GoogleSignInStatusCode? fails = NextSignInFails;
            NextSignInFails = null;
            bool idToken = Configuration == null || Configuration.RequestIdToken;
            return Task.Delay(200).ContinueWith(_ => fails.HasValue ? throw new SignInException(fails.Value) : new GoogleSignInUser
            {
                UserId = "100000000000000000001",
                DisplayName = "Player",
                Email = "player@example.com",
                IdToken = idToken ? "stand-in-id-token" : null
            });
        }

        public Task<GoogleSignInUser> SignInSilently()
        {
            return SignIn();
        }

        public void SignOut()
        {
        }

        public void Disconnect()
        {
        }
    }
}
