/*
 * A named rule parameter whose Name and Value are serialized by Json.NET.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.Studio.Analyzer.Rules.Configuration
{
    [Serializable]
    public class ParameterEntry
    {
        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// This member and the two below are marked JsonIgnore, so Json.NET neither writes nor
        /// reads them.
        /// </summary>
        [JsonIgnore]
        public string ParameterLocalizedName { get; set; }

        [JsonIgnore]
        public string ConstraintRegex { get; set; }

        [JsonIgnore]
        public string DefaultValue { get; set; }
    }
}
