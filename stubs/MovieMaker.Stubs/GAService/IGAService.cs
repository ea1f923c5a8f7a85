// Stand-in for the analytics (usage behaviour) service: the contract the program records behaviour through.
using MovieMaker.GAService.Models;

namespace MovieMaker.GAService.ITF
{
    public interface IGAService
    {
        void RecordBehavior(BehaviorBase behavior);
    }
}
