// Stand-in for the advert server: it never has an advert to show.
using MovieMaker.Infrastructure.Interfaces;

namespace MovieMaker.Bll.Services
{
    public class AdMessageService : IAdMessageService
    {
        public AdMessage AdMessage { get; } = new AdMessage { IsThereAMessage = false };

        public string GetAdMessage()
        {
            return string.Empty;
        }
    }
}
