// Stand-in for the analytics server client: each behaviour is kept locally (UploadServer, channel
// "analytics"); nothing is sent.
using MovieMaker.Bll.Services;
using MovieMaker.GAService.ITF;
using MovieMaker.GAService.Models;
using Newtonsoft.Json;

namespace MovieMaker.GAService
{
    public class GAService : IGAService
    {
        public void RecordBehavior(BehaviorBase behavior)
        {
            UploadServer.Record("analytics", behavior.GetType().Name + "\t" + JsonConvert.SerializeObject(behavior));
        }
    }
}
