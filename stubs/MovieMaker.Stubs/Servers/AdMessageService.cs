// Stand-in for the advert server: the advert is the page named by the app setting AdvertUrl; an
// empty or missing setting means there is no advert.
using System.Configuration;
using MovieMaker.Infrastructure.Interfaces;

namespace MovieMaker.Bll.Services
{
    public class AdMessageService : IAdMessageService
    {
        private static string AdvertUrl
        {
            get { return ConfigurationManager.AppSettings["AdvertUrl"] ?? string.Empty; }
        }

        public AdMessage AdMessage { get; } = new AdMessage { IsThereAMessage = !string.IsNullOrEmpty(AdvertUrl) };

        public string GetAdMessage()
        {
            return AdvertUrl;
        }
    }
}
