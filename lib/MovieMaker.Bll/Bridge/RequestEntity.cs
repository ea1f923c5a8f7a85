namespace MovieMaker.Bridge
{
    /// <summary>
    /// One call into the bridge: Path is "Area.Action", Data the payload of that action.
    /// </summary>
    public class RequestEntity
    {
        public string Path { get; set; }

        public object Data { get; set; }
    }

    /// <summary>
    /// The answer of a bridge call. Code 1 is success; any other code carries a Message.
    /// </summary>
    public class ResponseEntity
    {
        public const int Success = 1;
        public const int Failure = 0;
        public const int UnknownPath = -1;

        public int Code { get; set; }

        public object Data { get; set; }

        public string Message { get; set; }

        public static ResponseEntity Ok(object data = null)
        {
            return new ResponseEntity { Code = Success, Data = data };
        }

        public static ResponseEntity Fail(string message, object data = null)
        {
            return new ResponseEntity { Code = Failure, Data = data, Message = message };
        }
    }
}
