/*
 * Lets code in another application domain read a profile through a remotable object. The proxy
 * holds the real profile and exposes its data only through protected members. GetProfile hands out
 * a serializable IProfile wrapper that forwards every call back to this proxy. Because the proxy
 * is a MarshalByRefObject, serializing the wrapper carries a remote reference to the proxy, not a
 * copy, so reads return to the domain that holds the profile.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class ProfileProxy : MarshalByRefServiceBase
    {
        private IProfile _currentProfile;
        private ProfileProxyWrapper _wrapper;

        public ProfileProxy(IProfile currentProfile)
        {
            _currentProfile = currentProfile;
        }

        public IProfile GetProfile()
        {
            // The wrapper is created on the first request, and the same instance is returned
            // afterwards.
            if (_wrapper == null)
            {
                _wrapper = new ProfileProxyWrapper(this);
            }
            return _wrapper;
        }

        protected string ProfileKey => _currentProfile.ProfileKey;

        protected string DisplayName => _currentProfile.DisplayName;

        protected bool IsUserSelectable => _currentProfile.IsUserSelectable;

        protected bool IsAvailable => _currentProfile.IsAvailable;

        protected bool GetFlag(string flagName)
        {
            return _currentProfile.GetFlag(flagName);
        }

        protected bool GetFlag(string flagName, bool ignoreUserSettings)
        {
            return _currentProfile.GetFlag(flagName, ignoreUserSettings);
        }

        protected IEnumerable<string> GetValues(string key)
        {
            return _currentProfile.GetValues(key);
        }

        [Serializable]
        internal class ProfileProxyWrapper : IProfile
        {
            /// <summary>
            /// The wrapper holds the proxy rather than the profile, so every member reads current
            /// values through the proxy.
            /// </summary>
            private readonly ProfileProxy _currentProfile;

            public ProfileProxyWrapper(ProfileProxy profile)
            {
                _currentProfile = profile;
            }

            /// <summary>
            /// Being nested, the wrapper can call the proxy's protected members, which code outside
            /// the proxy cannot reach.
            /// </summary>
            public string ProfileKey => _currentProfile.ProfileKey;

            public string DisplayName => _currentProfile.DisplayName;

            public bool IsUserSelectable => _currentProfile.IsUserSelectable;

            public bool IsAvailable => _currentProfile.IsAvailable;

            public bool GetFlag(string flagName)
            {
                return _currentProfile.GetFlag(flagName);
            }

            public bool GetFlag(string flagName, bool ignoreUserSettings)
            {
                return _currentProfile.GetFlag(flagName, ignoreUserSettings);
            }

            public IEnumerable<string> GetValues(string key)
            {
                return _currentProfile.GetValues(key);
            }
        }
    }
}
