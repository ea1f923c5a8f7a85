namespace MovieMaker.Infrastructure.Interfaces
{
    /// <summary>
    /// The advert shown on the start screen.
    /// </summary>
    public interface IAdMessageService
    {
        /// <summary>
        /// Null when no advert information is known.
        /// </summary>
        AdMessage AdMessage { get; }

        /// <summary>
        /// The URL of the advert page; empty hides the advert panel.
        /// </summary>
        string GetAdMessage();
    }

    public class AdMessage
    {
        public bool IsThereAMessage { get; set; }
    }
}
