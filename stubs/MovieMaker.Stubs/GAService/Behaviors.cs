// Stand-in data of the analytics server: the behaviours the program reports.
namespace MovieMaker.GAService.Models
{
    public abstract class BehaviorBase
    {
    }

    /// <summary>The manual was opened.</summary>
    public class ManualTrim : BehaviorBase
    {
    }

    /// <summary>Feedback was sent.</summary>
    public class Feedback : BehaviorBase
    {
    }

    /// <summary>The update check was opened.</summary>
    public class Checkupdate : BehaviorBase
    {
    }

    /// <summary>The start screen's advert button was used.</summary>
    public class ADActionBtnClick : BehaviorBase
    {
        public ADActionBtnClick(bool isPromotion)
        {
            IsPromotion = isPromotion;
        }

        public bool IsPromotion { get; }
    }
}
