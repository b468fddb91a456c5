// Stand-in for Twitter Kit for Unity (namespace TwitterKit.Unity): the Twitter class, its session
// and error types, as src calls them. Twitter goes through an implementation of
// src/TwitterKit/Internal/ITwitter.cs (TestAccountTwitter), which answers the way the native
// side would, by calling back the internal completion methods below on the next engine frame.
using System;
using TwitterKit.Internal;

namespace TwitterKit.Unity
{
    public class TwitterAuthToken
    {
        public string token;
        public string secret;
    }

    public class TwitterSession
    {
        public long id;
        public TwitterAuthToken authToken;
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    public static class Twitter
    {
        static readonly ITwitter twitter = new TestAccountTwitter();

        static Action<TwitterSession> loginSuccess;
        static Action<ApiError> loginFailure;
        static Action<string> composeSuccess;
        static Action<ApiError> composeFailure;

        /// <summary>Starts the kit with the consumer key pair of the settings file.</summary>
        public static void Init()
        {
            var settings = TestAccountTwitter.Account;
            twitter.Init(settings.ConsumerKey, settings.ConsumerSecret);
        }

        public static void LogIn(Action<TwitterSession> successCallback = null, Action<ApiError> failureCallback = null)
        {
            loginSuccess = successCallback;
            loginFailure = failureCallback;
            twitter.LogIn();
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags = null,
            Action<string> successCallback = null, Action<ApiError> failureCallback = null, Action cancelCallback = null)
        {
            composeSuccess = successCallback;
            composeFailure = failureCallback;
            twitter.Compose(session, imageUri, text, hashtags);
        }

        // What the native side calls back.
        internal static void LoginCompleted(TwitterSession session) => loginSuccess?.Invoke(session);
        internal static void LoginFailed(ApiError error) => loginFailure?.Invoke(error);
        internal static void TweetCompleted(string tweetId) => composeSuccess?.Invoke(tweetId);
        internal static void TweetFailed(ApiError error) => composeFailure?.Invoke(error);
    }
}
