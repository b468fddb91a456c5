/*
 * Declares a client for AppLovin mediation that offers only an initialize call.
 */
namespace GoogleMobileAds.Common.Mediation.AppLovin
{
    public interface IAppLovinClient
    {
        void Initialize();
    }
}
