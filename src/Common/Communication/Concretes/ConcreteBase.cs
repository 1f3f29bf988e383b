using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApexZDriver.Communication.Concretes
{
    /// <summary>
    /// Keeps every JSON field that a concrete does not name, so that it rides through each copy, load and save.
    /// </summary>
    public abstract class ConcreteBase
    {
        [JsonExtensionData]
        private IDictionary<string, JToken> additionalData = new Dictionary<string, JToken>();
    }
}
