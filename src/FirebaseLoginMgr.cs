/*
 * Runs Google sign-in and then signs into Firebase Auth with the returned ID token, using one
 * object kept across scenes. The first sign-in call of any kind runs FireReset once, guarded by
 * isTry, to build the sign-in configuration and start the Firebase dependency check. Each sign-in
 * variant then applies that configuration and sends the result to OnAuthenticationFinished.
 * mainOrScene records which entry point started the attempt, and only attempts marked 0 report
 * success or failure to MainMgr. Status messages go to AddToInformation.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using Firebase;
using Firebase.Auth;
using System.Threading.Tasks;
using Google;

public class FirebaseLoginMgr : MonoBehaviour
{
    /// <summary>
    /// Instance kept by Awake and used by the static SOnSightOut.
    /// </summary>
    private static FirebaseLoginMgr curMgr;
    private FirebaseAuth auth;          // As a Firebase Auth instance
    /// <summary>
    /// Pending dependency check, which SignInWithGoogleOnFirebase waits on if Auth isn't set yet.
    /// </summary>
    private Task dependencyCheck;
    private GoogleSignInConfiguration configuration;

    [SerializeField]
    private string webClientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";
    /// <summary>
    /// Set to 0 by SignInWithGoogleMain and 1 by SignInWithGoogleGame; it decides whether MainMgr
    /// hears the result.
    /// </summary>
    private int mainOrScene =0;
    /// <summary>
    /// Becomes 1 after the first FireReset so the configuration and dependency check are built only
    /// once.
    /// </summary>
    private int isTry = 0;
    void Awake()
    {
        // A second copy arriving with a new scene destroys itself, leaving the first instance in
        // place.
        if (curMgr != null)
        {
            Destroy(gameObject);
        }
        else
        {
            curMgr = this;
            DontDestroyOnLoad(gameObject);
        }
    }
    private void FireReset()
    {
        // Requests an ID token because the Firebase credential is built from it later.
        configuration = new GoogleSignInConfiguration { WebClientId = webClientId, RequestEmail = true, RequestIdToken = true };
        CheckFirebaseDependencies();

        
    }
    
    private void CheckFirebaseDependencies()
    {
        dependencyCheck = FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            // Auth is assigned only when the dependencies are reported available; otherwise it
            // stays null and Firebase sign-in reports that Auth is not available.
            if (task.IsCompleted)
            {
                if (task.Result == DependencyStatus.Available)
                    auth = FirebaseAuth.DefaultInstance;
                else
                    AddToInformation("Could not resolve all Firebase dependencies: " + task.Result.ToString());

            }
            else
            {
                AddToInformation("Dependency check was not completed. Error : " + task.Exception.Message);

            }
        });
    }
    /// <summary>
    /// Calls OnSignIn directly, so mainOrScene keeps its value from the last Main or Game call.
    /// </summary>
    public void SignInWithGoogle() { OnSignIn(); }

    public void SignInWithGoogleMain()
    {

        mainOrScene = 0;
        if(isTry ==0)
        {
            this.FireReset();
            isTry = 1;
        }
      

        OnSignIn();
  
    }

    public void SignInWithGoogleGame()
    {
        mainOrScene = 1;
        if (isTry == 0)
        {
            this.FireReset();
            isTry = 1;
        }

        OnSignIn();
    }

    public void SignOutFromGoogle() { OnSignOut(); }

    private void OnSignIn()
    {
        if (isTry == 0)
        {
            this.FireReset();
            isTry = 1;
        }
        // The shared configuration object is assigned and then its flags are overwritten, so game
        // sign-in turned on by OnGamesSignIn is turned off again here.
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = false;
        GoogleSignIn.Configuration.RequestIdToken = true;
        AddToInformation("Calling SignIn");

        GoogleSignIn.DefaultInstance.SignIn().ContinueWith(
          OnAuthenticationFinished);
    }
    /// <summary>
    /// Static sign-out entry through the kept instance; curMgr is set only once Awake has run.
    /// </summary>
    public static void SOnSightOut()
    {
        curMgr.OnSignOut();
    }
    private void OnSignOut()
    {
        AddToInformation("Calling SignOut");
        GoogleSignIn.DefaultInstance.SignOut();
        
    }

    public void OnDisconnect()
    {
        AddToInformation("Calling Disconnect");
        GoogleSignIn.DefaultInstance.Disconnect();
    }

    internal void OnAuthenticationFinished(Task<GoogleSignInUser> task)
    {
        if (task.IsFaulted)
        {
            // Only the first inner exception is reported, read as a SignInException.
            using (IEnumerator<System.Exception> enumerator =
                    task.Exception.InnerExceptions.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    GoogleSignIn.SignInException error =
                            (GoogleSignIn.SignInException)enumerator.Current;
                    AddToInformation("Got Error: " + error.Status + " " + error.Message);
                }
                else
                {
                    AddToInformation("Got Unexpected Exception?!?" + task.Exception);
                }
            }

            // Failure and cancellation notify MainMgr only for attempts with mainOrScene 0;
            // attempts with 1 get no callback.
            if(mainOrScene ==0)
            {
                MainMgr.SLoginFail();
            }
            else if(mainOrScene ==1)
            {
            }


        }
        else if (task.IsCanceled)
        {
            AddToInformation("Canceled");
            if (mainOrScene == 0)
            {
                MainMgr.SLoginFail();
            }
            else if (mainOrScene == 1)
            {
            }
        }
        else
        {
            AddToInformation("Welcome: " + task.Result.DisplayName + "!");
            AddToInformation("Email = " + task.Result.Email);
            AddToInformation("Google ID Token received");
            AddToInformation("Email = " + task.Result.Email);
            // Firebase sign-in is started without waiting, so MainMgr is told of the login before
            // Firebase answers.
            SignInWithGoogleOnFirebase(task.Result.IdToken);

            if (mainOrScene == 0)
            {
                MainMgr.GoogleLoginPress();
            }
            else if (mainOrScene == 1)
            {
            }
        }
    }

    private void SignInWithGoogleOnFirebase(string idToken)
    {
        // If Auth isn't set and the dependency check is still running, this retries once the check
        // ends; if the check has ended without setting Auth, it stops with a message.
        if (auth == null)
        {
            if (dependencyCheck != null && !dependencyCheck.IsCompleted)
                dependencyCheck.ContinueWith(t => SignInWithGoogleOnFirebase(idToken));
            else
                AddToInformation("Firebase Auth is not available.");
            return;
        }
        // The credential is built from the Google ID token alone, with no access token.
        Credential credential = GoogleAuthProvider.GetCredential(idToken, null);

        auth.SignInWithCredentialAsync(credential).ContinueWith(task => {

            AggregateException ex = task.Exception;
            if (ex != null)
            {
                // Only a FirebaseException in the first slot with a non-zero code produces a
                // message; other exceptions produce none.
                if (ex.InnerExceptions[0] is FirebaseException inner && (inner.ErrorCode != 0))
                    AddToInformation("\nError code = " + inner.ErrorCode + " Message = " + inner.Message);
            }
            else
            {
                AddToInformation("Sign In Successful.");
            }
        });
    }

    public void OnSignInSilently()
    {
        if (isTry == 0)
        {
            this.FireReset();
            isTry = 1;
        }
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = false;
        GoogleSignIn.Configuration.RequestIdToken = true;

        AddToInformation("Calling SignIn Silently");

        // Results go through the same handler as the interactive path, so mainOrScene from the
        // last Main or Game call decides who is notified.
        GoogleSignIn.DefaultInstance.SignInSilently()
              .ContinueWith(OnAuthenticationFinished);
    }

    /// <summary>
    /// Games sign-in requests an ID token too, as the Firebase sign-in in OnAuthenticationFinished needs one.
    /// </summary>
    public void OnGamesSignIn()
    {
        if (isTry == 0)
        {
            this.FireReset();
            isTry = 1;
        }
        GoogleSignIn.Configuration = configuration;
        GoogleSignIn.Configuration.UseGameSignIn = true;
        GoogleSignIn.Configuration.RequestIdToken = true;

        AddToInformation("Calling Games SignIn");
        
        GoogleSignIn.DefaultInstance.SignIn()
              .ContinueWith(OnAuthenticationFinished);
    }
    /// <summary>
    /// The body is empty, so every status message passed here has no effect.
    /// </summary>
    private void AddToInformation(string str) { 
    
    }
}
