namespace GoogleMobileAds.Api
{
    // The gender of an ad request.
    public enum Gender
    {
        /// <summary>
        /// Unknown comes first, so it is the zero default.
        /// </summary>
        Unknown,
        Male,
        Female,
    }
}
