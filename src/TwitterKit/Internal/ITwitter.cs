namespace TwitterKit.Internal
{
  /// <summary>
  /// Platform bridge to Twitter Kit. Session() returns the latest session, which RequestEmail and
  /// Compose take as input.
  /// </summary>
  internal interface ITwitter
  {
    // Initialize Twitter with supplied consumer token/secret pair.
    void Init(string consumerKey, string consumerSecret);

    // Initiate log in process.
    void LogIn();

    // Log out the current session.
    void LogOut();

    // Retrieve latest session.
    TwitterKit.Unity.TwitterSession Session();

    // Request user email.
    void RequestEmail(TwitterKit.Unity.TwitterSession session);

    // Open the native Twitter composer to Tweet an image and text to Twitter
    void Compose(TwitterKit.Unity.TwitterSession session, string imageUri, string text, string[] hashtags);
  }
}
