namespace MovieMaker.Common.Model
{
    /// <summary>File formats of SerializerFactory.</summary>
    public enum SerializerProviderType
    {
        /// <summary>JSON through Newtonsoft.Json.</summary>
        JSON,
        /// <summary>XML through XmlSerializer.</summary>
        Xml,
        /// <summary>JSON through DataContractJsonSerializer.</summary>
        DataJson
    }
}
