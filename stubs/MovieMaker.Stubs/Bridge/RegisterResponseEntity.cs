// Stand-in data of the licence server: its answer about this installation.
namespace MovieMaker.Bridge.Models
{
    public class RegisterResponseEntity
    {
        public bool IsRegister { get; set; }

        public string AppName { get; set; }
    }
}
