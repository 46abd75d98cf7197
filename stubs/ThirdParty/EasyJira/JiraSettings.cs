// Stand-in for the EasyJira package (namespace UnrealByte.EasyJira): the connection settings of
// the issue tracker.
using UnityEngine;

namespace UnrealByte.EasyJira
{
    public class JiraSettings : ScriptableObject
    {
        public string baseRestURL;
        public string user;
        public string apiToken;
        public string projectKey;

        public void Init(string baseRestURL, string user, string apiToken, string projectKey)
        {
            this.baseRestURL = baseRestURL;
            this.user = user;
            this.apiToken = apiToken;
            this.projectKey = projectKey;
        }
    }
}
