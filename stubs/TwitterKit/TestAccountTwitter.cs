// Stand-in for Twitter Kit's native platform (an implementation of src/TwitterKit/Internal/
// ITwitter.cs): sign-in gives the test account of stubs/TwitterKit/account.json, and Compose
// posts nothing but keeps the tweet's text in Tweets. Answers arrive on the next engine frame; the
// composer, a native screen, takes the app to the background and back a frame later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using TwitterKit.Unity;
using UnityEngine;

namespace TwitterKit.Internal
{
    /// <summary>The settings file: the app's consumer key pair and the test account.</summary>
    public class TwitterAccount
    {
        public string ConsumerKey { get; set; }
        public string ConsumerSecret { get; set; }
        public long UserId { get; set; }
        public string Token { get; set; }
        public string Secret { get; set; }
    }

    public class TestAccountTwitter : ITwitter
    {
        static TwitterAccount account;
        static TwitterSession session;
        static bool initialized;

        public static string AccountFile =>
            Path.Combine(AppContext.BaseDirectory, "stubs", "TwitterKit", "account.json");

        /// <summary>The settings; read from AccountFile when first needed.</summary>
        public static TwitterAccount Account
        {
            get
            {
                if (account == null)
                {
                    account = JsonSerializer.Deserialize<TwitterAccount>(File.ReadAllText(AccountFile),
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                }
                return account;
            }
        }

        /// <summary>Every tweet posted (its text), in order.</summary>
        public static readonly List<string> Tweets = new List<string>();

        public void Init(string consumerKey, string consumerSecret)
        {
            initialized = !string.IsNullOrEmpty(consumerKey) && !string.IsNullOrEmpty(consumerSecret);
        }

        public void LogIn()
        {
            Engine.Post(() =>
            {
                if (!initialized)
                {
                    Twitter.LoginFailed(new ApiError { code = -1, message = "Twitter Kit has not been initialized" });
                }
                else
                {
                    var testAccount = Account;
                    session = new TwitterSession
                    {
                        id = testAccount.UserId,
                        authToken = new TwitterAuthToken { token = testAccount.Token, secret = testAccount.Secret },
                    };
                    Twitter.LoginCompleted(session);
                }
            });
        }

        public void LogOut()
        {
            session = null;
        }

        public TwitterSession Session()
        {
            return session;
        }

        public void RequestEmail(TwitterSession session)
        {
            // src never asks for the e-mail address.
        }

        public void Compose(TwitterSession session, string imageUri, string text, string[] hashtags)
        {
            Engine.Post(() =>
            {
                Engine.Pause(true);
                Engine.Post(() => Engine.Pause(false));
                if (session == null || session.authToken == null)
                {
                    Twitter.TweetFailed(new ApiError { code = 89, message = "Invalid or expired token" });
                }
                else
                {
                    var tweetId = (900000000000000000L + Tweets.Count + 1).ToString();
                    Tweets.Add(text);
                    Twitter.TweetCompleted(tweetId);
                }
            });
        }
    }
}
