/*
 * Implements IProfile with fixed answers: a "Console" profile that is always available, is not
 * user-selectable, turns on every flag and has no values.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.AssemblyCompiler.Host.Services
{
    public sealed class NoOpProfileService : IProfile
    {
        public string ProfileKey => "Console";
        public string DisplayName => "Console";
        public bool IsUserSelectable => false;
        /// <summary>
        /// Both GetFlag overloads return true for any key, so ignoreUserSettings changes nothing.
        /// </summary>
        public bool GetFlag(string key) => true;
        public bool GetFlag(string key, bool ignoreUserSettings) => true;
        public IEnumerable<string> GetValues(string key) => Enumerable.Empty<string>();
        public bool IsAvailable => true;
    }
}
